// Stand-in for the Unity engine's UI system (UnityEngine.EventSystems): EventSystem, which holds the
// selected object. No input module runs here; the start delivers pointer events itself.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_eventSystems = new List<EventSystem>();

        [System.NonSerialized]
        private GameObject m_currentSelected;

        public static EventSystem current
        {
            get { return s_eventSystems.Count > 0 ? s_eventSystems[0] : null; }
            set
            {
                int index = s_eventSystems.IndexOf(value);
                if (index >= 0)
                {
                    s_eventSystems.RemoveAt(index);
                    s_eventSystems.Insert(0, value);
                }
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_currentSelected; }
        }

        /// <summary>No select or deselect handlers run here, so no selection is ever in progress.</summary>
        public bool alreadySelecting
        {
            get { return false; }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            m_currentSelected = selected;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_eventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            s_eventSystems.Remove(this);
            base.OnDisable();
        }
    }
}
