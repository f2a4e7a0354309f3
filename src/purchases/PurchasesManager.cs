using Plugin.InAppBilling;
using System;
using System.Threading.Tasks;
namespace WelteRix.purchases
{
    public class PurchasesManager
    {
        public void queryOfferings() {

        }

        /// <summary>
        /// Finalizes a single purchase, identified by its token, through the billing plugin.
        /// </summary>
        public async Task FinalizePurchaseAsync(string PurchaseToken) {
            await CrossInAppBilling.Current.FinalizePurchaseAsync(new string[] { PurchaseToken });
        }

    }
}
