using UnityEngine;

namespace TABGInput
{
    /// <summary>
    /// One input action. With bindings it reads as pressed while any bound key or mouse button is
    /// held; without bindings it holds whatever state is written to it.
    /// </summary>
    public class PlayerAction
    {
        public KeyCode[] Bindings;

        private bool m_IsPressed;

        public PlayerAction(params KeyCode[] bindings)
        {
            Bindings = bindings;
        }

        public bool IsPressed
        {
            get
            {
                for (int i = 0; i < Bindings.Length; i++)
                {
                    if (Input.GetKey(Bindings[i]))
                    {
                        return true;
                    }
                }
                return m_IsPressed;
            }
            set
            {
                m_IsPressed = value;
            }
        }

        public bool WasPressed { get; set; }

        public bool WasReleased { get; set; }

        public float Value
        {
            get
            {
                return IsPressed ? 1f : 0f;
            }
        }
    }
}
