// Stand-in for Easy Mobile's settings (EM_Settings and its products, leaderboards and default ad networks), read once from Assets/Resources/EM_Settings.json.
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace EasyMobile
{
    public static class EM_Settings
    {
        static SettingsFile loaded;

        public static AdSettings Advertising => Loaded.Advertising;
        public static IAPSettings InAppPurchasing => Loaded.InAppPurchasing;
        internal static GameServicesSettings GameServices => Loaded.GameServices;

        static SettingsFile Loaded => loaded ??= Load();

        static SettingsFile Load()
        {
            // Settings are read from this JSON file the first time any section is asked for, and a
            // missing file throws; Easy Mobile keeps them in a settings asset loaded from
            // Resources.
            string path = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", "EM_Settings.json");
            if (!File.Exists(path))
                throw new FileNotFoundException("Easy Mobile settings not found; the build must copy Assets/ next to the program.", path);
            var options = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };
            SettingsFile file = JsonSerializer.Deserialize<SettingsFile>(File.ReadAllText(path), options);
            file.Advertising ??= new AdSettings();
            file.InAppPurchasing ??= new IAPSettings();
            file.GameServices ??= new GameServicesSettings();
            return file;
        }

        sealed class SettingsFile
        {
            public AdSettings Advertising { get; set; }
            public IAPSettings InAppPurchasing { get; set; }
            public GameServicesSettings GameServices { get; set; }
        }
    }

    public class AdSettings
    {
        /// <summary>
        /// Only Android defaults exist here, while Easy Mobile also has iOS defaults. When the JSON
        /// leaves them out, every ad type is None, so AdManager reports no ad ready.
        /// </summary>
        public DefaultAdNetworks AndroidDefaultAdNetworks { get; set; } = new DefaultAdNetworks(BannerAdNetwork.None, InterstitialAdNetwork.None, RewardedAdNetwork.None);

        public class DefaultAdNetworks
        {
            public BannerAdNetwork BannerAdNetwork { get; }
            public InterstitialAdNetwork InterstitialAdNetwork { get; }
            public RewardedAdNetwork RewardedAdNetwork { get; }

            public DefaultAdNetworks(BannerAdNetwork bannerAdNetwork, InterstitialAdNetwork interstitialAdNetwork, RewardedAdNetwork rewardedAdNetwork)
            {
                BannerAdNetwork = bannerAdNetwork;
                InterstitialAdNetwork = interstitialAdNetwork;
                RewardedAdNetwork = rewardedAdNetwork;
            }
        }
    }

    public class IAPSettings
    {
        public IAPProduct[] Products { get; set; } = new IAPProduct[0];
    }

    internal class GameServicesSettings
    {
        public Leaderboard[] Leaderboards { get; set; } = new Leaderboard[0];
    }

    public enum IAPProductType { Consumable, NonConsumable, Subscription }

    public class IAPProduct
    {
        public string Name { get; set; }
        public IAPProductType Type { get; set; }
        /// <summary>The product id in the App Store, and the default for other stores.</summary>
        public string Id { get; set; }
        public string AndroidId { get; set; }
        public string Price { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    }

    public class Leaderboard
    {
        public string Name { get; set; }
        public string IOSId { get; set; }
        public string AndroidId { get; set; }
    }
}
