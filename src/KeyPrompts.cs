using TMPro;
using UnityEngine;

// Token: 0x020004FF RID: 1279
public class KeyPrompts : MonoBehaviour
{
	// Token: 0x060024D4 RID: 9428 RVA: 0x000ADBD8 File Offset: 0x000ABDD8
	private void Start()
	{
		if (Player.localPlayer)
		{
			this.sitting = Player.localPlayer.GetComponent<Sitting>();
		}
		this.m_playerActions = TABGInput.PlayerActions.Instance;
	}

	// Token: 0x060024D5 RID: 9429 RVA: 0x000ADBF4 File Offset: 0x000ABDF4
	private void Update()
	{
		// Cleared every frame; the seated prompt takes priority over the interaction prompt.
		this.text.text = "";
		if (Player.localPlayer)
		{
			// sitting is cached from the local player and fetched again when the local player changes.
			if (this.sitting == null || this.sitting.gameObject != Player.localPlayer.gameObject)
			{
				this.sitting = Player.localPlayer.GetComponent<Sitting>();
			}
			if (this.sitting.isSeated)
			{
				this.text.text = string.Format("PRESS [ {0} ] TO GET OUT", TABGInput.PlayerActions.GetCurrentBinds(this.m_playerActions.m_Interact));
				return;
			}
			if (!string.IsNullOrEmpty(Player.localPlayer.m_interactionHandler.m_promptText))
			{
				this.text.text = Player.localPlayer.m_interactionHandler.m_promptText;
			}
		}
	}

	// Token: 0x04002576 RID: 9590
	public TextMeshProUGUI text;

	// Token: 0x04002577 RID: 9591
	private Sitting sitting;

	// Token: 0x04002578 RID: 9592
	private TABGInput.PlayerActions m_playerActions;
}
