/*
 * Stores player progress in PlayerPrefs under fixed or formatted string keys: currencies,
 * projectile levels, killstreaks, per-area and per-stage monster progress, blessings, tutorial
 * steps, achievement progress and login flags. The three currencies are also mirrored in a
 * dictionary that is filled from PlayerPrefs on first access. After that, reads come from the
 * cache, and each write goes to both the cache and PlayerPrefs and notifies the currency bar if
 * one exists. CanBuy, Spend and ReceiveReward work through those currency properties. Boolean
 * flags are stored as the integers 1 and 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PersistenceManager : Singleton<PersistenceManager>
{
    /// <summary>
    /// Set once the currency cache has been filled, after which Initialize returns early.
    /// </summary>
    private bool wasInitialized;

    private const string TIER_KEY = "tier";
    private const string DEATH_COUNT_KEY = "deathCount";
    private const string JUST_UPGRADED_TIER = "justUpgradedTier";
    private const string CURRENT_KILLSTREAK_KEY = "currentKillstreak";
    private const string MAX_KILLSTREAK_KEY = "maxKillstreak";
    /// <summary>
    /// Keys containing {0} are filled by string.Format, so area 3 gives finalMonster_3 and stage 2
    /// gives monsterKilledLvl_2.
    /// </summary>
    private const string FINAL_MONSTER_KEY = "finalMonster_{0}";
    private const string MONSTER_KILLED_LVL_KEY = "monsterKilledLvl_{0}";
    private const string WAS_GAME_BEAT_KEY = "wasGameBeat";
    private const string BLESSING_USED_KEY = "blessingUsed_{0}";
    private const string TUTORIAL_1_KEY = "tutorial_part_1";
    private const string TUTORIAL_2_KEY = "tutorial_part_2";
    private const string ACHIEVEMENT_PROGRESS_KEY = "achievement_progress_{0}";
    private const string FIRST_LOGIN_KEY = "first_login";
    private const string WAS_LOGGED_IN_KEY = "was_logged_in";


    /// <summary>
    /// Created by Initialize with one entry per currency type; the currency properties read this
    /// instead of PlayerPrefs.
    /// </summary>
    private Dictionary<CurrencyType, int> currencyCache;

    /// <summary>
    /// Backing field for projectileProgression, loaded from Resources on first use.
    /// </summary>
    private ProjectileProgression _projectileProgression;

    /// <summary>
    /// Reads come from the cache. The setter writes the cache and PlayerPrefs, then tells the
    /// currency bar to refresh if an instance exists. No range check is applied, so negative values
    /// are stored as given.
    /// </summary>
    public int playerGold
    {
        get
        {
            this.Initialize();
            return this.currencyCache[CurrencyType.Gold];
        }

        set
        {
            this.Initialize();
            this.currencyCache[CurrencyType.Gold] = value;
            this.SetCurrency(CurrencyType.Gold, value);

            if (CurrencyBarController.instance != null)
            {
                CurrencyBarController.instance.OnGoldChanged();
            }
        }
    }



    public int playerPearls
    {
        get
        {
            this.Initialize();
            return this.currencyCache[CurrencyType.Pearls];
        }

        set
        {
            this.Initialize();
            this.currencyCache[CurrencyType.Pearls] = value;
            this.SetCurrency(CurrencyType.Pearls, value);

            if (CurrencyBarController.instance != null)
            {
                CurrencyBarController.instance.OnPearlsChanged();
            }
        }
    }


    public int playerEmbers
    {
        get
        {
            this.Initialize();
            return this.currencyCache[CurrencyType.Embers];
        }

        set
        {
            this.Initialize();
            this.currencyCache[CurrencyType.Embers] = value;
            this.SetCurrency(CurrencyType.Embers, value);

            if (CurrencyBarController.instance != null)
            {
                CurrencyBarController.instance.OnEmbersChanged();
            }

        }
    }

    /// <summary>
    /// Loaded from a Resources asset named ProjectileProgression the first time it is read. If the
    /// load yields null, it is tried again on the next access.
    /// </summary>
    public ProjectileProgression projectileProgression
    {
        get
        {
            if (this._projectileProgression == null)
            {
                this._projectileProgression = Resources.Load<ProjectileProgression>("ProjectileProgression");
            }

            return this._projectileProgression;
        }
    }


    /// <summary>
    /// Fills the currency cache from PlayerPrefs, where missing keys read as 0. Every currency
    /// property calls this first, so it does not matter which currency is accessed first.
    /// </summary>
    private void Initialize()
    {
        if (this.wasInitialized) { return; }

        this.wasInitialized = true;

        this.currencyCache = new Dictionary<CurrencyType, int>();

        this.currencyCache.Add(CurrencyType.Gold, this.GetCurrency(CurrencyType.Gold));
        this.currencyCache.Add(CurrencyType.Pearls, this.GetCurrency(CurrencyType.Pearls));
        this.currencyCache.Add(CurrencyType.Embers, this.GetCurrency(CurrencyType.Embers));

    }

    /// <summary>
    /// Tutorial parts are stored as 1 once done, and an absent key reads as not done.
    /// </summary>
    public bool IsTutorialPart1Done()
    {
        return PlayerPrefs.GetInt(TUTORIAL_1_KEY, 0) == 1;
    }

    public void SetTutorialPart1AsDone()
    {
        PlayerPrefs.SetInt(TUTORIAL_1_KEY, 1);
    }

    public bool IsTutorialPart2Done()
    {
        return PlayerPrefs.GetInt(TUTORIAL_2_KEY, 0) == 1;
    }

    public void SetTutorialPart2AsDone()
    {
        PlayerPrefs.SetInt(TUTORIAL_2_KEY, 1);
    }

    /// <summary>
    /// Each kill extends the current streak and may raise the stored maximum. OnShipDead clears the
    /// current streak but keeps the maximum.
    /// </summary>
    public void OnMonsterKilled()
    {
        this.IncreaseCurrentKillstreak();
    }

    public void OnShipDead()
    {
        this.ResetCurrentKillstreak();
    }

    private int GetDeathCount()
    {
        return PlayerPrefs.GetInt(DEATH_COUNT_KEY, 0);
    }

    public int GetMaxKillstreak()
    {
        return PlayerPrefs.GetInt(MAX_KILLSTREAK_KEY, 0);
    }

    private void SetMaxKillstreak(int val)
    {
        PlayerPrefs.SetInt(MAX_KILLSTREAK_KEY, val);
    }

    public int GetCurrentKillstreak()
    {
        return PlayerPrefs.GetInt(CURRENT_KILLSTREAK_KEY, 0);
    }

    /// <summary>
    /// Example: current 4 and max 4 become current 5 and max 5, while current 2 and max 4 only
    /// raise current to 3.
    /// </summary>
    private void IncreaseCurrentKillstreak()
    {
        int currentKillstreak = GetCurrentKillstreak() + 1;
        int maxKillstreak = this.GetMaxKillstreak();
        if (currentKillstreak > maxKillstreak)
        {
            this.SetMaxKillstreak(currentKillstreak);
        }

        PlayerPrefs.SetInt(CURRENT_KILLSTREAK_KEY, currentKillstreak);
    }

    public void ResetCurrentKillstreak()
    {
        PlayerPrefs.SetInt(CURRENT_KILLSTREAK_KEY, 0);
    }

    /// <summary>
    /// The key uses the enum name in lower case, as in projectile_&lt;name&gt;_lvl. GetCurrencyId
    /// follows the same pattern with currency_&lt;name&gt;.
    /// </summary>
    private string GetProjectileLvlId(ProjectileType projectileType)
    {
        return string.Format("projectile_{0}_lvl", projectileType.ToString().ToLower());
    }

    private string GetCurrencyId(CurrencyType currencyType)
    {
        return string.Format("currency_{0}", currencyType.ToString().ToLower());
    }

    public int GetProjectileLevel(ProjectileType projectileType)
    {
        return PlayerPrefs.GetInt(GetProjectileLvlId(projectileType), 0);
    }

    /// <summary>
    /// The level is clamped to the range from 0 to the maximum the progression asset gives for this
    /// type, so asking for 7 when the maximum is 5 stores 5. Reading projectileProgression loads
    /// the asset if needed.
    /// </summary>
    public void SetProjectileLevel(ProjectileType projectileType, int newLevel)
    {
        newLevel = Mathf.Clamp(newLevel, 0, projectileProgression.GetMaxLevel(projectileType));

        PlayerPrefs.SetInt(GetProjectileLvlId(projectileType), newLevel);
    }

    /// <summary>
    /// True only after SetLastMonsterKilled has stored 1 for this area id.
    /// </summary>
    public bool HasKilledLastMonster(int areaId)
    {
        return PlayerPrefs.GetInt(string.Format(FINAL_MONSTER_KEY, areaId), 0) == 1;
    }

    public bool WasGameBeat()
    {
        return PlayerPrefs.GetInt(WAS_GAME_BEAT_KEY, 0) == 1;
    }

    public void SetGameAsBeat()
    {
        PlayerPrefs.SetInt(WAS_GAME_BEAT_KEY, 1);
    }

    public void SetLastMonsterKilled(int areaId)
    {
        Log.Debug("SetLastMonsterKilled areaId: " + areaId);
        PlayerPrefs.SetInt(string.Format(FINAL_MONSTER_KEY, areaId), 1);
    }

    public int GetMaxMonsterKilledLevel(int stage)
    {
        return PlayerPrefs.GetInt(string.Format(MONSTER_KILLED_LVL_KEY, stage), 0);
    }

    /// <summary>
    /// Only ever raises the stored value. If the saved level for this stage is already equal or
    /// higher, nothing is written.
    /// </summary>
    public void SetMaxMonsterKilledLevel(int level, int stage)
    {
        int currentMaxLevel = this.GetMaxMonsterKilledLevel(stage);
        if (currentMaxLevel >= level)
        {
            return;
        }

        PlayerPrefs.SetInt(string.Format(MONSTER_KILLED_LVL_KEY, stage), level);
    }

    private int GetCurrency(CurrencyType currencyType)
    {
        return PlayerPrefs.GetInt(GetCurrencyId(currencyType), 0);
    }

    private void SetCurrency(CurrencyType currencyType, int newValue)
    {
        PlayerPrefs.SetInt(GetCurrencyId(currencyType), newValue);
    }

    /// <summary>
    /// Each required amount must not exceed the cached balance, so a cost equal to the balance is
    /// affordable.
    /// </summary>
    public bool CanBuy(CostDefinition cost)
    {
        if (cost.goldCost > playerGold) { return false; }
        if (cost.pearlCost > playerPearls) { return false; }
        if (cost.emberCost > playerEmbers) { return false; }

        return true;
    }

    /// <summary>
    /// Subtracts without checking, so a balance can go below zero unless CanBuy was checked first.
    /// Each currency goes through its setter, so this makes three PlayerPrefs writes and up to
    /// three currency bar notifications.
    /// </summary>
    public void Spend(CostDefinition cost)
    {
        playerGold -= cost.goldCost;
        playerPearls -= cost.pearlCost;
        playerEmbers -= cost.emberCost;

    }

    /// <summary>
    /// The gold amount is reported to the Seas_Bounty achievement before the currencies are added.
    /// </summary>
    public void ReceiveReward(RewardDefinition reward)
    {

        Singleton<SocialManager>.instance.IncrementAchievement(SocialManager.AchievementType.Seas_Bounty, reward.gold);

        playerGold += reward.gold;
        playerPearls += reward.pearls;
        playerEmbers += reward.embers;
    }

    public bool WasBlessingUsed(BlessingType blessingType)
    {
        // Unlike the projectile and currency keys, the blessing name is not lower-cased, so these
        // keys keep the enum's exact casing.
        return PlayerPrefs.GetInt(string.Format(BLESSING_USED_KEY, blessingType.ToString()), 0) == 1;
    }

    public void SetBlessingUsed(BlessingType blessingType)
    {
        PlayerPrefs.SetInt(string.Format(BLESSING_USED_KEY, blessingType.ToString()), 1);
    }

    /// <summary>
    /// Stores the unclamped running total but returns it clamped to 0..maxValue. Example: a saved 8
    /// with increament 5 and maxValue 10 stores 13 and returns 10.
    /// </summary>
    public int IncreaseAchievementProgress(int increament, string achievementKey, int maxValue)
    {
        int currentValue = PlayerPrefs.GetInt(string.Format(ACHIEVEMENT_PROGRESS_KEY, achievementKey), 0);

        currentValue += increament;

        PlayerPrefs.SetInt(string.Format(ACHIEVEMENT_PROGRESS_KEY, achievementKey), currentValue);

        currentValue = Mathf.Clamp(currentValue, 0, maxValue);

        return currentValue;
    }

    /// <summary>
    /// Defaults to 1, so this is true until SetFirstLogin writes 0.
    /// </summary>
    public bool IsFirstLogin()
    {
        return PlayerPrefs.GetInt(FIRST_LOGIN_KEY, 1) == 1;
    }

    public void SetFirstLogin()
    {
        PlayerPrefs.SetInt(FIRST_LOGIN_KEY, 0);
    }

    public bool WasLoggedIn()
    {
        return PlayerPrefs.GetInt(WAS_LOGGED_IN_KEY, 0) == 1;
    }

    /// <summary>
    /// Stores the flag as 1 or 0; WasLoggedIn treats an absent key as false.
    /// </summary>
    public void SetAsLoggedIn(bool wasLoggedIn)
    {
        PlayerPrefs.SetInt(WAS_LOGGED_IN_KEY, wasLoggedIn ? 1 : 0);
    }

}
