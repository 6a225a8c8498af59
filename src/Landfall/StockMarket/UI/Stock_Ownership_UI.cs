/*
 * Rebuilds a grid of owned stock cells each time it is enabled. It makes one cell per entry in the
 * manager's list, labelled with its ID, followed by one empty cell.
 */
using Landfall.StockMarket;
using UnityEngine;

namespace Landfall.StockMarket.UI
{
    public class Stock_Ownership_UI : MonoBehaviour
    {
        [SerializeField] private GameObject m_StockCell;
        [SerializeField] private GameObject m_EmptyStockCell;
        [SerializeField] private Transform m_Grid;

        private void OnEnable()
        {
            Populate();
        }
        private void Clear()
        {
            // Objects passed to Destroy are removed at the end of the frame, not inside this loop.
            for(int i = m_Grid.childCount - 1; i >= 0; i--)
            {
                Destroy(m_Grid.GetChild(i).gameObject);
            }
        }

        private void Populate()
        {
            Clear();

            var stocks = PlayFabStockMarketManager.StocksInPossession;

            var count = stocks.Count;
            for (int i = 0; i < count; i++)
            {
                var stockCell = Instantiate(m_StockCell, m_Grid);
                stockCell.GetComponent<Stock_Owned_Cell_UI>().Init(stocks[i].StockID);
                // Activated explicitly so that an inactive template still produces visible cells.
                stockCell.SetActive(true);
            }

            var cell = Instantiate(m_EmptyStockCell, m_Grid);
            cell.SetActive(true);
        }
    }

}
