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
            // Returns a fresh instance holding a copy of the named category's words (the first
            // category when no name matches), so changing the result leaves the asset alone; an
            // empty categoryDatas array throws IndexOutOfRangeException.
            CatchphraseCategoryData cData = new CatchphraseCategoryData();
            List<string> words = new List<string>();

            CatchphraseCategoryData source = categoryDatas.FirstOrDefault(c => c != null && c.categoryName == categoryName);
            if (source == null)
                source = categoryDatas[0];
            cData.categoryName = source.categoryName;
            words.AddRange(source.words);

            cData.words = words.ToArray();

            return cData;
        }
        #endregion

    }
}
