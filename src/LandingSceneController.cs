/*
 * Runs once at app launch as a coroutine. It starts the ad manager, optionally signs in to the
 * social service, waits for the ad configuration and one interstitial attempt, then loads the home
 * scene or, before tutorial part 1 is done, sets up a first minigame. Each wait polls a flag or
 * manager state once per frame, so Start spans many frames and switches scene only after every
 * wait has ended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class LandingSceneController : MonoBehaviour
{
    public ShipHpProgression shipHpProgression;
    public ShipController shipPrefab;
    public SceneryController sceneryPrefab;
    public TextAsset monsterProgression;
    public AudioManager audioManager;

    IEnumerator Start()
    {
        Singleton<MangoAdsManager>.Instantiate();
        // Gives the freshly instantiated ad manager one frame before the sign-in and ad steps
        // below.
        yield return null;

        bool isLogged = false;
        int tries = 0;
        // Sign-in is tried on a first launch or when the player was logged in before; otherwise
        // isLogged stays false.
        bool shouldLogIn = Singleton<PersistenceManager>.instance.IsFirstLogin() || Singleton<PersistenceManager>.instance.WasLoggedIn();
        if (shouldLogIn)
        {
            // With tries < 1 the body runs at most once. The inner loop waits until the callback
            // clears isWaiting, so a callback that never fires keeps Start here.
            while (!isLogged && tries < 1)
            {
                tries++;
                bool isWaiting = true;
                Singleton<SocialManager>.instance.LogIn((success) =>
                {
                    isWaiting = false;
                    isLogged = success;
                });
                while (isWaiting)
                {
                    yield return null;
                }
            }
        }
        if (!isLogged) Log.Debug("Not Logged In!");
        else Log.Debug("Logged In!");

        while (!Singleton<MangoAdsManager>.instance.IsConfigurationReady())
        {
            yield return null;
        }

        Log.Debug("Ad Configuration ready");
        bool intersitialReady = false;
        Singleton<MangoAdsManager>.instance.LoadIntersitial(() =>
        {
            intersitialReady = true;
        });
        // Waits until the interstitial loads or the manager reports failure; on failure no ad is
        // shown and startup continues.
        while (!intersitialReady && !Singleton<MangoAdsManager>.instance.didInterstitialFail)
        {
            yield return null;
        }
        if (!Singleton<MangoAdsManager>.instance.didInterstitialFail)
        {
            Singleton<MangoAdsManager>.instance.ShowIntersitial();
            while (Singleton<MangoAdsManager>.instance.isIntersitialOpen)
            {
                yield return null;
            }
        }
        yield return null;

        // Players who finished tutorial part 1 go home; others get a minigame built from the
        // serialized assets, with area -1, an empty reward and no blessing.
        if (Singleton<PersistenceManager>.instance.IsTutorialPart1Done())
        {
            SceneManager.LoadScene("HomeScene", LoadSceneMode.Single);
        }
        else
        {
            MinigameParams openPopupParams = new MinigameParams();

            openPopupParams.areaId = -1;
            openPopupParams.monsterDefinitions = MonsterDefinition.GetMonsterDefinitions(monsterProgression.text);
            openPopupParams.shipPrefab = shipPrefab;
            openPopupParams.maxHp = shipHpProgression.baseHp;
            openPopupParams.maxHp = shipHpProgression.baseHp;
            openPopupParams.sceneryPrefab = sceneryPrefab;
            openPopupParams.blessingType = BlessingType.None;

            MinigameController.model = new MinigameController.MiniGameSceneModel(1, openPopupParams.areaId, openPopupParams.monsterDefinitions, openPopupParams.shipPrefab, new RewardDefinition(), openPopupParams.maxHp, openPopupParams.maxHp, openPopupParams.sceneryPrefab, openPopupParams.blessingType, true, false, false, 0, 0f);
            SceneManager.LoadScene("MinigameScene", LoadSceneMode.Single);
        }
    }

    void QuitGame()
    {
        Log.Debug("Quit Game");
        Application.Quit();
    }
}
