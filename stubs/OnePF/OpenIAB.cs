// Stand-in for the OpenIAB billing plug-in: a store that answers unpaid. Billing is reported
// supported, the inventory holds nothing owned, and every purchase fails, unless a test hands in
// the purchase to report (SucceedNextPurchase) or the purchases the player owns (AddOwnedPurchase).
// Every answer arrives as an OpenIABEventManager event in the next frame. With VERIFY_EVERYTHING,
// a purchase whose signature does not verify against the store key given at init is refused, and
// is left out of the inventory.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace OnePF
{
    public static class OpenIAB
    {
        /// <summary>The Google Play answer for a failed purchase (BILLING_RESPONSE_RESULT_ERROR).</summary>
        private const int PURCHASE_FAILED_CODE = 6;
        private const string PURCHASE_FAILED_MESSAGE = "Error: no store on this device, nothing was paid";

        private static bool debugLogging;
        private static Options initOptions;
        private static readonly Dictionary<string, Dictionary<string, string>> skuMap = new Dictionary<string, Dictionary<string, string>>();
        private static readonly List<Purchase> succeedingPurchases = new List<Purchase>();
        private static readonly List<Purchase> ownedPurchases = new List<Purchase>();

        /// <summary>
        /// For tests: the next purchaseProduct or purchaseSubscription of purchase.Sku reports
        /// purchaseSucceededEvent with this purchase, as it is, instead of failing.
        /// </summary>
        public static void SucceedNextPurchase(Purchase purchase)
        {
            succeedingPurchases.Add(purchase);
        }

        /// <summary>
        /// For tests: the player owns this purchase; every queryInventory lists it until the game
        /// consumes it with consumeProduct.
        /// </summary>
        public static void AddOwnedPurchase(Purchase purchase)
        {
            ownedPurchases.Add(purchase);
        }

        public static void enableDebugLogging(bool enabled)
        {
            debugLogging = enabled;
        }

        public static void mapSku(string sku, string storeName, string storeSku)
        {
            if (!skuMap.ContainsKey(storeName))
            {
                skuMap[storeName] = new Dictionary<string, string>();
            }
            skuMap[storeName][sku] = storeSku;
        }

        public static void init(Options options)
        {
            Log("init, preferred stores: " + (options == null || options.prefferedStoreNames == null ? "" : string.Join(",", options.prefferedStoreNames)));
            initOptions = options;
            OpenIABEventManager.Post(OpenIABEventManager.RaiseBillingSupported);
        }

        public static void queryInventory(string[] skus)
        {
            Log("queryInventory " + (skus == null ? 0 : skus.Length) + " skus");
            OpenIABEventManager.Post(() =>
            {
                Inventory inventory = new Inventory(new List<SkuDetails>(), ownedPurchases.FindAll(Verified));
                OpenIABEventManager.RaiseQueryInventorySucceeded(inventory);
            });
        }

        public static void purchaseProduct(string sku)
        {
            Log("purchaseProduct " + sku);
            AnswerPurchase(sku);
        }

        public static void purchaseSubscription(string sku)
        {
            Log("purchaseSubscription " + sku);
            AnswerPurchase(sku);
        }

        public static void consumeProduct(Purchase purchase)
        {
            Log("consumeProduct " + (purchase == null ? "null" : purchase.Sku));
            if (purchase == null)
            {
                OpenIABEventManager.Post(() => OpenIABEventManager.RaiseConsumePurchaseFailed("No purchase to consume"));
                return;
            }

            ownedPurchases.Remove(purchase);
            OpenIABEventManager.Post(() => OpenIABEventManager.RaiseConsumePurchaseSucceeded(purchase));
        }

        public static void restoreTransactions()
        {
            Log("restoreTransactions");
            OpenIABEventManager.Post(OpenIABEventManager.RaiseRestoreSucceeded);
        }

        private static void AnswerPurchase(string sku)
        {
            Purchase purchase = succeedingPurchases.Find(p => p.Sku == sku);
            if (purchase != null)
            {
                succeedingPurchases.Remove(purchase);
                if (!Verified(purchase))
                {
                    OpenIABEventManager.Post(() => OpenIABEventManager.RaisePurchaseFailed(PURCHASE_FAILED_CODE, "Signature verification failed"));
                    return;
                }
                OpenIABEventManager.Post(() => OpenIABEventManager.RaisePurchaseSucceeded(purchase));
                return;
            }

            OpenIABEventManager.Post(() => OpenIABEventManager.RaisePurchaseFailed(PURCHASE_FAILED_CODE, PURCHASE_FAILED_MESSAGE));
        }

        /// <summary>
        /// True unless the options ask to verify everything and the purchase's signature does not
        /// verify (RSA, PKCS#1 v1.5 over SHA-1) against the Google store key.
        /// </summary>
        private static bool Verified(Purchase purchase)
        {
            if (initOptions == null || initOptions.verifyMode != OptionsVerifyMode.VERIFY_EVERYTHING)
            {
                return true;
            }
            string key;
            if (initOptions.storeKeys == null || !initOptions.storeKeys.TryGetValue(OpenIAB_Android.STORE_GOOGLE, out key))
            {
                return false;
            }
            try
            {
                using (RSA rsa = RSA.Create())
                {
                    rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(key), out _);
                    return rsa.VerifyData(Encoding.UTF8.GetBytes(purchase.OriginalJson ?? ""), Convert.FromBase64String(purchase.Signature ?? ""),
                        HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static void Log(string message)
        {
            if (debugLogging)
            {
                Debug.Log("OpenIAB: " + message);
            }
        }
    }
}
