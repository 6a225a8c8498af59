/*
 * Stops a moving rigidbody on the local player's body from passing through colliders. Each
 * LateUpdate it raycasts from the previous position to the current one against mask; on a hit it
 * bounces the velocity and moves the object just in front of the surface. More than 15 hits on
 * consecutive frames kill the player once, through network damage in network matches and otherwise
 * through a local kill and black screen. Objects not under the local player's root disable
 * themselves at Start.
 */
using Landfall.Network;
using UnityEngine;

public class MakeSureIDontGoThroughThings : MonoBehaviour
{
	private void OnEnable()
	{
		// Resets the start of the sweep on re-enable so the first cast does not span the time the
		// component was off.
		this.lastPosition = base.transform.position;
	}

	private void Start()
	{
		this.lastPosition = base.transform.position;
		this.rig = base.GetComponent<Rigidbody>();
		if (Player.localPlayer)
		{
			if (Player.localPlayer.transform.root != base.transform.root)
			{
				base.enabled = false;
				return;
			}
			this.m_netPlayer = base.transform.root.GetComponent<NetworkPlayer>();
		}
	}

	private void LateUpdate()
	{
		Vector3 a = base.transform.position - this.lastPosition;
		Ray ray = new Ray(this.lastPosition, a);
		float num = Vector3.Distance(this.lastPosition, base.transform.position);
		RaycastHit raycastHit;
		Physics.Raycast(ray, out raycastHit, Vector3.Distance(base.transform.position, this.lastPosition), this.mask);
		// Steps of 5 units or more count as no hit, so they reset the counter as well.
		if (raycastHit.collider && num < 5f)
		{
			// Reflects velocity about the surface normal and keeps 30% of it.
			this.rig.velocity = Vector3.Reflect(this.rig.velocity, raycastHit.normal) * 0.3f;
			base.transform.position = raycastHit.point + raycastHit.normal * 0.1f;
			this.timesInARow++;
			if (this.timesInARow > 15 && !this.hasDied)
			{
				this.hasDied = true;
				// m_netPlayer stays null when Start found no local player, which sends the kill
				// down the local path.
				if (PhotonServerConnector.IsNetworkMatch && this.m_netPlayer != null)
				{
					this.m_netPlayer.WasDamaged(100000f * Vector3.up);
				}
				else
				{
					base.transform.root.GetComponent<PlayerDeath>().Kill(false);
					base.transform.root.GetComponentInChildren<BlackScreen>().Go();
				}
			}
		}
		else
		{
			this.timesInARow = 0;
			this.hasDied = false;
		}
		this.lastPosition = base.transform.position;
	}

	/// <summary>
	/// Moves the sweep start to the current position so the next LateUpdate casts no ray across a
	/// jump.
	/// </summary>
	public void ResetMe()
	{
		this.lastPosition = base.transform.position;
	}

	private Vector3 lastPosition;

	public LayerMask mask;

	private Rigidbody rig;

	private int timesInARow;

	private PlayerDeath death;

	private NetworkPlayer m_netPlayer;

	private bool hasDied;
}
