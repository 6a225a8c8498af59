using UnityEngine;

/// <summary>
/// A muzzle point supplied by an attachment; Gun shoots from these instead of its own barrels.
/// </summary>
public class AttachmentShootPosition : MonoBehaviour
{
	public bool removeMuzzle;
}
