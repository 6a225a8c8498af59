/*
 * Tracks a bomb defuse run by the player who controls this object. NetworkStartDefusing records
 * the start and completion times and the target. Each frame, Update then checks that the target
 * stays within reach 3. If it does not, Update asks the server handler to stop. Once the
 * completion time passes, Update calls FinishDefusing. NetworkFinishedDefusing ends the run and
 * clears the flag.
 */
using UnityEngine;
using Landfall.Network;

public class DefuseBombBehaviour : MonoBehaviour
{
	[HideInInspector]
	public Transform ressHip;
	[HideInInspector]
	public float ressCounter;
	[HideInInspector]
	public bool isDefusing, isBeingLocallyRessed;

	private ReachOutBehaviour reach;
	private HasControl m_HasControl;
	private ProgressBar progressBar;
	private bool m_IsNetworkMatch;
	private PhotonServerHandler m_ServerHandler;
	private Transform m_LocalHip;

	private float m_CompletionTime;
	private float m_BombDefuseTimer;
	private float m_StartTime;

	public float Progress { get; private set; }

	private void Start()
	{
		reach = GetComponent<ReachOutBehaviour>();
		m_HasControl = GetComponent<HasControl>();

		m_IsNetworkMatch = PhotonServerConnector.IsNetworkMatch;
		// The server handler is fetched only by the controlling instance in a network match, which
		// is the only case where StopRessing uses it.
		if (m_IsNetworkMatch && m_HasControl.hasControl)
		{
			m_ServerHandler = PhotonServerHandler.instance;
			m_LocalHip = m_ServerHandler.LocalPlayer.PlayerHip;
		}
	}

	private void Update()
	{
		if (isDefusing && m_HasControl.hasControl)
		{
			if (reach.Reach(ressHip) < 3f) //if distance from us and res player is less than 3
			{

				float timeElapsed = Time.time - m_StartTime;
				Progress = timeElapsed / m_BombDefuseTimer;

				if (Time.time >= m_CompletionTime)
				{
					FinishDefusing();
				}
			}
			else StopRessing();
		}
	}

	private void FinishDefusing()
	{
		// In a network match isDefusing stays true, so Update calls this every frame after
		// completion until NetworkFinishedDefusing clears it.
		if (m_IsNetworkMatch)
		{
			Debug.Log("Done defusing");
		}
		else
		{
			isDefusing = false;

			if (progressBar)
			{
				progressBar.StopAllProgress("");
			}
		}
	}

	private void StartDefusing(Transform target)
	{
		if (isDefusing) return;
		ressHip = target;
		isDefusing = true;
	}

	public void StopRessing()
	{
		if (PhotonServerConnector.IsNetworkMatch)
		{
			m_ServerHandler.RequestStopDefuse();
		}
	}

	public void NetworkStartDefusing(Transform target, float defuseTimer)
	{
		// Example: a defuseTimer of 5 received at Time.time 10 sets completion at 15. The times
		// are reset even when StartDefusing then ignores the call because a defuse is already
		// running.
		m_StartTime = Time.time;
		m_BombDefuseTimer = defuseTimer;
		m_CompletionTime = m_StartTime + m_BombDefuseTimer;
		Debug.Log("Network STart defusing: ");
		StartDefusing(target);
	}

	public void NetworkFinishedDefusing(GameObject t)
	{
		Debug.Log("Finished defusing!");
		isDefusing = false;
		if (progressBar)
		{
			progressBar.StopAllProgress("");
		}
	}
}
