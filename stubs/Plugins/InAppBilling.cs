// Stand-in for Plugin.InAppBilling 2.x (the Play Store billing), as 004's PlayStoreMarketplace calls it. The store
// answers unpaid: it connects, a purchase buys nothing (null) unless a test set one for the product through
// AddPurchase, and it holds only the purchases a test sets. Products are answered with the store's price.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace Plugin.InAppBilling
{
    public enum ItemType
    {
        InAppPurchase,
        Subscription,
    }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
        public string Payload { get; set; }
    }

    public class InAppBillingProduct
    {
        public string LocalizedPrice { get; set; }
    }

    public static class CrossInAppBilling
    {
        public static InAppBillingImplementation Current { get; } = new InAppBillingImplementation();
    }

    public class InAppBillingImplementation
    {
        private readonly List<(ItemType Type, InAppBillingPurchase Purchase)> _purchases = new List<(ItemType, InAppBillingPurchase)>();

        /// <summary>The price the store shows for each product.</summary>
        public string LocalizedPrice { get; set; } = "€9.99";

        /// <summary>The test's hook: the store holds this purchase from now on.</summary>
        public void AddPurchase(ItemType type, InAppBillingPurchase purchase) => _purchases.Add((type, purchase));

        public static void HandleActivityResult(int requestCode, Result resultCode, Intent data) { }

        public Task<bool> ConnectAsync(ItemType itemType) => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        /// <summary>Nothing can be bought here: the purchase a test set for the product, else null, as when the buyer cancels.</summary>
        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload) =>
            Task.FromResult(_purchases.FirstOrDefault(p => p.Type == itemType && p.Purchase.ProductId == productId).Purchase);

        public Task<InAppBillingPurchase> ConsumePurchaseAsync(string productId, ItemType itemType, string payload)
        {
            var held = _purchases.FirstOrDefault(p => p.Type == itemType && p.Purchase.ProductId == productId && p.Purchase.Payload == payload);
            _purchases.Remove(held);
            return Task.FromResult(held.Purchase);
        }

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType) =>
            Task.FromResult(_purchases.Where(p => p.Type == itemType).Select(p => p.Purchase).ToList().AsEnumerable());

        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds) =>
            Task.FromResult(productIds.Select(id => new InAppBillingProduct { LocalizedPrice = LocalizedPrice }).ToList().AsEnumerable());
    }
}
