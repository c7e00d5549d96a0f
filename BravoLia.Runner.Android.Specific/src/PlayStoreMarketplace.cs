/*
 * Sells and verifies a one-year subscription through the Plugin.InAppBilling API. Connect hands
 * the current MvvmCross top activity to CrossCurrentActivity for the plugin's use. Each operation
 * opens its own billing connection and disconnects afterwards. Buy1Year returns a purchase token,
 * GetRecipt1Year returns the held purchase serialized as JSON, and Fulfill1Year takes that JSON
 * back to consume the purchase. Errors are logged and turned into empty strings, false or "N/A".
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Utilities;
using Android.Content;
using MvvmCross;
using MvvmCross.Platforms.Android;
using Plugin.CurrentActivity;
using Plugin.InAppBilling;
using Newtonsoft.Json;

namespace BravoLia.Runner.Android.Specific
{
    public class PlayStoreMarketplace : IMarketplace
    {

        //1-year subscription
        private const string PRODUCT_TO_BUY = "premium_annual";
        private const string test_product_Purchased = "android.test.purchased";	// Simulates a successful purchase 	
        private const string test_product_Canceled = "android.test.canceled";	// Simulates a canceled purchase 	
        private const string test_product_Refunded = "android.test.refunded";	// Simulates a refunded purchase 	
        private const string test_product_Unavailable = "android.test.item_unavailable";	// Simulates a checkout failure because an item is not available for purchase 	


        public async Task<bool> Connect()
        {
            // Always completes with true; its only work is passing the activity on.
            CrossCurrentActivity.Current.Activity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            return await Task.FromResult(true);
        }

        public async Task<bool> Disconnect()
        {
            return await Task.FromResult(true);
        }

        public async Task<string> Buy1Year(string username, Guid userid)
        {
            var ret = "";
            try
            {
                // The connection is opened with the in-app purchase type, although the product is
                // then bought as a subscription.
                var connected = await CrossInAppBilling.Current.ConnectAsync(ItemType.InAppPurchase);
                if (!connected)
                {
                    throw new System.Exception("PRINOVO Connection failed");
                }
                //try to purchase item
                var purchase = await CrossInAppBilling.Current.PurchaseAsync(PRODUCT_TO_BUY, ItemType.Subscription, userid.ToString() + "|" + username);
                if (purchase == null)
                {
                    // An empty string means no purchase was made, both here and when an exception
                    // is caught below.
                    ret = "";
                    //Not purchased because Purchase = null (most likely because user canceled the process before finishing)
                }
                else
                {
                    var token = purchase.PurchaseToken; //Retrieve the Token used to complete the transaction (must be sent to the server and used to set the user to premium))
                    ret = token;
                }
            }
            catch (System.Exception e)
            {
                PrinovoLogger<PlayStoreMarketplace>.Trace("Buy1Year " + e.Message);
            }
            finally
            {
                // Runs whether the purchase succeeded, was cancelled or threw.
                await CrossInAppBilling.Current.DisconnectAsync();
            }

            return ret;
        }

        public async Task<bool> Fulfill1Year(string receipt_string)
        {
            // Expects the JSON produced by GetRecipt1Year. It is parsed before the try block, so
            // malformed input reaches the caller as an exception instead of being logged.
            var receipt = JsonConvert.DeserializeObject<InAppBillingPurchase>(receipt_string);
            InAppBillingPurchase purchase = null;
            try
            {
                var connected = await CrossInAppBilling.Current.ConnectAsync(ItemType.InAppPurchase);
                if (!connected)
                {
                    throw new System.Exception("PRINOVO Connection failed");
                }

                //consume token
                purchase = await CrossInAppBilling.Current.ConsumePurchaseAsync(PRODUCT_TO_BUY, ItemType.Subscription, receipt.Payload);
                PrinovoLogger<PlayStoreMarketplace>.Trace("Buy1Year " + purchase?.ProductId);
            }

            catch (System.Exception e)
            {
                PrinovoLogger<PlayStoreMarketplace>.Trace("Buy1Year " + e.Message);
            }
            finally
            {
                await CrossInAppBilling.Current.DisconnectAsync();
            }
            // True only when the plugin returned a purchase object.
            return purchase != null;
        }


        public async Task<string> GetRecipt1Year()
        {
            var purchase_token = "";
            try
            {
                var connected = await CrossInAppBilling.Current.ConnectAsync(ItemType.InAppPurchase);
                if (!connected)
                {
                    throw new System.Exception("PRINOVO Connection failed");
                }			

                // When several subscriptions come back, each is logged and the last one wins,
                // because every loop pass overwrites purchase_token. An empty or null list yields
                // "".
                var purchases = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.Subscription);
                if (purchases != null)
                {
                    foreach (var p in purchases)
                    {
                        PrinovoLogger<PlayStoreMarketplace>.Trace("GetRecipt1Year " + p?.ProductId);
                        purchase_token = JsonConvert.SerializeObject(p);
                    }
                }
                await CrossInAppBilling.Current.DisconnectAsync();
            }
            catch (System.Exception e)
            {
                PrinovoLogger<PlayStoreMarketplace>.Trace("GetRecipt1Year " + e.Message);
            }

            return purchase_token;

        }

        public void AndroidOnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Must be called from the hosting activity's OnActivityResult so the plugin can finish
            // purchase flows.
            InAppBillingImplementation.HandleActivityResult(requestCode, resultCode, data);
        }

        private async Task<System.Collections.Generic.IEnumerable<InAppBillingProduct>> GetProductsInformation()
        {
            System.Collections.Generic.IEnumerable<InAppBillingProduct> products = null;
            try
            {
                string[] productIds = new[] { PRODUCT_TO_BUY };
                var connected = await CrossInAppBilling.Current.ConnectAsync(ItemType.InAppPurchase);
                if (!connected)
                {
                    throw new System.Exception("PRINOVO Connection failed");
                }			
                // Asks for details of the single subscription product. On any failure null is
                // returned.
                products = await CrossInAppBilling.Current.GetProductInfoAsync(ItemType.Subscription, productIds);
            }
            catch (System.Exception e)
            {
                PrinovoLogger<PlayStoreMarketplace>.Trace("GetProductInformation " + e.Message);
            }
            finally
            {
                await CrossInAppBilling.Current.DisconnectAsync();
            }


            return products;
        }

        public async Task<string> GetProductPrice()
        {
            var info = await GetProductsInformation();
            InAppBillingProduct product = null;
            if (info != null)
            {
                product = info.FirstOrDefault();
            }
            if (product == null)
            {
                // "N/A" covers both a failed lookup and an empty product list. Otherwise the
                // store's localized price string is returned.
                return "N/A";
            }
            else
            {
                return product.LocalizedPrice;
            }
        }

    }
}
