// Stand-in for Odin Inspector and Serializer (Sirenix.OdinInspector): [Button], which shows a method
// as a button in the inspector. There is no inspector here, so it only marks the method.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ButtonAttribute : Attribute
    {
    }
}
