/*
 * Color swatch button for the drip menu. Setup tints it and stores its index. Hovering shows the
 * selection image, and clicking passes the index to the first DripMenu found in the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Landfall.TABG.UI.MainMenu;

namespace Landfall.TABG.UI
{
	public class DripColorButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
	{
		public Image selectionImage;
		/// <summary>
		/// Stays -1 until Setup runs, so a click before Setup reports -1.
		/// </summary>
		int index = -1;
		public void OnPointerClick(PointerEventData eventData)
		{
			FindObjectOfType<DripMenu>().ColorSelected(index);
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			selectionImage.enabled = true;
		}

		public GameObject Setup(Color color, int index)
		{
			Color.RGBToHSV(color, out float h, out float s, out float v);

			// Brightens the color before showing it. For example, value 0.5 becomes 0.5 × 1.35 +
			// 0.05 = 0.725, and saturation is scaled by 1.15.
			s *= 1.15f;
			v = (v * 1.35f) + 0.05f;
			color = Color.HSVToRGB(h, s, v);

			GetComponent<Image>().color = color;

			this.index = index;
			gameObject.SetActive(true);
			return gameObject;
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			selectionImage.enabled = false;
		}
	}
}
