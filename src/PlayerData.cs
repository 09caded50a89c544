/*
 * Keeps the player's progress in a PlayerState object. On Awake it loads that state from a JSON
 * file in the persistent data folder, or builds defaults when no file exists, and it writes the
 * state back after purchases, skin views, ad watches and first-time setup. Skin lock and purchase
 * queries index the state's bool arrays by skin position, and the SkinManager on the same
 * GameObject supplies the skin count and definitions. Currency changes, rounds, shares, skin
 * purchases and unlocks pass threshold lists to reportAchievement, which maps each threshold it
 * reaches through the table built in Awake to a Social progress report. Unlocked and purchased
 * skin counts are computed once, cached, then bumped in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SocialPlatforms;

public class PlayerData : MonoBehaviour {

    // Variables
    public PlayerState playerState = new PlayerState();
    /// <summary>
    /// Set only when not in editor mode; SavePlayerState skips writing in editor mode, so the path
    /// is never needed there.
    /// </summary>
    private string saveFilepath;

    /// <summary>
    /// A claim pays out the total and resets it to this base of 100. Each claim raises the
    /// multiplier by 0.5 from its start of 1.0. For example, after two claims the multiplier is
    /// 2.0, so earning 15 adds 30.
    /// </summary>
    public static readonly float PIGGYBANK_BASE_AMOUNT = 100f;
    public static readonly float PIGGYBANK_RATE_OF_INCREASE_PER_CLAIM = 0.5f;
    public static readonly float PIGGYBANK_INITIAL_MULTIPLIER = 1.0f;

    /// <summary>
    /// In trackRoundPlayed, a gap of this many minutes or more between rounds starts a new session.
    /// </summary>
    private static readonly int SESSION_DURATION_MINS = 60;

    /// <summary>
    /// Measured in seconds; a watch time at least this old leaves the cooldown queue.
    /// </summary>
    private static readonly int AD_WATCH_FREQUENCY = 600; // 10 minutes

    /// <summary>
    /// watchedAd ignores calls once this many watch times are queued, and the cooldown wait only
    /// applies when the queue is full.
    /// </summary>
    private static readonly int MAX_ADS_TO_QUEUE = 3;

    /// <summary>
    /// When set, nothing is loaded or saved, every skin reads as unlocked, and the unlocked count
    /// reads as 0.
    /// </summary>
    public bool EditorMode = false;

    /// <summary>
    /// Keys are a report prefix followed by a threshold value. Each value must match an entry in
    /// some reportAchievement threshold list, because the lookup uses the indexer.
    /// </summary>
    private Dictionary<string, string> androidAchievementMapping = new Dictionary<string, string>();

    public PlayerData() {
    }

    // Use this for initialization
    void Awake() {
        if (!EditorMode)
        {
            saveFilepath = Application.persistentDataPath + "/PlayerData.json";
            InitializeOrLoadPlayerState();
        }

        androidAchievementMapping.Add("Elev8.SessionRounds.5", "ACHIEVEMENT_ID_NOVICE");
        androidAchievementMapping.Add("Elev8.SessionRounds.25", "ACHIEVEMENT_ID_EAGER_PLAYER");
        androidAchievementMapping.Add("Elev8.SessionRounds.33", "ACHIEVEMENT_ID_THIRD_TIME");

        androidAchievementMapping.Add("Elev8.Share.1", "ACHIEVEMENT_ID_SHARE");
        androidAchievementMapping.Add("Elev8.Share.10", "ACHIEVEMENT_ID_SHARER");
        androidAchievementMapping.Add("Elev8.Share.50", "ACHIEVEMENT_ID_SHARE_NOTHING");

        androidAchievementMapping.Add("Elev8.RoundBitsEarned.1", "ACHIEVEMENT_ID_MINI_NEST");
        androidAchievementMapping.Add("Elev8.RoundBitsEarned.10", "ACHIEVEMENT_ID_SMALL_NEST");
        androidAchievementMapping.Add("Elev8.RoundBitsEarned.33", "ACHIEVEMENT_ID_HEFTY_NEST");
        androidAchievementMapping.Add("Elev8.RoundBitsEarned.66", "ACHIEVEMENT_ID_LOT_IN_THE_NEST");
        androidAchievementMapping.Add("Elev8.RoundBitsEarned.99", "ACHIEVEMENT_ID_NEST_EGG");

        androidAchievementMapping.Add("Elev8.LifetimeBits.100", "ACHIEVEMENT_ID_100_BIT");
        androidAchievementMapping.Add("Elev8.LifetimeBits.250", "ACHIEVEMENT_ID_250_BIT");
        androidAchievementMapping.Add("Elev8.LifetimeBits.500", "ACHIEVEMENT_ID_500_BIT");
        androidAchievementMapping.Add("Elev8.LifetimeBits.1000", "ACHIEVEMENT_ID_1000_BIT");
        androidAchievementMapping.Add("Elev8.LifetimeBits.1500", "ACHIEVEMENT_ID_1500_BIT");
        androidAchievementMapping.Add("Elev8.LifetimeBits.2500", "ACHIEVEMENT_ID_2500_BIT");
        androidAchievementMapping.Add("Elev8.LifetimeBits.5000", "ACHIEVEMENT_ID_5000_BIT");
        androidAchievementMapping.Add("Elev8.LifetimeBits.7500", "ACHIEVEMENT_ID_7500_BIT");
        androidAchievementMapping.Add("Elev8.LifetimeBits.10000", "ACHIEVEMENT_ID_10000_BIT");
        androidAchievementMapping.Add("Elev8.LifetimeBits.15000", "ACHIEVEMENT_ID_15000_BIT");
        androidAchievementMapping.Add("Elev8.LifetimeBits.25000", "ACHIEVEMENT_ID_25000_BIT");
        androidAchievementMapping.Add("Elev8.LifetimeBits.50000", "ACHIEVEMENT_ID_50000_BIT");

        androidAchievementMapping.Add("Elev8.ConsecutiveDays.3", "ACHIEVEMENT_ID_TRIPLE_PLAY");
        androidAchievementMapping.Add("Elev8.ConsecutiveDays.6", "ACHIEVEMENT_ID_DOUBLE_DOUBLE");
        androidAchievementMapping.Add("Elev8.ConsecutiveDays.9", "ACHIEVEMENT_ID_THREE_THE_HARD_WAY");
        androidAchievementMapping.Add("Elev8.ConsecutiveDays.12", "ACHIEVEMENT_ID_CRAPPED_OUT");
        androidAchievementMapping.Add("Elev8.ConsecutiveDays.15", "ACHIEVEMENT_ID_EIGHT_IN_A_ROW");

        androidAchievementMapping.Add("Elev8.SkinsOwned.10", "ACHIEVEMENT_ID_SKIN_LOVER");
        androidAchievementMapping.Add("Elev8.SkinsOwned.25", "ACHIEVEMENT_ID_SKIN_HOARDER");
        androidAchievementMapping.Add("Elev8.SkinsOwned.50", "ACHIEVEMENT_ID_SKIN_MIDAS");
        androidAchievementMapping.Add("Elev8.SkinsOwned.100", "ACHIEVEMENT_ID_SKIN_BILLIONAIRE");

        androidAchievementMapping.Add("Elev8.SecretUnlock.5", "ACHIEVEMENT_ID_SKIN_SLEUTH");
    }

    /// <summary>
    /// Scans NewCubes only up to the number of skin definitions, so it assumes that array is at
    /// least that long; the default is 100 slots.
    /// </summary>
    public bool hasNewSkins() {
        SkinManager skinManager = GetComponent<SkinManager>();
        int skinCount = skinManager.getAllSkinDefinitions().Count;
        for (int i = 0; i < skinCount; i++) {
            if (playerState.NewCubes[i]) {
                return true;
            }
        }
        return false;
    }

    public void SavePlayerState() {
        // Only save the state if not in editor mode. If in editor mode, the below methods 
        // should act as a dummy empty container.
        if (!EditorMode) {
            File.WriteAllText(saveFilepath, JsonUtility.ToJson(playerState));
        }
    }

    /// <summary>
    /// Clears the new flag and writes to disk only when the flag was actually set.
    /// </summary>
    public void seenNewSkin(int skinId) {
        bool wasNew = playerState.NewCubes[skinId];
        playerState.NewCubes[skinId] = false;
        if (wasNew) {
            SavePlayerState(); // no point in writing to disk if we didn't need to change anything.
        }
    }

    public bool isNewSkin(int skinId) {
        return playerState.NewCubes[skinId];
    }

    /// <summary>
    /// A skin counts as unlocked when its AchievementsUnlocked slot is true; editor mode treats
    /// every skin as unlocked.
    /// </summary>
    public bool isSkinLocked(int skinIdx) {
        if (EditorMode) {
            // Editor mode is unlocked.
            return false;
        }

        return !playerState.AchievementsUnlocked[skinIdx];
    }

    public bool isSkinPurchased(int skinIdx) {
        return playerState.Purchases[skinIdx];
    }

    /// <summary>
    /// -1 means the count has not been computed yet. checkForNewSkinsUnlocked increments it once it
    /// is set, so later calls skip the recount.
    /// </summary>
    private int cachedUnlockedSkins = -1;
    public int getUnlockedSkinCount() {
        if (EditorMode) {
            return 0;
        }

        if (cachedUnlockedSkins > -1) {
            return cachedUnlockedSkins;
        }

        int skinCount = GetComponent<SkinManager>().getAllSkinDefinitions().Count;
        int unlockedCount = 0;

        for (int i = 0; i < skinCount; i++) {
            if (!(isSkinLocked(i))) {
                unlockedCount++;
            }
        }
        cachedUnlockedSkins = unlockedCount;
        return cachedUnlockedSkins;
    }

    /// <summary>
    /// Same -1 sentinel as the unlocked count; tryPurchaseSkin increments it on each successful
    /// purchase.
    /// </summary>
    private int cachedPurchasedSkins = -1;
    public int getPurchasedSkinCount() {
        if (cachedPurchasedSkins > -1) {
            return cachedPurchasedSkins;
        }

        int skinCount = GetComponent<SkinManager>().getAllSkinDefinitions().Count;
        int purchasedCount = 0;

        for (int i = 0; i < skinCount; i++) {
            if (isSkinPurchased(i)) {
                purchasedCount++;
            }
        }
        cachedPurchasedSkins = purchasedCount;
        return cachedPurchasedSkins;
    }

    public bool canAfford(int currency) {
        return playerState.Currency >= currency;
    }

    /// <summary>
    /// Succeeds only for an unlocked, unowned skin the player can afford. It deducts the cost (a
    /// negative amount, so no lifetime credit), bumps the cached count, reports that count against
    /// the owned-skin thresholds, and saves. Buying a 10th skin reports the 10 threshold.
    /// </summary>
    public bool tryPurchaseSkin(int skinIdx, int cost) {
        if (!isSkinLocked(skinIdx) && !isSkinPurchased(skinIdx) && canAfford(cost)) {
            playerState.Purchases[skinIdx] = true;
            updateCurrency(-cost);

            cachedPurchasedSkins++;
            int[] skinPurchaseHits = {10, 25, 50, 100};
            reportAchievement(skinPurchaseHits, "Elev8.SkinsOwned.", cachedPurchasedSkins);

            SavePlayerState();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds a fresh state with 100 slots per skin array, and the unlock pass runs before the
    /// counts are cached so both include skins granted here.
    /// </summary>
    public void Initialize() {
        // In editor mode we don't really care about this, and file save and load will always
        // return the same state.
        playerState = new PlayerState();
        playerState.SkinSelected = 0;
        playerState.Currency = 0;
        playerState.Highscore = 0;
        playerState.PiggybankTotal = PIGGYBANK_BASE_AMOUNT;
        playerState.PiggybankMultiplier = PIGGYBANK_INITIAL_MULTIPLIER;
        playerState.NumberOfPlayThroughs = 0;
        playerState.AchievementsUnlocked = new bool[100];
        playerState.Purchases = new bool[100];
        // The first three skins are owned from the start.
        playerState.Purchases[0] = true;
        playerState.Purchases[1] = true;
        playerState.Purchases[2] = true;

        checkForNewSkinsUnlocked();
        getPurchasedSkinCount();
        getUnlockedSkinCount();

        SavePlayerState();
    }
        
    public bool isSkinUnlocked(int skinId) {
        return !isSkinLocked(skinId);
    }

    /// <summary>
    /// Rounds the total up, then resets it and raises the multiplier before crediting. A total of
    /// 137.5 pays 138. The state is not saved here.
    /// </summary>
    public void claimPiggybank() {
        int earnings = (int) Mathf.Ceil(playerState.PiggybankTotal);
        playerState.PiggybankTotal = PIGGYBANK_BASE_AMOUNT;
        playerState.PiggybankMultiplier += PIGGYBANK_RATE_OF_INCREASE_PER_CLAIM;
        updateCurrency(earnings);
    }

    public void addToPiggybank(int currencyEarned, bool doSave) {
        // Rounds down, so a multiplier of 1.5 with 7 earned adds 10, not 10.5.
        float addToPiggybank = Mathf.Floor(playerState.PiggybankMultiplier * currencyEarned);
        playerState.PiggybankTotal += addToPiggybank;
        if (doSave) {
            SavePlayerState();
        }
    }

    public void trackShare() {
        playerState.lifetimeRoundShareCount++;
        int[] shareHits = {1, 10, 50};
        reportAchievement(shareHits, "Elev8.Share.", playerState.lifetimeRoundShareCount);
    }

    /// <summary>
    /// With lastVal equal to newVal, only a threshold exactly equal to the new value is reported.
    /// </summary>
    private void reportAchievement(int[] achievementHits, string prefix, int newVal) {
        reportAchievement(achievementHits, prefix, newVal, newVal);
    }

    /// <summary>
    /// Checks every integer from lastVal to newVal inclusive and reports each listed threshold in
    /// that span as fully complete. With lastVal 90, newVal 120 and 100 in the list, the 100 key is
    /// reported. The loop runs once per integer in the span.
    /// </summary>
    private void reportAchievement(int[] achievementHits, string prefix, int lastVal, int newVal) {
        for (int i = lastVal; i <= newVal; i++) {
            if (Array.IndexOf(achievementHits, i) > -1) {
                string achievementId = androidAchievementMapping[prefix + i];
                if (achievementId != null) {
                    // The success flag from the report is not used.
                    Social.ReportProgress(achievementId, 100.0, (bool success) => {

                    });
                }
            }
        }
    }

    /// <summary>
    /// Counts the round for the selected skin and overall, then compares the last round time with
    /// now by calendar day and by elapsed minutes, and finally stores now as the last round time.
    /// The state is not saved here.
    /// </summary>
    public void trackRoundPlayed(int amountEarned) {
        playerState.roundsPlayedBySkin[playerState.SkinSelected]++;
        playerState.NumberOfPlayThroughs++;

        // Only a new best round reports, over the span from the old best to the new amount. A best
        // of 8 followed by 40 earned reaches 10 and 33.
        if (amountEarned > playerState.currencyEarnedInARound) {
            int[] bitsEarnedInRoundHits = { 1, 10, 33, 66, 99 };
            reportAchievement(bitsEarnedInRoundHits, "Elev8.RoundBitsEarned.", playerState.currencyEarnedInARound, amountEarned);

            playerState.currencyEarnedInARound = amountEarned;
        }

        DateTime lastPlayedDateTime = Convert.ToDateTime(playerState.lastTimeRoundPlayed);
        DateTime now = DateTime.Now;

        TimeSpan timeElapsed = now.Subtract(lastPlayedDateTime);
        // getting the end of the day, 23:59:59.
        DateTime endOfToday = now.Date.AddDays(1).AddSeconds(-1);
        DateTime endOfLastPlayedDay = lastPlayedDateTime.Date.AddDays(1).AddSeconds(-1);
        // Subtracting the two end-of-day instants counts calendar-date changes, not elapsed time.
        // A last round at 23:50 and a new one at 00:10 gives 1 day after only 20 minutes.
        TimeSpan timeElapsedSinceStartOfDayForLastTimePlayed = endOfToday.Subtract(endOfLastPlayedDay);
        int daysSinceLastRoundPlayed = timeElapsedSinceStartOfDayForLastTimePlayed.Days;
        // A later calendar day restarts the daily session count; exactly one day later extends the
        // streak, two or more break it.
        if (daysSinceLastRoundPlayed == 1) {
            playerState.currentDailySessionCount = 1;
            playerState.consecutiveDaysOfPlay++;
            // The streak reports only when it beats the previous best, so thresholds reached by an
            // earlier, longer streak are not reported again.
            if (playerState.consecutiveDaysOfPlay > playerState.maxConsecutiveDaysOfPlay) {
                int[] consecutiveDaysOfPlayHits = { 3, 6, 9, 12, 15 };
                reportAchievement(consecutiveDaysOfPlayHits, "Elev8.ConsecutiveDays.", playerState.consecutiveDaysOfPlay);
                playerState.maxConsecutiveDaysOfPlay = playerState.consecutiveDaysOfPlay;
            }
        } else if (daysSinceLastRoundPlayed >= 2) {
            playerState.currentDailySessionCount = 1;
            playerState.consecutiveDaysOfPlay = 1;
        }

        if (timeElapsed.TotalMinutes >= SESSION_DURATION_MINS) {
            // An hour or more since the last round starts a new session, with this round its first.
            playerState.roundsInCurrentSession = 1;
            // A new session on a later day is not added here, because the daily count was already
            // reset to 1 above.
            if (daysSinceLastRoundPlayed == 0) {
                // Increment if we're within the same day.
                playerState.currentDailySessionCount++;
                playerState.maxDailySessionCount = Math.Max(playerState.currentDailySessionCount, playerState.maxDailySessionCount);
            }
        } else {
            // A round within the hour continues the current session, which reports only when it
            // beats the longest session so far.
            playerState.roundsInCurrentSession++;
            if (playerState.roundsInCurrentSession > playerState.maxRoundsInASingleSession) {
                int[] playedInSameSessionHits = { 5, 25, 33 };
                reportAchievement(playedInSameSessionHits, "Elev8.SessionRounds.", playerState.roundsInCurrentSession);
                playerState.maxRoundsInASingleSession = playerState.roundsInCurrentSession;
            }
        }

        // Stored with DateTime.ToString and read back with Convert.ToDateTime, both using the
        // current culture.
        playerState.lastTimeRoundPlayed = now.ToString();
    }

    /// <summary>
    /// Grants every not-yet-unlocked skin whose required achievements are all met and flags it as
    /// new, then calls itself again while anything was granted, since one unlock can satisfy
    /// another skin's requirements. Returns the total number granted and does not save; its callers
    /// do.
    /// </summary>
    public int checkForNewSkinsUnlocked() {
        int newSkinCount = 0;

        SkinManager skinManager = GetComponent<SkinManager>();
        List<SkinDefinition.SkinData> skinDefinitions = skinManager.getAllSkinDefinitions();
        int secretsRuledOut = 0;
        int secretsRuledOutBefore = 0;
        for (int i = 0; i < skinDefinitions.Count; i++) {
            // Mystery skins already unlocked, including those granted by an earlier recursive
            // pass, form the base for the secret-unlock span.
            bool isSkinAlreadyUnlocked = playerState.AchievementsUnlocked[i];
            if (isSkinAlreadyUnlocked) {
                if (skinDefinitions[i].isMystery) {
                    secretsRuledOutBefore++;
                }
                continue;
            }

            if (isSkinAchievementMet(skinDefinitions[i])) {
                playerState.NewCubes[i] = true;
                playerState.AchievementsUnlocked[i] = true;

                if (cachedUnlockedSkins > -1) {
                    cachedUnlockedSkins++;
                }

                newSkinCount++;

                if (skinDefinitions[i].isMystery) {
                    secretsRuledOut++;
                }
            }
        }

        // Fires when this pass brings the mystery skins unlocked so far, in any pass or session,
        // to five.
        if (secretsRuledOut > 0) {
            int[] mysteryHits = { 5 };
            // With 3 unlocked before and 2 in this pass, the span is 4 to 5, which reaches the 5
            // threshold.
            reportAchievement(mysteryHits, "Elev8.SecretUnlock.", secretsRuledOutBefore + 1, secretsRuledOutBefore + secretsRuledOut);
        }

        if (newSkinCount > 0) {
            // Run it in a loop as previous achievements could have unlocked more.
            newSkinCount += checkForNewSkinsUnlocked();
        }

        return newSkinCount;
    }

    /// <summary>
    /// Records the watch time as a string and saves, unless the queue is already full.
    /// </summary>
    public void watchedAd() {
        if (playerState.adQueueTimeWatched.Count >= MAX_ADS_TO_QUEUE) {
            return;
        }

        playerState.adQueueTimeWatched.Add(DateTime.Now.ToString());
        SavePlayerState();
    }

    /// <summary>
    /// Drops watch times at least 600 seconds old and writes the trimmed list back when anything
    /// was dropped. It returns 0 while fewer than three remain, and otherwise the seconds until the
    /// oldest leaves the cooldown. If the oldest was watched 450 seconds ago, it returns 150.
    /// </summary>
    public int getSecondsRemainingToWatchNextAd() {
        if (playerState.adQueueTimeWatched.Count == 0) {
            return 0;
        }

        List<DateTime> timesStillInCooldown = new List<DateTime>();
        foreach (string timeWatchedString in playerState.adQueueTimeWatched) {
            DateTime timeWatched = Convert.ToDateTime(timeWatchedString);
            TimeSpan currentCooldownTime = DateTime.Now.Subtract(timeWatched);
            if (currentCooldownTime.TotalSeconds >= AD_WATCH_FREQUENCY) {
                continue;
            }
            timesStillInCooldown.Add(timeWatched);
        }

        // Ascending order puts the oldest remaining watch at index 0, which is the one that frees
        // a slot first.
        timesStillInCooldown.Sort(delegate (DateTime a, DateTime b) {
            return a.CompareTo(b);
        });

        if (playerState.adQueueTimeWatched.Count != timesStillInCooldown.Count) {
            playerState.adQueueTimeWatched = timesStillInCooldown.ConvertAll<string>(delegate (DateTime dateTime) {
                return dateTime.ToString();
            });
            SavePlayerState();
        }

        if (timesStillInCooldown.Count < MAX_ADS_TO_QUEUE) {
            return 0;
        }

        int secondsLeft = (AD_WATCH_FREQUENCY - (int)DateTime.Now.Subtract(timesStillInCooldown[0]).TotalSeconds);
        return secondsLeft;
    }

    /// <summary>
    /// All requirements must be met; a skin with an empty requirement array is granted on the first
    /// pass.
    /// </summary>
    private bool isSkinAchievementMet(SkinDefinition.SkinData skinData) {
        RequiredAchievement[] achievements = skinData.RequiredAchievements;
        for (int i = 0; i < achievements.Length; i++) {
            RequiredAchievement achievement = achievements[i];
            if (!achievement.isAchievementMet(this)) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Clamps the balance at zero: 30 plus -50 leaves 0. Only positive amounts add to the lifetime
    /// total.
    /// </summary>
    public void updateCurrency(int amount) {
        int updatedAmount = Math.Max(0, playerState.Currency + amount);
        playerState.Currency = updatedAmount;
        if (amount > 0) {
            updateLifetimeCurrencyEarned(amount);
        }
    }

    private void updateLifetimeCurrencyEarned(int amount) {
        int[] lifetimeCurrencyEarnedHits = {
            100, 250, 500, 1000, 1500, 2500, 5000, 7500, 10000, 15000, 25000, 50000
        };
        // Reported before the total is increased so the span runs from the old total to the new
        // one. A total of 90 plus 20 checks 90 to 110 and reaches 100.
        reportAchievement(lifetimeCurrencyEarnedHits, "Elev8.LifetimeBits.", playerState.lifetimeCurrencyEarned, playerState.lifetimeCurrencyEarned + amount);
        playerState.lifetimeCurrencyEarned += amount;
    }

    /// <summary>
    /// Toggles are not saved here.
    /// </summary>
    public void toggleMute() {
        playerState.isMuted = !playerState.isMuted;
    }

    public void toggleGuides() {
        playerState.showGuides = !playerState.showGuides;
    }

    // Load the skin data from JSON format in the save file.
    public void InitializeOrLoadPlayerState() {
        // Caches are filled before the unlock pass so that its increments land on real counts, and
        // the file is rewritten only when the pass granted something.
        if (!File.Exists(saveFilepath)) {
            // For first time, we need to create the new Player state.
            Initialize();
        } else {
            string jsonState = File.ReadAllText(saveFilepath);
            playerState = JsonUtility.FromJson<PlayerState>(jsonState);
            getPurchasedSkinCount();
            getUnlockedSkinCount();

            int newSkins = checkForNewSkinsUnlocked();
            if (newSkins > 0) {
                SavePlayerState(); // Give new skins to users who upgraded when they launch the app the first time after VC.
            }
        }
    }
}
