/*
 * Shows one battle pass level cell: Init turns the reached outline on or off, writes the "LVL n"
 * label and sets the XP bar fill to the given progress fraction.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BattlepassLevelUI : MonoBehaviour
{
    public GameObject unlockedOutline;
    public TextMeshProUGUI m_lvlText;
	public Image xpBarProgressFilImage;



	public void Init(int level, float progress, bool reached)
	{
		unlockedOutline.SetActive(reached);
		SetLevelText(level);

		xpBarProgressFilImage.fillAmount = progress;
	}

	public void SetLevelText(int lvl)
	{
		m_lvlText.text = "LVL " + lvl;
	}
}
