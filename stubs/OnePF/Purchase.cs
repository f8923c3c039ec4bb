// Stand-in for the OpenIAB billing plug-in: one purchase as the store reports it. The stand-in
// never makes one; a test builds it (with the OriginalJson and Signature it signed with its own
// key) and hands it to OpenIAB.SucceedNextPurchase or OpenIAB.AddOwnedPurchase.
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace OnePF
{
    public class Purchase
    {
        /// <summary>"inapp" or "subs".</summary>
        public string ItemType { get; set; }

        public string Sku { get; set; }

        /// <summary>The store's signed purchase data (Google Play).</summary>
        public string OriginalJson { get; set; }

        /// <summary>Base64 RSA signature of OriginalJson (Google Play).</summary>
        public string Signature { get; set; }

        /// <summary>The App Store receipt (iOS).</summary>
        public string Receipt { get; set; }

        /// <summary>Milliseconds since 1970-01-01 UTC.</summary>
        public long PurchaseTime { get; set; }

        /// <summary>Milliseconds since 1970-01-01 UTC when a subscription ends; 0 when it does not.</summary>
        public long CancelTime { get; set; }

        public string Serialize()
        {
            Dictionary<string, object> fields = new Dictionary<string, object>();
            fields["itemType"] = ItemType;
            fields["sku"] = Sku;
            fields["originalJson"] = OriginalJson;
            fields["signature"] = Signature;
            fields["receipt"] = Receipt;
            fields["purchaseTime"] = PurchaseTime;
            fields["cancelTime"] = CancelTime;

            JsonSerializerOptions options = new JsonSerializerOptions();
            options.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
            return JsonSerializer.Serialize(fields, options);
        }

        public override string ToString()
        {
            return Serialize();
        }
    }
}
