/*
 * Keeps the map's water height in static state. Awake publishes this instance and its waterHeight,
 * and OnDestroy restores the 109 default and clears the instance. GetCurrentWaterHeight(pos)
 * samples the Crest ocean surface when an OceanRenderer exists and overRideOceanWater is off, and
 * falls back to the stored height if sampling fails.
 */
using Crest;
using UnityEngine;

public class MapSettings : MonoBehaviour
{
	internal static void ResetWaterHeight()
	{
		// Reads instance, so it throws when no MapSettings is awake.
		MapSettings.currentWaterHeight = MapSettings.instance.defaultWaterHeight;
	}

	public static float GetCurrentWaterHeight()
	{
		return MapSettings.currentWaterHeight;
	}

	public static float GetCurrentWaterHeight(Vector3 pos)
	{
		// instance is read only after OceanRenderer.Instance is found to be non-null.
		if (OceanRenderer.Instance != null && !MapSettings.instance.overRideOceanWater)
		{
			if (MapSettings._sampleHeightHelper == null)
			{
				MapSettings._sampleHeightHelper = new SampleHeightHelper();
			}
			float result = 0f;
			MapSettings._sampleHeightHelper.Init(pos, 0.025f);
			if (MapSettings._sampleHeightHelper.Sample(ref result))
			{
				return result;
			}
		}
		return MapSettings.GetCurrentWaterHeight();
	}

	private void Awake()
	{
		MapSettings.instance = this;
		MapSettings.currentWaterHeight = this.waterHeight;
		MapSettings._sampleHeightHelper = new SampleHeightHelper();
	}

	private void OnDestroy()
	{
		MapSettings.currentWaterHeight = this.defaultWaterHeight;
		MapSettings.instance = null;
	}

	public static MapSettings instance;

	public float waterHeight = 109f;

	private float defaultWaterHeight = 109f;

	public bool overRideOceanWater;

	private static SampleHeightHelper _sampleHeightHelper;

	public Sprite mapSprite;

	public static float currentWaterHeight = 109f;
}
