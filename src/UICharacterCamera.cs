using UnityEngine;

/// <summary>
/// The local player's inventory preview camera. It renders with a replacement shader and turns to
/// face its parent from a level angle.
/// </summary>
public class UICharacterCamera : MonoBehaviour
{
	public void Initialize()
	{
		// Only an initialized camera runs LateUpdate, and the latest one becomes Instance.
		this.isLocal = true;
		this.m_camera = base.GetComponent<Camera>();
		UICharacterCamera.Instance = this;
		this.m_camera.SetReplacementShader(this.replacementShader, "RenderType");
	}

	public void CameraOn()
	{
		this.m_camera.enabled = true;
	}

	public void CameraOff()
	{
		this.m_camera.enabled = false;
	}

	private void LateUpdate()
	{
		if (!this.isLocal)
		{
			return;
		}
		// Asks InventoryUI to set up the preview again on every frame until the camera has a
		// target texture.
		if (Player.localPlayer && this.m_camera.targetTexture == null)
		{
			InventoryUI.SetNewPlayer(Player.localPlayer);
		}
		// Adding the local height cancels the vertical offset. A camera at parent plus (0, 2, -3)
		// looks along (0, 0, 3), straight ahead at the parent's height.
		base.transform.rotation = Quaternion.LookRotation(base.transform.parent.position - base.transform.position + new Vector3(0f, base.transform.localPosition.y, 0f), Vector3.up);
	}

	private Light directionalLight;

	public Camera m_camera;

	public Shader replacementShader;

	public static UICharacterCamera Instance;

	private bool isLocal;
}
