// Stand-in for the PlayFab SDK (PlayFab): the purchase orders of StartPurchase, PayForPurchase and
// ConfirmPurchase. An order is paid only while PlayFabStandIn.PurchasesArePaid is set (by a test);
// otherwise paying answers InsufficientFunds (virtual currency) or FailedByPaymentProvider (real money
// through Steam), and confirming an unpaid order answers InvalidPurchaseTransactionStatus.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;

namespace PlayFab
{
    internal static class Purchases
    {
        private const string RealMoney = "RM";
        private const string SteamProvider = "Steam";

        private class Order
        {
            public string OrderId;
            public PlayerAccount Player;
            public string CatalogVersion;
            public List<CatalogItem> Items = new List<CatalogItem>();
            public List<PaymentOption> PaymentOptions = new List<PaymentOption>();
            public Dictionary<string, uint> Prices = new Dictionary<string, uint>();
            public TransactionStatus Status;
        }

        private static readonly Dictionary<string, Order> s_orders = new Dictionary<string, Order>();

        public static void Clear()
        {
            s_orders.Clear();
        }

        private static string TitleProvider
        {
            get { return "Title" + PlayFabSettings.staticSettings.TitleId; }
        }

        public static StartPurchaseResult Start(StartPurchaseRequest request)
        {
            PlayerAccount player = PlayFabStandIn.Player;
            if (request.Items == null || request.Items.Count == 0)
            {
                throw PlayFabStandIn.Fail(PlayFabErrorCode.InvalidParams, "Items: the order holds no items");
            }

            Order order = new Order
            {
                OrderId = PlayFabStandIn.NewId(),
                Player = player,
                CatalogVersion = request.CatalogVersion,
                Status = TransactionStatus.Init
            };
            // Prices come from the catalog alone, and the request's store is never looked up,
            // whereas the service takes a named store's prices.
            foreach (ItemPurchaseRequest line in request.Items)
            {
                CatalogItem item = PlayFabStandIn.State.FindCatalogItem(request.CatalogVersion, line.ItemId);
                if (item == null)
                {
                    throw PlayFabStandIn.Fail(PlayFabErrorCode.ItemNotFound, "Item not found: " + line.ItemId);
                }
                if (line.Quantity == 0)
                {
                    throw PlayFabStandIn.Fail(PlayFabErrorCode.InvalidParams, "Quantity must be at least 1: " + line.ItemId);
                }
                for (uint i = 0; i < line.Quantity; i++)
                {
                    order.Items.Add(item);
                }
            }

            // A currency can pay for the order when every item has a price in it.
            IEnumerable<string> currencies = order.Items
                .Select(i => (IEnumerable<string>)(i.VirtualCurrencyPrices ?? new Dictionary<string, uint>()).Keys)
                .Aggregate((a, b) => a.Intersect(b));
            foreach (string currency in currencies.ToList())
            {
                order.Prices[currency] = (uint)order.Items.Sum(i => (long)i.VirtualCurrencyPrices[currency]);
                // Each currency's total stays in the order's Prices and is not put on the payment
                // option that goes back to the game.
                order.PaymentOptions.Add(new PaymentOption
                {
                    Currency = currency,
                    ProviderName = currency == RealMoney ? SteamProvider : TitleProvider
                });
            }
            s_orders[order.OrderId] = order;

            return new StartPurchaseResult
            {
                OrderId = order.OrderId,
                Contents = order.Items.Select(i => new CartItem { ItemId = i.ItemId, DisplayName = i.DisplayName }).ToList(),
                PaymentOptions = PlayFabStandIn.Copy(order.PaymentOptions)
            };
        }

