using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Passes UI pointer enter and exit on to UnityEvents set in the Inspector, and does nothing if an
/// event is unassigned.
/// </summary>
public class FeaturedSetVisual : MonoBehaviour
{
	public void OnMouseEnterUI()
	{
		UnityEvent onMouseEnterEvent = this.OnMouseEnterEvent;
		if (onMouseEnterEvent == null)
		{
			return;
		}
		onMouseEnterEvent.Invoke();
	}

	public void OnMouseExitUI()
	{
		UnityEvent onMouseExitEvent = this.OnMouseExitEvent;
		if (onMouseExitEvent == null)
		{
			return;
		}
		onMouseExitEvent.Invoke();
	}

	public UnityEvent OnMouseEnterEvent;

	public UnityEvent OnMouseExitEvent;
}
