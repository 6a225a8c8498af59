/*
 * One shared PlayerActions object holds every input action of the player, each a PlayerAction
 * whose IsPressed is true while a bound key is held or after true is written to it. The m_ actions
 * have one default key each, the four Move actions have two each, and the rest have none, so those
 * report only written state. GetCurrentBinds turns an action's bindings into prompt text.
 */
using UnityEngine;

namespace TABGInput
{
    /// <summary>
    /// The player's input actions. The m_ actions read the bound keys and mouse buttons; the
    /// actions without the prefix are written each frame by HaxInput from them, with edges.
    /// </summary>
    public class PlayerActions
    {
        /// <summary>
        /// Created once when the class loads. Code such as Sitting reads Interact.WasPressed from
        /// this same object, so replacing it changes what every reader sees.
        /// </summary>
        public static PlayerActions Instance = new PlayerActions();

        /// <summary>
        /// Starts as mouse and keyboard, and nothing in this class changes it.
        /// </summary>
        public MonoInputType InputType = MonoInputType.MouseAndKeyboard;

        /// <summary>
        /// WasPressed and WasReleased are never derived from the key here, so on these actions they
        /// stay false unless something writes them.
        /// </summary>
        public PlayerAction m_Fire = new PlayerAction(KeyCode.Mouse0);
        public PlayerAction m_AimDownSight = new PlayerAction(KeyCode.Mouse1);
        public PlayerAction m_NextFiringMode = new PlayerAction(KeyCode.V);
        public PlayerAction m_Sprint = new PlayerAction(KeyCode.LeftShift);
        public PlayerAction m_Jump = new PlayerAction(KeyCode.Space);
        public PlayerAction m_Crouch = new PlayerAction(KeyCode.LeftControl);
        public PlayerAction m_Prone = new PlayerAction(KeyCode.Z);
        public PlayerAction m_Gangsta = new PlayerAction(KeyCode.F);
        public PlayerAction m_Interact = new PlayerAction(KeyCode.E);
        public PlayerAction m_Reload = new PlayerAction(KeyCode.R);
        public PlayerAction m_Holster = new PlayerAction(KeyCode.X);
        public PlayerAction m_OpenMap = new PlayerAction(KeyCode.M);
        /// <summary>
        /// Mouse2 is the middle mouse button.
        /// </summary>
        public PlayerAction m_PlaceMarker = new PlayerAction(KeyCode.Mouse2);
        public PlayerAction m_PrimarySlot = new PlayerAction(KeyCode.Alpha1);
        public PlayerAction m_SecondarySlot = new PlayerAction(KeyCode.Alpha2);
        public PlayerAction m_ThirdSlot = new PlayerAction(KeyCode.Alpha3);
        public PlayerAction m_GrenadeSlot = new PlayerAction(KeyCode.G);
        public PlayerAction m_ToggleDualWield = new PlayerAction(KeyCode.Y);
        public PlayerAction m_Inventory = new PlayerAction(KeyCode.Tab);
        public PlayerAction m_Catchphrase = new PlayerAction(KeyCode.C);
        public PlayerAction m_BandageHeal = new PlayerAction(KeyCode.Alpha4);
        public PlayerAction m_MedkitHeal = new PlayerAction(KeyCode.Alpha5);

        /// <summary>
        /// Either key counts: with W released and UpArrow held, IsPressed is true and Value is 1.
        /// </summary>
        public PlayerAction MoveUp = new PlayerAction(KeyCode.W, KeyCode.UpArrow);
        public PlayerAction MoveDown = new PlayerAction(KeyCode.S, KeyCode.DownArrow);
        public PlayerAction MoveLeft = new PlayerAction(KeyCode.A, KeyCode.LeftArrow);
        public PlayerAction MoveRight = new PlayerAction(KeyCode.D, KeyCode.RightArrow);

        /// <summary>
        /// No bindings, so the key loop is skipped and IsPressed returns only the last value
        /// written to it.
        /// </summary>
        public PlayerAction Fire = new PlayerAction();
        public PlayerAction AimDownSight = new PlayerAction();
        public PlayerAction NextFiringMode = new PlayerAction();
        public PlayerAction Sprint = new PlayerAction();
        public PlayerAction Jump = new PlayerAction();
        public PlayerAction Crouch = new PlayerAction();
        public PlayerAction Prone = new PlayerAction();
        public PlayerAction Gangsta = new PlayerAction();
        public PlayerAction Interact = new PlayerAction();
        public PlayerAction Reload = new PlayerAction();
        public PlayerAction Holster = new PlayerAction();
        public PlayerAction OpenMap = new PlayerAction();
        public PlayerAction PlaceMarker = new PlayerAction();
        public PlayerAction PrimarySlot = new PlayerAction();
        public PlayerAction SecondarySlot = new PlayerAction();
        public PlayerAction ThirdSlot = new PlayerAction();
        public PlayerAction GrenadeSlot = new PlayerAction();
        public PlayerAction ToggleDualWield = new PlayerAction();
        public PlayerAction Inventory = new PlayerAction();
        public PlayerAction Catchphrase = new PlayerAction();
        public PlayerAction BandageHeal = new PlayerAction();
        public PlayerAction MedkitHeal = new PlayerAction();

        /// <summary>
        /// The keys bound to the action, as shown in prompts, such as "E".
        /// </summary>
        public static string GetCurrentBinds(PlayerAction action)
        {
            // Each KeyCode prints by its enum name, so MoveUp gives "W / UpArrow", m_Fire gives
            // "Mouse0", and an action with no bindings gives an empty string.
            return string.Join(" / ", action.Bindings);
        }
    }
}
