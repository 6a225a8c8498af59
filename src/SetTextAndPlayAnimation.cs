/*
 * Five public entry points each pass a stored String2 pair to DoSetTextAndPlayAnimation. That
 * method plays the named Animator state and writes the text into a TextMeshPro UI label.
 */
using UnityEngine;
using TMPro;

public class SetTextAndPlayAnimation : MonoBehaviour
{
	public String2 anim1;
	public String2 anim2;
	public String2 anim3;
	public String2 anim4;
	public String2 anim5;

	public void Anim1()
	{
		DoSetTextAndPlayAnimation(anim1.string1, anim1.string2);
	}

	public void Anim2()
	{
		DoSetTextAndPlayAnimation(anim2.string1, anim2.string2);
	}

	public void Anim3()
	{
		DoSetTextAndPlayAnimation(anim3.string1, anim3.string2);
	}

	public void Anim4()
	{
		DoSetTextAndPlayAnimation(anim4.string1, anim4.string2);
	}

	public void Anim5()
	{
		DoSetTextAndPlayAnimation(anim5.string1, anim5.string2);
	}

	/// <summary>
	/// Both components are looked up on every call, and GetComponentInChildren also checks this
	/// object itself.
	/// </summary>
	public void DoSetTextAndPlayAnimation (string displayText, string animationName)
	{
		GetComponentInChildren<Animator>().Play(animationName);
		GetComponentInChildren<TextMeshProUGUI>().text = displayText;
	}
}

/// <summary>
/// Serializable so the pairs can be edited in the Inspector; string1 is the shown text and string2
/// the animation state name.
/// </summary>
[System.Serializable]
public class String2
{
	public string string1;
	public string string2;
}
