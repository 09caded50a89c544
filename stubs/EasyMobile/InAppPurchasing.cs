// Stand-in for Easy Mobile's in-app purchasing (IAPManager): a store that answers "not paid" for every product unless a test marks it paid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace EasyMobile
{
    public static class IAPManager
    {
        const string PackageName = "com.example.game";

        sealed class Payment
        {
            public DateTime date;
            public string transactionId, token;
        }

        static readonly Dictionary<string, Payment> paid = new Dictionary<string, Payment>();
        static int paymentCount;

        public static event Action<IAPProduct> PurchaseCompleted;
        public static event Action<IAPProduct> PurchaseFailed;
        public static event Action RestoreCompleted;
        public static event Action RestoreFailed;

        static IAPManager()
        {
            EngineHost.OnReset += () =>
            {
                paid.Clear();
                paymentCount = 0;
                PurchaseCompleted = null; PurchaseFailed = null; RestoreCompleted = null; RestoreFailed = null;
            };
        }

        /// <summary>Test hook: from now on the store treats the product as paid for.</summary>
        public static void MarkPaidForTest(string productName)
        {
            if (GetIAPProductByName(productName) == null) throw new ArgumentException("No IAP product named " + productName, nameof(productName));
            if (paid.ContainsKey(productName)) return;
            paymentCount++;
            paid[productName] = new Payment
            {
                date = DateTime.UtcNow,
                transactionId = (1000000000000000L + paymentCount).ToString(CultureInfo.InvariantCulture),
                token = "token." + paymentCount.ToString(CultureInfo.InvariantCulture) + "." + productName.Replace(' ', '_').ToLowerInvariant(),
            };
        }

        /// <summary>
        /// Always true in this stub, while Easy Mobile's IsInitialized stays false until Unity IAP
        /// has finished initializing with the store.
        /// </summary>
        public static bool IsInitialized() => true;

        public static IAPProduct[] GetAllIAPProducts() => EM_Settings.InAppPurchasing.Products;

        public static IAPProduct GetIAPProductByName(string productName) =>
            GetAllIAPProducts().FirstOrDefault(p => p.Name == productName);

        /// <summary>
        /// Easy Mobile passes the purchase to the store and raises an event when the store answers;
        /// this stub answers at once, with PurchaseCompleted for a product marked paid and
        /// PurchaseFailed for any other product.
        /// </summary>
        public static void Purchase(string productName)
        {
            Debug.Log("IAP: purchasing " + productName);
            IAPProduct product = GetIAPProductByName(productName);
            if (product == null)
            {
                Debug.Log("IAP: purchase of " + productName + " failed, no such product");
                return;
            }
            if (paid.ContainsKey(productName))
            {
                Debug.Log("IAP: purchase of " + productName + " completed");
                PurchaseCompleted?.Invoke(product);
            }
            else
            {
                Debug.Log("IAP: purchase of " + productName + " failed, not paid");
                PurchaseFailed?.Invoke(product);
            }
        }

        /// <summary>There is no store account here, so nothing is restored; the restore itself completes.</summary>
        public static void RestorePurchases()
        {
            Debug.Log("IAP: restore completed, nothing to restore");
            RestoreCompleted?.Invoke();
        }

        public static bool IsProductOwned(string productName) => paid.ContainsKey(productName ?? "");

        /// <summary>
        /// Built from the price, title and description in the settings, not from the localized data
        /// the store returns in Easy Mobile.
        /// </summary>
        public static ProductMetadata GetProductLocalizedData(string productName)
        {
            IAPProduct p = GetIAPProductByName(productName);
            if (p == null) return null;
            return new ProductMetadata(p.Price, p.Title, p.Description);
        }

        public static AppleInAppPurchaseReceipt GetAppleIAPReceipt(string productName)
        {
            IAPProduct p = GetIAPProductByName(productName);
            if (p == null || !paid.TryGetValue(productName, out Payment pay)) return null;
            return new AppleInAppPurchaseReceipt
            {
                productID = p.Id,
                originalPurchaseDate = pay.date,
                originalTransactionIdentifier = pay.transactionId,
                purchaseDate = pay.date,
                transactionID = pay.transactionId,
                quantity = 1,
            };
        }

        public static GooglePlayReceipt GetGooglePlayReceipt(string productName)
        {
            IAPProduct p = GetIAPProductByName(productName);
            if (p == null || !paid.TryGetValue(productName, out Payment pay)) return null;
            string id = string.IsNullOrEmpty(p.AndroidId) ? p.Id : p.AndroidId;
            return new GooglePlayReceipt(id, "GPA." + pay.transactionId, PackageName, pay.token, pay.date, GooglePurchaseState.Purchased);
        }
    }
}
