/*
 * An Interactable that switches its own component off in Awake, so its per-frame callbacks stay
 * off until something enables it.
 */
using UnityEngine;

public class Door : Interactable
{
	private void Awake()
	{
		base.enabled = false;
	}

	public AnimationCurve openCurve;

	public AnimationCurve closeCurve;

	private bool isOpen;

	private bool isAnimating;

	private Transform hinge;

	private bool goingForward;
}
