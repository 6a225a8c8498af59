using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Turntable for outfit previews. Static calls reach the single instance set in Awake and either
/// dress a character or swap it for a custom prefab. The object turns at 120 degrees per second
/// times speedFactor. Unscaled time keeps it turning while the game is paused. SpawnCustomPrefab
/// changes speedFactor and only Reset sets it back to 1, so a later Dress keeps the custom speed.
/// </summary>
public class DripCamera : MonoBehaviour
{
	private void Awake()
	{
		DripCamera.instance = this;
	}

	private void Update()
	{
		base.transform.Rotate(Vector3.up * 120f * Time.unscaledDeltaTime * this.speedFactor);
	}

	public static void Dress(int[] gearData)
	{
		DripCamera.instance.DressInternal(gearData);
	}

	public static void Dress(Gear[] gear)
	{
		DripCamera.instance.DressInternal(gear);
	}

	public static void Dress(Gear gear)
	{
		DripCamera.instance.DressInternal(gear);
	}

	public void DressInternal(int[] gearData)
	{
		// Every Dress path destroys any custom prefab, shows the character again and strips its
		// gear before attaching new gear.
		if (this.spawnedCustomObject != null)
		{
			UnityEngine.Object.Destroy(this.spawnedCustomObject);
		}
		this.dripPlayer.gameObject.SetActive(true);
		this.dripPlayer.RemoveAllGear();
		// A null array leaves the character with no gear at all.
		if (gearData != null)
		{
			int dripLayer = this.dripPlayer.gameObject.layer;
			this.dripPlayer.AttachGear(gearData).ToList<Gear>().ForEach(delegate(Gear g)
			{
				// Attached gear is moved onto the character's layer so it renders with the
				// character.
				g.gameObject.SetLayerRecursively(dripLayer, -1, false);
			});
		}
	}

	public void DressInternal(Gear gear)
	{
		if (this.spawnedCustomObject != null)
		{
			UnityEngine.Object.Destroy(this.spawnedCustomObject);
		}
		this.dripPlayer.gameObject.SetActive(true);
		this.dripPlayer.RemoveAllGear();
		int dripLayer = this.dripPlayer.gameObject.layer;
		this.dripPlayer.AttachGear(gear, false).ToList<Gear>().ForEach(delegate(Gear g)
		{
			g.gameObject.SetLayerRecursively(dripLayer, -1, false);
		});
	}

	public void DressInternal(Gear[] gear)
	{
		if (this.spawnedCustomObject != null)
		{
			UnityEngine.Object.Destroy(this.spawnedCustomObject);
		}
		this.dripPlayer.gameObject.SetActive(true);
		this.dripPlayer.RemoveAllGear();
		int dripLayer = this.dripPlayer.gameObject.layer;
		for (int i = 0; i < gear.Length; i++)
		{
			this.dripPlayer.AttachGear(gear[i], false).ToList<Gear>().ForEach(delegate(Gear g)
			{
				g.gameObject.SetLayerRecursively(dripLayer, -1, false);
			});
		}
	}

	public static void Reset()
	{
		// Reads the equipped outfit from PlayFab title data, dresses the character in it and
		// restores normal speed.
		int[] dripIds = PlayFabManager.ConvertFromDripString(PlayFabManager.GetPlayerTitleData(PlayfabKeys.EQUIPED_DRIP_KEY));
		DripCamera.Dress(dripIds);
		DripCamera.instance.speedFactor = 1f;
	}

	public static GameObject SpawnCustomPrefab(GameObject moneyCoinsPreviewPrefab, float speed = 1f)
	{
		DripCamera.instance.speedFactor = speed;
		return DripCamera.instance.SpawnCustomPrefabInternal(moneyCoinsPreviewPrefab);
	}

	public GameObject SpawnCustomPrefabInternal(GameObject moneyCoinsPreviewPrefab)
	{
		if (this.spawnedCustomObject != null)
		{
			UnityEngine.Object.Destroy(this.spawnedCustomObject);
		}
		// The character is hidden and the prefab is placed where it stood, on the same layer, so
		// it takes the character's place in view.
		this.dripPlayer.gameObject.SetActive(false);
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(moneyCoinsPreviewPrefab);
		gameObject.transform.position = this.dripPlayer.transform.position;
		this.spawnedCustomObject = gameObject;
		this.spawnedCustomObject.SetLayerRecursively(this.dripPlayer.gameObject.layer, -1, false);
		return this.spawnedCustomObject;
	}

	public CharacterGearHandler dripPlayer;

	private float speedFactor = 1f;

	private static DripCamera instance;

	private GameObject spawnedCustomObject;
}
