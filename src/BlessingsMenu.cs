/*
 * Runs the altar menu for the local player. It has a main page plus pages to pick a new blessing,
 * choose the slot it replaces, cleanse a curse or revive a teammate, each paid in souls. Open
 * shows the root child, enables the buttons by soul count, and rolls three random blessings only
 * if the last roll was used. Picking a blessing takes two clicks: the first, on the blessings
 * page, remembers it and shows the current blessings. The second, on the slots page, sends the
 * summon request with the slot index. Every request goes through NetworkPlayer, and the menu then
 * closes.
 */
using Landfall.Network;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BlessingsMenu : MonoBehaviour
{
	public enum CurrentState
    {
		menu,
		blessing,
		slots,
		cleanse,
		revive
    }

    /// <summary>
    /// Static, so it is shared by every instance; Open sets it and Close clears it.
    /// </summary>
    public static bool IsOpen;
    [SerializeField]
    private Transform m_CleansingGrid;
    public CurrentState currentState;
    public GameObject menuObject;
    public GameObject blessingsObject;
    public GameObject slotsObject;
    public GameObject reviveObject;
    public GameObject cleanseObject;
    public BlessingStatsHover blessingStatsHover;
    private AltarReviveHandler m_Handler;
    private NetworkPlayer m_NetworkPlayer;
    private CurseDatabase m_CurseDatabase;
    public Curse[] randomRolledBlessings;
    public Color commonColor;
    public Color rareColor;
    public Color epicColor;
    public Color legendaryColor;
    [SerializeField]
    private Button m_BlessButton;
    [SerializeField]
    private Button m_CleanseButton;
    [SerializeField]
    private Button m_ReviveButton;
    private Curse lastClickedBlessing;

    private bool m_ShallRollNewBlessings = true;
    public GameObject gridObject;
    public GameObject slotsGrid;
    private const int COST_OF_BLESSING = 1;
    private const int COST_OF_CLEANSE = 3;
    private const int COST_OF_RESSURECT = 1;

    internal void StartHover(Curse myBlessing, GameObject clickedButton)
    {
        blessingStatsHover.gameObject.SetActive(true);
        blessingStatsHover.transform.position = clickedButton.transform.position;
        blessingStatsHover.ShowStats(myBlessing);
    }

    internal void EndHover()
    {
        blessingStatsHover.gameObject.SetActive(false);
    }

    private void Start()
	{
		m_NetworkPlayer = GetComponentInParent<NetworkPlayer>();
		// Double negation: the menu is closed and set up only when the root's Player is the local
		// player.
		if (!(base.transform.root.GetComponent<Player>() != Player.localPlayer))
		{
			Close();
			Init();
		}
	}

	private void Init()
	{
		m_CurseDatabase = CurseDatabase.Instance;
		cleanseObject.GetComponent<CleansingMenuUI>().Init(m_NetworkPlayer, this);
		reviveObject.GetComponent<RessurcetPlayerMenuUI>().Init(m_NetworkPlayer, this);
	}

	private void Update()
	{
	}

	public void ClickBlessing(Curse blessing, int clickedBlessingIndex)
    {
		if (currentState == CurrentState.blessing)
		{
			GoToSlots();
		}
		else if (currentState == CurrentState.slots)
		{
			ClickedBlessing(clickedBlessingIndex);
			Close();
		}
		// Set after the branch, so on the second click ClickedBlessing still sends the blessing
		// chosen on the first click, with the slot's index.
		lastClickedBlessing = blessing;

	}

	public void GoToMenu()
	{
		GoToObject(menuObject);
	}

	public void GoToBlessings()
	{
		currentState = CurrentState.blessing;
		GoToObject(blessingsObject);
		PopulateBlessings(randomRolledBlessings, gridObject);
	}

	public void GoToSlots()
	{
		currentState = CurrentState.slots;
		GoToObject(slotsObject);
		PopulateBlessings(m_NetworkPlayer.GetCurrentBlessings(), slotsGrid);
	}

	public void GoToCleanse()
	{
		currentState = CurrentState.cleanse;
		GoToObject(cleanseObject);
	}

	public void GoToRevive()
	{
		currentState = CurrentState.revive;
		GoToObject(reviveObject);
	}

	public void Close()
	{
		BlessingsMenu.IsOpen = false;
		base.transform.GetChild(0).gameObject.SetActive(value: false);
	}

	public void Open(AltarReviveHandler handler)
	{
		m_Handler = handler;
		BlessingsMenu.IsOpen = true;
		GoToMenu();
		base.transform.GetChild(0).gameObject.SetActive(value: true);
		// GoToMenu does not set the state, so Open sets it here.
		currentState = CurrentState.menu;
		CheckCosts();
        // New blessings are rolled only after a summon, so closing the menu without buying keeps
        // the same three offers.
        if (m_ShallRollNewBlessings)
        {
			RollNewBlessings();
        }
	}

    private void RollNewBlessings()
    {
		m_ShallRollNewBlessings = false;
		int num = 3;
		randomRolledBlessings = new Curse[num];
		for (int i = 0; i < num; i++)
		{
			Curse blessing = m_CurseDatabase.GetRandomBlessing().curse;
			randomRolledBlessings[i] = blessing;
		}
	}

    private void CheckCosts()
    {
		// The thresholds match the costs sent with the requests: 3 souls to cleanse, 1 to bless or
		// revive.
		int countOfSoulsInInventory = Player.localPlayer.m_inventory.GetCountOfSoulsInInventory();
		m_CleanseButton.interactable = countOfSoulsInInventory >= 3;
		m_BlessButton.interactable = countOfSoulsInInventory >= 1;
		m_ReviveButton.interactable = countOfSoulsInInventory >= 1;
	}

	private void PopulateBlessings(Curse[] blessings, GameObject gridTarget)
	{
		// Loops over the grid's children and indexes the array by child, so the array needs at
		// least as many entries as the grid has children.
		for (int i = 0; i < gridTarget.transform.childCount; i++)
		{
			// A null entry leaves that card showing whatever it showed before.
			if (!(blessings[i] == null))
			{
				// Any rarity other than Rare, Epic or Legendary is shown as Common.
				string text = "Common";
				Color color = commonColor;
				if (blessings[i].rarity == Curse.Rarity.Rare)
				{
					text = "Rare";
					color = rareColor;
				}
				if (blessings[i].rarity == Curse.Rarity.Epic)
				{
					text = "Epic";
					color = epicColor;
				}
				if (blessings[i].rarity == Curse.Rarity.Legendary)
				{
					text = "Legendary";
					color = legendaryColor;
				}
				gridTarget.transform.GetChild(i).GetComponent<Image>().color = color;
				// The card's background grid uses the rarity colour at an alpha of 0.025.
				gridTarget.transform.GetChild(i).Find("Ball/BGRID").GetComponent<Image>().color = new Color(color.r, color.g, color.b, 0.025f);
				gridTarget.transform.GetChild(i).Find("Rarity").GetComponent<TextMeshProUGUI>()
					.text = text;
				gridTarget.transform.GetChild(i).Find("Rarity").GetComponent<TextMeshProUGUI>()
					.color = color;
				gridTarget.transform.GetChild(i).Find("BlessingName").GetComponent<TextMeshProUGUI>()
					.text = blessings[i].curseName;
				gridTarget.transform.GetChild(i).Find("BlessingName").GetComponent<TextMeshProUGUI>()
					.color = color;
				gridTarget.transform.GetChild(i).GetComponent<BlessingButton>().myBlessing = blessings[i];
			}
		}
	}

	private void ClickedBlessing(int clickedBlessingIndex)
	{
		m_NetworkPlayer.ClientRequestSummonBlessing(clickedBlessingIndex, lastClickedBlessing, 1);
        m_ShallRollNewBlessings = true;
        Close();
	}

	public void ClickedTeamMate(TABGPlayerClient player)
	{
		m_NetworkPlayer.ClientRequestRespawnTeamMate(player, 1);
		Close();
	}

    public void ClickedCleanse(Curse curseToCleanse)
    {
		m_NetworkPlayer.ClientRequestCleanseCurse(curseToCleanse, 3);
		Close();
    }

	private void GoToObject(GameObject menu)
    {
		// Ends the hover so that its tooltip does not stay on the next page.
		EndHover();
		menuObject.SetActive(false);
		slotsObject.SetActive(false);
		reviveObject.SetActive(false);
		blessingsObject.SetActive(false);
		cleanseObject.SetActive(false);
		menu.SetActive(true);
	}
}
