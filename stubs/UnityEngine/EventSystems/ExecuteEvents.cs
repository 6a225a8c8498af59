// Stand-in for the Unity engine's UI system (UnityEngine.EventSystems): ExecuteEvents, which calls an
// event's handler on every active and enabled component of the target that implements it.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        /// <summary>
        /// Only six event functions exist in this stub; the engine's ExecuteEvents also has others,
        /// such as beginDragHandler, scrollHandler and submitHandler, and methods such as
        /// ExecuteHierarchy and GetEventHandler, which are absent here.
        /// </summary>
        private static readonly EventFunction<IPointerEnterHandler> s_pointerEnterHandler = (handler, eventData) => handler.OnPointerEnter(ValidateEventData<PointerEventData>(eventData));
        private static readonly EventFunction<IPointerExitHandler> s_pointerExitHandler = (handler, eventData) => handler.OnPointerExit(ValidateEventData<PointerEventData>(eventData));
        private static readonly EventFunction<IPointerDownHandler> s_pointerDownHandler = (handler, eventData) => handler.OnPointerDown(ValidateEventData<PointerEventData>(eventData));
        private static readonly EventFunction<IPointerUpHandler> s_pointerUpHandler = (handler, eventData) => handler.OnPointerUp(ValidateEventData<PointerEventData>(eventData));
        private static readonly EventFunction<IPointerClickHandler> s_pointerClickHandler = (handler, eventData) => handler.OnPointerClick(ValidateEventData<PointerEventData>(eventData));
        private static readonly EventFunction<IDragHandler> s_dragHandler = (handler, eventData) => handler.OnDrag(ValidateEventData<PointerEventData>(eventData));

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler
        {
            get { return s_pointerEnterHandler; }
        }

        public static EventFunction<IPointerExitHandler> pointerExitHandler
        {
            get { return s_pointerExitHandler; }
        }

        public static EventFunction<IPointerDownHandler> pointerDownHandler
        {
            get { return s_pointerDownHandler; }
        }

        public static EventFunction<IPointerUpHandler> pointerUpHandler
        {
            get { return s_pointerUpHandler; }
        }

        public static EventFunction<IPointerClickHandler> pointerClickHandler
        {
            get { return s_pointerClickHandler; }
        }

        public static EventFunction<IDragHandler> dragHandler
        {
            get { return s_dragHandler; }
        }

        private static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            T result = data as T;
            if (result == null)
            {
                throw new ArgumentException(String.Format("Invalid type: {0} passed to event expecting {1}", data == null ? "null" : data.GetType().ToString(), typeof(T)));
            }
            return result;
        }

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = GetEventList<T>(target);
            foreach (T handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        private static List<T> GetEventList<T>(GameObject target) where T : IEventSystemHandler
        {
            List<T> handlers = new List<T>();
            if (target == null || !target.activeInHierarchy)
            {
                return handlers;
            }
            foreach (Component component in target.GetComponents<Component>())
            {
                if (component is T && ShouldSendToComponent(component))
                {
                    handlers.Add((T)(object)component);
                }
            }
            return handlers;
        }

        private static bool ShouldSendToComponent(Component component)
        {
            Behaviour behaviour = component as Behaviour;
            return behaviour == null || behaviour.isActiveAndEnabled;
        }
    }
}
