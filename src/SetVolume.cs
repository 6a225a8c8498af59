using UnityEngine;

/// <summary>
/// Start is empty, so this component has no effect.
/// </summary>
public class SetVolume : MonoBehaviour
{
	// Start is called before the first frame update
	void Start()
    {
        
    }
}
