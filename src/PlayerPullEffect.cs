/*
 * Pulls the whole player ragdoll. AddPull bursts particles scaled by the pull's length and starts
 * DoPull. For about 0.3 s, DoPull adds an acceleration along the pull to every rigidbody on each
 * physics step.
 */
using System.Collections;
using UnityEngine;

public class PlayerPullEffect : MonoBehaviour
{
	public ParticleSystem pullPart;

	public float partM;

	private Player player;

	public float pullAmount = 1f;

	private void Start()
	{
		player = GetComponentInParent<Player>();
	}

	public void AddPull(Vector3 pull)
	{
		pullPart.transform.rotation = Quaternion.LookRotation(-pull);
		// Emits before the system is moved to the torso and turned toward the pull.
		pullPart.Emit((int)(pull.magnitude * partM));
		pullPart.transform.position = player.Torso.transform.position;
		pullPart.transform.rotation = Quaternion.LookRotation(pull);
		StartCoroutine(DoPull(pull));
	}

	private IEnumerator DoPull(Vector3 pull)
	{
		float t = 0.3f;
		while (t > 0f)
		{
			t -= Time.fixedDeltaTime;
			for (int i = 0; i < player.rigHolder.AllRigs.Count; i++)
			{
				// Acceleration mode ignores mass, so every rig gets the same change, scaled only
				// by its drag factor and pullAmount.
				player.rigHolder.AllRigs[i].AddForce(PhysicsFunctions.DragMultiplier(player.rigHolder.AllRigs[i]) * pullAmount * pull, ForceMode.Acceleration);
			}
			yield return new WaitForFixedUpdate();
		}
	}

	private void Update()
	{
	}
}
