/*
 * Keeps the player's lasting progress as integers in KTPlayerPrefs, each read and written through
 * GetValue and SetValue under a fixed string key, while the game type, battle type and adventure
 * number live only in static fields for the running process. Init is meant to run first: on the
 * first launch it seeds strength, speed and stamina with their starting values and sets each
 * upgrade price. Upgrades add a fixed step to a stat and double its price, and the point getters
 * turn stats into a 1 to 10 scale. Kills and adventure records use keys built per enemy type or
 * level, and GetAdventuresData maps adventureNumber to each adventure's goal.
 */
using UnityEngine;

public static class Controller
{
    /// <summary>
    /// Init sets these on Android and iPhone; on any other platform it leaves them at their field
    /// defaults.
    /// </summary>
    public static bool isProVersion;
    static bool isInitialized;
    public static bool canPlayStartingAd;
    static Constants.GameType gameType;
    static Constants.EnemyType battleType;
    /// <summary>
    /// Reads and writes use these same strings, so changing one makes values saved under the old
    /// key unreachable.
    /// </summary>
    static string strengthKey = "Sqwedas";
    static string speedKey = "Spdddasdsadas";
    static string staminaKey = "St;sadlwpadoasp";
    static string firstRunKey = "Frjasdksajdaskjkj";
    static string killsKey = "Kkalsdklasdkasl";
    static string currencyKey = "Mlksdlasksalklk";
    static string totalCurrencyKey = "Tkasldasjdasj";
    static string strengthUpgradePrice = "Spdasl;dsalksadkl";
    static string speedUpgradePrice = "St;dsalksadkl";
    static string staminaUpgradePrice = "Sm;dsalksadkl";
    static string rainKey = "Rkawldsak";
    static string playerAttackKey = "PAalsdkasldjsa";
    static string dayTimeKey = "dKTlwadjkasjaskjd";
    static string levelKey = "Llaskdladaslj";
    static string combinationKey = "CKsakdlaslx;;;;";
    static string gamePlayCountKey = "GPKaldlwl;llk";
    static string rewardVideoKey = "RVKlasdpqwell;;l;l";

    /// <summary>
    /// Hold the counters that GetMaleMatValue and GetFemaleMatValue cycle through.
    /// </summary>
    static string maleMatKey = "MMlskadld";
    static string femaleMatKey = "FMlksdlaskdalks";

    /// <summary>
    /// The Unlock methods store 123 here, and the matching checks treat any nonzero value as
    /// unlocked.
    /// </summary>
    static string turtleKey = "TKldaklaskdl";
    static string dolphinKey = "Dklsdaksldkk";
    static string orcaKey = "oCKLkdlsakdalk";
    static string octopusKey = "oCLKlakdlk";

    public static int battleEnemyCount = 3;
    public static int maxAdventures = 12;
    /// <summary>
    /// Selects the case in GetAdventuresData; a value outside 1 to 12 produces an adventure with
    /// empty text and no target.
    /// </summary>
    public static int adventureNumber;
    public static bool shouldSwitchToUpgrades;

    /// <summary>
    /// Each upgrade adds one step to its stat. The starting values are written on the first run and
    /// also serve as the base in GetPoints, and upgradesStartingPrice is what DoubleAmount writes
    /// when the stored price is 0.
    /// </summary>
    static int strengthIncreaseValue = 6;
    static int speedIncreaseValue = 2;
    static int staminaIncreaseValue = 100;
    static int strengthStartingValue = 20;
    static int speedStartingValue = 30;
    static int staminaStartingValue = 400;
    static int upgradesStartingPrice = 100;

    /// <summary>
    /// Returns the stored value from before the advance, so successive calls yield 0, 1, 2, 0 and
    /// so on; for example, a stored 2 is returned while 0 is written back.
    /// </summary>
    public static int GetMaleMatValue()
    {
        int val = GetValue(maleMatKey);
        int newVal = val + 1;
        if (newVal > 2)
        {
            newVal = 0;
        }
        SetValue(maleMatKey, newVal);
        return val;
    }

    /// <summary>
    /// Follows the same 0, 1, 2 cycle as GetMaleMatValue, on its own key.
    /// </summary>
    public static int GetFemaleMatValue()
    {
        int val = GetValue(femaleMatKey);
        int newVal = val + 1;
        if (newVal > 2)
        {
            newVal = 0;
        }
        SetValue(femaleMatKey, newVal);
        return val;
    }

