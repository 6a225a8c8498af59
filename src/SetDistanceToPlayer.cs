using UnityEngine;
using TMPro;

public class SetDistanceToPlayer : MonoBehaviour
{
	TextMeshPro text;
	// Start is called before the first frame update
	void Awake()
	{
		text = GetComponent<TextMeshPro>();
	}

	// Update is called once per frame
	void LateUpdate()
	{
		// With no local player there is nothing to measure to, so the text keeps its last value.
		if (!Player.localPlayer)
		{
			return;
		}

		float dist = Vector3.Distance(transform.position, Player.localPlayer.m_playerCamera.transform.position);
		// Example: a distance of 12.6 is shown as "13m".
		text.text = Mathf.RoundToInt(dist).ToString() + "m";
	}	
}
