/*
 * Connects EasyMobile purchasing to the game's shop and UI. OnEnable subscribes to the IAPManager
 * purchase and restore events and OnDisable removes them; each handler hides the modal shown while
 * waiting, informs the Shop where relevant, and shows a native alert. A product picked from a
 * scrollable list becomes selectedProduct, which Purchase and ViewReceipt then use. ownedProducts
 * is filled by a check at Start and by completed purchases, and hasPurchasedProduct answers by
 * name from that list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing.Security;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using System.Text;
using System;
using EasyMobile;
using SgLib.UI;

/// <summary>
/// Basic implementation of IAP with EasyMobile.
/// </summary>
public class InAppPurchase : MonoBehaviour
{
    /// <summary>
    /// When set, Start logs the localized title, price and description of each configured product.
    /// </summary>
    public bool logProductLocalizedData;
    public GameObject scrollableListPrefab;
    public GameObject isInitInfo;
    public Text ownedProductsInfo;
    public Text selectedProductInfo;
    public GameObject receiptViewer;

    /// <summary>
    /// Set by OnItemSelected and cleared when no products are configured; Purchase and ViewReceipt
    /// refuse to act while it is null.
    /// </summary>
    private IAPProduct selectedProduct;
    /// <summary>
    /// Kept free of duplicates by the Contains checks before each Add.
    /// </summary>
    private List<IAPProduct> ownedProducts = new List<IAPProduct>();
    private GameManager gameManager;
    private Shop shop;

    void Awake()
    {
        // Both components are looked up on this same GameObject, as is the UIManager the handlers
        // use through gameManager.
        gameManager = GetComponent<GameManager>();
        shop = GetComponent<Shop>();
    }

    void OnEnable()
    {
        IAPProduct[] products2 = EM_Settings.InAppPurchasing.Products;

        // Pairing these with the removals in OnDisable keeps handlers from running while the
        // object is disabled and from being added twice when it is re-enabled.
        IAPManager.PurchaseCompleted += IAPManager_PurchaseCompleted;
        IAPManager.PurchaseFailed    += IAPManager_PurchaseFailed;
        IAPManager.RestoreCompleted += IAPManager_RestoreCompleted;
        IAPManager.RestoreFailed    += IAPManager_RestoreFailed;
    }

    void OnDisable()
    {
        IAPManager.PurchaseCompleted -= IAPManager_PurchaseCompleted;
        IAPManager.PurchaseFailed    -= IAPManager_PurchaseFailed;
        IAPManager.RestoreCompleted -= IAPManager_RestoreCompleted;
        IAPManager.RestoreFailed    -= IAPManager_RestoreFailed;
    }

    void IAPManager_PurchaseCompleted(IAPProduct product)
    {
        gameManager.GetComponent<UIManager>().showHideModal(false);
        // A product already owned is not added again, but the shop is still told about the
        // purchase.
        if (!ownedProducts.Contains(product))
        {
            ownedProducts.Add(product);
        }
        this.shop.purchaseCompleted(product);
        MobileNativeUI.Alert("Purchased Completed", "The purchase of product " + product.Name + " has completed successfully.");
    }

    void IAPManager_PurchaseFailed(IAPProduct product)
    {
        gameManager.GetComponent<UIManager>().showHideModal(false);
        this.shop.purchaseFailed(product);

        MobileNativeUI.Alert("Purchased Failed", "The purchase of product " + product.Name + " has failed.");
    }

    void IAPManager_RestoreCompleted()
    {
        // Restore handlers only hide the modal opened by RestorePurchases and report the outcome.
        gameManager.GetComponent<UIManager>().showHideModal(false);

        MobileNativeUI.Alert("Restore Completed", "Your purchases have been restored successfully.");
    }

    void IAPManager_RestoreFailed()
    {
        gameManager.GetComponent<UIManager>().showHideModal(false);

        MobileNativeUI.Alert("Restore Failed", "Restoring purchases failed, please try again.");
    }

    // Use this for initialization
    void Start()
    {
        if (logProductLocalizedData)
        {
            foreach (IAPProduct p in EM_Settings.InAppPurchasing.Products)
            {
                ProductMetadata meta = IAPManager.GetProductLocalizedData(p.Name);

                // A null result is logged instead of read.
                if (meta != null)
                {
                    Debug.Log("Product Localized Title: " + meta.localizedTitle);
                    Debug.Log("Localized Price: " + meta.localizedPriceString);
                    Debug.Log("Product Localized Description: " + meta.localizedDescription);
                }
                else
                {
                    Debug.Log("Localized data is null");
                }
            }
        }

        StartCoroutine(CheckOwnedProducts()); 
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void SelectProduct()
    {
        IAPProduct[] availableProducts = EM_Settings.InAppPurchasing.Products;

        // With no configured products the selection is cleared and no list is opened.
        if (availableProducts == null || availableProducts.Length == 0)
        {
            MobileNativeUI.Alert("Alert", "You don't have any IAP product. Please go to Window > Easy Mobile > Settings and add some.");
            selectedProduct = null;
            return;
        }

        Dictionary<string, string> items = new Dictionary<string, string>();

        foreach (IAPProduct p in availableProducts)
        {
            // Dictionary.Add throws on a repeated key, so product names must be unique; the
            // subtitle shown is the product type.
            items.Add(p.Name, p.Type.ToString());
        }

        // The list's ItemSelected event delivers the choice to OnItemSelected.
        ScrollableList list = ScrollableList.Create(scrollableListPrefab, "PRODUCTS", items);
        list.ItemSelected += OnItemSelected;
    }

    public void Purchase()
    {
        if (selectedProduct != null)
        {
            // No result is returned here; the outcome arrives through the PurchaseCompleted or
            // PurchaseFailed handlers.
            IAPManager.Purchase(selectedProduct.Name);
        }
        else
        {
            MobileNativeUI.Alert("Alert", "Please select a product.");
        }
    }

    public void ViewReceipt()
    {
        if (selectedProduct == null)
        {
            MobileNativeUI.Alert("Alert", "Please select a product.");
            return;
        }

        // Receipts are read only on iOS and Android; other platforms, such as the editor, just log
        // a message.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // A null receipt leads to the alert below instead of the viewer.
            AppleInAppPurchaseReceipt appleReceipt = IAPManager.GetAppleIAPReceipt(selectedProduct.Name);

            if (appleReceipt != null)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("- Product ID: " + appleReceipt.productID);
                sb.Append("\n- Original Purchase Date: " + appleReceipt.originalPurchaseDate.ToShortDateString());
                sb.Append("\n- Original Transaction ID: " + appleReceipt.originalTransactionIdentifier);
                sb.Append("\n- Purchase Date: " + appleReceipt.purchaseDate.ToShortDateString());
                sb.Append("\n- Transaction ID: " + appleReceipt.transactionID);
                sb.Append("\n- Quantity: " + appleReceipt.quantity);
                sb.Append("\n- Cancellation Date: " + appleReceipt.cancellationDate.ToShortDateString());
                sb.Append("\n- Subscription Expiration Date: " + appleReceipt.subscriptionExpirationDate.ToShortDateString());

                ShowReceiptViewer(sb.ToString());
            }
            else
            {
                MobileNativeUI.Alert("Alert", "The receipt of this product could not be retrieved. Make sure the product is owned and receipt validation is enabled.");
            }
        }

        else if (Application.platform == RuntimePlatform.Android)
        {
            GooglePlayReceipt googleReceipt = IAPManager.GetGooglePlayReceipt(selectedProduct.Name);

            if (googleReceipt != null)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("- Package Name: " + googleReceipt.packageName);
                sb.Append("\n- Product ID: " + googleReceipt.productID);
                sb.Append("\n- Purchase Date: " + googleReceipt.purchaseDate.ToShortDateString());
                sb.Append("\n- Purchase State: " + googleReceipt.purchaseState.ToString());
                sb.Append("\n- Transaction ID: " + googleReceipt.transactionID);
                sb.Append("\n- Purchase Token: " + googleReceipt.purchaseToken);

                ShowReceiptViewer(sb.ToString());
            }
            else
            {
                MobileNativeUI.Alert("Alert", "The receipt of this product could not be retrieved. Make sure the product is owned and receipt validation is enabled.");
            }
        }
        else
        {
            Debug.Log("Please test on an iOS or Android device.");
        }
    }

    public void ShowReceiptViewer(string receiptContent)
    {
        // Activating the viewer first matters because GetComponentInChildren skips inactive
        // objects by default.
        receiptViewer.SetActive(true);
        receiptViewer.GetComponentInChildren<Text>().text = receiptContent;
    }

    public void HideReceiptViewer()
    {
        receiptViewer.SetActive(false);
    }

    public void RestorePurchases()
    {
        // The modal stays up until RestoreCompleted or RestoreFailed hides it.
        gameManager.GetComponent<UIManager>().showHideModal(true);

        IAPManager.RestorePurchases();
    }

    private void OnItemSelected(ScrollableList list, string title, string subtitle)
    {
        // Each SelectProduct call creates a new list and subscribes, so removing the handler here
        // leaves no handler behind.
        list.ItemSelected -= OnItemSelected;

        // Retrieve the selected product.
        selectedProduct = IAPManager.GetIAPProductByName(title);

        // Update selected product info.
        selectedProductInfo.text = "Selected product: " + selectedProduct.Name + " (" + selectedProduct.Type.ToString() + ")";
    }

    /// <summary>
    /// Compares names against ownedProducts, so it returns false until CheckOwnedProducts has run
    /// or a purchase has completed.
    /// </summary>
    public bool hasPurchasedProduct(String productName)
    {
        foreach(IAPProduct i in this.ownedProducts)
        {
            if(i.Name == productName)
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Waits half a second at most once if IAPManager is not yet initialized, then checks every
    /// configured product either way and adds owned ones not yet listed.
    /// </summary>
    IEnumerator CheckOwnedProducts()
    {
        // Initialization takes time.
        if (!IAPManager.IsInitialized())
            yield return new WaitForSeconds (0.5f);

        IAPProduct[] products = EM_Settings.InAppPurchasing.Products;
        if (products != null && products.Length > 0)
        {
            for (int i = 0; i < products.Length; i++)
            {
                IAPProduct p = products[i];

                if (IAPManager.IsProductOwned(p.Name) && !ownedProducts.Contains(p))
                {
                    ownedProducts.Add(p);
                }
            }
        }
    }
}
