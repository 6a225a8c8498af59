using FMODUnity;
using UnityEngine;

// Token: 0x0200043E RID: 1086
public class InterfaceSoundHandler : MonoBehaviour
{
	// Token: 0x0600214C RID: 8524 RVA: 0x0008DB1B File Offset: 0x0008BD1B
	public void PlayDisconnectSound()
	{
		// Each method plays its event once at this object's position with volume and pitch 1; the
		// sound field named in the call must be set to a valid FMOD event for it to play.
		RuntimeManager.PlayOneShot(this.disconnectSound, base.transform.position, 1f, 1f, "", 0f, false);
	}

	// Token: 0x0600214D RID: 8525 RVA: 0x0008DB4D File Offset: 0x0008BD4D
	public void PlayYourMarkerSound()
	{
		RuntimeManager.PlayOneShot(this.youPlacedMarkerSound, base.transform.position, 1f, 1f, "", 0f, false);
	}

	// Token: 0x0600214E RID: 8526 RVA: 0x0008DB7F File Offset: 0x0008BD7F
	public void PlayOtherMarkerSound()
	{
		RuntimeManager.PlayOneShot(this.otherPlacedMarkerSound, base.transform.position, 1f, 1f, "", 0f, false);
	}

	// Token: 0x0600214F RID: 8527 RVA: 0x0008DBB1 File Offset: 0x0008BDB1
	public void PlayRemoveMarkerSound()
	{
		RuntimeManager.PlayOneShot(this.removeMarkerSound, base.transform.position, 1f, 1f, "", 0f, false);
	}

	// Token: 0x06002150 RID: 8528 RVA: 0x0008DBE3 File Offset: 0x0008BDE3
	public void PlayTeamMateDownSound()
	{
		RuntimeManager.PlayOneShot(this.teamMateDownedSound, base.transform.position, 1f, 1f, "", 0f, false);
	}

	// Token: 0x06002151 RID: 8529 RVA: 0x0008DC15 File Offset: 0x0008BE15
	public void PlayTeamMateRevivedSound()
	{
		RuntimeManager.PlayOneShot(this.teamMateRevivedSound, base.transform.position, 1f, 1f, "", 0f, false);
	}

	// Token: 0x06002152 RID: 8530 RVA: 0x0008DC47 File Offset: 0x0008BE47
	public void PlayYouLoseSound()
	{
		RuntimeManager.PlayOneShot(this.youLoseSound, base.transform.position, 1f, 1f, "", 0f, false);
	}

	// Token: 0x06002153 RID: 8531 RVA: 0x0008DC79 File Offset: 0x0008BE79
	public void PlayYouWinSound()
	{
		RuntimeManager.PlayOneShot(this.youWinSound, base.transform.position, 1f, 1f, "", 0f, false);
	}

	// Token: 0x06002154 RID: 8532 RVA: 0x0008DCAB File Offset: 0x0008BEAB
	public void PlayInventoryDropSound()
	{
		RuntimeManager.PlayOneShot(this.inventoryDropSound, base.transform.position, 1f, 1f, "", 0f, false);
	}

	// Token: 0x06002155 RID: 8533 RVA: 0x0008DCDD File Offset: 0x0008BEDD
	public void PlayEquipArmorSound()
	{
		RuntimeManager.PlayOneShot(this.equipArmorSound, base.transform.position, 1f, 1f, "", 0f, false);
	}

	// Token: 0x06002156 RID: 8534 RVA: 0x0008DD0F File Offset: 0x0008BF0F
	public void PlayEquipAttachmentSound()
	{
		RuntimeManager.PlayOneShot(this.equipAttachmentSound, base.transform.position, 1f, 1f, "", 0f, false);
	}

	// Token: 0x06002157 RID: 8535 RVA: 0x0008DD41 File Offset: 0x0008BF41
	public void PlayEquipWeaponSound()
	{
		RuntimeManager.PlayOneShot(this.equipWeaponSound, base.transform.position, 1f, 1f, "", 0f, false);
	}

	// Token: 0x06002158 RID: 8536 RVA: 0x0008DD73 File Offset: 0x0008BF73
	public void PlayInventoryPickUpSound()
	{
		RuntimeManager.PlayOneShot(this.inventoryPickUpSound, base.transform.position, 1f, 1f, "", 0f, false);
	}

	// Token: 0x06002159 RID: 8537 RVA: 0x0008DDA5 File Offset: 0x0008BFA5
	public void PlayInventoryPutDownSound()
	{
		RuntimeManager.PlayOneShot(this.inventoryPutDownSound, base.transform.position, 1f, 1f, "", 0f, false);
	}

	// Token: 0x0600215A RID: 8538 RVA: 0x0008DDD7 File Offset: 0x0008BFD7
	public void PlayJoinMatchSound()
	{
		RuntimeManager.PlayOneShot(this.joinMatchSound, base.transform.position, 1f, 1f, "", 0f, false);
	}

	// Token: 0x0600215B RID: 8539 RVA: 0x0008DE09 File Offset: 0x0008C009
	public void PlayMenuBlipSound()
	{
		RuntimeManager.PlayOneShot(this.menuBlipSound, base.transform.position, 1f, 1f, "", 0f, false);
	}

	// Token: 0x0600215C RID: 8540 RVA: 0x0008DE3B File Offset: 0x0008C03B
	public void PlayMenuBloopSound()
	{
		RuntimeManager.PlayOneShot(this.menuBloopSound, base.transform.position, 1f, 1f, "", 0f, false);
	}

	// Token: 0x0600215D RID: 8541 RVA: 0x0008DE6D File Offset: 0x0008C06D
	public void PlayReloadUISound()
	{
		RuntimeManager.PlayOneShot(this.reloadUISound, base.transform.position, 1f, 1f, "", 0f, false);
	}

	// Token: 0x0400236F RID: 9071
	[EventRef]
	public string disconnectSound;

	// Token: 0x04002370 RID: 9072
	[EventRef]
	public string youPlacedMarkerSound;

	// Token: 0x04002371 RID: 9073
	[EventRef]
	public string otherPlacedMarkerSound;

	// Token: 0x04002372 RID: 9074
	[EventRef]
	public string removeMarkerSound;

	// Token: 0x04002373 RID: 9075
	[EventRef]
	public string teamMateDownedSound;

	// Token: 0x04002374 RID: 9076
	[EventRef]
	public string teamMateRevivedSound;

	// Token: 0x04002375 RID: 9077
	[EventRef]
	public string youLoseSound;

	// Token: 0x04002376 RID: 9078
	[EventRef]
	public string youWinSound;

	// Token: 0x04002377 RID: 9079
	[EventRef]
	public string inventoryDropSound;

	// Token: 0x04002378 RID: 9080
	[EventRef]
	public string equipArmorSound;

	// Token: 0x04002379 RID: 9081
	[EventRef]
	public string equipAttachmentSound;

	// Token: 0x0400237A RID: 9082
	[EventRef]
	public string equipWeaponSound;

	// Token: 0x0400237B RID: 9083
	[EventRef]
	public string inventoryPickUpSound;

	// Token: 0x0400237C RID: 9084
	[EventRef]
	public string inventoryPutDownSound;

	// Token: 0x0400237D RID: 9085
	[EventRef]
	public string joinMatchSound;

	// Token: 0x0400237E RID: 9086
	[EventRef]
	public string menuBlipSound;

	// Token: 0x0400237F RID: 9087
	[EventRef]
	public string menuBloopSound;

	// Token: 0x04002380 RID: 9088
	[EventRef]
	public string reloadUISound;
}
