// Stand-in for the OpenIAB billing plug-in: the answer to a query of the store, the purchases the
// player owns and the products on sale.
using System.Collections.Generic;

namespace OnePF
{
    public class Inventory
    {
        private readonly List<SkuDetails> skus;
        private readonly List<Purchase> purchases;

        internal Inventory(List<SkuDetails> skus, List<Purchase> purchases)
        {
            this.skus = skus;
            this.purchases = purchases;
        }

        public List<SkuDetails> GetAllAvailableSkus()
        {
            return new List<SkuDetails>(skus);
        }

        public List<Purchase> GetAllPurchases()
        {
            return new List<Purchase>(purchases);
        }

        public Purchase GetPurchase(string sku)
        {
            foreach (Purchase purchase in purchases)
            {
                if (purchase.Sku == sku)
                {
                    return purchase;
                }
            }
            return null;
        }

        public override string ToString()
        {
            return "Inventory: " + skus.Count + " skus, " + purchases.Count + " purchases";
        }
    }
}
