/*
 * Connects one player character to the network. Each instance either drives the local, controlled
 * player and streams its state to the PhotonServerHandler, or stands for a remote player and
 * applies the state held in its TABGPlayerClient record. Awake gathers sibling and child
 * components and numbers the package transmitters. GetControl then binds the record and manager
 * and sets m_inited, and only after that do Update and LateUpdate do any work. The controlled side
 * sends movement, car and firing packets about ten times per second. The remote side eases its
 * ragdoll toward the received position and snaps it when it drifts too far. The other public
 * methods either forward a request to the manager or push received health, weapons, gear, curses,
 * effects and seat changes into the character's components.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using EquipSlots = Pickup.EquipSlots;

namespace Landfall.Network
{
    public class NetworkPlayer : MonoBehaviour
    {
        /// <summary>
        /// Target send rate. Awake turns it into m_SendRate = 1 / 10 = 0.1 seconds between player
        /// updates.
        /// </summary>
        private readonly int MSG_PER_SECOND = 10;
        /// <summary>
        /// When set, Start takes the player record from SimulateMovementController instead of
        /// waiting for GetControl. ApplyRemoteUpdates also stops moving the body while the player
        /// is downed.
        /// </summary>
        [SerializeField]
        private bool m_SIMULATE;

        private float m_SendRate;
        /// <summary>
        /// Seconds gathered since the last sent update. TickSendCounter adds to it, and
        /// ResetCounter zeroes it only after a send.
        /// </summary>
        private float m_Counter;

        private Vector3 m_Position;
        public Transform m_Hip;
        public Transform m_Head;
        /// <summary>
        /// m_Yrot carries pitch in its local X angle and m_Xrot carries yaw in its world Y angle.
        /// SendUpdate reads them in this layout and ApplyRemoteUpdates writes them the same way.
        /// </summary>
        private Transform m_Yrot;
        private Transform m_Xrot;
        private Transform m_SpectateHaxRotator;
        /// <summary>
        /// Interpolation speeds picked each frame by ApplyRemoteUpdates: 1 for both while
        /// skydiving, otherwise 5 vertically and 10 horizontally.
        /// </summary>
        private float m_LerpSpeedY;
        private float m_LerpSpeedXZ;

        /// <summary>
        /// Gate toggled by HaltNetwork and OpenNetwork. While it is false the send counter keeps
        /// growing, so the first tick after reopening sends at once.
        /// </summary>
        private bool m_SendPackages = true;

        private PhotonServerHandler m_NetworkManager;

        public TABGPlayerClient m_Player;

        /// <summary>
        /// Reads through m_Player, so it needs GetControl or simulate mode to have bound a record
        /// first.
        /// </summary>
        public bool IsDev => m_Player.IsDev;

        /// <summary>
        /// Copied from the player record in GetControl. It is used as the sender index in effect
        /// and damage messages.
        /// </summary>
        private byte m_Index;

        public byte Index
        {
            get
            {
                return m_Index;
            }
        }

        private HasControl m_ControlObject;

        /// <summary>
        /// Both this field and m_InteractionHandler are filled by
        /// GetComponent&lt;InteractionHandler&gt;, so they refer to the same component.
        /// </summary>
        private InteractionHandler m_PickupHandler;
        private InputHandler m_InputHandler;
        private PlayerDeath m_PlayerDeath;
        private Resurection m_Resurection;
        private DefuseBombBehaviour m_DefuseBombBehaviour;
        private TABGChat m_ChatHandler;
        private InteractionHandler m_InteractionHandler;
        private WeaponHandler m_Weaponhandler;
        private CharacterGearHandler m_GearHandler;
        private Healing m_Healing;
        private Standing m_Standing;
        /// <summary>
        /// Child rigidbodies in search order. A rigidbody's slot in this array is the byte stored
        /// on its RigidBodyIndex, and GetRigidBody and Addforce look it up by that slot.
        /// </summary>
        private Rigidbody[] m_Rigidbodies;
        [SerializeField]
        private float m_positionCheckTime = 0.5f;
        private Transform m_Camera;
        private CurseHandler m_CurseHandler;
        private PlayCatchphrase m_CatchPhrasePlayer;
        private PlayerEffects m_PlayerEffects;

        /// <summary>
        /// Maps a byte index to each child NetworkPackageTransmitter. The index is the
        /// transmitter's position in the child search order.
        /// </summary>
        private Dictionary<byte, NetworkPackageTransmitter> m_PlayerNetworkPackageTransmitters;

        public void ClientRequestCleanseCurse(Curse curseToCleanse, int cost)
        {
            m_NetworkManager.ClientRequestCleanseCurse(curseToCleanse, cost);
        }

        public void ClientRequestRespawnTeamMate(TABGPlayerClient player, int cost)
        {
            m_NetworkManager.ClientRequestRespawnTeamMate(player, cost);
        }

        public void ClientRequestSummonBlessing(int clickedBlessingIndex, Curse lastClickedBlessing, int cost)
        {
            m_NetworkManager.ClientRequestSummonBlessing(clickedBlessingIndex, lastClickedBlessing, cost);
        }

        public void RemoveCurse(Curse curse)
        {
            m_CurseHandler.RemoveCurse(curse, true);
        }

        public void AddCurse(Curse curse)
        {
            m_CurseHandler.ApplyCurse(curse, true, true);
        }

        /// <summary>
        /// Curses pass true as the third ApplyCurse argument. Blessings pass false plus their slot
        /// index.
        /// </summary>
        public void AddBlessing(byte index, Curse curse)
        {
            m_CurseHandler.ApplyCurse(curse, true, false, index);
        }

        /// <summary>
        /// Resolves a curse id through CurseDatabase. The visual flag is passed as ApplyCurse's
        /// second argument.
        /// </summary>
        public void AddCurse(int curse, bool visual = true)
        {
            m_CurseHandler.ApplyCurse(CurseDatabase.Instance.GetCurseDataEntry(curse).curse, visual, true);
        }

        /// <summary>
        /// Add a blessing by its loot index
        /// </summary>
        public void AddBlessing(int index, int blessing, bool visual = true)
        {
            // A negative value marks an empty blessing slot and is skipped;
            // ClientRequestChangeBlessings uses -1 for the same case.
            if (blessing < 0) return;

            // The blessing value is a loot index. The BlessingPickup on its pickup prefab supplies
            // the Curse that gets applied.
            m_CurseHandler.ApplyCurse(LootDatabase.Instance.GetDataEntry(blessing).pickup.GetComponent<BlessingPickup>().currentBlessing, visual, false);
        }

        /// <summary>
        /// Rebuilds curse and blessing state from the player record with visuals off. GetControl
        /// calls it once after binding m_Player.
        /// </summary>
        private void UpdatedCurses()
        {
            // First we read the curses
            var curses = m_Player.GetCurses();

            foreach (var curse in curses)
            {
                AddCurse(curse, false);
            }

            // Now de blessings...
            
            var blessings = m_Player.GetBlessings();

            // Reads exactly three blessing entries, so GetBlessings must return at least three.
            // Empty entries are negative and AddBlessing skips them.
            for (int i = 0; i < 3; i++)
            {
                AddBlessing(i, blessings[i], false);
            }
        }

        /// <summary>
        /// Only Taser effects are forwarded, as WeaponEffect.Tase with the multiplier. Any other
        /// PlayerEffect is ignored.
        /// </summary>
        public void DoEffect(PlayerEffect effect, float multiplier)
        {
            if (effect is Taser)
            {
                WeaponEffect e = WeaponEffect.Tase;
                m_NetworkManager.ClientDoEffect(m_Index, e, multiplier);
            }
        }

        /// <summary>
        /// Routes a received payload to the transmitter with the same index. An unknown index is
        /// logged and the data is dropped.
        /// </summary>
        public void RecieveTransmittedPackage(byte transmitterIndex, byte[] data)
        {
            if (!m_PlayerNetworkPackageTransmitters.ContainsKey(transmitterIndex))
            {
                Debug.Log("Player does not contain treansmitter index: " + transmitterIndex);
                return;
            }

            m_PlayerNetworkPackageTransmitters[transmitterIndex].OnDataRecieved(data);
        }

        public void ShowChatMessage(string message)
        {
            m_ChatHandler.NetworkShowChatMessage(message);
        }

        public void UpdateFireState(FiringMode mode, ShootDirectionWrapper wrap)
        {
            m_InputHandler.NetworkShoot(mode, wrap);
        }

        [SerializeField]
        private int m_chunkX;

        [SerializeField]
        private int m_chunkY;

        /// <summary>
        /// Runs setup in dependency order: InitListeners subscribes to handlers that InitReferences
        /// must have found first. Nothing here needs the player record, so it works before
        /// GetControl.
        /// </summary>
        private void Awake()
        {
            m_SendRate = 1f / MSG_PER_SECOND;

            InitReferences();

            InitPackageTransmitters();

            InitListeners();
        }

        /// <summary>
        /// In simulate mode the instance becomes an uncontrolled copy bound to the simulated local
        /// player. InitRigidbodies runs here rather than in Awake because it reads
        /// m_Player.PlayerIndex. The record must therefore be set before Start, either by
        /// GetControl or by this branch.
        /// </summary>
        private void Start()
        {
            if (m_SIMULATE)
            {
                m_Player = SimulateMovementController.LocalPlayer;
                GetComponent<HasControl>().ChangeControl(false);
                m_inited = true;
                m_HasControl = false;
                m_PlayerDeath.AddOnDamageEvent(OnSimulatedDamaged);
            }

            InitRigidbodies();
        }

        private void InitReferences()
        {
            m_Hip = GetComponentInChildren<Hip>().transform;
            m_Head = GetComponentInChildren<Head>().transform;

            m_Yrot = GetComponentInChildren<global::TABG.MouseYLook>().transform;
            m_Xrot = GetComponentInChildren<global::TABG.RotateByMouseInput>().transform;

            m_Camera = GetComponentInChildren<PlayerCamera>(true).transform;
            m_SpectateHaxRotator = transform.FindChildRecursively("SpectateHaxRotator");

            m_PickupHandler = GetComponent<InteractionHandler>();
            m_InputHandler = GetComponent<InputHandler>();
            m_PlayerDeath = GetComponent<PlayerDeath>();
            m_Sitting = GetComponent<Sitting>();
            m_Resurection = GetComponent<Resurection>();
            m_ChatHandler = GetComponent<TABGChat>();
            m_InteractionHandler = GetComponent<InteractionHandler>();
            m_Weaponhandler = GetComponent<WeaponHandler>();
            m_GearHandler = GetComponent<CharacterGearHandler>();
            m_Healing = GetComponent<Healing>();
            m_Standing = GetComponent<Standing>();
            m_ControlObject = GetComponent<HasControl>();
            m_CurseHandler = GetComponent<CurseHandler>();

            m_DefuseBombBehaviour = gameObject.FetchComponent<DefuseBombBehaviour>();

            m_CatchPhrasePlayer = GetComponentInChildren<PlayCatchphrase>();

            m_PlayerEffects = GetComponentInChildren<PlayerEffects>();
        }

        private void InitPackageTransmitters()
        {
            m_PlayerNetworkPackageTransmitters = new Dictionary<byte, NetworkPackageTransmitter>();

            var transmitters = GetComponentsInChildren<NetworkPackageTransmitter>();

            {
                for (int i = 0; i < transmitters.Length; i++)
                {
                    var transmitter = transmitters[i];
                    // Each transmitter learns its own index through Init, so it holds the same key
                    // that RecieveTransmittedPackage uses to look it up.
                    transmitter.Init((byte)i);
                    m_PlayerNetworkPackageTransmitters.Add((byte)i, transmitter);
                }
            }
        }

        private void DisableUnwantedThings()
        {
            // Called only from GetControl when control is false. The search includes inactive
            // children, and a missing component is allowed.
            var ignoreAxis = m_Xrot.GetComponentInChildren<IgnoreLocalAxis>(true);

            if (ignoreAxis)
            {
                ignoreAxis.enabled = false;
            }
        }

        private void InitRigidbodies()
        {
            var possibleRigidbodies = GetComponentsInChildren<Rigidbody>();
            int rigidbodyCount = possibleRigidbodies.Length;
            m_Rigidbodies = new Rigidbody[rigidbodyCount];
            {
                for (byte i = 0; i < rigidbodyCount; i++)
                {
                    var currentRig = possibleRigidbodies[i];
                    // Stores the owning player's index and the rigidbody's slot i on its
                    // RigidBodyIndex. That slot is the one GetRigidBody(i) returns.
                    currentRig.gameObject.FetchComponent<RigidBodyIndex>().Init(m_Player.PlayerIndex, i);
                    m_Rigidbodies[i] = currentRig;
                }

            }
        }

        private void InitListeners()
        {
            // OnWeaponChanged and OnChangedGear return early without control. The two effect
            // callbacks send whether or not this instance has control.
            m_Weaponhandler.AddOnChangedWeaponAction(OnWeaponChanged);
            m_GearHandler.AddOnAttachedGearAction(OnChangedGear);
            m_PlayerEffects.AddEffectNetworkAction(SendMiscEffect);
            m_PlayerEffects.AddEffectNetworkActionVector3(SendMiscEffectVector3);
        }

        /// <summary>
        /// Binds this instance to a player record and manager, and sets m_inited so Update and
        /// LateUpdate start running. control decides whether this is the input-driven character or
        /// a remote copy. Remote copies get DisableUnwantedThings and have visual control turned
        /// off. Curses and blessings from the record are then applied without visuals.
        /// </summary>
        public void GetControl(PhotonServerHandler manager, bool control, TABGPlayerClient player)
        {
            m_Player = player;
            m_Index = m_Player.PlayerIndex;
            m_ControlObject.ChangeControl(control);
            m_NetworkManager = manager;
            m_inited = true;

            m_HasControl = control;

            // Every instance, controlled or not, reports damage through OnDamaged.
            m_PlayerDeath.AddOnDamageEvent(OnDamaged);

            GetComponent<Player>().Initialize(control);

            if (!control)
            {
                DisableUnwantedThings();
                m_ControlObject.ChangeVisualControl(false);
            }

            UpdatedCurses();

            gameObject.FetchComponent<NetworkOwner>().Init(player.PlayerIndex, transform);
        }

        private bool m_HasControl;
        private bool m_IsSkydiving;

        /// <summary>
        /// Controlled instances send their state and remote instances apply received state. Health
        /// regeneration runs for both.
        /// </summary>
        private void Update()
        {
            if (!m_inited)
            {
                return;
            }

            if (m_HasControl)
            {
                TickSendCounter();
            }
            else
            {
                ApplyRemoteUpdates();
            }

            // Regenerates 2.5 health per second until 100. For example, from 50 at 60 fps it gains
            // about 0.042 per frame and reaches 100 after about 20 seconds. WasDamaged and
            // OnDamaged clear the flag.
            if (m_ReggingHealth)
            {
                float h = m_Player.Health;

                // Reaching 100 only stops the regeneration; the record is not written on this
                // frame.
                if (h >= 100)
                {
                    h = 100;
                    m_ReggingHealth = false;
                    return;
                }

                h += 2.5f * Time.deltaTime;

                m_Player.UpdateHealth(h);

                m_PlayerDeath.AssignNewHealth(h, true);
            }
        }

        private bool m_IsSpectatingThis;
        private bool m_ReggingHealth;
        private bool m_IsCurrentlyFullAuto;
        private int m_AmmoWhenStartedFullAuto;

        private int m_LastSumOfBlessings;

        /// <summary>
        /// Moves a remote copy toward the last received state. Rotation and aim are applied every
        /// frame. Position is applied only when the player is not in a car and not inside an
        /// IgnoreRemotePositionForSeconds window.
        /// </summary>
        private void ApplyRemoteUpdates()
        {
            // If no package has arrived for more than 0.2 seconds, the remote copy is left where
            // it is rather than steered toward old data.
            if (m_Player.TimeSinceLastPackage() > 0.2f)
            {
                return;
            }

            // Ends an ignore window once its timestamp has passed. This check runs after the
            // staleness check but before the early returns below.
            if (Time.time > m_IgnoreTimeStamp)
            {
                m_IgnorePosition = false;
            }

            Vector2 rotation = m_Player.PlayerRotation;

            Vector2 rot = new Vector2(rotation.x, rotation.y);

            m_Yrot.localEulerAngles = new Vector3(rot.x, 0, 0);
            m_Xrot.eulerAngles = new Vector3(0, rot.y, 0);


            bool adsState = m_Player.IsADS;

            m_InputHandler.ChangeADSState(adsState);

            // In a car the body follows the seat, and LateUpdate copies the hip position back into
            // the record instead.
            if (m_IsInsideCar)
            {
                return;
            }

            if (m_IsSkydiving)
            {
                m_LerpSpeedY = 1f;
                m_LerpSpeedXZ = 1f;
            }
            else
            {
                m_LerpSpeedY = 5f;
                m_LerpSpeedXZ = 10f;
            }

            if (m_IgnorePosition)
            {
                return;
            }

            // Horizontal and vertical parts are eased at different speeds and then merged. At 60
            // fps on foot, the XZ step covers 10 × 0.0167 ≈ 17% of the gap and the Y step about
            // 8%. While skydiving both drop to about 1.7%.
            Vector3 newPosXZ = Vector3.Lerp(m_Hip.position, m_Player.PlayerPosition, Time.deltaTime * m_LerpSpeedXZ);

            var newPosY = Vector3.Lerp(m_Hip.position, m_Player.PlayerPosition, Time.deltaTime * m_LerpSpeedY);

            // One offset, measured from the hip, is applied to every rigidbody with MovePosition,
            // so the ragdoll moves as a whole and keeps its pose.
            Vector3 diff = new Vector3(newPosXZ.x, newPosY.y, newPosXZ.z) - m_Hip.position;

            // Skipped only when simulating and downed; normal remote players are always moved.
            if (!m_SIMULATE || !m_PlayerDeath.isDown)
            {
                foreach (var rig in GetComponentsInChildren<Rigidbody>())
                {
                    rig.MovePosition(rig.position + diff);
                }
            }

            // Bits 0 to 6 match what SendUpdate packs. Bit 7, the jump bit, is not read here.
            byte flags = m_Player.MovementType;

            var walkingForward = flags.IsBitSet(0);
            var walkingBackward = flags.IsBitSet(1);
            var strafing = flags.IsBitSet(2);
            var springting = flags.IsBitSet(3);
            var crouching = flags.IsBitSet(4);
            var prone = flags.IsBitSet(5);
            var isGmode = flags.IsBitSet(6);

            m_InputHandler.SetMovementFlags(walkingForward, walkingBackward, strafing, springting, crouching, prone, isGmode);

            Vector3 movement = m_Player.MovementDirection;

            // The received direction is scaled by 1.2 before it is handed to the input handler.
            m_InputHandler.ChangeMovementVector(movement * 1.2f);
        }

        /// <summary>
        /// Hard correction for remote copies after the eased move in Update. In a car, the record
        /// is fed the hip position. Otherwise, if the hip is more than 5 units (50 while skydiving)
        /// from the received position, every rigidbody is shifted by the full gap at once. A 7 unit
        /// gap on foot is closed in one frame.
        /// </summary>
        private void LateUpdate()
        {
            if (!m_inited)
            {
                return;
            }

            if (!m_HasControl)
            {
                if (m_IsInsideCar)
                {
                    m_Player.UpdatePosition(m_Hip.position);

                    return;
                }

                if (m_Player.TimeSinceLastPackage() > 0.2f)
                {
                    return;
                }

                if (Vector3.Distance(m_Hip.position, m_Player.PlayerPosition) > (m_IsSkydiving ? 50f : 5f))
                {
                    Vector3 d = m_Player.PlayerPosition - m_Hip.position;

                    foreach (var rig in GetComponentsInChildren<Rigidbody>())
                    {
                        rig.MovePosition(rig.position + d);
                    }
                }
            }
        }

        /// <summary>
        /// Wrappers that always pass a cost of 1.
        /// </summary>
        public void RequestSummonBlessing(int index, Curse blessing)
        {
            m_NetworkManager.ClientRequestSummonBlessing(index, blessing, 1);
        }

        public void RequestSummonFriendsBackToLife()
        {
            m_NetworkManager.ClientRequestRespawnTeamMate(null, 1);
        }

        /// <summary>
        /// Reads the local player's three blessing slots, using -1 for an empty one. It sends only
        /// when their sum differs from the last sent sum; for example, item 5 in the first slot and
        /// two empties sum to 3. m_LastSumOfBlessings starts at 0, so a first set summing to 0 is
        /// not sent.
        /// </summary>
        public void ClientRequestChangeBlessings()
        {
            // We assume we have 3 indices...
            var blessingIndices = new int[3];
            var inventory = Player.localPlayer.m_inventory;

            blessingIndices[0] = inventory.BlessingSlots[0] ? inventory.BlessingSlots[0].m_itemIndex : -1;
            blessingIndices[1] = inventory.BlessingSlots[1] ? inventory.BlessingSlots[1].m_itemIndex : -1;
            blessingIndices[2] = inventory.BlessingSlots[2] ? inventory.BlessingSlots[2].m_itemIndex : -1;

            int sumOfBlessings = blessingIndices[0] + blessingIndices[1] + blessingIndices[2];

            if (sumOfBlessings == m_LastSumOfBlessings)
            {
                return;
            }

            m_LastSumOfBlessings = sumOfBlessings;
            m_NetworkManager.ClientRequestChangeBlessings(blessingIndices[0], blessingIndices[1], blessingIndices[2]);
        }

        /// <summary>
        /// Throw, drop and pickup requests are sent only from the controlled instance. Remote
        /// copies return without doing anything.
        /// </summary>
        public void RequestThrow(int index, int count, Vector3 pos, Vector3 rot)
        {
            if (!m_HasControl)
            {
                return;
            }

            m_NetworkManager.ClientRequestThrow(index, count, pos, rot);
        }

        public void RequestDrop(int index, int count, Vector3 pos)
        {
            if (!m_HasControl)
            {
                return;
            }

            m_NetworkManager.ClientRequestDrop(index, count, pos);
        }

        /// <summary>
        /// Unlike the requests around it, this one is not gated on control. It sends the record's
        /// player index.
        /// </summary>
        public void RequestNewHealthState(float health)
        {
            m_NetworkManager.RequestNewHealthState(health, m_Player.PlayerIndex);
        }

        public void RequestPickUp(Pickup gun, byte slot)
        {
            if (!m_HasControl)
            {
                return;
            }

            m_NetworkManager.ClientRequestPickUp(gun, slot);
        }

        public void SendEffect(WeaponEffect w)
        {
            if (!m_HasControl)
            {
                return;
            }

            m_NetworkManager.ClientDoEffect(m_Index, w, 0f);
        }

        /// <summary>
        /// Subscribed to PlayerEffects in InitListeners. The enum is narrowed to a byte for the
        /// message.
        /// </summary>
        public void SendMiscEffect(PlayerEffectType index, float amount, float duration)
        {
            Debug.Log("Sending misc effect: " + index.ToString());
            m_NetworkManager.ClientDoMiscEffect(m_Index, (byte)index, amount, duration);
        }

        public void SendMiscEffectVector3(PlayerEffectType index, Vector3 vector3)
        {
            Debug.Log("Sending misc effect: " + index.ToString());
            m_NetworkManager.ClientDoMiscEffectVector3(m_Index, (byte)index, vector3);
        }

        public void SendCatchPhrase()
        {
            m_NetworkManager.SendCatchPhrase();
        }

        public void HandleCatchPhrase(string[] words, string voice, float pitch)
        {
            m_CatchPhrasePlayer.RecieveCatchPhraseToPlay(words, voice, pitch);
        }

        /// <summary>
        /// Applies a pickup decided over the network. The byte slot is cast straight to EquipSlots
        /// and a full pickup is performed.
        /// </summary>
        public void PickupWeapon(Pickup gun, byte slot)
        {
            m_PickupHandler.PickUp(gun, true, (EquipSlots)slot, InteractionHandler.PickupMode.Full);
        }

        /// <summary>
        /// Tracks car state before forwarding to Sitting. GetIn needs a non-null seat and throws
        /// otherwise, and the player counts as driving when the seat has an input handler. GetOut
        /// clears all car fields. Any other action leaves the car fields alone but is still passed
        /// to NetworkForceSit.
        /// </summary>
        public void Sit(Seat s, SeatAction a, Vector3 carPosExtra, Quaternion carRotExtra)
        {
            if (a == SeatAction.GetIn)
            {
                if (s == null)
                {
                    throw new Exception("Player wants to sit in a null seat!");
                }

                m_IsInsideCar = true;

                m_CurrentSeat = s;

                m_CurrentCar = s.GetComponentInParent<Car>();

                m_IsDriving = s.inputHandler != null;
            }
            else if (a == SeatAction.GetOut)
            {
                m_CurrentCar = null;

                m_IsDriving = false;
                m_IsInsideCar = false;

                m_CurrentSeat = null;
            }

            m_Sitting.NetworkForceSit(s, a);
        }

        /// <summary>
        /// Resets the car root onto its main rigidbody, then places the root, children included, at
        /// the given pose.
        /// </summary>
        private void AdjustCar(Vector3 carPos, Quaternion carRot)
        {
            var entity = m_CurrentCar;

            ResetCar();

            entity.transform.position = carPos;
            entity.transform.rotation = carRot;
        }

        /// <summary>
        /// Moves the car's root transform onto its main rigidbody's pose without moving any child.
        /// Children are collected first because unparenting changes childCount and child order.
        /// SetParent with worldPositionStays true keeps each child's world pose both when detached
        /// and when reattached.
        /// </summary>
        private void ResetCar()
        {
            Transform[] children = new Transform[m_CurrentCar.transform.childCount];

            for (int i = 0; i < children.Length; i++)
            {
                children[i] = m_CurrentCar.transform.GetChild(i);
            }

            for (int i = 0; i < children.Length; i++)
            {
                children[i].SetParent(null, true);
            }

            m_CurrentCar.transform.position = m_CurrentCar.mainRig.position;
            m_CurrentCar.transform.rotation = m_CurrentCar.mainRig.rotation;

            for (int i = 0; i < children.Length; i++)
            {
                children[i].SetParent(m_CurrentCar.transform, true);
            }
        }

        /// <summary>
        /// At 10 messages per second the counter passes 0.1 after about six or seven frames at 60
        /// fps. The counter is zeroed rather than reduced, so leftover time is dropped. When
        /// sending is halted, or SendUpdate returns early for a dead player, the counter is not
        /// reset and a send is tried every frame.
        /// </summary>
        private void TickSendCounter()
        {
            m_Counter += Time.deltaTime;
            if (m_Counter >= m_SendRate)
            {
                if (m_SendPackages)
                {
                    SendUpdate();
                }
            }
        }

        /// <summary>
        /// Builds one outgoing state packet; dead players send nothing. In a car, the driver also
        /// sends the car's rigidbody pose, input and drift or honk flags, and every occupant sends
        /// a passenger update of look angles and aim. On foot it sends a position, look angles, a
        /// movement vector and a flag byte. Both paths then handle firing and reset the counter.
        /// </summary>
        private void SendUpdate()
        {
            if (m_PlayerDeath.dead)
            {
                return;
            }            

            bool aiming = m_InputHandler.IsADS;

            if (m_IsInsideCar)
            {
                if (m_IsDriving)
                {
                    Vector3 position = m_CurrentCar.mainRig.position;
                    Quaternion rotation = m_CurrentCar.mainRig.transform.rotation;
                    Vector3 input = m_CurrentSeat.inputHandler.inputDirection;
                    bool b = m_CurrentSeat.inputHandler.space;
                    bool h = m_CurrentSeat.inputHandler.pressedH;

                    CarDrivingState state = CarDrivingState.None;

                    // CarDrivingState is combined as flags, so drifting and honking can be sent
                    // together.
                    if (b)
                    {
                        state |= CarDrivingState.TokyoDrift;
                    }

                    if (h)
                    {
                        state |= CarDrivingState.Honking;
                    }
                    m_NetworkManager.SendCarUpdate(position, rotation, input, state);
                }

                Vector2 rot = new Vector2(m_Yrot.localEulerAngles.x, m_Xrot.rotation.eulerAngles.y);

                m_NetworkManager.SendPassangerUpdate(rot, aiming);

                HandleShooting();

                ResetCounter();

                return;
            }

            Vector3 movement = m_InputHandler.inputMovementDirection;

            // Packs input into one byte, from bit 0 for walking forward to bit 7 for a jump.
            // Walking forward while sprinting sets bits 0 and 3, which gives 9.
            byte flags = 0;

            if (m_InputHandler.isWalkingForward)
            {
                flags = flags.SetBit(0);
            }

            if (m_InputHandler.isWalkingBackward)
            {
                flags = flags.SetBit(1);
            }

            if (m_InputHandler.isStrafing)
            {
                flags = flags.SetBit(2);
            }

            if (m_InputHandler.isSpringting)
            {
                flags = flags.SetBit(3);
            }

            if (m_InputHandler.isCrouching)
            {
                flags = flags.SetBit(4);
            }

            if (m_InputHandler.isProne)
            {
                flags = flags.SetBit(5);
            }

            if (m_InputHandler.IsGMode)
            {
                flags = flags.SetBit(6);
            }

            if (m_InputHandler.DidJump)
            {
                flags = flags.SetBit(7);
            }

            // The hip position is written into the record first, and the record's position is what
            // gets sent.
            m_Player.UpdatePosition(m_Hip.position);

            Vector2 rotatement = new Vector2(m_Yrot.localEulerAngles.x, m_Xrot.eulerAngles.y);

            m_NetworkManager.SendPlayerUpdate(m_Player.PlayerPosition, rotatement, movement, flags, aiming);

            HandleShooting();

            ResetCounter();
        }

        /// <summary>
        /// Turns this tick's shot, if any, into a fire message. DidShoot returns null when nothing
        /// was fired, and that branch is also where an ongoing full-auto burst is closed once fire
        /// is released. ammoIndex is the gun's ammo item index, or -1 for anything that is not a
        /// gun. Fire mode 1 sends Burst with the int 3 as payload, and melee sends a plain Semi.
        /// Fire modes above 2 and other weapon types send nothing.
        /// </summary>
        private void HandleShooting()
        {
            var sendShootingData = m_InputHandler.DidShoot();

            if (sendShootingData != null)
            {
                // If the hit should be synced, we add that
                if (sendShootingData.SyncWatcher != null)
                {
                    m_NetworkManager.AddSyncWatcher(sendShootingData.SyncWatcher);
                }

                // Without a right-hand weapon, a plain semi shot is sent with no ammo index and no
                // payload.
                if (m_Weaponhandler.rightWeapon == null)
                {
                    m_NetworkManager.SendPlayerFireUpdate(FiringMode.Semi, -1, null);
                    return;
                }
                int ammoIndex = sendShootingData.WeaponType == WeaponType.Gun ? m_Weaponhandler.rightWeapon.gun.AmmoItemIndex : -1;

                // Sanity check that its semi..
                if (sendShootingData.WeaponType == WeaponType.Gun)
                {
                    int fireMode = m_Weaponhandler.rightWeapon.gun.currentFireMode;
                    // A shot with a SyncWatcher takes the semi path whatever the gun's fire mode
                    // is.
                    if (fireMode == 0 || sendShootingData.SyncWatcher)
                    {
                        // Semi
                        byte[] bytes = new byte[0];

                        // If we are doing high caliber semi fire
                        if (sendShootingData.HasDirection)
                        {
                            // The semi payload is built from optional sections, and the mode flags
                            // announce which are present. In order they are: the position as three
                            // floats (12 bytes) followed by the compressed direction, then a
                            // 4-byte watcher index, then the bullet effect type. With a direction
                            // and a watcher, the buffer is 12 + data.Length + 4 bytes.
                            var data = NetworkOptimizationHelper.OptimizeQuaternion(sendShootingData.Direction);


                            // BinaryWriter writes each float as 4 little-endian bytes.
                            bytes = new byte[sizeof(float) * 3 + data.Length];

                            // Write that shit bro
                            using (var ms = new MemoryStream(bytes))
                            {
                                using (var wr = new BinaryWriter(ms))
                                {
                                    wr.Write(sendShootingData.Position.x);
                                    wr.Write(sendShootingData.Position.y);
                                    wr.Write(sendShootingData.Position.z);

                                    wr.Write(data);
                                }
                            }
                        }

                        if (sendShootingData.SyncWatcher != null)
                        {
                            // Each optional section copies the earlier bytes into a larger buffer
                            // and appends its value at the end.
                            var extraData = new byte[bytes.Length + sizeof(int)];

                            using (var ms = new MemoryStream(extraData))
                            {
                                using (var bw = new BinaryWriter(ms))
                                {
                                    if (bytes.Length > 0)
                                    {
                                        bw.Write(bytes);
                                    }

                                    bw.Write(sendShootingData.SyncWatcher.WatcherIndex);
                                }
                            }

                            bytes = extraData;
                        }
                        
                        if (sendShootingData.BulletEffectType != 0)
                        {
                            // The buffer grows by sizeof(int) but only one byte is written, so
                            // three zero bytes follow the effect type.
                            var extraData = new byte[bytes.Length + sizeof(int)];

                            using (var ms = new MemoryStream(extraData))
                            {
                                using (var bw = new BinaryWriter(ms))
                                {
                                    if (bytes.Length > 0)
                                    {
                                        bw.Write(bytes);
                                    }

                                    bw.Write((byte)sendShootingData.BulletEffectType);
                                }
                            }

                            bytes = extraData;
                        }

                        // The flags tell the receiver which of the three sections to expect, in
                        // the order they were written.
                        var mode = FiringMode.Semi;

                        if (sendShootingData.HasDirection)
                        {
                            mode |= FiringMode.ContainsDirection;
                        }

                        if (sendShootingData.SyncWatcher != null)
                        {
                            mode |= FiringMode.WantsToBeSynced;
                        }

                        if (sendShootingData.BulletEffectType != 0)
                        {
                            mode |= FiringMode.UseBulletEffect;
                        }

                        m_NetworkManager.SendPlayerFireUpdate(mode, ammoIndex, bytes);
                        return;
                    }
                    else if (fireMode == 1)
                    {
                        // Burst
                        m_NetworkManager.SendPlayerFireUpdate(FiringMode.Burst, ammoIndex, BitConverter.GetBytes(3));
                        return;
                    }
                    else if (fireMode == 2)
                    {
                        // Automatic
                        if (!m_IsCurrentlyFullAuto)
                        {
                            // Only the first shot of a full-auto hold sends FullAutoStart, always
                            // with one byte holding the effect type. Later shots while fire is
                            // held send nothing until the stop message.
                            var mode = FiringMode.FullAutoStart;
                            if (sendShootingData.BulletEffectType != 0)
                            {
                                mode |= FiringMode.UseBulletEffect;
                            }

                            m_NetworkManager.SendPlayerFireUpdate(mode, ammoIndex, new byte[] { (byte)sendShootingData.BulletEffectType });
                            // The start count is the magazine before the first shot. With 30
                            // rounds, the first shot leaves 29, so 30 is stored.
                            m_IsCurrentlyFullAuto = true;
                            // We add 1 because we just removed a bullet
                            m_AmmoWhenStartedFullAuto = m_Weaponhandler.rightWeapon.gun.bullets + 1;
                        }
                    }

                }
                else if (sendShootingData.WeaponType == WeaponType.Melee)
                {
                    // Bonk
                    m_NetworkManager.SendPlayerFireUpdate(FiringMode.Semi, -1, null);
                    return;
                }
            }
            else
            {
                // Ends full auto when fire is released and sends how many rounds were used; a
                // start count of 30 with 18 left gives 12. If the weapon is gone, the full-auto
                // state stays set and the check repeats on the next send.
                if (m_IsCurrentlyFullAuto)
                {
                    if (m_InputHandler.IsHoldingFire == false)
                    {
                        // We have been shooting fully auto, but we stopped, so lets tell the clients this
                        if (m_Weaponhandler == null || m_Weaponhandler.rightWeapon == null || m_Weaponhandler.rightWeapon.gun == null)
                        {
                            return;
                        }

                        int ammoIndex = m_Weaponhandler.rightWeapon.gun.AmmoItemIndex;
                        int bulletsInGun = m_Weaponhandler.rightWeapon.gun.bullets;

                        var bytes = BitConverter.GetBytes(m_AmmoWhenStartedFullAuto - bulletsInGun);
                        m_NetworkManager.SendPlayerFireUpdate(FiringMode.FullAutoStop, ammoIndex, bytes);
                        m_IsCurrentlyFullAuto = false;
                    }
                }
            }
        }

        private void ResetCounter()
        {
            m_Counter = 0;
        }

        /// <summary>
        /// When the player changed the chararacter gear
        /// </summary>
        private void OnChangedGear()
        {
            if (!m_HasControl)
            {
                return;
            }

            // Sends the full list of gear indices, not only the piece that changed.
            var indices = m_GearHandler.GetAllGearIndices();

            m_NetworkManager.ClientChangeGear(indices);
        }

        public void RequestHeal(int healItemIndex)
        {
            m_NetworkManager.ClientRequestHeal(healItemIndex);
        }

        /// <summary>
        /// When the player changed weapons
        /// </summary>
        /// <param name="equipSlot"></param>
        private void OnWeaponChanged(EquipSlots equipSlot)
        {
            // Sends the complete loadout from the local inventory, not only the changed slot. That
            // is five weapon item indices, the selected throwable, the active slot and nine
            // attachment indices, each -1 when empty. Item indices are narrowed to short.
            if (!m_HasControl)
            {
                return;
            }

            // Changing primary
            var invweep = Player.localPlayer.m_inventory.GetWeaponSlot(EquipSlots.WeaponSlot01).Slot01.WeaponInSlot;
            short w1A = invweep == null ? (short)-1 : (short)invweep.m_itemIndex;

            invweep = Player.localPlayer.m_inventory.GetWeaponSlot(EquipSlots.WeaponSlot01).Slot02.WeaponInSlot;
            short w1B = invweep == null ? (short)-1 : (short)invweep.m_itemIndex;

            invweep = Player.localPlayer.m_inventory.GetWeaponSlot(EquipSlots.WeaponSlot02).Slot01.WeaponInSlot;
            short w2A = invweep == null ? (short)-1 : (short)invweep.m_itemIndex;

            invweep = Player.localPlayer.m_inventory.GetWeaponSlot(EquipSlots.WeaponSlot02).Slot02.WeaponInSlot;
            short w2B = invweep == null ? (short)-1 : (short)invweep.m_itemIndex;

            invweep = Player.localPlayer.m_inventory.GetWeaponSlot(EquipSlots.WeaponSlot03).Slot01.WeaponInSlot;
            short w3A = invweep == null ? (short)-1 : (short)invweep.m_itemIndex;

            // Changing throwable
            var t = Player.localPlayer.m_inventory.GetGrenadeInSelectedSlot().Pickup;
            short throwable = t == null ? (short)-1 : (short)t.m_itemIndex;

            // Changing active slot
            byte slotFlag = (byte)equipSlot;


            // Attatchments
            short[] attachments = new short[9];
            // Three entries per weapon slot, in scope, muzzle, utility order. Slot 1 fills 0 to 2,
            // slot 2 fills 3 to 5 and slot 3 fills 6 to 8.
            for (int i = 0; i < attachments.Length; i++)
            {
                attachments[i] = -1;
            }

            attachments[0] = Player.localPlayer.m_inventory.WeaponSlot01.ScopeAttatchment ? (short)Player.localPlayer.m_inventory.WeaponSlot01.ScopeAttatchment.m_itemIndex : (short)-1;
            attachments[1] = Player.localPlayer.m_inventory.WeaponSlot01.MuzzleAttatchment ? (short)Player.localPlayer.m_inventory.WeaponSlot01.MuzzleAttatchment.m_itemIndex : (short)-1;
            attachments[2] = Player.localPlayer.m_inventory.WeaponSlot01.UtlityAttatchment ? (short)Player.localPlayer.m_inventory.WeaponSlot01.UtlityAttatchment.m_itemIndex : (short)-1;

            attachments[3] = Player.localPlayer.m_inventory.WeaponSlot02.ScopeAttatchment ? (short)Player.localPlayer.m_inventory.WeaponSlot02.ScopeAttatchment.m_itemIndex : (short)-1;
            attachments[4] = Player.localPlayer.m_inventory.WeaponSlot02.MuzzleAttatchment ? (short)Player.localPlayer.m_inventory.WeaponSlot02.MuzzleAttatchment.m_itemIndex : (short)-1;
            attachments[5] = Player.localPlayer.m_inventory.WeaponSlot02.UtlityAttatchment ? (short)Player.localPlayer.m_inventory.WeaponSlot02.UtlityAttatchment.m_itemIndex : (short)-1;

            attachments[6] = Player.localPlayer.m_inventory.WeaponSlot03.ScopeAttatchment ? (short)Player.localPlayer.m_inventory.WeaponSlot03.ScopeAttatchment.m_itemIndex : (short)-1;
            attachments[7] = Player.localPlayer.m_inventory.WeaponSlot03.MuzzleAttatchment ? (short)Player.localPlayer.m_inventory.WeaponSlot03.MuzzleAttatchment.m_itemIndex : (short)-1;
            attachments[8] = Player.localPlayer.m_inventory.WeaponSlot03.UtlityAttatchment ? (short)Player.localPlayer.m_inventory.WeaponSlot03.UtlityAttatchment.m_itemIndex : (short)-1;

            // Setting his own shit
            switch (equipSlot)
            {
                // Only weapon slots 1 and 2 update the record here, using their first item.
                // ChangeWeapons on the receiving side also covers slot 3 and the throwable.
                case EquipSlots.WeaponSlot01:
                    m_Player.ChangeWeaponType(w1A);
                    break;
                case EquipSlots.WeaponSlot02:
                    m_Player.ChangeWeaponType(w2A);
                    break;
                case EquipSlots.None:
                    break;
                case EquipSlots.WeaponSlot03:
                    break;
                case EquipSlots.ThrowableSlot:
                    break;
                default:
                    break;
            }

            m_NetworkManager.ClientChangedWeapon(w1A, w1B, w2A, w2B, w3A, throwable, slotFlag, attachments);
        }

        /// <summary>
        /// Starts the regeneration that Update runs until health reaches 100.
        /// </summary>
        public void StartRegHealth()
        {
            m_ReggingHealth = true;
        }

        /// <summary>
        /// Copies the record's health into PlayerDeath. The controlled player also sees a healing
        /// display for the gained amount; going from 40 to 65 shows 25.
        /// </summary>
        public void HealthChanged()
        {
            float h = m_Player.Health;

            if (h > m_PlayerDeath.health && m_HasControl)
            {
                m_PlayerDeath.ShowHealing(h - m_PlayerDeath.health);
            }
            m_PlayerDeath.AssignNewHealth(h, false);
        }

        /// <summary>
        /// Plays the heal feedback only for the controlled player, then copies the record's health.
        /// </summary>
        public void WasHealed()
        {
            if (m_HasControl)
            {
                m_Healing.NetworkHealed();
            }
            float h = m_Player.Health;
            m_PlayerDeath.AssignNewHealth(h, false);
        }

        /// <summary>
        /// Applies a health drop taken from the record. The shown damage is the old PlayerDeath
        /// health minus the new one, so going from 80 to 65 gives 15. At 0 or below, a player who
        /// is not down is killed with Kill(false). If that leaves them downed, the record is marked
        /// down and its health is set to 100.
        /// </summary>
        public void WasDamaged(Vector3 dir = default)
        {
            m_ReggingHealth = false;
            float h = m_Player.Health;

            float difference = m_PlayerDeath.health - h;

            // Mathf.Clamp with the value itself as the maximum only raises a negative difference
            // to 0; a rise in health gives 0.
            difference = Mathf.Clamp(difference, 0, difference);

            m_PlayerDeath.AssignNewHealth(h, true);
            m_PlayerDeath.DamagePlayer(difference, dir);

            if (h <= 0f)
            {
                var isDown = m_PlayerDeath.isDown;
                if (!isDown)
                {
                    Debug.LogError("Networkplayer killing player: DownState: " + isDown);
                    m_PlayerDeath.Kill(false);

                    if (m_PlayerDeath.isDown)
                    {
                        m_Player.Down();
                        m_Player.UpdateHealth(100);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces all blessings. ClearBlessings returns how many there were, and visuals are
        /// turned on only when the new set has at least as many, for example 2 old and 3 new. A
        /// slot whose new blessing has the same name as the one it held gets visuals off.
        /// </summary>
        public void ReplaceBlessings(Curse c, Curse c2, Curse c3)
        {
            var count = m_CurseHandler.ClearBlessings(out var bless1, out var bless2, out var bless3);

            var countNew = (c == null ? 0 : 1) + (c2 == null ? 0 : 1) + (c3 == null ? 0 : 1) >= count;

            if (c != null)
            {
                var countForThis = countNew;
                if (countNew && bless1 != null && c.curseName == bless1.curseName)
                {
                    // Weird edge case where it will not stay
                    countForThis = false;
                }

                m_CurseHandler.ApplyCurse(c, countForThis, false, 0);
            }

            if (c2 != null)
            {
                var countForThis = countNew;

                if (countNew && bless2 != null && c2.curseName == bless2.curseName)
                {
                    // Weird edge case where it will not stay
                    countForThis = false;
                }

                m_CurseHandler.ApplyCurse(c2, countForThis, false, 1);
            }

            if (c3 != null)
            {
                var countForThis = countNew;

                if (countNew && bless3 != null && c3.curseName == bless3.curseName)
                {
                    // Weird edge case where it will not stay
                    countForThis = false;
                }

                m_CurseHandler.ApplyCurse(c3, countForThis, false, 2);
            }
        }

        /// <summary>
        /// Forces PlayerDeath to match the given state while keeping its health. Dead-only passes
        /// true first, downed-only passes true second, and neither resets both. Downed and dead
        /// together change nothing.
        /// </summary>
        public void CorrectState(bool downed, bool dead)
        {
            if (downed && !dead)
            {
                m_PlayerDeath.SetAliveState(false, true, m_PlayerDeath.health);
            }
            else if (dead && !downed)
            {
                m_PlayerDeath.SetAliveState(true, false, m_PlayerDeath.health);
            }
            else if (!downed && !dead)
            {
                m_PlayerDeath.SetAliveState(false, false, m_PlayerDeath.health);
            }
        }

        public void AddMiscEffect(PlayerEffectType effectID, float amount, float duration, TABGPlayerClient sender)
        {
            Debug.Log("Remote adding effect: " + effectID.ToString());
            m_PlayerEffects.DoNetworkedMiscEffect(effectID, amount, duration, sender);
        }

        public void AddMiscEffectVector3(PlayerEffectType effectID, Vector3 v3, TABGPlayerClient sender)
        {
            Debug.Log("Remote adding effect: " + effectID.ToString());
            m_PlayerEffects.DoNetworkedMiscEffectVector3(effectID, v3, sender);
        }

        /// <summary>
        /// Tase applies the physics effect with the multiplier if a PhysicsEffects component
        /// exists. Skydiving launches only remote copies along the given vector; the controlled
        /// player returns before the log line.
        /// </summary>
        public void AddEffect(WeaponEffect w, float rangeMultiplier, Vector3 skyDivingVector)
        {
            switch (w)
            {
                case WeaponEffect.Tase:
                    var p = GetComponent<PhysicsEffects>();
                    if (p)
                    {
                        p.Tase(rangeMultiplier);
                    }
                    break;

                case WeaponEffect.Skydiving:
                    if (m_HasControl)
                    {
                        return;
                    }
                    var skydiving = GetComponent<Skydiving>();
                    if (skydiving)
                    {
                        skydiving.enabled = true;
                        skydiving.Launch(skyDivingVector);
                    }
                    break;
            }
            Debug.Log("Adding PLayer Effect: " + w.ToString() + " To PLayer: " + m_Index);
        }

        public void RequestSeat(Seat seat, SeatAction action)
        {
            if (m_HasControl)
            {
                m_NetworkManager.ClientRequestSeat(seat, action);
            }
        }

        /// <summary>
        /// Kill(true) and the loss of control happen before the component is disabled, which stops
        /// Update and LateUpdate.
        /// </summary>
        public void StripForRespawn()
        {
            // Delete player things and disable control
            m_PlayerDeath.Kill(true);
            GetComponent<HasControl>().ChangeControl(false);

            // Disable this class lastly!
            enabled = false;
        }

        /// <summary>
        /// Starts the resurrection at the revived player's hip, with the byte health widened to a
        /// float.
        /// </summary>
        public void StartReviving(TABGPlayerClient revivedPlayer, byte startHealth)
        {
            float adjustedHealth = startHealth;

            var pos = revivedPlayer.PlayerHip;
            m_Resurection.NetworkStartRessing(pos, adjustedHealth);
        }

        public void FinishedReviving(TABGPlayerClient revivedPlayer)
        {
            var revivedPlayerObject = revivedPlayer.PlayerObject;

            m_Resurection.NetworkFinishedRessing(revivedPlayerObject);
        }

        public void HandleTakeDamageEvent()
        {
        }

        /// <summary>
        /// m_inited is set again because OnDamaged clears it when the player dies, which stops
        /// Update and LateUpdate.
        /// </summary>
        public void GetRevived()
        {
            m_PlayerDeath.Ressurect();
            m_inited = true;
        }

        /// <summary>
        /// Downs and then kills the player. On remote copies this component is then destroyed; the
        /// controlled instance keeps it and logs an error.
        /// </summary>
        public void Die()
        {
            if (m_NetworkManager.LocalPlayer.PlayerIndex == m_Player.PlayerIndex)
            {
                Debug.LogError("Local player network die");
            }

            m_PlayerDeath.GetDowned();
            m_PlayerDeath.Kill(true);

            if (!m_HasControl)
            {
                Destroy(this);
            }
        }

        /// <summary>
        /// Allowed only on the controlled instance. The server is told and local death is applied
        /// only if the record is not already dead, so repeated calls do not send again.
        /// </summary>
        public void DieLocal()
        {
            if (!m_HasControl)
            {
                Debug.LogError("Calling DieLocal on remoteplayer, not allowed..");
                return;
            }

            if (!m_Player.IsDead)
            {
                m_NetworkManager.KillLocalPlayer();
                m_PlayerDeath.GetDowned();
                m_PlayerDeath.Kill(true);
            }

            Debug.Log("Calling Die Local!");
        }

        public void ChangeGear(int[] gear)
        {
            m_GearHandler.AttachGear(gear);
        }

        /// <summary>
        /// Passes this player's index and transform as the thrower.
        /// </summary>
        public Pickup ThrowItem(int itemIdentifier, int newIndex, int quantity, Vector3 pos, Vector3 rot, bool sync)
        {
            return m_InteractionHandler.NetworkThrow(itemIdentifier, newIndex, quantity, pos, rot, m_Index, transform, sync);
        }

        public void ThrowChatMessage(Vector3 pos, Vector2 rot, string text, string parrotItemID)
        {
            m_ChatHandler.ThrowNetworkMessage(pos, rot, text, parrotItemID);
        }

        /// <summary>
        /// Receiving side of OnWeaponChanged. The record's weapon type follows the active slot,
        /// then the weapon handler rebuilds the loadout.
        /// </summary>
        public void ChangeWeapons(short w1A, short w1B, short w2A, short w2B, short w3A, short throwable, byte slotFlag, short[] attach)
        {
            // Update the "row" in the database to reflect this change, so when we need to respawn, we can do this pretty easily
            switch ((EquipSlots)slotFlag)
            {
                case EquipSlots.WeaponSlot01:
                    m_Player.ChangeWeaponType(w1A);
                    break;
                case EquipSlots.WeaponSlot02:
                    m_Player.ChangeWeaponType(w2A);
                    break;
                case EquipSlots.WeaponSlot03:
                    m_Player.ChangeWeaponType(w3A);
                    break;
                case EquipSlots.ThrowableSlot:
                    m_Player.ChangeWeaponType(throwable);
                    break;
                case EquipSlots.None:
                    break;
                default:
                    break;
            }

            m_Weaponhandler.NetworkChangeWeapons(w1A, w1B, w2A, w2B, w3A, throwable, slotFlag, attach);
        }

        /// <summary>
        /// Pauses outgoing state packets; OpenNetwork resumes them.
        /// </summary>
        public void HaltNetwork()
        {
            m_SendPackages = false;
        }

        public void OpenNetwork()
        {
            m_SendPackages = true;
        }

        public void StopBeingRevived()
        {
            m_Resurection.NetworkStopBeingRessed();
        }

        public void StopDefuseBomb()
        {
            m_DefuseBombBehaviour.NetworkFinishedDefusing(null);
        }

        public void StartDefuseBomb(Transform bomb, float defuseTime)
        {
            m_DefuseBombBehaviour.NetworkStartDefusing(bomb, defuseTime);
        }

        public void StartBeingRevived(byte health)
        {
            float adjustedHealth = health;

            m_Resurection.NetworkStartBeingRessed(adjustedHealth);
        }

        /// <summary>
        /// Returns null for an index outside the array rather than throwing.
        /// </summary>
        public Rigidbody GetRigidBody(byte rigIndex)
        {
            if (rigIndex < m_Rigidbodies.Length)
            {
                return m_Rigidbodies[rigIndex];
            }

            return null;
        }

        /// <summary>
        /// An index of 255 means no rigidbody and is ignored. After the force is applied,
        /// Standing's forceCapTime is raised to magnitude / 500 seconds, clamped to 4, and never
        /// lowered here. A force of 1000 gives 2 seconds and a force of 3000 gives 4.
        /// </summary>
        public void Addforce(byte rigIndex, Vector3 force, byte forceMode)
        {
            if (rigIndex == 255)
            {
                return;
            }

            m_Rigidbodies[rigIndex].AddForce(force, (ForceMode)forceMode);

            float time = force.magnitude / 500f;

            time = Mathf.Clamp(time, 0, 4f);

            if (m_Standing.forceCapTime < time)
            {
                m_Standing.forceCapTime = time;
            }
        }

        public void NetworkJump()
        {
            m_InputHandler.NetworkJump();
        }

        private bool m_IsInsideCar;

        private Car m_CurrentCar;
        private Seat m_CurrentSeat;

        private bool m_IsDriving;
        private Sitting m_Sitting;

        private bool m_inited;

        /// <summary>
        /// Set by IgnoreRemotePositionForSeconds. While m_IgnorePosition is true,
        /// ApplyRemoteUpdates skips the eased move; it clears the flag once Time.time passes
        /// m_IgnoreTimeStamp.
        /// </summary>
        private bool m_IgnorePosition;
        private Vector3 m_IgnorePos;
        private float m_IgnoreDistance;
        private float m_IgnoreTimeStamp;

        public List<TABGPlayerClient> GetDeadTeamMates()
        {
            return (m_NetworkManager.GetDeadTeamMates());
        }

        public List<Curse> GetcurrentCurses()
        {
            return m_CurseHandler.currentCurses;
        }

        public Curse[] GetCurrentBlessings()
        {
            return m_CurseHandler.currentBlessings;
        }

        /// <summary>
        /// Counts the teammates that are neither downed nor dead.
        /// </summary>
        public int GetVeryAliveTeamMateCount()
        {
            var teamMates = m_NetworkManager.GetTeamMates(false, false);

            if (teamMates.Length == 0)
            {
                return 0;
            }

            int tmc = 0;

            for (int i = 0; i < teamMates.Length; i++)
            {
                TABGPlayerClient teamMate = teamMates[i];

                if (!teamMate.IsDowned && !teamMate.IsDead)
                {
                    // This teammate is very alive
                    tmc++;
                }
            }
            return tmc;
        }

        public void SendSkydivingLand(Vector3 pos)
        {
            m_NetworkManager.ClientSkydivingLand(pos);
        }

        /// <summary>
        /// While skydiving, remote copies ease more slowly and snap only beyond 50 units.
        /// </summary>
        public void StartSkydiving()
        {
            m_IsSkydiving = true;
        }
        public void StopSkydiving()
        {
            m_IsSkydiving = false;
        }

        /// <summary>
        /// Strips control from the character: visual control and input are turned off, then the
        /// Player, PlayerDeath and this component are destroyed. Unity carries out these destroys
        /// after the current update loop.
        /// </summary>
        public void LoseControl()
        {
            Debug.Log("Losing control of local player");

            m_ControlObject.ChangeVisualControl(false);
            m_ControlObject.ChangeControl(false);

            var player = GetComponent<Player>();

            if (player)
            {
                Destroy(player);
            }

            if (m_PlayerDeath)
            {
                Destroy(m_PlayerDeath);
            }

            Destroy(this);
        }
        /// <summary>
        /// Makes this player's camera the active view, turns visual control on and enables the FMOD
        /// listener found on m_Camera.
        /// </summary>
        public void StartSpectating()
        {
            EnableCamera();
            ChangeSpectatingControl(true);
            m_IsSpectatingThis = true;

            var studioListener = m_Camera.GetComponent<FMODUnity.StudioListener>();

            if (studioListener)
            {
                Debug.Log("Starting to spectate: " + name + " Enabling Studiolistener: ", studioListener);
                studioListener.enabled = true;
            }
            else
            {
                Debug.Log("Could not find listener on: " + name, this);
            }
        }

        /// <summary>
        /// Here the listener is looked up anywhere under this object, not only on m_Camera.
        /// </summary>
        public void StopSpectating()
        {
            m_IsSpectatingThis = false;

            DisableCamera(); ChangeSpectatingControl(false);

            var studioListener = GetComponentInChildren<FMODUnity.StudioListener>();

            if (studioListener)
            {
                studioListener.enabled = false;
            }
        }

        /// <summary>
        /// Logs and stops if InitReferences did not find the camera. If a SoltanixStreaming object
        /// exists in the scene, it is given the camera transform.
        /// </summary>
        private void EnableCamera()
        {
            if (m_Camera == null)
            {
                Debug.LogError("Trying to enable camera on player: " + m_Player.PlayerName + " But camera object is null?");
                return;
            }
            m_Camera.gameObject.SetActive(true);
            m_Camera.GetComponent<Camera>().enabled = true;

            var mbc = GameObject.FindObjectOfType<SoltanixStreaming>();

            if (mbc != null)
            {
                mbc.SetNewCamera(m_Camera.transform);
            }
        }

        public void DisableCamera()
        {
            if (m_Camera == null)
            {
                return;
            }
            m_Camera.gameObject.SetActive(false);
            m_Camera.GetComponent<Camera>().enabled = false;
        }

        private void ChangeSpectatingControl(bool control)
        {
            m_ControlObject.ChangeVisualControl(control);
        }

        /// <summary>
        /// Tests PlayerState as flags. Each set flag switches its effect on, and nothing here
        /// switches either one off.
        /// </summary>
        public void UpdatePlayerState()
        {
            if ((m_Player.PlayerState & TABGPlayerState.Buff) == TABGPlayerState.Buff)
            {
                var g = GetComponent<Gains>();
                g.GetRipt();
            }

            if ((m_Player.PlayerState & TABGPlayerState.Transcended) == TABGPlayerState.Transcended)
            {
                m_InteractionHandler.hasTranscended = true;
            }
        }

        public void GetRiptDawg()
        {
            m_NetworkManager.RipShitUp();
        }

        public void TranscendBro()
        {
            m_NetworkManager.TranscendToGod();
        }

        /// <summary>
        /// Damage callback registered on PlayerDeath in GetControl. It sends the current health to
        /// the server, except that a downed player at 0 or below reports 1: h = 0 while downed
        /// sends 1, and h = 0 while standing sends 0. If health is gone and the player is not
        /// already down, Kill(false) either kills them or downs them. A kill stops Update by
        /// clearing m_inited; a down marks the record and shows a message.
        /// </summary>
        private void OnDamaged(Vector3 dir, ForceWrapper forceWrap, byte specificAttacker = 255, bool dontReturnToSender = false)
        {
            float h = m_PlayerDeath.health;
            // If we are down, we want to get a slither of health damage, because otherwise the event wouldn't get triggered. We could also change the event happening, but meh
            // this might lead to wrong UI states so lets see if its gonna be problematic..
            float reallyDoubleCheckTheHealth = h <= 0f ? (m_PlayerDeath.isDown ? 1f : h) : h;

            m_NetworkManager.DamageEntity(m_Index, reallyDoubleCheckTheHealth, dir, forceWrap, specificAttacker, dontReturnToSender);

            m_ReggingHealth = false;

            if (h <= 0f)
            {
                if (!m_PlayerDeath.isDown)
                {
                    m_PlayerDeath.Kill(false);

                    if (m_PlayerDeath.dead)
                    {
                        m_inited = false;
                    }
                    else if (m_PlayerDeath.isDown)
                    {
                        m_Player.Down();
                        if (m_HasControl)
                        {
                            // 255 means no specific attacker, so the local player is told they
                            // downed themselves.
                            if (specificAttacker != 255)
                            {
                                var player = m_NetworkManager.GetPlayer(specificAttacker);

                                m_NetworkManager.ShowDownEvent("YOU WERE DOWNED BY " + player.PlayerName);
                            }
                            else
                            {
                                m_NetworkManager.ShowDownEvent("YOU DOWNED: YOURSELF!");
                            }
                        }
                        else
                        {
                            m_NetworkManager.ShowDownEvent("YOU DOWNED: " + m_Player.PlayerName);
                        }
                    }
                }
            }
        }

        private void OnSimulatedDamaged(Vector3 dir, ForceWrapper wrapper, byte specificAttacker, bool dontReturnToSender)
        {
            float h = m_PlayerDeath.health;
        }

        /// <summary>
        /// Suspends position easing for time seconds; time 2 at Time.time 10 ignores until 12.
        /// Rotation, aim and the LateUpdate snap still run.
        /// </summary>
        public void IgnoreRemotePositionForSeconds(Vector3 pos, float distance, float time)
        {
            m_IgnorePosition = true;
            m_IgnorePos = pos;
            m_IgnoreDistance = distance;
            m_IgnoreTimeStamp = Time.time + time;
        }
    }
}
