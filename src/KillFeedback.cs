using System.Collections;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Token: 0x0200031A RID: 794
public class KillFeedback : MonoBehaviour
{
	// Token: 0x06001745 RID: 5957 RVA: 0x0006763E File Offset: 0x0006583E
	private void Start()
	{
		this.sfx = base.GetComponent<OneShotSFX>();
	}

	// Token: 0x06001746 RID: 5958 RVA: 0x0006764C File Offset: 0x0006584C
	private void Update()
	{
		// t starts at 10, so nothing animates until AddRekt resets it to 0.
		if (this.t > 10f)
		{
			return;
		}
		this.youKilledText.characterSpacing = this.killTextCurve.Evaluate(this.t);
		this.totalKillText.characterSpacing = this.totalKillsCurve.Evaluate(this.t);
		this.youKilledText.color = new Color(1f, 1f, 1f, Mathf.Clamp(this.alphaCurve.Evaluate(this.t), this.alphaLowCap, 1f));
		this.totalKillText.color = new Color(1f, 1f, 1f, Mathf.Clamp(this.alphaCurve.Evaluate(this.t), this.alphaLowCap, 1f));
		this.t += Time.deltaTime * this.speed;
		// At speed 1.5, t passes 0.3 after 0.2 s and 0.5 after about 0.33 s; after that the alpha
		// floor drops to 0 so the text can fade out.
		if (this.t > 0.3f)
		{
			this.isPlaying = false;
		}
		if (this.t > 0.5f)
		{
			this.alphaLowCap = 0f;
		}
	}

	// Token: 0x06001747 RID: 5959 RVA: 0x000677B8 File Offset: 0x000659B8
	public void AddRekt(string feedBackText, int newKills)
	{
		// -1 means a message with no kill count; otherwise the total is shown one lower and goes
		// up when the delayed sound plays.
		if (newKills == -1)
		{
			this.youKilledText.text = feedBackText;
			this.totalKillText.text = "";
			// The delay matches t reaching 0.3, e.g. 0.2 s at speed 1.5.
			base.StartCoroutine(this.PlaySoundAfterDelay(this.sound2, 0.3f / this.speed, false));
		}
		else
		{
			this.currentKills = newKills;
			this.youKilledText.text = feedBackText;
			this.totalKillText.text = "TOTAL KILLS " + (this.currentKills - 1).ToString();
			base.StartCoroutine(this.PlaySoundAfterDelay(this.sound2, 0.3f / this.speed, true));
		}
		// Keeping the current alpha as the floor stops a visible text from blinking out on a
		// retrigger.
		this.alphaLowCap = this.totalKillText.color.a;
		// Falls back to the spectated player's camera, then to the origin, so the sound plays in
		// spectator mode too.
		Vector3 position = Player.localPlayer ? Player.localPlayer.m_playerCamera.transform.position : (Player.spectatingPlayer ? Player.spectatingPlayer.m_playerCamera.transform.position : Vector3.zero);
		this.sfx.Play(this.sound1, position);
		this.t = 0f;
	}

	// Token: 0x06001748 RID: 5960 RVA: 0x000678E0 File Offset: 0x00065AE0
	private IEnumerator PlaySoundAfterDelay(string sound, float delay, bool showKills)
	{
		yield return new WaitForSeconds(delay);
		Vector3 position = Player.localPlayer ? Player.localPlayer.m_playerCamera.transform.position : (Player.spectatingPlayer ? Player.spectatingPlayer.m_playerCamera.transform.position : Vector3.zero);
		this.sfx.Play(sound, position);
		if (showKills)
		{
			// Note the double space here, unlike the single space in the first label.
			this.totalKillText.text = "TOTAL KILLS  " + this.currentKills.ToString();
		}
		yield break;
	}

	// Token: 0x04001C20 RID: 7200
	public TextMeshProUGUI youKilledText;

	// Token: 0x04001C21 RID: 7201
	public TextMeshProUGUI totalKillText;

	// Token: 0x04001C22 RID: 7202
	public AnimationCurve killTextCurve;

	// Token: 0x04001C23 RID: 7203
	public AnimationCurve totalKillsCurve;

	// Token: 0x04001C24 RID: 7204
	private bool isPlaying;

	// Token: 0x04001C25 RID: 7205
	private float alphaLowCap;

	// Token: 0x04001C26 RID: 7206
	public float speed = 1.5f;

	// Token: 0x04001C27 RID: 7207
	public float t = 10f;

	// Token: 0x04001C28 RID: 7208
	public AnimationCurve alphaCurve;

	// Token: 0x04001C29 RID: 7209
	[EventRef]
	public string sound1;

	// Token: 0x04001C2A RID: 7210
	[EventRef]
	public string sound2;

	// Token: 0x04001C2B RID: 7211
	private OneShotSFX sfx;

	// Token: 0x04001C2C RID: 7212
	private int currentKills;
}
