using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Sign-in, achievements and leaderboards through the platform's social service, and the store's
/// bundles bought through billing. Achievement ids are the lowercased names.
/// </summary>
public class SocialManager : Singleton<SocialManager>
{
    public enum AchievementType
    {
        Seaworthy,
        Seasoned_Hunter,
        Veteran_Hunter,
        Legendary_Hunter,
        Seas_Bounty,
        Chosen_One,
        Blessed,
        Juggernaut,
        Master_Fletcher,
        Berserker,
        Hammer_Time,
        Razor_Sharp,
        Industrious
    }

    /// <summary>
    /// Steps of the incremental achievements: monsters killed, gold earned and blessings used.
    /// </summary>
    static readonly Dictionary<AchievementType, int> achievementSteps = new Dictionary<AchievementType, int>
    {
        { AchievementType.Seaworthy, 10 },
        { AchievementType.Seasoned_Hunter, 50 },
        { AchievementType.Veteran_Hunter, 100 },
        { AchievementType.Seas_Bounty, 10000 },
        { AchievementType.Chosen_One, 10 }
    };

    public bool isLoggedIn
    {
        get { return Social.localUser.authenticated; }
    }

    /// <summary>
    /// Any answer means the first login has happened; whether it succeeded decides if the next
    /// launch signs in again.
    /// </summary>
    public void LogIn(Action<bool> cb)
    {
        Social.localUser.Authenticate((bool success) =>
        {
            Log.Debug("SocialManager: logged in: {0}", success);

            Singleton<PersistenceManager>.instance.SetFirstLogin();
            Singleton<PersistenceManager>.instance.SetAsLoggedIn(success);

            cb(success);
        });
    }

    public void ReportAchievement(AchievementType achievementType)
    {
        ReportProgress(achievementType, 100.0);
    }

    /// <summary>
    /// The count is kept in the save, so progress made while signed out is reported later.
    /// </summary>
    public void IncrementAchievement(AchievementType achievementType, int amount)
    {
        int steps = achievementSteps[achievementType];
        int progress = Singleton<PersistenceManager>.instance.IncreaseAchievementProgress(amount, GetId(achievementType), steps);

        ReportProgress(achievementType, progress * 100.0 / steps);
    }

    /// <summary>
    /// One leaderboard per map.
    /// </summary>
    public void PostLeaderBoardScore(long score, int areaId)
    {
        string board = "leaderboard_area_" + areaId;
        Social.ReportScore(score, board, (bool success) =>
        {
            Log.Debug("SocialManager: score {0} on '{1}' reported: {2}", score, board, success);
        });
    }

    public void ShowAchievementsUI()
    {
        Social.ShowAchievementsUI();
    }

    public void ShowLeaderboardUI()
    {
        Social.ShowLeaderboardUI();
    }

    public StoreBundle GetStoreBundle(string bundleId)
    {
        return Resources.Load<BundleConfig>("BundleConfig").bundles.Find((StoreBundle bundle) => bundle.storeId == bundleId);
    }

    /// <summary>
    /// The bundle's currencies are only added once billing reports the purchase as paid.
    /// </summary>
    public void BuyConsumable(string bundleId)
    {
        StoreBundle storeBundle = GetStoreBundle(bundleId);

        Billing.Purchase(storeBundle.storeId, (bool paid) =>
        {
            Log.Debug("SocialManager: purchase of '{0}' paid: {1}", bundleId, paid);
            if (!paid)
            {
                return;
            }

            Singleton<PersistenceManager>.instance.playerGold += storeBundle.reward.gold;
            Singleton<PersistenceManager>.instance.playerPearls += storeBundle.reward.pearls;
            Singleton<PersistenceManager>.instance.playerEmbers += storeBundle.reward.embers;
        });
    }

    void ReportProgress(AchievementType achievementType, double progress)
    {
        string id = GetId(achievementType);
        Social.ReportProgress(id, progress, (bool success) =>
        {
            Log.Debug("SocialManager: achievement '{0}' at {1}% reported: {2}", id, progress, success);
        });
    }

    static string GetId(AchievementType achievementType)
    {
        return achievementType.ToString().ToLower();
    }
}
