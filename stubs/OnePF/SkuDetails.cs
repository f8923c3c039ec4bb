// Stand-in for the OpenIAB billing plug-in: a store's listing of one product (the stand-in's
// inventory lists none, so the game keeps the prices from its own Data/iap).
namespace OnePF
{
    public class SkuDetails
    {
        public string Sku { get; internal set; }

        public string Price { get; internal set; }

        public string PriceValue { get; internal set; }

        public string Description { get; internal set; }
    }
}
