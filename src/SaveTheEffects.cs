/*
 * Detaches the listed objects and keeps their world positions. Each one gets a RemoveAfterSeconds
 * timer, so it outlives this object and is removed later.
 */
using UnityEngine;

public class SaveTheEffects : MonoBehaviour
{
	public void SaveThem()
	{
		for (int i = 0; i < this.objectsToSave.Length; i++)
		{
			this.objectsToSave[i].gameObject.transform.SetParent(null, true);
			this.objectsToSave[i].AddComponent<RemoveAfterSeconds>().seconds = this.secondsToRemoveAfter;
		}
	}

	public GameObject[] objectsToSave;

	public float secondsToRemoveAfter = 5f;
}
