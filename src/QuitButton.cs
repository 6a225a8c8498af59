/*
 * Goes back to the menu; if a PhotonServerHandler exists, it disconnects through that handler
 * instead of loading the menu directly.
 */
using UnityEngine;
using Landfall.Network;

public class QuitButton : MonoBehaviour
{
	public void GoToMenuScene()
	{
		PhotonServerHandler photonServerHandler = global::UnityEngine.Object.FindObjectOfType<PhotonServerHandler>();
		if (photonServerHandler)
		{
			photonServerHandler.Disconnect(true);
			return;
		}
		ReloadScene.LoadMenuSceneNow();
	}
}
