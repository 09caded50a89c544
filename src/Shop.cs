/*
 * Drives the store screen. The three purchase methods open the modal and ask IAPManager to buy a
 * product by name, and purchaseCompleted applies the reward and disables the buttons of one-time
 * products. show records whether the screen is visible, refreshes the piggybank labels and, on its
 * first call only, caches localized product data, fills in prices and disables buttons for
 * products already bought. A timer started in Start updates the rewarded-ad button and its
 * countdown each second while the screen is visible.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using EasyMobile;

public class Shop : MonoBehaviour
{
    /// <summary>
    /// Null until the first call to show; keyed by product name.
    /// </summary>
    Dictionary<string, ProductMetadata> localizedProducts;

    public GameObject BittyBankCost;
    public GameObject DoubleTheBitsCost;
    public GameObject RemoveAdsCost;

    public GameObject DoubleTheBitsButton;
    public GameObject RemoveAdsButton;
    public GameObject RewardedAdsButton;

    public GameObject RewardedAdsFreeBadge;

    public GameObject PiggyBankLabel;
    public GameObject PiggyBankMultiplierLabel;
    /// <summary>
    /// Set by show; adCheckInterval does nothing while it is false, and the doubler is not applied
    /// to the game while it is true.
    /// </summary>
    bool isShopShowing = false;

    public GameObject WatchAdRemainingTime;

    private void Start()
    {
        // Runs first after one second, then every second for the life of this component.
        InvokeRepeating("adCheckInterval", 1, 1); // check every second to see if we can show an ad
    }

    private void Update()
    {
    }

    public void PurchaseBittyBank()
    {
        GetComponent<GameManager>().GetComponent<UIManager>().showHideModal(true);
        Debug.Log("PurchaseBittyBank");
        IAPManager.Purchase("Bitty Bank");
    }

    public void PurchaseDoubler()
    {
        GetComponent<GameManager>().GetComponent<UIManager>().showHideModal(true);
        Debug.Log("PurchaseDoubler");
        IAPManager.Purchase("Double the Bits");
    }

    public void PurchaseRemoveAds()
    {
        GetComponent<GameManager>().GetComponent<UIManager>().showHideModal(true);
        Debug.Log("PurchaseRemoveAds");
        IAPManager.Purchase("Remove Ads");
    }

    public void purchaseCompleted(IAPProduct product)
    {
        // A product has been purchased successfully, do something
        if (product.Name.Equals("Bitty Bank"))
        {
            // Claims the piggybank and saves at once so the reward persists, then refreshes the
            // labels.
            GetComponent<PlayerData>().claimPiggybank();
            GetComponent<PlayerData>().SavePlayerState();
            updatePiggybankDisplay();
        }
        if (product.Name.Equals("Double the Bits"))
        {
            if (!isShopShowing)
            {
                GetComponent<GameManager>().doubleBitsPurchased(); // can't edit current score
            }
            // The button is disabled whether or not the doubler was applied to the game just now.
            DoubleTheBitsButton.GetComponent<Button>().interactable = false;
            DoubleTheBitsButton.GetComponent<Animator>().SetBool("Disabled", true);
        }
        if (product.Name.Equals("Remove Ads"))
        {
            AdManager.RemoveAds();
            RemoveAdsButton.GetComponent<Button>().interactable = false;
            RemoveAdsButton.GetComponent<Animator>().SetBool("Disabled", true);
        }
    }

    public void purchaseFailed(IAPProduct product)
    {
    }

    public void updatePiggybankDisplay()
    {
        PiggyBankLabel.GetComponent<TextMeshProUGUI>().text = GetComponent<PlayerData>().playerState.PiggybankTotal.ToString();
        PiggyBankMultiplierLabel.GetComponent<TextMeshProUGUI>().text = GetComponent<PlayerData>().playerState.PiggybankMultiplier.ToString();
    }

    private void updatePrices()
    {
        // Each lookup expects its product name to be present in the cached catalog.
        BittyBankCost.GetComponent<TextMeshProUGUI>().text = localizedProducts["Bitty Bank"].localizedPriceString;
        DoubleTheBitsCost.GetComponent<TextMeshProUGUI>().text = localizedProducts["Double the Bits"].localizedPriceString;
        RemoveAdsCost.GetComponent<TextMeshProUGUI>().text = localizedProducts["Remove Ads"].localizedPriceString;
    }

    public void adCheckInterval()
    {
        if (!isShopShowing)
        {
            return;
        }

        int secondsRemaining = GetComponent<PlayerData>().getSecondsRemainingToWatchNextAd();
        // Zero or less means an ad can be watched: the countdown is cleared, the button enabled
        // and the free badge shown.
        if (secondsRemaining <= 0)
        {
            WatchAdRemainingTime.GetComponent<TextMeshProUGUI>().text = string.Empty;
            RewardedAdsButton.GetComponent<Button>().interactable = true;
            RewardedAdsButton.GetComponent<Animator>().SetBool("Disabled", false);
            RewardedAdsButton.GetComponent<Animator>().SetBool("Normal", true);
            RewardedAdsButton.GetComponent<Animator>().SetBool("Highlighted", false);
            RewardedAdsButton.GetComponent<Animator>().SetBool("Pressed", false);
            RewardedAdsFreeBadge.SetActive(true);
            return;
        }

        // Splits seconds into mm:ss; e.g. 125 gives 2 and 5, shown as "02:05", and 100 minutes or
        // more shows three digits.
        int min = secondsRemaining / 60;
        int seconds = secondsRemaining - (min * 60);


        string minText = min < 10 ? "0" + min : min.ToString();
        string secondsText = seconds < 10 ? "0" + seconds : seconds.ToString();

        WatchAdRemainingTime.GetComponent<TextMeshProUGUI>().text = "Watch again in: " + minText + ":" + secondsText;
        RewardedAdsButton.GetComponent<Button>().interactable = false;
        // Every animator flag is set so the button shows only the disabled state; the ready branch
        // above does the reverse.
        RewardedAdsButton.GetComponent<Animator>().SetBool("Disabled", true);
        RewardedAdsButton.GetComponent<Animator>().SetBool("Normal", false);
        RewardedAdsButton.GetComponent<Animator>().SetBool("Highlighted", false);
        RewardedAdsButton.GetComponent<Animator>().SetBool("Pressed", false);
        RewardedAdsFreeBadge.SetActive(false);
    }

    public void show(bool hideOrShow)
    {
        isShopShowing = hideOrShow;

        updatePiggybankDisplay();
        // Runs only once; later calls keep the first cached prices and button states, including
        // calls that hide the screen.
        if (localizedProducts == null)
        {
            localizedProducts = new Dictionary<string,ProductMetadata>();
            IAPProduct[] products = IAPManager.GetAllIAPProducts();
            foreach (IAPProduct product in products)
            {
                localizedProducts.Add(product.Name, IAPManager.GetProductLocalizedData(product.Name));
            }

            updatePrices();

            // disable buttons on the up-front-cost products (Double the Bits, Remove Ads)
            // IF they've been purchased already
            InAppPurchase inAppPurchase = GetComponent<InAppPurchase>();
            if (inAppPurchase.hasPurchasedProduct("Double the Bits"))
            {
                DoubleTheBitsButton.GetComponent<Button>().interactable = false;
                DoubleTheBitsButton.GetComponent<Animator>().SetBool("Disabled", true);
                DoubleTheBitsButton.GetComponent<Animator>().SetBool("Normal", false);
                DoubleTheBitsButton.GetComponent<Animator>().SetBool("Highlighted", false);
                DoubleTheBitsButton.GetComponent<Animator>().SetBool("Pressed", false);
            }
            if (inAppPurchase.hasPurchasedProduct("Remove Ads"))
            {
                RemoveAdsButton.GetComponent<Button>().interactable = false;
                RemoveAdsButton.GetComponent<Animator>().SetBool("Disabled", true);
                RemoveAdsButton.GetComponent<Animator>().SetBool("Normal", false);
                RemoveAdsButton.GetComponent<Animator>().SetBool("Highlighted", false);
                RemoveAdsButton.GetComponent<Animator>().SetBool("Pressed", false);
            }
        }
    }
}