    public static void UnlockTurtle()
    {
        SetValue(turtleKey, 123);
    }

    public static void UnlockDolphin()
    {
        SetValue(dolphinKey, 123);
    }

    public static void UnlockOrca()
    {
        SetValue(orcaKey, 123);
    }

    public static void UnlockOctopus()
    {
        SetValue(octopusKey, 123);
    }

    public static bool IsTurtleUnlocked()
    {
        int val = GetValue(turtleKey);
        if (val == 0)
        {
            return false;
        }
        return true;
    }

    public static bool IsDolphinUnlocked()
    {
        int val = GetValue(dolphinKey);
        if (val == 0)
        {
            return false;
        }
        return true;
    }

    public static bool IsOrcaUnlocked()
    {
        int val = GetValue(orcaKey);
        if (val == 0)
        {
            return false;
        }
        return true;
    }
    public static bool IsOctopusUnlocked()
    {
        int val = GetValue(octopusKey);
        if (val == 0)
        {
            return false;
        }
        return true;
    }

    public static int GetGamePlayCount()
    {
        return GetValue(gamePlayCountKey);
    }

    /// <summary>
    /// Reads the count and writes it back plus one, so each call raises it by one.
    /// </summary>
    public static void UpdateGamePlayCount()
    {
        int val = GetGamePlayCount() + 1;
        SetValue(gamePlayCountKey, val);
    }

    /// <summary>
    /// Toggles between 0 and 1: a stored 0 becomes 1, and a stored 1 becomes 0.
    /// </summary>
    public static void UpdateCombinationValue()
    {
        int newVal = GetCombinationValue();
        newVal++;
        if (newVal > 1)
        {
            newVal = 0;
        }
        SetValue(combinationKey, newVal);
    }

    public static int GetCombinationValue()
    {
        return GetValue(combinationKey);
    }

    /// <summary>
    /// Kept in a static field only, so the choice is not written to storage and is lost when the
    /// process ends.
    /// </summary>
    public static void SetGameType(Constants.GameType type)
    {
        gameType = type;
    }

    public static Constants.GameType GetGameType()
    {
        return gameType;
    }

    public static void SetBattleType(Constants.EnemyType type)
    {
        battleType = type;
    }

    public static Constants.EnemyType GetBattleType()
    {
        return battleType;
    }

    public static int GetDayTimeValue()
    {
        return GetValue(dayTimeKey);
    }

    /// <summary>
    /// Advances through 0, 1, 2 and 3, then back to 0; a stored 3 becomes 0.
    /// </summary>
    public static void SetDayTimeValue()
    {
        int curVal = GetDayTimeValue();
        curVal++;
        if (curVal > 3)
        {
            curVal = 0;
        }
        SetValue(dayTimeKey, curVal);
    }

    public static int GetPlayerAttackType()
    {
        return GetValue(playerAttackKey);
    }

    /// <summary>
    /// A stored 0 becomes 1, and any other value becomes 0.
    /// </summary>
    public static void SetPlayerAttackType()
    {
        int val = 0;
        if (GetValue(playerAttackKey) == 0)
        {
            val = 1;
        }
        SetValue(playerAttackKey, val);
    }

    public static int GetRainCount()
    {
        return GetValue(rainKey);
    }

    /// <summary>
    /// EffectsHandler reads the count before calling this, so it sees the value from before the
    /// increment.
    /// </summary>
    public static void SetRainCount()
    {
        SetValue(rainKey, GetValue(rainKey) + 1);
    }

    public static int GetRewardVideoValue()
    {
        return GetValue(rewardVideoKey);
    }

    /// <summary>
    /// Steps the value through 0, 100, 200, 400, 600, 800 and 1000, then holds it: at 1000 no
    /// branch applies, so the same value is written back. Init calls this on the first run, which
    /// moves a stored 0 to 100.
    /// </summary>
    public static void UpdateRewardVideoValue()
    {
        int curVal = GetRewardVideoValue();
        if (curVal == 0)
        {
            curVal = 100;
        }
        else if (curVal == 100)
        {
            curVal = 200;
        }
        else if (curVal < 1000)
        {
            curVal += 200;
        }
        SetValue(rewardVideoKey, curVal);
    }

    public static int GetStrengthUpgradePrice()
    {
        return GetValue(strengthUpgradePrice);
    }

