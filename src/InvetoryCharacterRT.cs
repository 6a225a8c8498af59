using UnityEngine;
using UnityEngine.UI;

// Token: 0x02000497 RID: 1175
public class InvetoryCharacterRT : MonoBehaviour
{
	// Token: 0x060022DB RID: 8923 RVA: 0x00099765 File Offset: 0x00097965
	private void Start()
	{
		// A local player must exist by Start; Setup dereferences it without checking.
		this.Setup(Player.localPlayer);
	}

	// Token: 0x060022DC RID: 8924 RVA: 0x00099774 File Offset: 0x00097974
	internal void Setup(Player player)
	{
		this.rawImage = base.GetComponent<RawImage>();
		Camera component = player.GetComponentInChildren<UICharacterCamera>().GetComponent<Camera>();
		// The texture is twice the pixel size of the rect so the character looks sharp, e.g. a
		// 200x300 rect renders to 400x600 with a 24-bit depth buffer.
		Rect rect = RectTransformUtility.PixelAdjustRect(base.GetComponent<RectTransform>(), base.GetComponentInParent<Canvas>());
		RenderTexture targetTexture = new RenderTexture((int)rect.width * 2, (int)rect.height * 2, 24);
		Debug.Log(rect.width);
		Debug.Log(rect.height);
		// Setup creates a new RenderTexture on each call and nothing here releases it.
		component.targetTexture = targetTexture;
		this.rawImage.texture = targetTexture;
		this.rawImage.enabled = true;
	}

	// Token: 0x040024CA RID: 9418
	private RawImage rawImage;
}
