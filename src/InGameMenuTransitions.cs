using Landfall.Network;
using UnityEngine;

// Token: 0x020004ED RID: 1261
public class InGameMenuTransitions : MonoBehaviour
{
	// Token: 0x0600248E RID: 9358 RVA: 0x0009E2EA File Offset: 0x0009C4EA
	private void Start()
	{
		this.transitions = base.GetComponent<MenuTransitions>();
	}

	// Token: 0x0600248F RID: 9359 RVA: 0x0009E2FC File Offset: 0x0009C4FC
	private void Update()
	{
		// Inventory toggling is blocked while the chat or minimap is open so typed keys don't open
		// it.
		if (TABGInput.PlayerActions.Instance.Inventory.WasPressed && !TABGChat.inChat && !MapHandler.isMiniMap)
		{
			InventoryUI.ToggleInventoryState();
		}
		// randomEsc lets SetEscape feed one Escape press through the same path; it is cleared only
		// after the minimap check, so a queued press waits until the minimap closes.
		if (Input.GetKeyDown(KeyCode.Escape) || this.randomEsc)
		{
			if (MapHandler.isMiniMap)
			{
				return;
			}
			this.randomEsc = false;
			if (MenuState.CurrentMenuState == MenuState.TABGMenuState.Game)
			{
				// Game, Options and ResultScreen all lead to the escape menu; only from Escape
				// itself does a press go on to the main menu.
				this.transitions.GoToEscape();
				return;
			}
			if (MenuState.CurrentMenuState == MenuState.TABGMenuState.Options)
			{
				this.transitions.GoToEscape();
				return;
			}
			if (MenuState.CurrentMenuState == MenuState.TABGMenuState.ResultScreen)
			{
				this.transitions.GoToEscape();
				return;
			}
			if (MenuState.CurrentMenuState == MenuState.TABGMenuState.Escape)
			{
				Debug.Log("Escape!");
				this.transitions.GoToMain();
			}
		}
	}

	// Token: 0x06002490 RID: 9360 RVA: 0x0009E3A6 File Offset: 0x0009C5A6
	public void SetEscape()
	{
		this.randomEsc = true;
	}

	// Token: 0x04002517 RID: 9495
	private MenuTransitions transitions;

	// Token: 0x04002518 RID: 9496
	private bool randomEsc;
}
