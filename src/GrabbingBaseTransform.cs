/*
 * A component with no fields or methods; adding it only tags an object.
 */
using UnityEngine;

public class GrabbingBaseTransform : MonoBehaviour
{
    
}
