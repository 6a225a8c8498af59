namespace Landfall.StockMarket
{
    /// <summary>
    /// One stock the local player owns: its name, ID and how many of it.
    /// </summary>
    public class InternalStockDataWrapper
    {
        public string StockName { get; private set; }

        public string StockID { get; private set; }

        public int NrOfStocksOwned { get; private set; }

        public InternalStockDataWrapper(string stockName, string stockID, int nrOfStocksOwned)
        {
            StockName = stockName;
            StockID = stockID;
            NrOfStocksOwned = nrOfStocksOwned;
        }
    }
}
