/*
 * Counts the timer down each frame, showing whole seconds and a bar filled to the remaining
 * fraction; once it passes zero, it damages the local player every dmgInterval seconds. The angle
 * bar stays hidden from Start until this is disabled.
 */
using Landfall.Network;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DeathTimer : MonoBehaviour
{
	private void Start()
	{
		this.startAmount = this.timer;
		InventoryUI.AngleBarHandler.gameObject.SetActive(false);
	}

	private void Update()
	{
		this.timer -= Time.deltaTime;
		this.barImage.fillAmount = this.timer / this.startAmount;
		if (this.timer < 0f)
		{
			this.counter += Time.deltaTime;
			if (this.counter > this.dmgInterval)
			{
				this.counter = 0f;
				Player.localPlayer.m_playerDeath.TakeDamage(Vector3.up * this.dmgPerTick, Vector3.zero, false, null, false, false, null, null, true, true, false);
				this.text.text = "TIMES UP";
				return;
			}
		}
		else
		{
			this.text.text = this.timer.ToString("F0");
		}
	}

	private void OnDisable()
	{
		InventoryUI.AngleBarHandler.gameObject.SetActive(true);
	}

	public float dmgInterval = 1f;

	public float dmgPerTick = 10f;

	public float timer = 100f;

	private float startAmount;

	public TextMeshProUGUI text;

	public Image barImage;

	private float counter;
}
