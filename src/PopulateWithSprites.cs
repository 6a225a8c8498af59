/*
 * Spawn clones targetObj once per sprite under the same parent. It activates each clone, resets
 * its scale and puts the sprite on its Img child's Image, leaving the template as it is.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopulateWithSprites : MonoBehaviour
{
	public GameObject targetObj;

	public Sprite[] sprites;

	public void Spawn()
	{
		for (int i = 0; i < sprites.Length; i++)
		{
			GameObject gameObject = Object.Instantiate(targetObj.gameObject, targetObj.transform.position, targetObj.transform.rotation);
			gameObject.SetActive(value: true);
			gameObject.transform.SetParent(targetObj.transform.parent.transform);
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.Find("Img").GetComponent<Image>().sprite = sprites[i];
		}
	}
}
