/*
 * Covers the shop panel, in-app purchases, the rewarded-ad cooldown and payout, the interstitial
 * and banner rules, and replacing the built-in ad configuration with one fetched over HTTP. A
 * purchase fails unless IAPManager.MarkPaidForTest has marked the product first, so each test
 * decides which purchases succeed before it clicks. Results are read from captured output lines,
 * labels, button interactable flags, the PlayerState in memory and the saved PlayerData.json. The
 * last theory serves the ad configuration through a local TCP listener that is set as
 * HttpClient.DefaultProxy.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using EasyMobile;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
    static string Label(string name) => ConsoleHost.Find(name).GetComponent<TextMeshProUGUI>().text;
    /// <summary>
    /// A shop button counts as enabled when its Button component is interactable.
    /// </summary>
    static bool Enabled(GameObject button) => button.GetComponent<Button>().interactable;

    [Fact]
    public void ShopShowsPricesAndPiggybankAndAnUnpaidPurchaseChangesNothing()
    {
        string dataPath = Game.Start();
        Shop shop = Game.Get<Shop>();
        PlayerState state = Game.Get<PlayerData>().playerState;
        // The show command prints the open panels and labels; a fresh save shows a piggybank of
        // 100 with multiplier 1.
        Game.Run("click ShopButton\nshow");
        Assert.Contains("panels: MainMenuPanel, ShopPanel", EngineHost.Output);
        Assert.Equal(new[] { "$0.99", "$1.99", "$2.99", "100", "1" },
            new[] { "BittyBankCost", "DoubleTheBitsCost", "RemoveAdsCost", "PiggyBank", "PiggyBankMultiplier" }.Select(Label));

        // With nothing marked paid, each purchase logs a failed alert. The modal's Animator keeps
        // Open set while the object is inactive, and currency, piggybank, buttons, ad removal and
        // the saved file all stay unchanged.
        Game.Run("click BittyBankButton\nclick DoubleTheBitsButton\nclick RemoveAdsButton");
        foreach (string product in new[] { "Bitty Bank", "Double the Bits", "Remove Ads" })
            Assert.Contains("Alert: Purchased Failed - The purchase of product " + product + " has failed.", EngineHost.Output);
        GameObject modal = ConsoleHost.Find("ModalWindow");
        Assert.True(modal.GetComponent<Animator>().GetBool("Open"));
        Assert.False(modal.activeSelf);
        Assert.Equal((0, 100f, 1f), (state.Currency, state.PiggybankTotal, state.PiggybankMultiplier));
        Assert.True(Enabled(shop.DoubleTheBitsButton) && Enabled(shop.RemoveAdsButton));
        Assert.False(AdManager.IsAdRemoved());
        Assert.Contains("\"Currency\":0,", File.ReadAllText(Path.Combine(dataPath, "PlayerData.json")));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void PaidPurchasesClaimThePiggybankDoubleTheRoundAndRemoveAds()
    {
        string dataPath = Game.NewDataPath();
        // Scene 1 is started directly, instead of through Game.Start, so that Remove Ads can be
        // marked paid before the first frame runs. Its shop button must then be disabled.
        ConsoleHost.Start(dataPath, 1);
        IAPManager.MarkPaidForTest("Remove Ads"); // owned before the game starts
        EngineHost.Frame();
        Shop shop = Game.Get<Shop>();
        GameManager gm = Game.Get<GameManager>();
        PlayerData data = Game.Get<PlayerData>();
        Game.Run(Game.FirstPlay);
        // The round is played without steering until the summary shows, and only then are the
        // other two products marked paid.
        Player.Play(() => ConsoleHost.Find("SummaryPanel").activeSelf, catching: false);
        IAPManager.MarkPaidForTest("Double the Bits");
        IAPManager.MarkPaidForTest("Bitty Bank");

        // With MoneyEarned at 3, the summary doubler gives 6 earned and 6 currency. It also
        // disables the shop's own doubler button, because that product is now owned.
        gm.MoneyEarned = 3; // the summary's doubler, outside the shop
        Game.Run("click DoubleTheBitsSummaryButton");
        Assert.Equal((6, 6), (gm.MoneyEarned, data.playerState.Currency));
        Assert.False(Enabled(shop.DoubleTheBitsButton));

        Game.Run("click MenuButton\nclick ShopButton");
        Assert.False(Enabled(shop.RemoveAdsButton));
        // With the total at 150.2, Bitty Bank takes currency from 6 to 157, which is 151 more
        // (150.2 rounded up). It resets the total to 100 and raises the multiplier from 1 to 1.5.
        data.playerState.PiggybankTotal = 150.2f;
        Game.Run("click BittyBankButton\nclick RemoveAdsButton\nclick DoubleTheBitsButton");
        Assert.Equal((157, 100f, 1.5f), (data.playerState.Currency, data.playerState.PiggybankTotal, data.playerState.PiggybankMultiplier));
        Assert.Equal("100", Label("PiggyBank"));
        // The buttons of the two owned products are disabled, so their clicks only log a refusal,
        // and just two purchases complete.
        Assert.Equal(new[] { "RemoveAdsButton can't be pressed now.", "DoubleTheBitsButton can't be pressed now." }, EngineHost.Output.TakeLast(2));
        Assert.Equal(2, EngineHost.Output.Count(l => l.StartsWith("Alert: Purchased Completed")));
        Assert.Contains("\"Currency\":157,", File.ReadAllText(Path.Combine(dataPath, "PlayerData.json")));
    }

    [Fact]
    public void ProductListRestoreAndTheReceiptViewer()
    {
        Game.Start();
        InAppPurchase iap = Game.Get<InAppPurchase>();
        // Buy and Receipt with no product chosen each alert that a product must be selected.
        // Restore reports success and leaves no modal open.
        Game.Run("click ShopButton\nclick ReceiptButton\nclick BuyButton\nclick RestoreButton");
        Assert.Equal(2, EngineHost.Output.Count(l => l == "Alert: Alert - Please select a product."));
        Assert.Contains("Alert: Restore Completed - Your purchases have been restored successfully.", EngineHost.Output);
        Assert.False(ConsoleHost.Find("ModalWindow").activeSelf);

        // The last pick wins. Buying the unpaid Remove Ads fails, so its receipt can't be
        // retrieved and the viewer stays closed.
        Game.Run("click ProductsButton\npick Gold Coins\npick Remove Ads\nclick BuyButton\nclick ReceiptButton");
        Assert.Equal("Selected product: Remove Ads (NonConsumable)", iap.selectedProductInfo.text);
        Assert.Contains("IAP: purchase of Remove Ads failed, not paid", EngineHost.Output);
        Assert.StartsWith("Alert: Alert - The receipt of this product could not be retrieved.", EngineHost.Output.Last());
        Assert.False(iap.receiptViewer.activeSelf);

        // Once the product is paid, buying it removes ads, and the receipt viewer shows the
        // package name, the product ID and a purchase date.
        IAPManager.MarkPaidForTest("Remove Ads");
        Game.Run("click BuyButton\nclick ReceiptButton\nshow");
        Assert.True(AdManager.IsAdRemoved());
        Assert.StartsWith("  ReceiptText: - Package Name: com.example.game / - Product ID: remove_ads / - Purchase Date: ", EngineHost.Output.Single(l => l.Contains("ReceiptText")));
        Game.Run("click ReceiptCloseButton");
        Assert.False(iap.receiptViewer.activeSelf);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void RewardedAdButtonCountsDownTheCooldownAndFreesAfterIt()
    {
        Game.Start();
        Shop shop = Game.Get<Shop>();
        PlayerState state = Game.Get<PlayerData>().playerState;
        // Gives the local-time text of the moment the given number of seconds ago, the form in
        // which the queue stores its entries.
        string watched(int secondsAgo) => DateTime.Now.AddSeconds(-secondsAgo).ToString();
        // Three recent watches fill the queue. The entry from 475 seconds ago sets the countdown,
        // which reads 02:04 or 02:05 after the one-second wait depending on where the second
        // falls.
        state.adQueueTimeWatched = new[] { watched(100), watched(475), watched(300) }.ToList();
        Game.Run("click ShopButton\nwait 1\nclick RewardedAdsButton");
        Assert.Matches("^Watch again in: 02:0[45]$", Label("WatchAdRemainingTime"));
        Assert.False(Enabled(shop.RewardedAdsButton) || shop.RewardedAdsFreeBadge.activeSelf);
        // A press while the queue is full is refused, adds nothing to the queue and leaves the
        // Animator's Disabled flag set.
        Assert.Equal(("RewardedAdsButton can't be pressed now.", 3), (EngineHost.Output.Last(), state.adQueueTimeWatched.Count));
        Assert.True(shop.RewardedAdsButton.GetComponent<Animator>().GetBool("Disabled"));

        // Moving one entry to 700 seconds ago takes it out of the cooldown, so the label clears,
        // the button is enabled and the free badge shows.
        state.adQueueTimeWatched[1] = watched(700);
        Game.Run("wait 1");
        Assert.Equal("", Label("WatchAdRemainingTime"));
        Assert.True(Enabled(shop.RewardedAdsButton) && shop.RewardedAdsFreeBadge.activeSelf);
    }

    [Theory]
    [InlineData(400, 16)]
    [InlineData(5000, 20)] // 10 + sqrt(5000) x 0.33 = 33, capped
    public void RewardedAdPaysItsFormulaSavedAndRolledUp(int lifetime, int reward)
    {
        // For a lifetime of 400 the formula gives 10 + 20 x 0.33 = 16.6, paid as 16. The reward
        // must reach the currency, its label and the saved file, and the master volume must be
        // back at 0.
        string dataPath = Game.Start();
        PlayerState state = Game.Get<PlayerData>().playerState;
        state.lifetimeCurrencyEarned = lifetime;
        Game.Run("click ShopButton\nclick RewardedAdsButton\nwait 3");
        Assert.Contains("Ad: rewarded (UnityAds) shown", EngineHost.Output); // the built-in networks: the config server is not reached
        Assert.Equal(reward, state.Currency);
        Assert.Single(state.adQueueTimeWatched);
        Assert.Equal(reward.ToString(), Label("Currency"));
        Assert.Contains("\"Currency\":" + reward + ",", File.ReadAllText(Path.Combine(dataPath, "PlayerData.json")));
        Game.Get<GameManager>().AudioGameObject.GetComponent<AudioManager>().m_MasterMixer.GetFloat("masterVolume", out float volume);
        Assert.Equal(0f, volume);
    }

    [Fact]
    public void InterstitialEveryThirdPlayAndBannerUntilAdsAreRemoved()
    {
        Game.Start();
        PlayerState state = Game.Get<PlayerData>().playerState;
        // Counts the interstitials shown so far by their log prefix.
        int shown() => EngineHost.Output.Count(l => l.StartsWith("Ad: interstitial ("));
        // Finishes the current round without steering, sets the play count the ad rule will see,
        // and then presses the given buttons.
        void PlayAgain(int plays, string buttons)
        {
            Player.Play(() => ConsoleHost.Find("SummaryPanel").activeSelf, catching: false);
            state.NumberOfPlayThroughs = plays;
            Game.Run(buttons);
        }
        // Across these rounds exactly one interstitial shows, at play count 3, and two round ends
        // log that no ad was shown.
        Game.Run(Game.FirstPlay);
        PlayAgain(1, "click RetryButton");
        PlayAgain(3, "click RetryButton");
        Assert.Equal(1, shown());
        Assert.Equal(2, EngineHost.Output.Count(l => l == "No ad shown this round"));

        // Returning through the menu shows the banner once, and starting play hides it again.
        PlayAgain(4, "click MenuButton\nclick PlayButton");
        Assert.Equal("Ad: banner hidden", EngineHost.Output.Last(l => l.StartsWith("Ad: banner")));
        Assert.Single(EngineHost.Output, l => l.StartsWith("Ad: banner ("));

        // After Remove Ads is bought, play count 6 shows no further interstitial.
        IAPManager.MarkPaidForTest("Remove Ads");
        PlayAgain(6, "click MenuButton\nclick ShopButton\nclick RemoveAdsButton\nclick ShopCloseButton\nclick PlayButton");
        Assert.Contains("Ads were removed.", EngineHost.Output);
        Assert.Equal(1, shown());
    }

    /// <summary>The config comes through the standard HTTP proxy setting: a local proxy answers ads.json with the given reply.</summary>
    [Theory]
    [InlineData("200 OK", "{\"interstitialAdNetwork\":[],\"rewardedAdNetwork\":[1]}", "AdColony", 0)]
    [InlineData("404 Not Found", "{\"rewardedAdNetwork\":[1]}", "UnityAds", 1)]
    [InlineData("200 OK", "<html>", "UnityAds", 1)]
    public void ServedConfigReplacesTheBuiltInOne(string status, string body, string rewarded, int interstitials)
    {
        // The listener takes a free loopback port. For each connection it reads the request line
        // and skips the headers up to the blank line. It answers ads.json requests with the
        // theory's status and body, answers anything else with an empty 404, and closes after each
        // reply.
        var proxy = new TcpListener(IPAddress.Loopback, 0);
        proxy.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                using TcpClient client = await proxy.AcceptTcpClientAsync();
                var reader = new StreamReader(client.GetStream());
                bool ads = (await reader.ReadLineAsync()).Contains("/ads.json?");
                while (!string.IsNullOrEmpty(await reader.ReadLineAsync())) { }
                string text = ads ? body : "", reply = ads ? status : "404 Not Found";
                await client.GetStream().WriteAsync(Encoding.UTF8.GetBytes("HTTP/1.1 " + reply + "\r\nContent-Length: " + Encoding.UTF8.GetByteCount(text) + "\r\nConnection: close\r\n\r\n" + text));
            }
        });
        // The proxy setting is swapped only around Game.Start, where the config is fetched, and
        // the finally block restores it and stops the listener even if start-up throws.
        IWebProxy saved = HttpClient.DefaultProxy;
        try
        {
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port);
            Game.Start();
        }
        finally { HttpClient.DefaultProxy = saved; proxy.Stop(); }
        // The body is logged whatever the status. A served empty interstitial list turns
        // interstitials off and switches the rewarded network, while a 404 or a non-JSON body
        // keeps the built-in networks, with one interstitial at play count 3.
        Assert.Contains("Got ads: " + body, EngineHost.Output);
        Game.Get<PlayerData>().playerState.NumberOfPlayThroughs = 3;
        Game.Run("click ShopButton\nclick RewardedAdsButton\nclick ShopCloseButton\nclick PlayButton");
        Assert.Equal(interstitials, EngineHost.Output.Count(l => l.StartsWith("Ad: interstitial (")));
        Assert.Contains("Ad: rewarded (" + rewarded + ") shown", EngineHost.Output);
    }
}
