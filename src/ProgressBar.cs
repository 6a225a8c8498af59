/*
 * Shows a progress bar for the local player's long actions: reviving a friend, healing or using an
 * item, summoning at an altar, defusing a bomb, or a custom prompt. FixedUpdate picks the label
 * and target fraction from whichever action is active and sets the bar's velocity toward that
 * target. Update moves the fill by that velocity and fades the text, bar and background in or out.
 * ScaleJiggle components get a push when a bar appears and when it disappears. The local player
 * and its action components are looked up lazily, because Player.localPlayer may not exist yet at
 * Start.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour
{
	private void Start()
	{
		this.CheckForLocalPlayer();
	}

	/// <summary>
	/// Returns false while Player.localPlayer is unset, so Update retries every frame; on success
	/// it caches the action components found on the player or its parents.
	/// </summary>
	private bool CheckForLocalPlayer()
	{
		if (!Player.localPlayer)
		{
			return false;
		}
		this.m_LocalPlayer = Player.localPlayer;
		this.ress = this.m_LocalPlayer.GetComponentInParent<Resurection>();
		this.healing = this.m_LocalPlayer.GetComponentInParent<Healing>();
		this.altarSummon = this.m_LocalPlayer.GetComponentInParent<AltarReviveHandler>();
		this.m_DefuseBombBehaviour = this.m_LocalPlayer.GetComponentInParent<DefuseBombBehaviour>();
		this.jiggles = this.m_LocalPlayer.GetComponentsInChildren<ScaleJiggle>();
		// Caches the background colour before any fading, so Update can fade back to its original
		// alpha.
		this.backgroundColor = this.barBackground.color;
		return true;
	}

	private void Update()
	{
		if (!this.m_LocalPlayer && !this.CheckForLocalPlayer())
		{
			return;
		}
		// Spring step, with the velocity set in FixedUpdate: for example, from fill 0 toward
		// target 1 the velocity is 0.85 after one physics step, and one 0.016 s frame then adds
		// 0.85 × 5 × 0.016 ≈ 0.068.
		this.bar.fillAmount += this.barVelocity * 5f * Time.deltaTime;
		this.cancelText.color = new Color(1f, 1f, 1f, Mathf.Lerp(this.cancelText.color.a, this.isProgressing ? 1f : 0f, Time.deltaTime * 15f));
		if (this.isProgressing)
		{
			this.text.color = new Color(1f, 1f, 1f, Mathf.Lerp(this.text.color.a, 1f, Time.deltaTime * 15f));
			this.bar.color = new Color(1f, 1f, 1f, Mathf.Lerp(this.bar.color.a, 1f, Time.deltaTime * 15f));
			this.barBackground.color = new Color(this.backgroundColor.r, this.backgroundColor.g, this.backgroundColor.b, Mathf.Lerp(this.barBackground.color.a, this.backgroundColor.a, Time.deltaTime * 5f));
			return;
		}
		this.text.color = new Color(1f, 1f, 1f, Mathf.Lerp(this.text.color.a, 0f, Time.deltaTime * 15f));
		this.bar.color = new Color(1f, 1f, 1f, Mathf.Lerp(this.bar.color.a, 0f, Time.deltaTime * 15f));
		this.barBackground.color = new Color(this.backgroundColor.r, this.backgroundColor.g, this.backgroundColor.b, Mathf.Lerp(this.barBackground.color.a, 0f, Time.deltaTime * 5f));
		// done is true while idle, so the jiggle fires once when a bar ends; DoProgress fires it
		// again and clears the flag when the next bar starts.
		if (!this.done)
		{
			this.done = true;
			foreach (ScaleJiggle scaleJiggle in this.jiggles)
			{
				scaleJiggle.AddForce(20f);
			}
		}
		// Keeps the bar empty and still while idle, so the next action fills from zero.
		this.bar.fillAmount = 0f;
		this.barVelocity = 0f;
	}

	private void FixedUpdate()
	{
		if (!this.m_LocalPlayer)
		{
			return;
		}
		if (!this.isDoingCustom)
		{
			// Cleared every physics step and set again only by a DoProgress call below, so the bar
			// hides one step after an action stops; custom mode skips this until StopAllProgress
			// clears it.
			this.isProgressing = false;
			if (this.ress.isRessing)
			{
				this.text.text = "HELPING FRIEND UP";
				// Revive progress is the target's health over 100; for example, health 40 gives
				// 0.4.
				this.DoProgress(this.ress.ressTarget.health / 100f);
			}
			else if (this.healing.isHealing)
			{
				if (this.healing.itemBeingUsed)
				{
					this.text.text = "Using " + this.healing.itemBeingUsed.itemName;
					this.SetUsingItem(this.healing.itemBeingUsed);
				}
				else
				{
					this.text.text = "HEALING";
				}
				this.DoProgress(this.healing.progress);
			}
			else if (this.altarSummon.isSummoning)
			{
				this.text.text = "SUMMONING THE DARK LORD";
				this.DoProgress(this.altarSummon.progress);
			}
			else if (this.m_DefuseBombBehaviour.isDefusing)
			{
				this.text.text = "DEFUSING THE BOMB";
				this.DoProgress(this.m_DefuseBombBehaviour.Progress);
			}
		}
		// Adds the remaining distance and then damps by 0.85 each physics step, which makes the
		// fill settle on the target.
		this.barVelocity += (this.targetPosition - this.bar.fillAmount);
		this.barVelocity *= 0.85f;
	}

	public void SetCustomProgress(string prompt, float progress)
	{
		this.text.text = prompt;
		this.isDoingCustom = true;
		this.DoProgress(progress);
	}

	private void DoProgress(float target)
	{
		// Clamped so that out-of-range reports such as health above 100 still fit the bar.
		this.targetPosition = Mathf.Clamp(target, 0f, 1f);
		this.isProgressing = true;
		if (this.done)
		{
			foreach (ScaleJiggle scaleJiggle in this.jiggles)
			{
				scaleJiggle.AddForce(20f);
			}
			this.done = false;
		}
	}

	/// <summary>
	/// Ends custom mode and sets the label to the given text; on the next physics step FixedUpdate
	/// hides the bar unless an action is still active.
	/// </summary>
	public void StopAllProgress(string strng = "")
	{
		this.isDoingCustom = false;
		this.text.text = strng;
		this.healing.isHealing = false;
		if (this.ress.isRessing)
		{
			this.ress.StopRessing();
		}
		this.altarSummon.isSummoning = false;
	}

	private void SetUsingItem(Pickup p)
	{
		if (p == null)
		{
		}
	}

	public Image bar;

	public Image barBackground;

	private Resurection ress;

	private Healing healing;

	private AltarReviveHandler altarSummon;

	private DefuseBombBehaviour m_DefuseBombBehaviour;

	private float barVelocity;

	public bool isProgressing;

	private ScaleJiggle[] jiggles;

	private float targetPosition;

	public TextMeshProUGUI text;

	public TextMeshProUGUI cancelText;

	private Player m_LocalPlayer;

	private Color backgroundColor;

	private bool done = true;

	private bool isDoingCustom;
}
