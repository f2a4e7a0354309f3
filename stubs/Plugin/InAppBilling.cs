// Stand-in for Plugin.InAppBilling (the app store's billing service). It answers unpaid: the purchase
// flow ends without payment and no purchase is owned. Only a test's own call (AnswersPaid = true)
// makes it take payment; what is bought then stays owned for the rest of the run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType
    {
        InAppPurchase,
        Subscription
    }

    public enum PurchaseState
    {
        Purchased,
        Canceled,
        PaymentPending
    }

    public enum PurchaseError
    {
        UserCancelled,
        AlreadyOwned
    }

    public class InAppBillingPurchaseException : Exception
    {
        public PurchaseError PurchaseError { get; }

        public InAppBillingPurchaseException(PurchaseError error) : base(error.ToString())
        {
            PurchaseError = error;
        }
    }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
        public PurchaseState State { get; set; }
        public bool IsAcknowledged { get; set; }
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync(bool enablePendingPurchases = true);
        Task DisconnectAsync();
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType);
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
        Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier);
    }

    public class InAppBillingImplementation : IInAppBilling
    {
        /// <summary>
        /// False unless a test sets it: then a purchase is paid for.
        /// </summary>
        public bool AnswersPaid { get; set; }

        readonly List<InAppBillingPurchase> owned = new List<InAppBillingPurchase>();

        /// <summary>
        /// Always succeeds at once in this stub; the plugin gives false when it cannot connect to
        /// the store's billing service.
        /// </summary>
        public Task<bool> ConnectAsync(bool enablePendingPurchases = true) => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType)
        {
            if (owned.Any(p => p.ProductId == productId))
                throw new InAppBillingPurchaseException(PurchaseError.AlreadyOwned);
            if (!AnswersPaid)
                throw new InAppBillingPurchaseException(PurchaseError.UserCancelled);
            var purchase = new InAppBillingPurchase { ProductId = productId, PurchaseToken = Guid.NewGuid().ToString(), State = PurchaseState.Purchased };
            owned.Add(purchase);
            return Task.FromResult(purchase);
        }

        /// <summary>
        /// itemType is ignored here, so every owned purchase comes back, in-app items and
        /// subscriptions alike, whereas the plugin asks the store only for purchases of the given
        /// type.
        /// </summary>
        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            return Task.FromResult<IEnumerable<InAppBillingPurchase>>(owned.ToList());
        }

        public Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier)
        {
            var results = new List<(string Id, bool Success)>();
            foreach (string id in transactionIdentifier)
            {
                InAppBillingPurchase purchase = owned.FirstOrDefault(p => p.PurchaseToken == id);
                if (purchase != null)
                    purchase.IsAcknowledged = true;
                results.Add((id, purchase != null));
            }
            return Task.FromResult<IEnumerable<(string Id, bool Success)>>(results);
        }
    }

    public class CrossInAppBilling
    {
        public static IInAppBilling Current { get; set; } = new InAppBillingImplementation();
    }
}