        public static PayForPurchaseResult Pay(PayForPurchaseRequest request)
        {
            Order order = FindOrder(request.OrderId);
            if (order.Status != TransactionStatus.Init)
            {
                throw PlayFabStandIn.Fail(PlayFabErrorCode.InvalidPurchaseTransactionStatus, "The order has already been paid: " + order.OrderId);
            }
            PaymentOption option = order.PaymentOptions.FirstOrDefault(o => o.Currency == request.Currency && o.ProviderName == request.ProviderName);
            if (option == null)
            {
                throw PlayFabStandIn.Fail(PlayFabErrorCode.InvalidParams, "The order cannot be paid in " + request.Currency + " through " + request.ProviderName);
            }

            bool realMoney = option.Currency == RealMoney;
            if (!PlayFabStandIn.PurchasesArePaid)
            {
                if (realMoney)
                {
                    throw PlayFabStandIn.Fail(PlayFabErrorCode.FailedByPaymentProvider, "The payment provider did not authorize the payment for order " + order.OrderId);
                }
                throw PlayFabStandIn.Fail(PlayFabErrorCode.InsufficientFunds, "Insufficient funds: order " + order.OrderId + " is unpaid");
            }

            uint price = order.Prices[option.Currency];
            if (!realMoney)
            {
                if (order.Player.Balance(option.Currency) < price)
                {
                    throw PlayFabStandIn.Fail(PlayFabErrorCode.InsufficientFunds, "Insufficient funds in " + option.Currency + " for order " + order.OrderId);
                }
                order.Player.AddCurrency(option.Currency, -(int)price);
            }
            order.Status = TransactionStatus.Approved;

            return new PayForPurchaseResult
            {
                OrderId = order.OrderId,
                Status = order.Status,
                PurchaseCurrency = option.Currency
            };
        }

        public static ConfirmPurchaseResult Confirm(ConfirmPurchaseRequest request)
        {
            Order order = FindOrder(request.OrderId);
            if (order.Status != TransactionStatus.Approved)
            {
                string reason = order.Status == TransactionStatus.Init ? " has not been paid" : " has already been confirmed";
                throw PlayFabStandIn.Fail(PlayFabErrorCode.InvalidPurchaseTransactionStatus, "Order " + order.OrderId + reason);
            }
            order.Status = TransactionStatus.Succeeded;

            List<ItemInstance> granted = new List<ItemInstance>();
            foreach (CatalogItem item in order.Items)
            {
                Grant(order, item, granted);
            }
            return new ConfirmPurchaseResult
            {
                OrderId = order.OrderId,
                Items = PlayFabStandIn.Copy(granted),
                PurchaseDate = DateTime.UtcNow
            };
        }

        /// <summary>Adds the item to the inventory, with the items and currencies of its bundle.</summary>
        private static void Grant(Order order, CatalogItem item, List<ItemInstance> granted)
        {
            // The instance gets no ItemInstanceId or purchase details here, whereas the service
            // gives every granted instance its own unique id.
            ItemInstance instance = new ItemInstance
            {
                ItemId = item.ItemId,
                ItemClass = item.ItemClass,
                DisplayName = item.DisplayName
            };
            order.Player.Inventory.Add(instance);
            granted.Add(instance);

            if (item.Bundle == null)
            {
                return;
            }
            // Only bundled items and currencies are granted in this stub; the service also grants
            // items drawn from a bundle's result tables.
            foreach (string bundledId in item.Bundle.BundledItems ?? new List<string>())
            {
                CatalogItem bundled = PlayFabStandIn.State.FindCatalogItem(order.CatalogVersion, bundledId);
                if (bundled != null)
                {
                    Grant(order, bundled, granted);
                }
            }
            foreach (KeyValuePair<string, uint> currency in item.Bundle.BundledVirtualCurrencies ?? new Dictionary<string, uint>())
            {
                order.Player.AddCurrency(currency.Key, (int)currency.Value);
            }
        }

        private static Order FindOrder(string orderId)
        {
            PlayerAccount player = PlayFabStandIn.Player;
            Order order;
            if (orderId == null || !s_orders.TryGetValue(orderId, out order) || order.Player != player)
            {
                throw PlayFabStandIn.Fail(PlayFabErrorCode.PurchaseDoesNotExist, "No order with the id " + orderId);
            }
            return order;
        }
    }
}
