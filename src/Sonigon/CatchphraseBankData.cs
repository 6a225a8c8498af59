/*
 * An asset listing the characters whose catchphrases CatchphraseSoundManager turns into buttons;
 * it is created from the Catchphrases asset menu.
 */
using UnityEngine;

namespace Sonigon
{
    [CreateAssetMenu(fileName = "CatchphraseBankData_", menuName = "Sonigon/Catchphrases/CatchphraseBankData", order = 5)]
    public class CatchphraseBankData : ScriptableObject
    {
        public CatchphraseCharacterData[] catchphraseCharacters;
    }
}
