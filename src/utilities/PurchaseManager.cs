using Plugin.InAppBilling;
using System;
using System.Linq;
using System.Threading.Tasks;
namespace WelteRix.utilities
{
    public class PurchaseManager
    {
        /// <summary>
        /// The one-off in-app product that unlocks the editor.
        /// </summary>
        public const string EDITOR_PRODUCT_ID = "editor";

        public void queryOfferings() {

        }

        /// <summary>
        /// Finalizes a single purchase, identified by its token, through the billing plugin.
        /// </summary>
        public async Task FinalizePurchaseAsync(string PurchaseToken) {
            await CrossInAppBilling.Current.FinalizePurchaseAsync(new string[] { PurchaseToken });
        }

        /// <summary>
        /// Buys the editor. Returns 2 when it was bought now, 1 when the store says it is already
        /// owned, 0 when nothing was bought. Either of the first two makes the running app the editor.
        /// </summary>
        public async Task<int> purchaseEditor()
        {
            IInAppBilling billing = CrossInAppBilling.Current;
            try
            {
                if (!await billing.ConnectAsync())
                    return 0;
                InAppBillingPurchase purchase = await billing.PurchaseAsync(EDITOR_PRODUCT_ID, ItemType.InAppPurchase);
                if (purchase == null || purchase.State != PurchaseState.Purchased)
                    return 0;
                if (!purchase.IsAcknowledged)
                    await FinalizePurchaseAsync(purchase.PurchaseToken);
                Constants.VERSION = Constants.FORTE_EDITOR_VERSION;
                return 2;
            }
            catch (InAppBillingPurchaseException e) when (e.PurchaseError == PurchaseError.AlreadyOwned)
            {
                Constants.VERSION = Constants.FORTE_EDITOR_VERSION;
                return 1;
            }
            catch (InAppBillingPurchaseException)
            {
                return 0;
            }
            finally
            {
                await billing.DisconnectAsync();
            }
        }

        /// <summary>
        /// Looks for an editor purchase made before, on this or another device of the account.
        /// </summary>
        public async Task<bool> restorePurchasesAsynk()
        {
            IInAppBilling billing = CrossInAppBilling.Current;
            try
            {
                if (!await billing.ConnectAsync())
                    return false;
                var purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase);
                if (purchases == null || !purchases.Any(p => p.ProductId == EDITOR_PRODUCT_ID && p.State == PurchaseState.Purchased))
                    return false;
                Constants.VERSION = Constants.FORTE_EDITOR_VERSION;
                return true;
            }
            finally
            {
                await billing.DisconnectAsync();
            }
        }

    }
}
