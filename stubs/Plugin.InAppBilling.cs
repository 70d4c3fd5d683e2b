// Stand-in for Plugin.InAppBilling, a billing service that can't be had here. It answers unpaid:
// the store knows no product, a purchase ends with none made and nothing was bought before. Only a
// test's own call to ReportPurchaseOf makes it report a purchase.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType
    {
        InAppPurchase,
    }

    public enum PurchaseState
    {
        Purchased,
        Restored,
        PaymentPending,
    }

    public enum PurchaseError
    {
        AppStoreUnavailable,
        BillingUnavailable,
        InvalidProduct,
        ItemUnavailable,
        PaymentInvalid,
        PaymentNotAllowed,
        ProductRequestFailed,
        RestoreFailed,
        ServiceUnavailable,
        UserCancelled,
    }

    /// <summary>
    /// Nothing in this stub sets PurchaseError, so it reads AppStoreUnavailable, the enum's first
    /// value. The plugin builds its exception with the error that actually occurred.
    /// </summary>
    public class InAppBillingPurchaseException : Exception
    {
        public PurchaseError PurchaseError { get; }
    }

    public class InAppBillingProduct
    {
        public string ProductId { get; set; }
        public string LocalizedPrice { get; set; }
    }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }
        public PurchaseState State { get; set; }
        public bool? IsAcknowledged { get; set; }
        public string PurchaseToken { get; set; }
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync();
        Task DisconnectAsync();
        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType);
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
        Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier);
    }

    public class InAppBillingImplementation : IInAppBilling
    {
        private readonly List<InAppBillingPurchase> _purchases = new List<InAppBillingPurchase>();
        private string _payableProductId;

        /// <summary>
        /// For a test only: the store's account starts afresh, and purchases of this product (of
        /// none for null) are paid for.
        /// </summary>
        public void ReportPurchaseOf(string productId)
        {
            _payableProductId = productId;
            _purchases.Clear();
        }

        /// <summary>
        /// This stub answers true without any billing service, whereas the plugin's call gives
        /// false when it cannot connect.
        /// </summary>
        public Task<bool> ConnectAsync() => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds) =>
            Task.FromResult(Enumerable.Empty<InAppBillingProduct>());

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType)
        {
            if (productId != _payableProductId)
            {
                return Task.FromResult<InAppBillingPurchase>(null);
            }
            var purchase = new InAppBillingPurchase
            {
                ProductId = productId,
                State = PurchaseState.Purchased,
                IsAcknowledged = false,
                PurchaseToken = Guid.NewGuid().ToString(),
            };
            _purchases.Add(purchase);
            return Task.FromResult(purchase);
        }

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType) =>
            Task.FromResult<IEnumerable<InAppBillingPurchase>>(_purchases.ToList());

        public Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier)
        {
            var results = new List<(string Id, bool Success)>();
            foreach (var token in transactionIdentifier)
            {
                var purchase = _purchases.FirstOrDefault(p => p.PurchaseToken == token);
                if (purchase != null)
                {
                    purchase.IsAcknowledged = true;
                }
                results.Add((token, purchase != null));
            }
            return Task.FromResult<IEnumerable<(string Id, bool Success)>>(results);
        }
    }

    public static class CrossInAppBilling
    {
        public static IInAppBilling Current { get; } = new InAppBillingImplementation();
    }
}
