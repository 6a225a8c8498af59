using UnityEngine;

/// <summary>
/// Empty marker component; TakeScreenShot finds map areas by it.
/// </summary>
public class TABG_Area : MonoBehaviour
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
