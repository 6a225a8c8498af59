/*
 * Runs a blessing when the local player plays a catchphrase, if the cooldown handler allows it,
 * and in a network match sends syncID through the sync watcher. Start registers the curse with the
 * cooldown handler. Only the local player's copy subscribes to the catchphrase action, so on other
 * copies eventToCall runs only when DoBlessing is called directly.
 */
using Landfall.Network;
using UnityEngine;
using UnityEngine.Events;

public class Blessing_Trigger_CatchPhrase : MonoBehaviour
{
	public UnityEvent eventToCall;

	public int syncID;

	private BlessingCooldownHandler cdhandler;

	private Curse curse;

	private Player player;

	private ProjectileSyncWatcher syncWatcher;

	private void Start()
	{
		player = GetComponentInParent<Player>();
		curse = GetComponent<Curse>();
		syncWatcher = GetComponent<ProjectileSyncWatcher>();
		cdhandler = base.transform.root.GetComponentInChildren<BlessingCooldownHandler>();
		cdhandler.AddBlessing(curse);
		if (player && player == Player.localPlayer)
		{
			base.transform.root.GetComponentInChildren<PlayCatchphrase>().CatchPhraseAction += TryDoBlessing;
		}
	}

	private void OnDestroy()
	{
		base.transform.root.GetComponentInChildren<PlayCatchphrase>().CatchPhraseAction -= TryDoBlessing;
	}

	public void TryDoBlessing()
	{
		// The cooldown handler decides whether the blessing may fire; eventToCall runs only when
		// it returns true.
		if (curse && cdhandler.TryDoBlessing(curse, "Word", 0.05f))
		{
			DoBlessing();
			if (syncWatcher && PhotonServerConnector.IsNetworkMatch)
			{
				syncWatcher.CallDoStuffWithInt(syncID);
			}
		}
	}

	public void DoBlessing()
	{
		eventToCall.Invoke();
	}
}
