using UnityEngine;

namespace Landfall.StockMarket
{
    /// <summary>
    /// Switches between the stock-market pages: the page with the given ID (its index in pages)
    /// is shown and every other one hidden.
    /// </summary>
    public class StockMarketNavigation : MonoBehaviour
    {
        public static StockMarketNavigation Instance;

        public GameObject[] pages = new GameObject[0];

        private void Awake()
        {
            Instance = this;
        }

        public void GoToPageWithID(int id)
        {
            for (int i = 0; i < pages.Length; i++)
            {
                pages[i].SetActive(i == id);
            }
        }
    }
}
