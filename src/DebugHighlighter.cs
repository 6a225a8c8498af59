/*
 * Keeps this object's Highlighter switched on in white every frame.
 */
using HighlightingSystem;
using UnityEngine;

public class DebugHighlighter : MonoBehaviour
{
	private void Start()
	{
		this.ligher = base.GetComponent<Highlighter>();
	}

	private void Update()
	{
		this.ligher.On(Color.white);
	}

	private Highlighter ligher;
}
