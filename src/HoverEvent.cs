using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Invokes enterEvent when the pointer enters this UI element and exitEvent when it leaves.
/// </summary>
public class HoverEvent : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public UnityEvent enterEvent = new UnityEvent();

    public UnityEvent exitEvent = new UnityEvent();

    public void OnPointerEnter(PointerEventData eventData)
    {
        enterEvent.Invoke();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        exitEvent.Invoke();
    }
}
