using UnityEngine;

/// <summary>
/// Empty marker component.
/// </summary>
public class TABGPopupTag : MonoBehaviour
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
