/*
 * Base for one boss action; a phase starts it and waits while isActive stays true.
 */
using UnityEngine;

public abstract class BossControllerAction : MonoBehaviour
{
	public bool isActive;

	public abstract void StartAction();

	public abstract void EndAction();
}
