using UnityEngine;

/// <summary>
/// Holds a range from moreThan to lessThan, defaulting to 0 to 100, next to a CharacterNumber on
/// the same object.
/// </summary>
public class CharacterNumberCondition : MonoBehaviour
{
    CharacterNumber characterNumber;

    public float moreThan;
    public float lessThan = 100;

    // Start is called before the first frame update
    void Start()
    {
        characterNumber = GetComponent<CharacterNumber>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
