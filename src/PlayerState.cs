/*
 * Holds all of the player progress that PlayerData saves as JSON through JsonUtility. The bool and
 * int arrays are indexed by skin position with 100 slots each. Timestamps are stored as strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlayerState {

    public bool[] AchievementsUnlocked;
    /// <summary>
    /// Sized here, while AchievementsUnlocked and Purchases get their 100 slots in
    /// PlayerData.Initialize.
    /// </summary>
    public bool[] NewCubes = new bool[100];
    public int SkinSelected;
    public int Currency;
    public int Highscore;
    public bool[] Purchases;
    public float PiggybankTotal;
    public float PiggybankMultiplier;
    public bool isMuted;
    public bool showGuides;
    public bool removedAds;
    public int NumberOfPlayThroughs;

    public int lifetimeCurrencyEarned;
    public int currencyEarnedInARound = 0;
    public int lifetimeRoundShareCount;

    public int roundsInCurrentSession = 0;
    public int maxRoundsInASingleSession = 0;
    public int consecutiveDaysOfPlay = 0;
    public int maxConsecutiveDaysOfPlay = 0;
    public int currentDailySessionCount = 0;
    public int maxDailySessionCount = 0;

    public bool likeOnFacebook;
    public bool followOnTwitter;
    public bool rated;

    public int[] roundsPlayedBySkin = new int[100];

    /// <summary>
    /// Defaults to the moment the object is built, so a new state treats the last round as just
    /// played.
    /// </summary>
    public string lastTimeRoundPlayed = DateTime.Now.ToString();

    public List<string> adQueueTimeWatched = new List<string>();
}
