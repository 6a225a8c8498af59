using UnityEngine;
using UnityEngine.Events;

// Token: 0x0200064D RID: 1613
public class InteractableEvent : Interactable
{
	// Token: 0x06002DAD RID: 11693 RVA: 0x000E4D57 File Offset: 0x000E2F57
	public void Start()
	{
		// promt must contain a {0} slot for the interact binding; the prompt is built once, so
		// rebinding afterwards leaves it stale.
		this.PromptText = string.Format(this.promt, TABGInput.PlayerActions.GetCurrentBinds(TABGInput.PlayerActions.Instance.m_Interact));
	}

	// Token: 0x06002DAE RID: 11694 RVA: 0x000E4D83 File Offset: 0x000E2F83
	public override void Interact()
	{
		// With oneUse false every call goes through; with it true only the first call does.
		if (!this.hasBeenUsed || !this.oneUse)
		{
			this.hasBeenUsed = true;
			base.Interact();
		}
	}

	// Token: 0x06002DAF RID: 11695 RVA: 0x000E4DA8 File Offset: 0x000E2FA8
	public override void LookAt()
	{
		base.LookAt();
	}

	// Token: 0x06002DB0 RID: 11696 RVA: 0x000E4DB0 File Offset: 0x000E2FB0
	public override void LookAtEnter()
	{
		base.LookAtEnter();
	}

	// Token: 0x06002DB1 RID: 11697 RVA: 0x000E4DB8 File Offset: 0x000E2FB8
	public override void LookAtExit()
	{
		base.LookAtExit();
	}

	// Token: 0x04002E75 RID: 11893
	public string promt;

	// Token: 0x04002E76 RID: 11894
	public bool oneUse = true;

	// Token: 0x04002E77 RID: 11895
	private bool hasBeenUsed;
}
