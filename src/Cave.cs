using UnityEngine;

/// <summary>
/// Has no behaviour; works only as a marker component.
/// </summary>
public class Cave : MonoBehaviour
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
