using UnityEngine;

namespace Landfall.StockMarket
{
    /// <summary>
    /// Root of the stock-market pages; holds the price of the stock last opened on the stock page.
    /// </summary>
    public class StockMarketHandler : MonoBehaviour
    {
        public int currentPrice;
    }
}
