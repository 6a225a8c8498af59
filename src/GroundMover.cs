using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Has no behaviour.
/// </summary>
public class GroundMover : MonoBehaviour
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
