/*
 * Drives a test TABGPlayerClient from local input. On Awake it creates the player as the static
 * LocalPlayer, binds it to the scene's NetworkPlayer, and caches the hip and look transforms and
 * the InputHandler. Each frame a counter advances by deltaTime. When the counter passes
 * m_SendRate, it is reset with random jitter, and the current movement direction, flags, position
 * and rotation are written into LocalPlayer.
 */
using Landfall.TABG;
using UnityEngine;
using UnityEngine.Events;

namespace Landfall.Network
{
    public class SimulateMovementController : MonoBehaviour
    {
        private readonly int MSG_PER_SECOND = 10;
        private float m_SendRate;
        private float m_Counter;

        private Transform m_Hip;
        private Transform m_Yrot;
        private Transform m_Xrot;

        private InputHandler m_InputHandler;

        private Vector3 m_Offset = new Vector3(5,0,5);


        /// <summary>
        /// Reference to the player we are simulating
        /// </summary>
        public static TABGPlayerClient LocalPlayer { get; private set; }

        #region Unity Loops
        /// <summary>
        /// m_SendRate is the number of seconds between updates. InitReferences needs a Hip,
        /// MouseYLook and RotateByMouseInput among this object's children and an InputHandler on
        /// it; otherwise the .transform lookups throw.
        /// </summary>
        private void Awake()
        {
            // Setup
            m_SendRate = 1.0f/ MSG_PER_SECOND;

            // Create a fake player
            LocalPlayer = new TABGPlayerClient("Testing", 0, 0, false, 0);

            // Set the player object
            LocalPlayer.UpdateObject(FindObjectOfType<NetworkPlayer>().gameObject);

            // Get the references out ready to send
            InitReferences();
        }

        private void InitReferences()
        {
            m_Hip = transform.GetComponentInChildren<Hip>().transform;
            m_Yrot = transform.GetComponentInChildren<global::TABG.MouseYLook>().transform;
            m_Xrot = transform.GetComponentInChildren<global::TABG.RotateByMouseInput>().transform;
            m_InputHandler = GetComponent<InputHandler>();
        }

        // Update is called once per frame
        private void Update()
        {
            TickSendCounter();
        }
        #endregion

        #region Network

        /// <summary>
        /// Fire the server ticks up
        /// </summary>
        private void TickSendCounter()
        {
            // Update the counter
            m_Counter += Time.deltaTime;

            // Check if we are elapsed
            if (m_Counter >= m_SendRate)
            {
                // Reset the counter
                ResetCounter();

                // Send the updates to the server
                SendUpdates();
            }
        }

        /// <summary>
        /// Reset the send counter with a random offset
        /// </summary>
        private void ResetCounter()
        {
            // The counter restarts at a random value between 0 and minus twice m_SendRate, so the
            // next send comes after one to three intervals. With m_SendRate at 0.1 s, that is
            // between 0.1 and 0.3 s.
            m_Counter = 0;
            m_Counter -= Random.Range(0, m_SendRate * 2);
        }

        /// <summary>
        /// The components we are informing the client about
        /// </summary>
        private void SendUpdates()
        {
            // Movement direction
            var moveDir = m_InputHandler.inputMovementDirection;

            // OrientationFlags
            byte flags = 0;

            // Set base on if in that movement context
            if (m_InputHandler.isWalkingForward)
            {
                // Bits 0 to 4 stand for walking forward, walking backward, strafing, sprinting and
                // crouching, in that order, and several can be set at once.
                flags = flags.SetBit(0);
                Debug.Log("isWalkingForward");
            }

            if (m_InputHandler.isWalkingBackward)
            {
                flags = flags.SetBit(1);
                Debug.Log("isWalkingBackward");
            }

            if (m_InputHandler.isStrafing)
            {
                flags = flags.SetBit(2);
                Debug.Log("isStrafing");
            }

            if (m_InputHandler.isSpringting)
            {
                flags = flags.SetBit(3);
                Debug.Log("isSpringting");
            }

            if (m_InputHandler.isCrouching)
            {
                flags = flags.SetBit(4);
                Debug.Log("isCrouching");
            }

            // Update local player so we can send it off
            LocalPlayer.UpdateMovementDirection(moveDir);
            LocalPlayer.UpdateMovementType(flags);
            // The position is the hip plus the fixed m_Offset of (5, 0, 5). The rotation pairs the
            // x angle of the MouseYLook transform with the y angle of the RotateByMouseInput
            // transform.
            LocalPlayer.UpdatePosition(m_Hip.position+m_Offset);
            LocalPlayer.UpdateRotation(new Vector2(m_Yrot.localRotation.eulerAngles.x, m_Xrot.localRotation.eulerAngles.y));
        }

        #endregion
    }
}
