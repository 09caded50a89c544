/// <summary>
/// Holds one serializable achievement condition, made of a type plus two integer parameters, and
/// checks or describes it against a PlayerData. For most types v0 is the target count. For the two
/// skin types v0 is a skin id or index, and v1 is the number of rounds needed.
/// </summary>
[System.Serializable]
public class RequiredAchievement {

	[UnityEngine.HideInInspector]
	public enum ACHIEVEMENT_TYPE {
		LIFETIME_ROUND_SHARE_COUNT,
		ROUNDS_IN_A_SINGLE_SESSION,
		CURRENCY_EARNED_IN_A_ROUND,
		LIFETIME_CURRENCY_EARNED,
		UNLOCKED_SKIN_COUNT,
		PURCHASED_SKIN_COUNT,
		CONSECUTIVE_DAYS_OF_PLAY,
		DAILY_SESSION_COUNT,
		ROUNDS_PLAYED_WITH_SKIN,
		UNLOCKED_SKIN,
		[UnityEngine.HideInInspector]
		LIKE_ON_FACEBOOK,
		[UnityEngine.HideInInspector]
		FOLLOW_ON_TWITTER,
		[UnityEngine.HideInInspector]
		RATED
	}
	
	/// <summary>
	/// Selects which player statistic isAchievementMet and getAchievementDescription read.
	/// </summary>
	public ACHIEVEMENT_TYPE AchievementType;
	
	public int v0;
	public int v1;

	public bool isAchievementMet(PlayerData playerData) {
		// The two skin types return early, and v0 must be a valid index into the matching player
		// state array.
		if (AchievementType == ACHIEVEMENT_TYPE.ROUNDS_PLAYED_WITH_SKIN) {
			return playerData.playerState.roundsPlayedBySkin[this.v0] >= this.v1;

		}

		if (AchievementType == ACHIEVEMENT_TYPE.UNLOCKED_SKIN) {
			return playerData.playerState.AchievementsUnlocked[this.v0] == true;

		}

		// Types with no branch below, such as RATED, keep val at 0, so they count as met only when
		// v0 is zero or less.
		int val = 0;

		if (AchievementType == ACHIEVEMENT_TYPE.LIFETIME_ROUND_SHARE_COUNT)
			val = playerData.playerState.lifetimeRoundShareCount;
		else if (AchievementType == ACHIEVEMENT_TYPE.ROUNDS_IN_A_SINGLE_SESSION)
			val = playerData.playerState.maxRoundsInASingleSession;
		else if (AchievementType == ACHIEVEMENT_TYPE.CURRENCY_EARNED_IN_A_ROUND)
			val = playerData.playerState.currencyEarnedInARound;
		else if (AchievementType == ACHIEVEMENT_TYPE.LIFETIME_CURRENCY_EARNED)
			val = playerData.playerState.lifetimeCurrencyEarned;
		else if (AchievementType == ACHIEVEMENT_TYPE.UNLOCKED_SKIN_COUNT)
			val = playerData.getUnlockedSkinCount();
		else if (AchievementType == ACHIEVEMENT_TYPE.PURCHASED_SKIN_COUNT)
			val = playerData.getPurchasedSkinCount();
		else if (AchievementType == ACHIEVEMENT_TYPE.CONSECUTIVE_DAYS_OF_PLAY)
			val = playerData.playerState.consecutiveDaysOfPlay;
		else if (AchievementType == ACHIEVEMENT_TYPE.DAILY_SESSION_COUNT)
			val = playerData.playerState.maxDailySessionCount;
		
		// Every counter type passes once its stat reaches v0; for example, a stat of 10 with v0 of
		// 10 is met.
		return val >= this.v0;
	}
	
	
	/// <summary>
	/// Adds a plain "s" for any amount other than one: 1 gives "round", while 0 and 3 give
	/// "rounds".
	/// </summary>
	private string pluralize(string word, int amount) {
		return (amount == 1? word : word + "s");
	}
	
	public string getAchievementDescription(PlayerData playerData, SkinManager skinManager) {
		if (AchievementType == ACHIEVEMENT_TYPE.ROUNDS_PLAYED_WITH_SKIN) {
			// Takes the skin's name from SkinManager and shows progress as rounds played with that
			// skin over v1.
			SkinDefinition.SkinData skinData = skinManager.getSkinById(v0);
			return "Play " + v1 + " " + pluralize("round", v1) + " with skin: " + skinData.Name + " \n" + 
							playerData.playerState.roundsPlayedBySkin[v0] + " / " + v1;
		}

		if (AchievementType == ACHIEVEMENT_TYPE.UNLOCKED_SKIN) {
			SkinDefinition.SkinData skinData = skinManager.getSkinById(v0);
			return "Unlock skin: " + skinData.Name;
		}

		if (AchievementType == ACHIEVEMENT_TYPE.LIFETIME_ROUND_SHARE_COUNT)
			return "Share your summary score " + v0 + " " + pluralize("time", v0) + " \n" +
				playerData.playerState.lifetimeRoundShareCount + " / " + this.v0;
		else if (AchievementType == ACHIEVEMENT_TYPE.ROUNDS_IN_A_SINGLE_SESSION) {
			// Shows the best session once it has reached the target, otherwise the current
			// session. With v0 of 5, a best of 7 gives "7 / 5", while a best of 3 and a current of
			// 2 gives "2 / 5".
			int roundsPlayed = playerData.playerState.maxRoundsInASingleSession >= this.v0? playerData.playerState.maxRoundsInASingleSession :
							playerData.playerState.roundsInCurrentSession;
			return "Play " + this.v0 + " " + pluralize("round", this.v0) + " in a single session \n" +
				roundsPlayed + " / " + this.v0;
		} else if (AchievementType == ACHIEVEMENT_TYPE.CURRENCY_EARNED_IN_A_ROUND)
			return "Earn " + this.v0 + " " + pluralize("bit", this.v0) + " in a single round \n" +
				playerData.playerState.currencyEarnedInARound + " / " + this.v0;
		else if (AchievementType == ACHIEVEMENT_TYPE.LIFETIME_CURRENCY_EARNED)
			return "Earn " + this.v0 + " " + pluralize("bit", this.v0) + " overall \n" +
				playerData.playerState.lifetimeCurrencyEarned + " / " + this.v0;
		else if (AchievementType == ACHIEVEMENT_TYPE.UNLOCKED_SKIN_COUNT)
			return "Unlock " + this.v0 + " " + pluralize("skin", this.v0) + " \n" +
				playerData.getUnlockedSkinCount() + " / " + this.v0;
		else if (AchievementType == ACHIEVEMENT_TYPE.PURCHASED_SKIN_COUNT)
			return "Own " + this.v0 + " " + pluralize("skin", this.v0) + " \n" +
				playerData.getPurchasedSkinCount() + " / " + this.v0;
		else if (AchievementType == ACHIEVEMENT_TYPE.CONSECUTIVE_DAYS_OF_PLAY)
			return "Play everyday for " + this.v0 + " consecutive " + pluralize("day", this.v0) + " \n" +
				playerData.playerState.consecutiveDaysOfPlay + " / " + this.v0;
		else if (AchievementType == ACHIEVEMENT_TYPE.DAILY_SESSION_COUNT)
			return "Play " + this.v0 + " " + pluralize("session", this.v0) + " in one day \n" +
				playerData.playerState.maxDailySessionCount + " / " + this.v0;
		// Returned for the types that have no description branch: LIKE_ON_FACEBOOK,
		// FOLLOW_ON_TWITTER and RATED.
		return "Unknown achievement!";
	}
}
