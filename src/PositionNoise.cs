/*
 * Wobbles the local position around its start using Perlin noise. It runs on unscaled time, so it
 * keeps moving when timeScale is zero.
 */
using UnityEngine;
using Landfall.Network;

public class PositionNoise : MonoBehaviour
{
	public float speed = 1f;

	public float amount;

	public bool X = true;

	public bool Y = true;

	private float startSeed;

	private Vector3 startPos;

	private float counter;

	private void Start()
	{
		startPos = base.transform.localPosition;
		// The random seed puts each instance at a different spot in the noise field.
		startSeed = Random.Range(0f, 100000f);
	}

	private void Update()
	{
		counter += Time.unscaledDeltaTime * speed;
		// Y samples 10000 further along so it does not follow X. Subtracting 0.5 centres the
		// values, giving offsets of roughly half of amount either way.
		Vector2 vector = new Vector2(Mathf.PerlinNoise(startSeed + counter, startSeed + counter), Mathf.PerlinNoise(startSeed + 10000f + counter, startSeed + 10000f + counter));
		vector.x -= 0.5f;
		vector.y -= 0.5f;
		if (!X)
		{
			vector.x = 0f;
		}
		if (!Y)
		{
			vector.y = 0f;
		}
		base.transform.localPosition = startPos + (Vector3)vector * amount;
	}
}
