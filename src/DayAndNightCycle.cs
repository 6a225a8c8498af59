/*
 * Advances a normalized time of day and blends lighting, exposure, ambient colour, sky, sun and
 * water materials and DeepSky haze between the keyframes around it. Update moves the time,
 * CheckTwoClosestFrames picks two keyframes and a blend factor, and InterpolateKeyframes writes
 * the blended values. The static instance lets other components swap the keyframe array at
 * runtime.
 */
using System;
using DeepSky.Haze;
using Landfall.Network;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class DayAndNightCycle : MonoBehaviour
{
	private void Awake()
	{
		DayAndNightCycle.instance = this;
		// Reading profile gives this volume its own profile instance, so exposure changes stay off
		// the shared asset; OnDestroy destroys that instance.
		this.m_postProfile = this.postVolume.profile;
		this.m_colorGradingSettings = this.m_postProfile.GetSetting<ColorGrading>();
	}

	private void OnDestroy()
	{
		UnityEngine.Object.Destroy(this.m_postProfile);
	}

	private void Start()
	{
		// In a network match the start time isn't randomized here; it keeps its serialized value
		// until SyncTimeOfDay sets it.
		if (!PhotonServerConnector.IsNetworkMatch)
		{
			this.SetStartingTime();
		}
	}

	private void SetStartingTime()
	{
		if (!this.ignoreRandom)
		{
			this.timeOfDay = UnityEngine.Random.Range(0f, 1f);
		}
		this.SyncTimeOfDay(this.timeOfDay);
	}

	public void SyncTimeOfDay(float timeToSet)
	{
		this.timeOfDay = timeToSet;
	}

	private void Update()
	{
		// dayLenght is the cycle length in seconds of unscaled time, so timeScale doesn't slow it;
		// at 2500 the value grows by 0.0004 per second. Past 1 it resets to 0, dropping the
		// overshoot.
		this.timeOfDay += Time.unscaledDeltaTime * (1f / this.dayLenght);
		if (this.timeOfDay > 1f)
		{
			this.timeOfDay = 0f;
		}
		this.CheckTwoClosestFrames();
		RenderSettings.fog = this.useFog;
	}

	/// <summary>
	/// d1 is the latest keyframe at or before the current time, and d2 is the earliest one after
	/// d1, so timeFrames may be in any order. Some keyframe must sit at or below every reachable
	/// time, such as one at 0, or d1 is never found.
	/// </summary>
	private void CheckTwoClosestFrames()
	{
		DayAndNightCycle.TimeOfDay timeOfDay = null;
		DayAndNightCycle.TimeOfDay timeOfDay2 = null;
		for (int i = 0; i < this.timeFrames.Length; i++)
		{
			if (this.timeOfDay >= this.timeFrames[i].time)
			{
				if (timeOfDay != null)
				{
					if (this.timeFrames[i].time > timeOfDay.time)
					{
						timeOfDay = this.timeFrames[i];
					}
				}
				else
				{
					timeOfDay = this.timeFrames[i];
				}
			}
		}
		for (int j = 0; j < this.timeFrames.Length; j++)
		{
			if (this.timeFrames[j].time > timeOfDay.time)
			{
				if (timeOfDay2 != null)
				{
					if (this.timeFrames[j].time < timeOfDay2.time)
					{
						timeOfDay2 = this.timeFrames[j];
					}
				}
				else
				{
					timeOfDay2 = this.timeFrames[j];
				}
			}
		}
		// After the last keyframe d2 falls back to d1, and the zero span becomes 1; with last key
		// 0.8 and time 0.9, t is 0.1 over identical values.
		if (timeOfDay2 == null)
		{
			timeOfDay2 = timeOfDay;
		}
		float num = Mathf.Abs(timeOfDay.time - timeOfDay2.time);
		if (num == 0f)
		{
			num = 1f;
		}
		// Example: keys at 0.5 and 0.8 with time 0.6 give span 0.3 and t = 0.1 / 0.3 ≈ 0.33.
		float t = (this.timeOfDay - timeOfDay.time) / num;
		this.InterpolateKeyframes(timeOfDay, timeOfDay2, t);
	}

	private void InterpolateKeyframes(DayAndNightCycle.TimeOfDay d1, DayAndNightCycle.TimeOfDay d2, float t)
	{
		if (BossFightHandler.IN_BOSS_FIGHT)
		{
			this.m_colorGradingSettings.postExposure.value = 1.2f;
		}
		else
		{
			this.m_colorGradingSettings.postExposure.value = Mathf.Lerp(d1.exposure, d2.exposure, t);
		}
		this.light.intensity = Mathf.Lerp(d1.lightStr, d2.lightStr, t);
		this.light.color = this.LerpColor(d1.sunColor, d2.sunColor, t);
		// One blended ambience colour feeds all three ambient bands, scaled 0.9, 0.8 and 0.7 from
		// sky down to ground.
		RenderSettings.ambientSkyColor = this.LerpColor(d1.ambienceColor, d2.ambienceColor, t) * 0.9f;
		RenderSettings.ambientEquatorColor = this.LerpColor(d1.ambienceColor, d2.ambienceColor, t) * 0.8f;
		RenderSettings.ambientGroundColor = this.LerpColor(d1.ambienceColor, d2.ambienceColor, t) * 0.7f;
		this.skyMat.SetColor("_Color1", Color.Lerp(d1.skyColor, d2.skyColor, t));
		this.skyMat.SetColor("_Color2", Color.Lerp(d1.skyColor, d2.skyColor, t));
		this.sunMat.SetColor("_EmissionColor", Color.Lerp(d1.sunMatColor, d2.sunMatColor, t) * 2f);
		this.oceanMat.SetColor("_DiffuseGrazing", Color.Lerp(d1.MainColor, d2.MainColor, t));
		this.oceanMat.SetColor("_Diffuse", Color.Lerp(d1.DiffuseColor, d2.DiffuseColor, t));
		if (Player.localPlayer)
		{
			for (int i = 0; i < this.zone.Context.m_ContextItems.Count; i++)
			{
				// Fog starts at the local player's head height each frame; with no local player
				// the haze items keep their last values.
				this.zone.Context.m_ContextItems[i].m_FogStartHeight = Player.localPlayer.m_head.transform.position.y;
				this.zone.Context.m_ContextItems[i].m_FogAmbientColour = this.LerpColor(d1.hazeColor, d2.hazeColor, t);
				this.zone.Context.m_ContextItems[i].m_FogLightColour = this.LerpColor(d1.hazeColorTop, d2.hazeColorTop, t);
				this.zone.Context.m_ContextItems[i].m_FogExtinctionScale = Mathf.Lerp(d1.hazeStr, d2.hazeStr, t);
			}
		}
		this.core.Time = this.timeOfDay;
		if (this.sunX && this.sunY && this.moveSun)
		{
			this.sunY.transform.localRotation = Quaternion.Euler(new Vector3(0f, this.sunYCurve.Evaluate(this.timeOfDay), 0f));
			this.sunX.transform.localRotation = Quaternion.Euler(new Vector3(this.sunXCurve.Evaluate(this.timeOfDay), 0f, 0f));
		}
	}

	private Color LerpColor(Color from, Color to, float t)
	{
		return Color.Lerp(from, to, t);
	}

	public DayAndNightCycle.TimeOfDay[] timeFrames;

	public float dayLenght = 2500f;

	[Range(0f, 1f)]
	public float timeOfDay;

	public bool ignoreRandom;

	public bool useFog;

	public Light light;

	public PostProcessVolume postVolume;

	public Transform sunY;

	public Transform sunX;

	public DS_HazeCore core;

	public DS_HazeZone zone;

	public Material skyMat;

	public Material sunMat;

	public Material oceanMat;

	public bool moveSun = true;

	public AnimationCurve sunYCurve;

	public AnimationCurve sunXCurve;

	public static DayAndNightCycle instance;

	private PostProcessProfile m_postProfile;

	private ColorGrading m_colorGradingSettings;

	[Serializable]
	public class TimeOfDay
	{
		[Range(0f, 1f)]
		public float time;

		public float lightStr;

		public float exposure;

		public float saturation;

		public Color sunColor;

		public Color ambienceColor;

		public Color hazeColor;

		public Color hazeColorTop;

		public float hazeStr;

		public Color skyColor;

		public bool useBotColor;

		public Color skyColorBot;

		public Color sunMatColor;

		public string keyframeName = "";

		[Header("Crest Water")]
		public Color MainColor;

		public Color DiffuseColor;
	}
}
