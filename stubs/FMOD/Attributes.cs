// Stand-in for FMOD for Unity (FMODUnity): the inspector attributes that mark a string field as an
// event path ([EventRef]) and a list of strings as bank names ([BankRef]). They only mark fields.
using UnityEngine;

namespace FMODUnity
{
    public class EventRefAttribute : PropertyAttribute
    {
    }

    public class BankRefAttribute : PropertyAttribute
    {
    }
}
