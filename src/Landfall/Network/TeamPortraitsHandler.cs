/*
 * Builds portraits for one team's players under this object's first child and keeps each
 * portrait's health bar, downed state and death graphic in step with those players every frame.
 * Init works only in network matches: it hooks OnTeamMatesUpdated to both team events and calls it
 * once. That call picks the team, copies its players into m_TeamMates and rebuilds the portraits.
 * hpBars, names and deadGraphics share their indexes with m_TeamMates.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Landfall.Network
{
    public class TeamPortraitsHandler : MonoBehaviour
    {
        private PhotonServerHandler m_NetworkManager;
        private TABGPlayerClient[] m_TeamMates;
        private HealthBarHandler[] hpBars;
        private TextMeshProUGUI[] names;
        private GameObject[] deadGraphics;
        public GameObject portraitPrefab;
        public Color[] colors;
        private int currentPlayerCount;
        /// <summary>
        /// Static, so it is shared by every instance; it is set on each Init in a network match.
        /// </summary>
        static TABGColourDatabase m_ColourDatabase;
        public bool m_ShowFriendly;

        // Start is called before the first frame update
        void Start()
        {
            Init();
        }
        public void Init()
        {
            if (PhotonServerConnector.IsNetworkMatch)
            {
                m_ColourDatabase = TABGColourDatabase.Instance;
                m_NetworkManager = PhotonServerHandler.instance;
                if (!m_NetworkManager)
                {
                    return;
                }
                m_NetworkManager.AddOnTeamsUpdatedAction(OnTeamMatesUpdated);
                m_NetworkManager.AddOnTeamMatesChangedAction(OnTeamMatesUpdated);
                OnTeamMatesUpdated();
            }
        }
        public bool friends = true;
        void OnTeamMatesUpdated()
        {
            // The local player's own group, chosen when m_ShowFriendly is set, overrides team 0 or
            // 1 chosen by friends.
            var newValue = m_NetworkManager.GetPlayersInTeam(friends ? (byte)0: (byte)1);
            if (m_ShowFriendly)
            {
                newValue = m_NetworkManager.GetPlayersInTeam(m_NetworkManager.LocalPlayer.GroupIndex);
            }
            // When the team is not found, the previous portraits and players are kept.
            if(newValue == null)
            {
                return;
            }
            m_TeamMates = newValue.PlayersInTeam.ToArray();
            currentPlayerCount = m_TeamMates.Length;
            SetUpPortraits();
        }
        // Update is called once per frame
        void Update()
        {
            if (!PhotonServerConnector.IsNetworkMatch)
            {
                return;
            }
            if (m_TeamMates == null)
            {
                return;
            }
            if(currentPlayerCount != m_TeamMates.Length)
            {
                currentPlayerCount = m_TeamMates.Length;
                SetUpPortraits();
            }
            if(hpBars == null)
            {
                return;
            }
            for (int i = 0; i < hpBars.Length; i++)
            {
                // hpBars was sized from currentPlayerCount at rebuild time, so index i matches
                // m_TeamMates[i].
                hpBars[i].hpToDistplay = m_TeamMates[i].Health;
                hpBars[i].displayDowned = m_TeamMates[i].IsDowned;
                // Portraits built without a "Death" child leave a null entry here, so only health
                // and downed state are updated.
                if (deadGraphics[i] == null)
                {
                    continue;
                }
                if (deadGraphics[i].activeSelf != m_TeamMates[i].IsDead)
                {
                    deadGraphics[i].SetActive(m_TeamMates[i].IsDead);
                }
            }
        }
        /// <summary>
        /// Children are gathered before any are destroyed. Destroy takes effect at the end of the
        /// frame, so the old portraits still sit beside the new ones until then.
        /// </summary>
        void SetUpPortraits()
        {
            var childs = transform.GetChild(0).childCount;
            Transform[] children = new Transform[childs];
            for (int i = 0; i < childs; i++)
            {
                children[i] = transform.GetChild(0).GetChild(i);
            }
            for (int i = 0; i < children.Length; i++)
            {
                Destroy(children[i].gameObject);
            }
            hpBars = new HealthBarHandler[currentPlayerCount];
            names = new TextMeshProUGUI[currentPlayerCount];
            deadGraphics = new GameObject[currentPlayerCount];
            for (int i = 0; i < currentPlayerCount; i++)
            {
                GameObject portrait = Instantiate(portraitPrefab);
                portrait.transform.SetParent(transform.GetChild(0), false);
                hpBars[i] = portrait.GetComponentInChildren<HealthBarHandler>();
                hpBars[i].specificHP = true;
                names[i] = portrait.GetComponentInChildren<TextMeshProUGUI>();
                names[i].text = m_TeamMates[i].PlayerName;
                // The team index is checked against the length of colors, but the colour itself
                // comes from the colour database by the player's ColourIndex.
                if (colors.Length > m_TeamMates[i].PlayerTeamIndex)
                {
                    names[i].color = m_ColourDatabase.GetColourByIndex(m_TeamMates[i].ColourIndex);
                }
                portrait.transform.localScale = Vector3.one;
                // The death graphic is searched for by name at any depth under the portrait.
                var deathGFX = TransformExtension.FindChildRecursively(portrait.transform, "Death");
                if (!deathGFX)
                {
                    continue;
                }
                deadGraphics[i] = deathGFX.gameObject;
            }
        }
    }
}
