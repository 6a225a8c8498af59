/*
 * Tab header that reports clicks to its TABS owner by index and sets its selection image's alpha
 * from its state each frame.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;

namespace Landfall.TABG.UI
{
	public class TabButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
	{
		public Image selectionImage;
		public bool selected = false;
		bool hovered = false;

		/// <summary>
		/// Assigned at runtime by TABS.Start, so not serialized.
		/// </summary>
		[System.NonSerialized]
		public TABS tabs;

		[System.NonSerialized]
		public int index;

		public void OnPointerClick(PointerEventData eventData)
		{
			tabs.SelectButton(index);
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			hovered = true;
		}
		public void OnPointerExit(PointerEventData eventData)
		{
			hovered = false;
		}


		void LateUpdate()
		{
			float alpha = 0;
			alpha = hovered ? .4f : alpha;
			// Selected wins over hovered: alpha 0.65 when selected, 0.4 when only hovered,
			// otherwise 0.
			alpha = selected ? .65f : alpha;

			Color col = selectionImage.color;
			col.a = alpha;
			selectionImage.color = col;
		}

		public void UnSelect()
		{
			selected = false;
		}
		public void Select()
		{
			selected = true;
		}
	}
}
