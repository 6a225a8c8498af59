/*
 * An asset pairing a category name with its words; words starts empty rather than null, so loops
 * over it run zero times.
 */
using UnityEngine;

namespace Sonigon
{
    [CreateAssetMenu(fileName = "CatchphraseCategoryData_", menuName = "Sonigon/Catchphrases/CatchphraseCategoryData", order = 5)]
    public class CatchphraseCategoryData : ScriptableObject
    {
        public string categoryName;
        public string[] words = new string[0];
    }
}