    public static int GetSpeedUpgradePrice()
    {
        return GetValue(speedUpgradePrice);
    }

    public static int GetStaminaUpgradePrice()
    {
        return GetValue(staminaUpgradePrice);
    }

    public static int GetStrengthPoints()
    {
        return GetPoints(GetStrength(), strengthIncreaseValue, strengthStartingValue);
    }

    public static int GetSpeedPoints()
    {
        return GetPoints(GetSpeed(), speedIncreaseValue, speedStartingValue);
    }

    public static int GetStaminaPoints()
    {
        return GetPoints(GetStamina(), staminaIncreaseValue, staminaStartingValue);
    }

    /// <summary>
    /// Turns a stat into points from 1 to 10 with integer division. For strength, 26 gives (26 -
    /// 20) / 6 + 1 = 2, 30 also gives 2, and 74 or more is capped at 10. For stamina, 1300 gives
    /// 900 / 100 + 1 = 10.
    /// </summary>
    static int GetPoints(int currentValue, int increaseValue, int startingValue)
    {
        int val = ((currentValue - startingValue) / increaseValue) + 1;
        if (val > 10)
        {
            val = 10;
        }
        return val;
    }

    /// <summary>
    /// Raises the stat by one step and then doubles the price, so a price read after this call is
    /// the next upgrade's price. For example, strength 20 at price 100 becomes 26 at price 200.
    /// </summary>
    public static void UpdateStrength()
    {
		SetStrength(Controller.strengthIncreaseValue + GetStrength());
		UpdateStrengthUpgradePrice();
    }

    static void UpdateStrengthUpgradePrice()
    {
		DoubleAmount(strengthUpgradePrice, Controller.GetStrengthUpgradePrice());
    }
    /// <summary>
    /// Same pattern as UpdateStrength: speed rises by 2 and its price doubles.
    /// </summary>
    public static void UpdateSpeed()
    {
		SetSpeed(Controller.speedIncreaseValue + GetSpeed());
		UpdateSpeedUpgradePrice();
    }

    static void UpdateSpeedUpgradePrice()
    {
		DoubleAmount(speedUpgradePrice, Controller.GetSpeedUpgradePrice());
    }
    /// <summary>
    /// Stamina rises by 100 and its price doubles, which also lengthens GetGameTime.
    /// </summary>
    public static void UpdateStamina()
    {
		SetStamina(Controller.staminaIncreaseValue + GetStamina());
		UpdateStaminaUpgradePrice();
    }

    static void UpdateStaminaUpgradePrice()
    {
		DoubleAmount(staminaUpgradePrice, Controller.GetStaminaUpgradePrice());
    }

    /// <summary>
    /// The per-type key mixes the base key, its hash, the type and the type's hash. The key's hash
    /// comes from StableHash, so a key written in one run is found again in the next.
    /// </summary>
    public static void UpdateKills(int type, int units)
    {
		// For an int, GetHashCode returns the value itself, so type 3 appends "3" twice after the
		// base key and its hash. GetKills builds the identical key, and each call here adds units
		// to the stored count.
		string key = killsKey + StableHash(killsKey) + type + type.GetHashCode();
		SetValue(key, units + GetValue(key));
    }

    /// <summary>
    /// Shares its key with the unlock flag, so a nonzero star count also marks the level unlocked,
    /// and writing 0 makes any level other than 1 read as locked again.
    /// </summary>
    public static void SetAventureStars(int level, int stars)
    {
        string key = levelKey + StableHash(levelKey) + level + level.GetHashCode();
        SetValue(key, stars);
    }

    /// <summary>
    /// Writes -1 only when the level reads as locked, so stars already stored are kept; -1 marks a
    /// level as unlocked with no stars. Level 1 always reads as unlocked, so nothing is written for
    /// it.
    /// </summary>
    public static void UnlockAdventure(int level)
    {
        if (IsAdventureUnlocked(level) == false)
        {
            string key = levelKey + StableHash(levelKey) + level + level.GetHashCode();
            SetValue(key, -1);
        }
    }

