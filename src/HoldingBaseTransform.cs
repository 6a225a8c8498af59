/*
 * Empty component whose Start and Update methods do nothing.
 */
using UnityEngine;

public class HoldingBaseTransform : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {
        
    }
}
