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
		// The previous texture is released only when the camera that renders into it is gone or is
		// this camera; a previous player's live camera keeps its own.
		if (this.renderTexture != null && (this.renderCamera == null || this.renderCamera == component))
		{
			this.renderTexture.Release();
			UnityEngine.Object.Destroy(this.renderTexture);
		}
		RenderTexture targetTexture = new RenderTexture((int)rect.width * 2, (int)rect.height * 2, 24);
		this.renderTexture = targetTexture;
		this.renderCamera = component;
		Debug.Log(rect.width);
		Debug.Log(rect.height);
		// Setup creates a new RenderTexture on each call and releases the previous one unless a
		// previous player's camera still uses it.
		component.targetTexture = targetTexture;
		this.rawImage.texture = targetTexture;
		this.rawImage.enabled = true;
	}

	private void OnDestroy()
	{
		if (this.renderTexture != null)
		{
			this.renderTexture.Release();
			UnityEngine.Object.Destroy(this.renderTexture);
			this.renderTexture = null;
		}
	}

	// Token: 0x040024CA RID: 9418
	private RawImage rawImage;

	private RenderTexture renderTexture;

	private Camera renderCamera;
}
