/*
 * Plays the main-menu intro on unscaled time, since it sets Time.timeScale to 0 every frame until
 * the intro reaches 2 s. introCounter drives the logo reveal after 1 s, the background cutoff from
 * 3.7 s, the logo glow and the rumble. After 2 s the canvas groups fade in, timeScale follows
 * slowDownCurve and the camera spins. Escape or SkipIntro moves the intro to at least 2 s, and
 * MenuIsIn reports true after 3 s.
 */
using Landfall.Network;
using UnityEngine;
using UnityEngine.UI;

public class MenuCamSequence : MonoBehaviour
{
	private void Start()
	{
		MenuCamSequence.instance = this;
		this.colorMenu = base.GetComponentInChildren<ColorMenu>();
		this.logoAnim = base.GetComponentInChildren<CodeAnimationTABG>(true);
		this.catchPhraseUI = base.GetComponentInChildren<CatchPhraseUI>();
		// The result is cleared before switching, so the result screen opens only once per game
		// result.
		if (ResultsStats.reslut != ResultsStats.Result.None)
		{
			ResultsStats.reslut = ResultsStats.Result.None;
			base.GetComponentInChildren<MenuTransitions>().GoToResultScreen();
		}
	}

	public void SkipIntro()
	{
		// Raises the counter to 2 without lowering a later value, so a late call has no effect.
		this.introCounter = Mathf.Clamp(this.introCounter, 2f, float.PositiveInfinity);
	}

	public bool MenuIsIn()
	{
		return this.introCounter > 3f;
	}

	private void Update()
	{
		// Skips frames over 0.2 s so a single long frame cannot jump the intro ahead.
		if (Time.unscaledDeltaTime > 0.2f)
		{
			return;
		}
		Time.timeScale = 0f;
		if (this.introCounter > 1f && this.logoAnim)
		{
			this.logoAnim.gameObject.SetActive(true);
			// Clearing the reference makes the logo activation happen only once.
			this.logoAnim = null;
		}
		this.introCounter += Time.unscaledDeltaTime;
		Mathf.Clamp(this.introCounter - 3.5f, 0f, 1f);
		// Maps 3.7 s to 4.7 s of intro onto 0..1 for the cutoff curve.
		float t = Mathf.Clamp(this.introCounter - 3.7f, 0f, 1f);
		this.background.material.SetFloat("_Cutoff", this.perlinCurve.Evaluate(t));
		this.logo.material.SetColor("_EmissionColor", Color.white * this.glowCurve.Evaluate(this.introCounter));
		this.rumble.amount = this.rumbleCurve.Evaluate(this.introCounter);
		if (Input.GetKey(KeyCode.Escape))
		{
			this.SkipIntro();
		}
		if (this.introCounter < 2f)
		{
			return;
		}
		for (int i = 0; i < this.groups.Length; i++)
		{
			this.groups[i].alpha = Mathf.Lerp(this.groups[i].alpha, 1f, Time.unscaledDeltaTime * 2f);
		}
		// counter is the slow-down curve's own clock; it advances at 5% of real time, plus 70%
		// more while distanceTarget is past z 11.3.
		Time.timeScale = Mathf.Clamp(this.slowDownCurve.Evaluate(this.counter), 0f, 100f);
		this.counter += Time.unscaledDeltaTime * 0.05f;
		if (this.distanceTarget.position.z > 11.3f)
		{
			this.counter += Time.unscaledDeltaTime * 0.7f;
		}
		// Uses scaled deltaTime, so this spin follows the slow-down curve, while the drag spin
		// below uses unscaled time.
		base.transform.Rotate(Vector3.up * 70f * Time.deltaTime, Space.World);
		this.catchPhraseUI.aaahEventInstance.getPlaybackState(out this.catchPhraseUI.playbackState);
		// A mouse drag spins the camera only after 10 s, in the main menu state, and while the
		// catch-phrase sound is not playing.
		if (this.introCounter > 10f && Input.GetKey(KeyCode.Mouse0) && MenuState.CurrentMenuState == MenuState.TABGMenuState.Main && this.catchPhraseUI.playbackState != FMOD.Studio.PLAYBACK_STATE.PLAYING)
		{
			this.rotationSpeed += Input.GetAxis("Mouse X") * 0.2f;
		}
		// The drag speed decays toward zero, losing roughly a factor of e each second.
		this.rotationSpeed = Mathf.Lerp(this.rotationSpeed, 0f, Time.unscaledDeltaTime * 1f);
		base.transform.Rotate(Vector3.up * 5f * this.rotationSpeed * Time.unscaledDeltaTime, Space.World);
	}

	public AnimationCurve perlinCurve;

	public AnimationCurve rumbleCurve;

	public AnimationCurve glowCurve;

	public AnimationCurve slowDownCurve;

	public Transform distanceTarget;

	public Renderer logo;

	public Renderer background;

	private float counter;

	public float introCounter;

	public static bool firsTime = true;

	public Rumble rumble;

	private ColorMenu colorMenu;

	private float rotationSpeed;

	private CodeAnimationTABG logoAnim;

	private CatchPhraseUI catchPhraseUI;

	public CanvasGroup[] groups;

	public static MenuCamSequence instance;

	public AudioSource aaahSource;
}
