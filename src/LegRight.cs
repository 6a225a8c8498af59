using UnityEngine;

/// <summary>
/// Marker component; Start and Update are empty, so nothing happens at runtime.
/// </summary>
public class LegRight : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
