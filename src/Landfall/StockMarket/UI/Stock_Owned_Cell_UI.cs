/*
 * Shows an owned stock's label; a click makes that value the current selected stock.
 */
using TMPro;
using UnityEngine;
using Landfall.StockMarket;
namespace Landfall.StockMarket.UI
{
    public class Stock_Owned_Cell_UI : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI m_StockNameText;

        private string m_StockName;

        /// <summary>
        /// Call once per cell, since each call adds another click listener.
        /// </summary>
        public void Init(string stockName)
        {
            m_StockName = stockName;
            m_StockNameText.text = m_StockName;
            InitListeners();
        }

        private void InitListeners()
        {
            GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => { PlayFabStockMarketManager.SelectCurrentStock(m_StockName); });
        }
    }

}
