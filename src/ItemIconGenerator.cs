/*
 * Holds only an enum naming two icon framing choices, square or full. The class has no behavior.
 */
using UnityEngine;

public class ItemIconGenerator : MonoBehaviour
{
    public enum ItemGenerationAspect
    {
        Square,
        Full
    }

    
}
