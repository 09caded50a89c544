// Stand-in for Unity IAP's product data and store receipts (ProductMetadata, AppleInAppPurchaseReceipt, GooglePlayReceipt): plain data holders.
using System;

namespace UnityEngine.Purchasing
{
    /// <summary>A product as the store shows it to the player.</summary>
    public class ProductMetadata
    {
        public string localizedPriceString { get; }
        public string localizedTitle { get; }
        public string localizedDescription { get; }

        public ProductMetadata(string priceString, string title, string description)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public enum GooglePurchaseState { Purchased, Cancelled, Refunded }

    /// <summary>One purchase as written in an App Store receipt; dates that do not apply stay default(DateTime).</summary>
    public class AppleInAppPurchaseReceipt
    {
        public string productID { get; internal set; }
        public DateTime originalPurchaseDate { get; internal set; }
        public string originalTransactionIdentifier { get; internal set; }
        public DateTime purchaseDate { get; internal set; }
        public string transactionID { get; internal set; }
        public int quantity { get; internal set; }
        public DateTime cancellationDate { get; }
        public DateTime subscriptionExpirationDate { get; }
    }

    /// <summary>One purchase as written in a Google Play receipt.</summary>
    public class GooglePlayReceipt
    {
        public string packageName { get; }
        public string productID { get; }
        public DateTime purchaseDate { get; }
        public GooglePurchaseState purchaseState { get; }
        public string transactionID { get; }
        public string purchaseToken { get; }

        public GooglePlayReceipt(string productID, string transactionID, string packageName, string purchaseToken, DateTime purchaseDate, GooglePurchaseState purchaseState)
        {
            this.productID = productID;
            this.transactionID = transactionID;
            this.packageName = packageName;
            this.purchaseToken = purchaseToken;
            this.purchaseDate = purchaseDate;
            this.purchaseState = purchaseState;
        }
    }
}
