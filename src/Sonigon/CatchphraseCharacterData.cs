/*
 * An asset naming a character and holding its category assets.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Sonigon
{
    [CreateAssetMenu(fileName = "CatchphraseCharacterData_", menuName = "Sonigon/Catchphrases/CatchphraseCharacterData", order = 5)]
    public class CatchphraseCharacterData : ScriptableObject
    {
        public string characterName;

        [Tooltip("Specific Word Category Banks for each Character")]
        public CatchphraseCategoryData[] categoryDatas;

        #region combined-functions
        public CatchphraseCategoryData GetCategoryData(string categoryName)
        {
            // Returns a fresh instance holding a copy of the first category's words, so changing
            // the result leaves the asset alone; its categoryName stays null, and an empty
            // categoryDatas array throws IndexOutOfRangeException at AddRange.
            CatchphraseCategoryData cData = new CatchphraseCategoryData();
            List<string> words = new List<string>();

            words.AddRange(categoryDatas[0].words);

            cData.words = words.ToArray();

            return cData;
        }
        #endregion

    }
}
