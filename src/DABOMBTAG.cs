/*
 * Empty marker component; its presence on an object is its only data.
 */
using UnityEngine;

public class DABOMBTAG : MonoBehaviour
{
    
}
