// Stand-in for Plugin.InAppBilling, the store's billing service. It answers unpaid: nothing is
// owned, and PurchaseAsync takes no payment. Only a test's own call (Owned, visible to the test
// assembly alone) can make a product owned.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType
    {
        InAppPurchase
    }

    public enum PurchaseError
    {
        AppStoreUnavailable,
        BillingUnavailable,
        PaymentInvalid,
        PaymentNotAllowed,
        DeveloperError,
        ItemUnavailable,
        GeneralError,
        UserCancelled,
        InvalidProduct,
        ProductRequestFailed,
        ServiceUnavailable,
        RestoreFailed
    }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }

        public string PurchaseToken { get; set; }
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error) : base(error.ToString())
        {
            PurchaseError = error;
        }

        public PurchaseError PurchaseError { get; }
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync(bool throwIfFailedToConnect = false);

        Task DisconnectAsync();

        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);

        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType);

        Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier);
    }

    public static class CrossInAppBilling
    {
        public static IInAppBilling Current { get; } = new InAppBillingImplementation();
    }

    internal sealed class InAppBillingImplementation : IInAppBilling
    {
        internal readonly HashSet<string> Owned = new HashSet<string>();

        /// <summary>
        /// Connecting always succeeds, whatever the argument.
        /// </summary>
        public Task<bool> ConnectAsync(bool throwIfFailedToConnect = false) => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType) =>
            Task.FromResult<IEnumerable<InAppBillingPurchase>>(Owned.Select(id => new InAppBillingPurchase { ProductId = id, PurchaseToken = "token-" + id }).ToList());

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType) => throw new InAppBillingPurchaseException(PurchaseError.BillingUnavailable);

        /// <summary>
        /// A token succeeds only when it equals "token-" plus an owned product id, the form
        /// GetPurchasesAsync hands out. Every other token gives false.
        /// </summary>
        public Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier) =>
            Task.FromResult<IEnumerable<(string Id, bool Success)>>(transactionIdentifier.Select(token => (token, Owned.Any(id => "token-" + id == token))).ToList());
    }
}
