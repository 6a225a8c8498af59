using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Base of everything used with the interact key. InteractionHandler finds it on colliders near
/// the player's view, shows GetPrompt while it is looked at, and calls Interact on a key press.
/// </summary>
public class Interactable : MonoBehaviour
{
	public string PromptText { get; protected set; }

	public bool canInteract = true;

	public UnityEvent onInteract;

	public virtual void Awake()
	{
		InteractionHandler.RegisterInteractable(this);
	}

	private void OnDestroy()
	{
		InteractionHandler.UnregisterInteractable(this);
	}

	public virtual void Interact()
	{
		onInteract.Invoke();
	}

	public virtual string GetPrompt()
	{
		return PromptText;
	}

	public virtual void LookAt()
	{
	}

	public virtual void LookAtEnter()
	{
	}

	public virtual void LookAtExit()
	{
	}
}
