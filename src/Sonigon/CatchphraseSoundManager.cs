/*
 * Builds a nested tree of UI buttons from a CatchphraseBankData asset, all from the same prefab:
 * one per character under this object, one per category under each character button, and one per
 * word under each category button. Pressing Space destroys every child and rebuilds the tree, so
 * it reflects the bank's current contents. GetWordKey joins the current character, category and
 * first word with hyphens. The Show methods look entries up by exact name and make them current.
 */
using FMODUnity;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Sonigon
{
    public class CatchphraseSoundManager : MonoBehaviour
    {
        [SerializeField]
        private Sonigon.ProgrammerSoundPlayer programmerSoundPlayer;

        [SerializeField]
        private GameObject buttonPrefab;



        public CatchphraseBankData catchphraseBank;


        private Sonigon.CatchphraseCharacterData currCharData;
        private CatchphraseCategoryData currCategoryData;

        public string GetWordKey()
        {
            // For character Hero, category Greet and first word hello the key is Hero-Greet-hello;
            // only words[0] is used, and an empty words array throws IndexOutOfRangeException.
            string res = currCharData.characterName + "-" + currCategoryData.categoryName + "-" + currCategoryData.words[0];

            return res;
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                UpdateButtons();
            }
        }

        private void UpdateButtons()
        {
            // Deleting first stops repeated presses from stacking copies; Destroy is deferred to
            // the end of the frame, so old and new buttons briefly share the hierarchy.
            DeleteButtons();
            CreateButtons();
        }

        private void CreateButtons()
        {
            Debug.Log("Create Buttons!");

            foreach (Sonigon.CatchphraseCharacterData cData in catchphraseBank.catchphraseCharacters)
            {
                GameObject charButton = GameObject.Instantiate(this.buttonPrefab, this.transform);
                charButton.name = "CharButton_" + cData.characterName;
                // The label is found through the Button, so the prefab needs a Button on its root
                // and a Text below it, or setting the label throws.
                charButton.GetComponent<Button>().GetComponentInChildren<Text>().text = cData.characterName;

                foreach (Sonigon.CatchphraseCategoryData categoryData in cData.categoryDatas)
                {
                    GameObject categoryButton = GameObject.Instantiate(this.buttonPrefab, charButton.transform);
                    categoryButton.name = "CategoryButton_" + cData.characterName + "-" + categoryData.categoryName;
                    categoryButton.GetComponent<Button>().GetComponentInChildren<Text>().text = categoryData.categoryName;



                    foreach (string word in categoryData.words)
                    {
                        GameObject wordButton = GameObject.Instantiate(this.buttonPrefab, categoryButton.transform);
                        // Word buttons share the CategoryButton_ prefix and differ from their
                        // parent only by the extra -word suffix.
                        wordButton.name = "CategoryButton_" + cData.characterName + "-" + categoryData.categoryName + "-" + word;
                        wordButton.GetComponent<Button>().GetComponentInChildren<Text>().text =  word;




                    }


                }
            }
        }

        public void ShowCategories(string charName)
        {
            string _charName = charName;
            // First throws InvalidOperationException when no character has this name; the
            // comparison is exact and case-sensitive.
            currCharData = catchphraseBank.catchphraseCharacters.First(x => x.characterName == _charName);
            foreach (Sonigon.CatchphraseCategoryData categoryData in currCharData.categoryDatas)
            {
            }
        }

        public void ShowWords(string charName,string categoryName)
        {
            string _charName = charName;
            string _categoryName = categoryName;

            currCharData = catchphraseBank.catchphraseCharacters.First(x => x.characterName == _charName);
            // Both lookups throw InvalidOperationException when the character or the category name
            // is absent.
            currCategoryData = currCharData.categoryDatas.First(x => x.categoryName == _categoryName);
            foreach (string word in currCategoryData.words)
            {
            }
        }

        private void DeleteButtons()
        {
            Debug.Log("Destroy Buttons!");

            // Iterating a transform visits only direct children; destroying those also removes the
            // category and word buttons nested beneath them.
            foreach (Transform child in transform)
            {
                GameObject.Destroy(child.gameObject);
            }
        }


    }

}
