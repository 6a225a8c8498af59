/*
 * Fades in the menu interface. Start collects child lines, images, texts and buttons, and hides
 * them all if the last result was a disqualification. LateUpdate skips the intro on Escape, or
 * whenever this is not the first visit. Once the menu clock passes 11 s, or the intro was skipped,
 * each frame before 20 s raises alpha by 0.2 per unscaled second. From 0, full opacity therefore
 * takes five seconds.
 */
using Landfall.Network;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EnableUIAfterTime : MonoBehaviour
{
	private LineRenderer[] line;

	private Image[] img;

	private TextMeshProUGUI[] text;

	private Button[] buttonUI;

	private float counter;

	/// <summary>
	/// Static, so it is shared by every instance and stays set for the rest of the application's
	/// run.
	/// </summary>
	public static bool impatience;

	private void Start()
	{
		line = GetComponentsInChildren<LineRenderer>();
		buttonUI = GetComponentsInChildren<Button>();
		text = GetComponentsInChildren<TextMeshProUGUI>();
		img = GetComponentsInChildren<Image>();
		if (ResultsStats.reslut == ResultsStats.Result.Disqualification)
		{
			Disable();
		}
	}

	/// <summary>
	/// Sets the menu clock and the intro counter to 2 so the intro jumps ahead. With impatience
	/// set, the fade then runs every frame while MenuClock.CurrentTime stays below 20.
	/// </summary>
	public void SkipUiIntro()
	{
		impatience = true;
		GetComponent<InputEvent>().Call();
		MenuClock.CurrentTime = 2f;
		GetComponentInParent<MenuCamSequence>().introCounter = 2f;
	}

	private void LateUpdate()
	{
		// The impatience check makes this fire once. Because LerpColors clears firsTime, menus
		// shown later skip their intro straight away.
		if ((Input.GetKey(KeyCode.Escape) || !MenuCamSequence.firsTime) && !impatience)
		{
			SkipUiIntro();
		}
		if (!(MenuClock.CurrentTime > 11f) && !impatience)
		{
			return;
		}
		if (MenuClock.CurrentTime < 20f)
		{
			LerpColors(1f);
		}
	}

	private void Disable()
	{
		Button[] array = buttonUI;
		foreach (Button button in array)
		{
			button.interactable = false;
		}
		Image[] array2 = img;
		foreach (Image image in array2)
		{
			if (!(image.GetComponent<DontFadeColorTAG>() != null))
			{
				image.color = new Color(image.color.r, image.color.g, image.color.b, 0f);
			}
		}
		TextMeshProUGUI[] array3 = text;
		foreach (TextMeshProUGUI textMeshProUGUI in array3)
		{
			textMeshProUGUI.color = new Color(textMeshProUGUI.color.r, textMeshProUGUI.color.g, textMeshProUGUI.color.b, 0f);
		}
		LineRenderer[] array4 = line;
		foreach (LineRenderer lineRenderer in array4)
		{
			lineRenderer.material.color = new Color(lineRenderer.material.color.r, lineRenderer.material.color.g, lineRenderer.material.color.b, 0f);
			lineRenderer.material.color = new Color(lineRenderer.material.color.r, lineRenderer.material.color.g, lineRenderer.material.color.b, 0f);
		}
	}

	private void LerpColors(float a)
	{
		MenuCamSequence.firsTime = false;
		float num = 0.2f;
		Button[] array = buttonUI;
		foreach (Button button in array)
		{
			// Every button is re-enabled except one named READY, whatever its case.
			if (!button.name.ToUpper().Equals("READY"))
			{
				button.interactable = true;
			}
		}
		Image[] array2 = img;
		foreach (Image image in array2)
		{
			// Images tagged with DontFadeColorTAG keep their own color, both here and in Disable.
			if (!(image == null) && !(image.GetComponent<DontFadeColorTAG>() != null))
			{
				image.color = new Color(image.color.r, image.color.g, image.color.b, image.color.a + Time.unscaledDeltaTime * num);
			}
		}
		TextMeshProUGUI[] array3 = text;
		foreach (TextMeshProUGUI textMeshProUGUI in array3)
		{
			textMeshProUGUI.color = new Color(textMeshProUGUI.color.r, textMeshProUGUI.color.g, textMeshProUGUI.color.b, textMeshProUGUI.color.a + Time.unscaledDeltaTime * num);
		}
		LineRenderer[] array4 = line;
		foreach (LineRenderer lineRenderer in array4)
		{
			// Lines stop brightening once their alpha reaches 0.8.
			if (lineRenderer.material.color.a < 0.8f)
			{
				lineRenderer.material.color = new Color(lineRenderer.material.color.r, lineRenderer.material.color.g, lineRenderer.material.color.b, lineRenderer.material.color.a + Time.unscaledDeltaTime * num);
			}
		}
	}
}