    /// <summary>
    /// Level 1 is always unlocked. Any other level is unlocked when its stored value is nonzero,
    /// whether that value is a star count or the -1 flag.
    /// </summary>
    public static bool IsAdventureUnlocked(int level)
    {
        string key = levelKey + StableHash(levelKey) + level + level.GetHashCode();
        int val = GetValue(key);
        if (val != 0 || level == 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns -1 for a level unlocked through UnlockAdventure before any stars were set.
    /// </summary>
    public static int GetLevelStars(int level)
    {
        string key = levelKey + StableHash(levelKey) + level + level.GetHashCode();
        return GetValue(key);
    }

    /// <summary>
    /// Negative units lower the balance, and only positive amounts add to the lifetime total. For
    /// example, +50 then -30 leaves currency up by 20 and the total up by 50.
    /// </summary>
    public static void UpdateCurrency(int units)
    {
		SetValue(currencyKey, units + GetCurrency());
        if (units > 0)
        {
            SetValue(totalCurrencyKey, units + GetTotalCurrency());
        }
    }

	/// <summary>
	/// A stored price of 0 means no price is set yet, so it becomes upgradesStartingPrice (100);
	/// otherwise it doubles, from 100 to 200 to 400.
	/// </summary>
	static void DoubleAmount(string key, int val)
    {
        if (val == 0)
        {
			SetValue(key, upgradesStartingPrice);
        }
		else
        {
			SetValue(key, val * 2);
        }
    }

    static void SetStrength(int units)
    {
        SetValue(strengthKey, units);
    }

    static void SetSpeed(int units)
    {
        SetValue(speedKey, units);
    }

    static void SetStamina(int units)
    {
        SetValue(staminaKey, units);
    }

    /// <summary>
    /// The same hash of a string in every run, unlike string.GetHashCode, which changes per process.
    /// </summary>
    static int StableHash(string text)
    {
        int hash = 0;
        foreach (char c in text)
        {
            hash = unchecked(hash * 31 + c);
        }
        return hash;
    }

    static void SetValue(string key, int val)
    {
		KTPlayerPrefs.SetInt(key, val);
    }

    static int GetValue(string key)
    {
        return KTPlayerPrefs.GetInt(key);
    }

    /// <summary>
    /// Writes a marker on the first call, so only that call returns true; later calls, in this run
    /// or later runs, find the marker set.
    /// </summary>
    static bool IsFirstRun()
    {
        string val = KTPlayerPrefs.GetString(firstRunKey);
		if (val == null || val.Equals(string.Empty))
        {
			KTPlayerPrefs.SetString(firstRunKey, "asdlsdkasdsa");
            return true;
        }
        return false;
    }

	/// <summary>
	/// The static flag turns repeat calls within a process into no-ops, while IsFirstRun limits the
	/// seeding to a single launch across runs.
	/// </summary>
	public static void Init()
    {
		if (isInitialized == false)
        {
			isInitialized = true;
			if (Application.platform == RuntimePlatform.Android)
			{
				isProVersion = false;
				canPlayStartingAd = true;
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				isProVersion = false;
				canPlayStartingAd = true;
			}
			AdManager.Init();
			// First-run seeding gives each stat its starting value and passes each price through
			// DoubleAmount, which turns a stored 0 into 100.
			if (IsFirstRun())
            {
                UpdateRewardVideoValue();
				SetStrength(Controller.strengthStartingValue);
				SetSpeed(Controller.speedStartingValue);
				SetStamina(Controller.staminaStartingValue);

                UpdateSpeedUpgradePrice();
                UpdateStrengthUpgradePrice();
                UpdateStaminaUpgradePrice();
            }
        }
    }

    /// <summary>
    /// Game time is the stamina value itself, for example 400 before any upgrade.
    /// </summary>
    public static int GetGameTime()
    {
        return GetStamina();
    }

    public static int GetStrength()
    {
        return GetValue(strengthKey);
    }

    public static int GetSpeed()
    {
        return GetValue(speedKey);
    }

    public static int GetStamina()
    {
        return GetValue(staminaKey);
    }

    public static int GetCurrency()
    {
        return GetValue(currencyKey);
    }

    public static int GetTotalCurrency()
    {
        return GetValue(totalCurrencyKey);
    }

    public static int GetKills(int type)
    {
		string key = killsKey + StableHash(killsKey) + type + type.GetHashCode();
        return GetValue(key);
    }

    /// <summary>
    /// Sums type numbers 1 to 9, which in EnemyType order run from kEnemyMale to kEnemyDolphin, so
    /// kEnemyOrca and kEnemyOctopus fall outside the sum.
    /// </summary>
    public static int GetTotalKills()
    {
        int totalKills = 0;
        for (int i = 1; i <= 9; ++i)
        {
            totalKills += GetKills(i);
        }
        return totalKills;
    }

    /// <summary>
    /// Each adventure has one target type and one kill count, so both arrays hold a single element.
    /// extraCount stays 0 in every case, and extraType is set only for adventures 5 and 9. For a
    /// number outside 1 to 12, the strings stay empty, the count is 0 and the target is kEnemyNone.
    /// </summary>
    public static Constants.AdventuresData GetAdventuresData()
    {
        string heading = string.Empty;
        string description = string.Empty;
        string msg = string.Empty;
        int[] killCount = new int[1];
        int bonusValue = 0;
        int extraCount = 0;
        Constants.EnemyType[] type = new Constants.EnemyType[1];
        Constants.ExtraType extraType = Constants.ExtraType.kExtraNone;

        switch (Controller.adventureNumber)
        {
            case 1:
                heading = "Bikini Hunter";
                description = "Kill 2 Swimmers";
                killCount[0] = 2;
                bonusValue = 200;
                type[0] = Constants.EnemyType.kEnemyFemaleSwimmer;
                msg = "Shark Getting Hungry";
                break;

            case 2:
                heading = "Snack Attack";
                description = "Kill 6 Swimmers";
                killCount[0] = 6;
                bonusValue = 400;
                type[0] = Constants.EnemyType.kEnemyFemaleSwimmer;
                msg = "Yummy!";
                break;


            case 3:
                heading = "Small Shark";
                description = "Kill 1 Small Shark";
                killCount[0] = 1;
                bonusValue = 400;
                type[0] = Constants.EnemyType.kEnemySmallShark;
                msg = "Shark Hunter";
                break;

            case 4:
                heading = "Eagle Takedown";
                description = "Kill a Giant Eagle";
                killCount[0] = 1;
                bonusValue = 400;
                type[0] = Constants.EnemyType.kEnemyEagle;
                msg = "Eagle Yummy!";
                break;

            case 5:
                heading = "People Snatcher";
                description = "Kill 8 People on the Beach";
                killCount[0] = 8;
                bonusValue = 600;
                type[0] = Constants.EnemyType.kEnemyMale;
                extraType = Constants.ExtraType.kExtraOnLand;
                msg = "Tasty People";
                break;

            case 6:
                heading = "Shark";
                description = "Kill 1 Big Shark";
                killCount[0] = 1;
                bonusValue = 800;
                type[0] = Constants.EnemyType.kEnemyBigShark;
                msg = "Shark Yummy!";
                break;

            case 7:
                heading = "More Swimmers";
                description = "Kill 8 Swimmers";
                killCount[0] = 8;
                bonusValue = 800;
                type[0] = Constants.EnemyType.kEnemyFemaleSwimmer;
                msg = "I got you!";
                break;

            case 8:
                heading = "Eagle Hunter";
                description = "Kill 2 Eagles";
                killCount[0] = 2;
                bonusValue = 800;
                type[0] = Constants.EnemyType.kEnemyEagle;
                msg = "Eagle Destroy";
                break;

            case 9:
                heading = "People Takedown";
                description = "Kill 10 People on Land";
                killCount[0] = 10;
                bonusValue = 800;
                type[0] = Constants.EnemyType.kEnemyMale;
                extraType = Constants.ExtraType.kExtraOnLand;
                msg = "People Crunchy";
                break;

            case 10:
                heading = "Eagle Takedown";
                description = "Kill 3 Eagles";
                killCount[0] = 3;
                bonusValue = 800;
                type[0] = Constants.EnemyType.kEnemyEagle;
                msg = "Eagle Crunchy";
                break;

            case 11:
                heading = "Dominance";
                description = "Kill 4 Small Sharks";
                killCount[0] = 4;
                bonusValue = 800;
                type[0] = Constants.EnemyType.kEnemySmallShark;
                msg = "Shark Dominates";
                break;

            // The final adventure gives no bonus.
            case 12:
                heading = "Total Dominance";
                description = "Kill 2 Big Sharks";
                killCount[0] = 2;
                bonusValue = 0;
                type[0] = Constants.EnemyType.kEnemyBigShark;
                msg = "You Win the Game!";
                break;
        }
        return new Constants.AdventuresData(heading, description, killCount, bonusValue, type, extraType, extraCount, msg);
    }
}
