using UnityEngine;

/// <summary>
/// Has no behaviour.
/// </summary>
public class Grenade : MonoBehaviour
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
