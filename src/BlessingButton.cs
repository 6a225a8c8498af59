using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// One cell of the altar menu grids. A click picks its blessing by the cell's place in the grid;
/// hovering shows the blessing's stats.
/// </summary>
public class BlessingButton : MonoBehaviour, IPointerClickHandler, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler
{
	public Curse myBlessing;

	private BlessingsMenu menu;

	private void Start()
	{
		menu = GetComponentInParent<BlessingsMenu>();
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		menu.ClickBlessing(myBlessing, transform.GetSiblingIndex());
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (myBlessing)
		{
			menu.StartHover(myBlessing, gameObject);
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		menu.EndHover();
	}
}
