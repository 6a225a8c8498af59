/*
 * Swaps eye visuals. When open, Blink shows the disableOnDeath set and hides the blink set; when
 * closed, it does the reverse. Die shows enableOnDeath and hides both other sets, and the dead
 * flag turns every later Blink into a no-op.
 */
using UnityEngine;

public class EyeObjects : MonoBehaviour
{
	public GameObject[] enableOnDeath;

	public GameObject[] disableOnDeath;

	public GameObject[] blinkObjects;

	private bool dead;

	public void Blink(bool open)
	{
		if (!dead)
		{
			for (int i = 0; i < disableOnDeath.Length; i++)
			{
				disableOnDeath[i].SetActive(open);
			}
			for (int j = 0; j < blinkObjects.Length; j++)
			{
				blinkObjects[j].SetActive(!open);
			}
		}
	}

	public void Die()
	{
		dead = true;
		for (int i = 0; i < enableOnDeath.Length; i++)
		{
			enableOnDeath[i].SetActive(true);
		}
		for (int j = 0; j < disableOnDeath.Length; j++)
		{
			disableOnDeath[j].SetActive(false);
		}
		for (int k = 0; k < blinkObjects.Length; k++)
		{
			blinkObjects[k].SetActive(false);
		}
	}
}
