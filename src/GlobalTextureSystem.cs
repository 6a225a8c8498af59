using System.IO;
using UnityEngine;

/// <summary>
/// Top-down capture of the world for baking global textures. The world is WorldSizeX by WorldSizeY
/// units centred on this object; the world camera looks straight down over all of it and sees down
/// to the chosen clip plane. Baked textures are written as PNG files under the project's data path.
/// </summary>
public class GlobalTextureSystem : MonoBehaviour
{
	public enum WorldClipPlane
	{
		TerrainBottom,
		WaterLevel
	}

	public int WorldSizeX = 2048;

	public int WorldSizeY = 2048;

	public LayerMask TerrainMask;

	public float cameraHeight = 1000f;

	public float terrainBottomHeight;

	private string folderPath = "5 Textures/GlobalTextures";

	private Camera worldCamera;

	private void Awake()
	{
		GlobalTextureSystemComponent[] components = GetComponents<GlobalTextureSystemComponent>();
		for (int i = 0; i < components.Length; i++)
		{
			components[i].SetGPUData();
		}
	}

	public Camera GetWorldCamera(WorldClipPlane clipPlane)
	{
		DisposeWorldCamera();
		worldCamera = new GameObject("WorldCamera").AddComponent<Camera>();
		worldCamera.enabled = false;
		worldCamera.orthographic = true;
		worldCamera.orthographicSize = WorldSizeY / 2f;
		worldCamera.clearFlags = CameraClearFlags.Color;
		worldCamera.backgroundColor = Color.clear;
		worldCamera.transform.position = new Vector3(transform.position.x, cameraHeight, transform.position.z);
		worldCamera.transform.rotation = Quaternion.LookRotation(Vector3.down, Vector3.forward);
		float bottom = clipPlane == WorldClipPlane.WaterLevel ? MapSettings.currentWaterHeight : terrainBottomHeight;
		worldCamera.farClipPlane = cameraHeight - bottom;
		return worldCamera;
	}

	public void DisposeWorldCamera()
	{
		if (worldCamera)
		{
			worldCamera.targetTexture = null;
			DestroyImmediate(worldCamera.gameObject);
			worldCamera = null;
		}
	}

	public void EncodeRTasPNG(RenderTexture RT, TextureFormat textureFormat, string fileName)
	{
		Texture2D tempTex = new Texture2D(RT.width, RT.height, textureFormat, true);
		RenderTexture.active = RT;
		tempTex.ReadPixels(new Rect(0, 0, RT.width, RT.height), 0, 0);
		tempTex.Apply();
		RenderTexture.active = null;
		byte[] data = tempTex.EncodeToPNG();
		string path = Application.dataPath + "/" + folderPath;
		Directory.CreateDirectory(path);
		File.WriteAllBytes(path + "/" + fileName, data);
		DestroyImmediate(tempTex);
		RT.Release();
	}
}
