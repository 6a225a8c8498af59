// Stand-in for the Unity engine's UI system (UnityEngine.EventSystems): the data that travels with a
// UI event (BaseEventData, PointerEventData) and the result of a UI raycast.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        private readonly EventSystem m_eventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_eventSystem = eventSystem;
        }

        public GameObject selectedObject
        {
            get { return m_eventSystem == null ? null : m_eventSystem.currentSelectedGameObject; }
            set
            {
                if (m_eventSystem != null)
                {
                    m_eventSystem.SetSelectedGameObject(value);
                }
            }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }

        public Vector2 delta { get; set; }

        public InputButton button { get; set; }

        public int clickCount { get; set; }

        public GameObject pointerEnter { get; set; }

        public GameObject pointerPress { get; set; }

        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance;
        public Vector3 worldPosition;
        public Vector3 worldNormal;
        public Vector2 screenPosition;

        /// <summary>
        /// Checks only the object, while Unity's isValid also requires the raycaster module that
        /// produced the hit to be set.
        /// </summary>
        public bool isValid
        {
            get { return gameObject != null; }
        }
    }
}
