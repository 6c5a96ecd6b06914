/*
 * Runs one sea-monster battle scene: it builds the ship, scenery and monster from a scene model,
 * plays an intro, and drives every subsystem's per-frame update in a fixed order while the game is
 * unpaused. The model arrives through a static field that the previous scene fills and Start
 * consumes, and the same handoff is used to chain fights by reloading this scene with a higher
 * monster level. When the fight ends, a win leads to a rewards popup or home, and a ship death
 * leads to a revive popup or a fade to home. Popups are loaded as additive scenes whose static
 * models carry callbacks back into this controller, and these callbacks pause and resume the game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class MinigameController : MonoBehaviour {

    public float transitionWaveSpeed = -1.0f;
    /// <summary>
    /// Number of levels added to the current monster level when the player picks the harder option
    /// in the rewards popup; IncreaseMonsterLevel and the popup's harderMonsterLevel both use it.
    /// </summary>
    public int levelsAdvancedWhenSkip = 5;

    /// <summary>
    /// Handoff slot filled by the scene that loads this one. Start copies it into dm and clears it,
    /// so a later load with no model falls back to the MinigameConfiguration component.
    /// </summary>
    public static MiniGameSceneModel model;
    /// <summary>
    /// Model for the running fight; every method after Start reads and changes this copy rather
    /// than the static slot.
    /// </summary>
    public MiniGameSceneModel dm;

    public Camera mainCamera;
    /// <summary>
    /// Full-screen input blocker. It is on from Start until the intro fade completes, and again
    /// during end-of-game flows; while it is active the Escape key and focus regain do not open
    /// popups.
    /// </summary>
    public GameObject tapBlocker;

    public LogicReferences logicReferences;
    public SceneReferences sceneReferences;

    public Image fadeScreenImage;

    public Button quitButton;
    public Button settingsButton;

    /// <summary>
    /// Horizontal extent of the play area in world units. The camera size, gizmo boxes and the
    /// ship, monster, swap and debris configurations all derive from it.
    /// </summary>
    public float oceanWidth = 5.0f;

    /// <summary>
    /// Resting anchored Y of the monster health bar, read once in Start; hiding the bar moves it
    /// 200 units above this value.
    /// </summary>
    private float monsterHpBarPositionY;

    /// <summary>
    /// Intro until the intro coroutine finishes, Play during the fight, End once EndGameCoroutine
    /// starts; OnRevive sets it back to Play.
    /// </summary>
    [System.NonSerialized]
    public State state = State.Intro;

    public float shipSpawnPointZ = -1.0f;
    public float shipSpawnPointY = 0.0f;

    [Range(0.0f, 1.0f)]
    public float lootPercentageOnShipDead = 0.75f;

    /// <summary>
    /// Set together with isGameFinished by OnEndGame to stop a second end sequence; OnRevive clears
    /// both.
    /// </summary>
    private bool isGameInTransition = false;
    private bool isPaused = false;
    private bool shouldFadeOut = false;

    private bool isTravelling = false;

    [System.NonSerialized]
    public bool isGameFinished = false;

    /// <summary>
    /// Highest level found in the monster definitions; reaching it ends the hunt instead of
    /// offering the rewards popup.
    /// </summary>
    private int maxMonsterLevel;

    /// <summary>
    /// Sum of game delta time spent in the Play state in this scene; added to the model's
    /// timeSpentHunting on a win.
    /// </summary>
    private float totalFightingTime;

    [SerializeField]
    public BlessingsConfig blessingsConfig;

    public enum State
    {
        Intro,
        Play,
        End
    }

    /// <summary>
    /// Plain data carried between scenes: monster progression, ship and scenery prefabs, ship hit
    /// points, accumulated reward, blessing, tutorial and revive flags, and hunting statistics used
    /// for the leaderboard score.
    /// </summary>
    public class MiniGameSceneModel {

        public bool isTutorial;
        public bool canRevive;
        public bool didRevive;

        public int monsterLevel;
        public int areaId;

        public Dictionary<int, MonsterDefinition> monsterDefinitions;

        public ShipController shipPrefab;
        public RewardDefinition reward;

        public int shipMaxHp;

        public int shipCurrentHp;

        public SceneryController sceneryPrefab;
        public BlessingType blessingType;

        public int levelLastMonsterKilled;
        public float timeSpentHunting;

        /// <summary>
        /// Copies each argument into its field unchanged; callers pass the reward and monster
        /// definitions by reference, so later fights share those objects.
        /// </summary>
        public MiniGameSceneModel(int _monsterLevel, int _areaId, Dictionary<int, MonsterDefinition> _monsterDefinitions, ShipController _shipPrefab, RewardDefinition _reward, int _shipMaxHp, int _shipCurrentHp, SceneryController _sceneryPrefab, BlessingType _blessingType, bool _isTutorial, bool _canRevive, bool _didRevive, int _levelLastMonsterKilled, float _timeSpentHunting) {
            monsterLevel = _monsterLevel;
            areaId = _areaId;
            monsterDefinitions = _monsterDefinitions;
            shipPrefab = _shipPrefab;
            reward = _reward;
            shipMaxHp = _shipMaxHp;
            shipCurrentHp = _shipCurrentHp;
            sceneryPrefab = _sceneryPrefab;
            blessingType = _blessingType;
            isTutorial = _isTutorial;
            canRevive = _canRevive;
            didRevive = _didRevive;
            levelLastMonsterKilled = _levelLastMonsterKilled;
            timeSpentHunting = _timeSpentHunting;
        }
    }

    /// <summary>
    /// Builds the scene in a set order: consume the handoff model or build a debug one, clamp the
    /// level, spawn and configure the ship, scenery and monster, start music and ambience, then
    /// launch the intro. The ship must be configured before the HP bar reads its maxHp and
    /// currentHp.
    /// </summary>
    void Start() {

        dm = model;
        model = null;

        Singleton<SocialManager>.Instantiate();

        sceneReferences.stormBlessing.gameObject.SetActive(false);

        fadeScreenImage.gameObject.SetActive(false);

        monsterHpBarPositionY = sceneReferences.monsterHealthBar.GetComponent<RectTransform>().anchoredPosition.y;

        tapBlocker.gameObject.SetActive(true);

        sceneReferences.reviveParticle.gameObject.SetActive(false);

        MinigameConfiguration configuration = GetComponent<MinigameConfiguration>();

        MonsterController monsterPrefab = null;
        ShipController shipPrefab = null;

        // With no model handed in (scene opened directly), everything comes from the configuration
        // component: area -1, empty reward, full hit points, revive allowed.
        if (dm == null){

            dm = new MiniGameSceneModel(configuration.monsterLevel, -1,
                                              MonsterDefinition.GetMonsterDefinitions(configuration.monsterProgression.text),
                                              configuration.shipPrefab,
                                              new RewardDefinition(), configuration.shipHp,
                                              configuration.shipHp, configuration.sceneryPrefab,
                                              configuration.blessingType,
                                              configuration.isTutorial, true, false, 0, 0);
        }

        if (dm.monsterDefinitions == null) {

            Log.Warning("Missing monsterDefinitions...using debug value");

            dm.monsterDefinitions = MonsterDefinition.GetMonsterDefinitions(configuration.monsterProgression.text);
        }

        // Scans every definition for the largest level; the monster level is then clamped into
        // 0..maxMonsterLevel, for example a requested level 12 with a highest level of 9 becomes
        // 9.
        maxMonsterLevel = -1;

        foreach (MonsterDefinition monsterDefinition in dm.monsterDefinitions.Values) {

            if (maxMonsterLevel < monsterDefinition.level) {

                maxMonsterLevel = monsterDefinition.level;
            }
        }

        dm.monsterLevel = Mathf.Clamp(dm.monsterLevel, 0, maxMonsterLevel);

        Log.Debug("Using monster level: " + dm.monsterLevel);

        // The dictionary is keyed by level, so the clamped level selects this fight's monster
        // definition and prefab.
        MonsterDefinition monsterDefinition2 = dm.monsterDefinitions[dm.monsterLevel];

        monsterPrefab = monsterDefinition2.monsterControllerPrefab;
        shipPrefab = dm.shipPrefab;

        ConfigureCamera();

        // Each spawned object is parented under the scene references' transform with unit scale;
        // the ship is placed at the spawn height and depth, the others at the origin.
        sceneReferences.ship = Instantiate<ShipController>(shipPrefab);
        sceneReferences.ship.transform.parent = sceneReferences.transform;
        sceneReferences.ship.transform.localScale = Vector3.one;
        sceneReferences.ship.transform.position = new Vector3(0.0f, shipSpawnPointY, shipSpawnPointZ);

        sceneReferences.sceneryController = Instantiate<SceneryController>(dm.sceneryPrefab);
        sceneReferences.sceneryController.transform.parent = sceneReferences.transform;
        sceneReferences.sceneryController.transform.localScale = Vector3.one;
        sceneReferences.sceneryController.transform.position = Vector3.zero;

        sceneReferences.monster = Instantiate<MonsterController>(monsterPrefab);
        sceneReferences.monster.transform.parent = sceneReferences.transform;
        sceneReferences.monster.transform.localScale = Vector3.one;
        sceneReferences.monster.transform.position = Vector3.zero;

        logicReferences.rotationController.Configure(mainCamera);
        sceneReferences.projectileManager.Configure();
        sceneReferences.damageFlyupManager.Configure();
        sceneReferences.ship.Configure(oceanWidth, sceneReferences.sceneryController, dm.shipMaxHp, dm.shipCurrentHp, sceneReferences.sceneryController.shipWaveColor);
        sceneReferences.ship.SpawnAllCrew();
        sceneReferences.monster.Configure(oceanWidth, monsterDefinition2);
        sceneReferences.monsterHealthBar.Configure(dm.monsterLevel);
        sceneReferences.tentacleProjectileManager.Configure();
        logicReferences.musicController.Configure();
        sceneReferences.vfxManager.Configure();

        sceneReferences.blessingIcon.Configure(dm.blessingType);

        // The cloud blessing object only runs for the SlowMonster blessing; otherwise it is
        // deactivated, and Update skips it while its isActive flag is false.
        if (dm.blessingType == BlessingType.SlowMonster) {

            sceneReferences.cloudBlessingController.Configure();
        }

        else {

            sceneReferences.cloudBlessingController.gameObject.SetActive(false);
        }

        // The tutorial starts silent and its intro begins the primary track later. Outside the
        // tutorial, a ship entering with 1 hit point or fewer starts on the secondary track.
        if (!dm.isTutorial) {

            if (dm.shipCurrentHp <= 1) {

                logicReferences.musicController.Play(MusicController.MusicType.Secondary);
            }

            else {

                logicReferences.musicController.Play(MusicController.MusicType.Primary);
            }
        }

        DisposableSingleton<LogicReferences>.instance.audioManager.Play(AudioManager.AudioID.AMB_seaStorm);
        DisposableSingleton<LogicReferences>.instance.audioManager.PlayShipMove(AudioManager.AudioID.AMB_seaShip);

        DisposableSingleton<LogicReferences>.instance.hpBarController.Configure(sceneReferences.ship.maxHp, sceneReferences.ship.currentHp);

        sceneReferences.projectileSwapManager.Configure(oceanWidth);

        sceneReferences.debrisManager.Configure(oceanWidth);

        sceneReferences.fishEnemyManager.Configure();

        state = State.Intro;

        StartCoroutine(IntroCoroutine());
    }

    /// <summary>
    /// Fades the current track out over 1.5 seconds, then starts the secondary track from the
    /// fade's completion callback.
    /// </summary>
    public void ChangeToSencondaryMusic() {
        
        logicReferences.musicController.FadeOut(1.5f, () => {

            logicReferences.musicController.Play(MusicController.MusicType.Secondary);
        });
    }

    /// <summary>
    /// Reveals the scene from a full-screen overlay, shows the monster and switches to Play. The
    /// tutorial also hides the quit and settings buttons, waits for its text bubbles to close and
    /// shows a paused tutorial popup. The storm blessing is only enabled after the intro, so it
    /// cannot act during it.
    /// </summary>
    private IEnumerator IntroCoroutine() {
        
        if(dm.isTutorial) {

            quitButton.gameObject.SetActive(false);
            settingsButton.gameObject.SetActive(false);

            ShowHpMonsterBar(false, true);
        }

        fadeScreenImage.gameObject.SetActive(true);
        // The overlay colour is set before yielding a frame, so the first rendered frame is
        // already covered.
        fadeScreenImage.color = dm.isTutorial ? Color.white : Color.black;

        yield return null;

        if (dm.isTutorial) {

            // Fading in takes the overlay from opaque to transparent; its callback hides the
            // overlay and lifts the tap blocker, so input is only possible once the scene is
            // visible.
            ShowFadeScreen(true, Color.white, 1.5f, () => { fadeScreenImage.gameObject.SetActive(false); tapBlocker.gameObject.SetActive(false); });
            yield return StartCoroutine(TimeManager.instance.WaitForSeconds(2.0f));

        } else {

            ShowFadeScreen(true, Color.black, 1.5f, () => { fadeScreenImage.gameObject.SetActive(false); tapBlocker.gameObject.SetActive(false); });
            yield return StartCoroutine(TimeManager.instance.WaitForSeconds(2.0f));
        }

        if (dm.isTutorial) {

            sceneReferences.tutorialTextBubbles.Show();

            // Polls until the text bubbles object deactivates itself.
            while (sceneReferences.tutorialTextBubbles.gameObject.activeSelf) {
                yield return null;
            }

            DisposableSingleton<SceneReferences>.instance.monster.Appear();

            yield return StartCoroutine(TimeManager.instance.WaitForSeconds(3.0f));

            ShowHpMonsterBar(true, false);

            logicReferences.musicController.Play(MusicController.MusicType.Primary);

            yield return StartCoroutine(TimeManager.instance.WaitForSeconds(2.0f));

            bool isWaitingForTutorial = true;
            // The game is paused for the slides, and the popup's onClose both ends this wait and
            // unpauses. TimeManager's waits are used here and elsewhere in the intro instead of
            // Unity's scaled wait.
            Pause(true);

            TutorialPopupController.model = new TutorialPopupController.TutorialPopupModel();
            TutorialPopupController.model.onClose = () => {

                                                        isWaitingForTutorial = false;
                                                        Pause(false);
                                                    };

            TutorialPopupController.model.audioManager = DisposableSingleton<LogicReferences>.instance.audioManager;
            TutorialPopupController.model.isFirstSlide = true;
            TutorialPopupController.model.slidesToShow = 2;

            SceneManager.LoadScene("TutorialSlide1Popup", LoadSceneMode.Additive);

            while (isWaitingForTutorial) {

                yield return null;
            }

            yield return StartCoroutine(TimeManager.instance.WaitForSeconds(1.0f));

            state = State.Play;

        } else {

            DisposableSingleton<SceneReferences>.instance.monster.Appear();

            yield return StartCoroutine(TimeManager.instance.WaitForSeconds(4.0f));

            state = State.Play;
        }

        if(dm.blessingType == BlessingType.Storm) {

            sceneReferences.stormBlessing.gameObject.SetActive(true);
            sceneReferences.stormBlessing.Configure(blessingsConfig.stormHitPeriod);
        }
    }

    /// <summary>
    /// Editor gizmos: yellow boxes span the ocean width at height ratios of 0.75 and 0.5625, the
    /// visible area ConfigureCamera produces for screens with those height-to-width ratios. The
    /// blue line marks the ship spawn height.
    /// </summary>
    private void OnDrawGizmos() {

        Gizmos.color = Color.yellow;

        float height = .75f * oceanWidth;
        float bossHeight = .5625f * oceanWidth;

        Vector3 topRight = new Vector3(oceanWidth * 0.5f, height * 0.5f, 0.0f);
        Vector3 topLeft = new Vector3(oceanWidth * -0.5f, height * 0.5f, 0.0f);
        Vector3 bottomLeft = new Vector3(oceanWidth * -0.5f, height * -0.5f, 0.0f);
        Vector3 bottomRight = new Vector3(oceanWidth * 0.5f, height * -0.5f, 0.0f);

        Vector3 topRightBoss = new Vector3(oceanWidth * 0.5f, bossHeight * 0.5f, 0.0f);
        Vector3 topLeftBoss = new Vector3(oceanWidth * -0.5f, bossHeight * 0.5f, 0.0f);
        Vector3 bottomRightBoss = new Vector3(oceanWidth * 0.5f, bossHeight * -0.5f, 0.0f);
        Vector3 bottomLeftBoss = new Vector3(oceanWidth * -0.5f, bossHeight * -0.5f, 0.0f);

        Gizmos.DrawLine(topRight, topLeft);
        Gizmos.DrawLine(topLeft, bottomLeft);
        Gizmos.DrawLine(bottomLeft, bottomRight);
        Gizmos.DrawLine(bottomRight, topRight);

        Gizmos.DrawLine(topRightBoss, topLeftBoss);
        Gizmos.DrawLine(bottomRightBoss, bottomLeftBoss);

        Gizmos.color = Color.blue;

        topRight = new Vector3(oceanWidth * 0.5f, shipSpawnPointY, 0.0f);
        topLeft = new Vector3(oceanWidth * -0.5f, shipSpawnPointY, 0.0f);

        Gizmos.DrawLine(topRight, topLeft);
    }

    /// <summary>
    /// Fits the ocean width exactly to the screen width. For example, a 1080 by 1920 portrait
    /// screen with oceanWidth 5 gives a height of 1.778 × 5 = 8.89 units and an orthographic size
    /// of 4.44.
    /// </summary>
    public void ConfigureCamera() {

        if (mainCamera == null) {

            return;
        }

        float height = ((float)Screen.height / (float)Screen.width) * oceanWidth;
        mainCamera.orthographicSize = height * 0.5f;
    }

    /// <summary>
    /// Tweens the monster bar between its stored Y and 200 units above it; a duration of 0 makes
    /// the move immediate.
    /// </summary>
    public void ShowHpMonsterBar(bool shouldShow, bool isInstantaneous) {

        float time = isInstantaneous ? 0.0f : 0.5f;
        
        float positionY = shouldShow ? monsterHpBarPositionY : monsterHpBarPositionY + 200;
        
        RectTransform monsterBarRectTransform = sceneReferences.monsterHealthBar.GetComponent<RectTransform>();
        monsterBarRectTransform.DOAnchorPosY(positionY, time);
    }

    /// <summary>
    /// Fade in starts from the given colour, normally opaque, and tweens alpha to 0. Fade out
    /// forces alpha 0 first and tweens to 1. The overlay stays active after a fade in until the
    /// callback turns it off.
    /// </summary>
    private void ShowFadeScreen(bool isfadeIn, Color color, float time, System.Action cb) {
        
        fadeScreenImage.gameObject.SetActive(true);

        if (!isfadeIn) {
            color.a = 0.0f;
        }

        fadeScreenImage.color = color;

        float to = isfadeIn ? 0.0f : 1.0f;

        fadeScreenImage.DOFade(to, time)
            .OnComplete(() => {

                                    if(cb != null) {
                                 
                                        cb();
                                    }
                               }
            );
    }

    /// <summary>
    /// Ticks every subsystem manually once per frame. A pause, or a zero delta from timeScale 0,
    /// skips the whole frame.
    /// </summary>
    public void Update() {

        if (isPaused) {

            return;
        }

        if (Time.deltaTime == 0.0f) {
            
            return;
        }

        if (state == State.Play) {

            // Fighting time uses TimeManager's delta, so only Play frames count toward the hunting
            // time behind the score.
            totalFightingTime += TimeManager.instance.deltaTime;
        }

        // The rotation controller runs first, so the ship and scenery read this frame's
        // relativeAngle.
        logicReferences.rotationController._Update();

        float relativeAngle = logicReferences.rotationController.relativeAngle;

        logicReferences.timeManager._Update();

        sceneReferences.debrisManager._Update();

        sceneReferences.fishEnemyManager._Update();

        sceneReferences.projectileIconController._Update();

        sceneReferences.ship._Update(relativeAngle);

        sceneReferences.monster._Update();

        if(sceneReferences.cloudBlessingController.isActive) {

            sceneReferences.cloudBlessingController._Update();
        }

        if (isTravelling) {

            sceneReferences.sceneryController._UpdateTransition(relativeAngle);
        }

        else {

            sceneReferences.sceneryController._Update(relativeAngle);
        }

        sceneReferences.projectileManager._Update();
        sceneReferences.tentacleProjectileManager._Update();

        // Projectile swapping does not run in the tutorial.
        if (!dm.isTutorial) {

            sceneReferences.projectileSwapManager._Update();
        }

        if (sceneReferences.stormBlessing.isEnabled) {

            sceneReferences.stormBlessing._Update();
        }

        // Escape opens the quit popup only during active, non-tutorial play with no blocker up.
        if (Input.GetKeyDown(KeyCode.Escape) && !isGameFinished && !isGameInTransition && !tapBlocker.activeSelf && !dm.isTutorial) {

            OnExitButton();
        }
    }

    /// <summary>
    /// Regaining application focus during active, non-tutorial play opens the settings popup, which
    /// pauses the game.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (focus && !isGameFinished && !isGameInTransition && !tapBlocker.activeSelf && !dm.isTutorial)
        {
            OnSettingsButton();
        }
    }

    /// <summary>
    /// Starts the end sequence once. Both flags block repeated calls until OnRevive clears them.
    /// </summary>
    public void OnEndGame()
    {
        if (isGameInTransition)
        {
            return;
        }

        if (isGameFinished)
        {
            return;
        }

        isGameFinished = true;

        isGameInTransition = true;

        StartCoroutine(EndGameCoroutine());
    }

    /// <summary>
    /// Splits on ship death. A death offers the revive popup while revive is allowed, and otherwise
    /// saves a scaled reward and goes home through an optional ad. A win records progress and the
    /// score, then hands off to the outro.
    /// </summary>
    public IEnumerator EndGameCoroutine()
    {
        state = State.End;

        if(dm.isTutorial) {

            Singleton<PersistenceManager>.instance.SetTutorialPart1AsDone();
        }

        // Dead
        if (sceneReferences.ship.isDead)
        {
            // ES320-1306: Do not store "Reward" on death
            RewardDefinition originalReward = new RewardDefinition();
            // Snapshot of the unscaled reward taken before any ScaleReward call; the home model
            // receives it alongside the scaled one.
            originalReward.gold = dm.reward.gold;
            originalReward.pearls = dm.reward.pearls;
            originalReward.embers = dm.reward.embers;

            tapBlocker.gameObject.SetActive(true);

            // Without a revive, the music fades and the loss sound plays right away; with one, the
            // revive popup comes after the same 3 second wait.
            if (!dm.canRevive)
            {
                logicReferences.musicController.FadeOut(0.5f, null);
                logicReferences.audioManager.Play(AudioManager.AudioID.SFX_Loss);
            }


            yield return StartCoroutine(TimeManager.instance.WaitForSeconds(3.0f));

            // The popup takes two callbacks. Returning home saves the scaled reward and runs
            // ReturnHomeFromDeathCoroutine. Reviving drops the blocker and sets canRevive false,
            // so a second death takes the no-revive branch.
            if (dm.canRevive)
            {

                DisposableSingleton<LogicReferences>.instance.hpBarController.Hide();

                RevivePopupController.model = new RevivePopupController.RevivePopupModel();

                RevivePopupController.model.onReturnHomeCb = () =>
                {
                    // Give the player part of the reward earned in the mission
                    dm.reward.ScaleReward(lootPercentageOnShipDead);

                    // Save results so far
                    Singleton<PersistenceManager>.instance.ReceiveReward(dm.reward);

                    logicReferences.musicController.FadeOut(0.5f, null);
                    
                    // ES320-1306: Do not store "Reward" on death
                    StartCoroutine(ReturnHomeFromDeathCoroutine(originalReward));

                };

                RevivePopupController.model.onReviveCb = () =>
                {
                    tapBlocker.gameObject.SetActive(false);
                    dm.canRevive = false;
                    dm.didRevive = true;

                    OnRevive();
                };

                RevivePopupController.model.audioManager = DisposableSingleton<LogicReferences>.instance.audioManager;

                SceneManager.LoadScene("RevivePopupScene", LoadSceneMode.Additive);

            }

            else {

                // Give the player part of the reward earned in the mission
                dm.reward.ScaleReward(lootPercentageOnShipDead);  

                // Save results so far
                Singleton<PersistenceManager>.instance.ReceiveReward(dm.reward);

                // The ad starts loading while the 4 second fade to black runs, so the wait for it
                // afterwards is shorter.
                bool isReady = false;
                ShowFadeScreen(false, Color.black, 4.0f, () => { isReady = true; });

                // ES320-1305: Add video in home after the player get killed
                bool canShowVideo = Singleton<MangoAdsManager>.instance.CanForceVideo() && !dm.didRevive;
                if (canShowVideo) {

                    Singleton<MangoAdsManager>.instance.LoadVideoWithTag(() => { });
                }

                while (!isReady) {
                
                    yield return null;
                }

                // This is where we call video just after losing a battle
                // A rewarded video is shown if the player revived during this battle
                if (dm.didRevive) {
                    // These waits give up after MAX_TIME_TO_WAIT_FOR_AD seconds; an ad that has not
                    // loaded by then (offline, or no ad to show) is skipped.
                    float giveUpTime = Time.realtimeSinceStartup + Singleton<MangoAdsManager>.instance.MAX_TIME_TO_WAIT_FOR_AD;
                    // Waits until a rewarded video is ready or the ad manager's timeout passes.
                    // isWaiting starts true only if one became ready, so a missing ad skips
                    // straight to loading home.
                    while (!Singleton<MangoAdsManager>.instance.IsRewardedVideoReady() && Time.realtimeSinceStartup < giveUpTime) {
                        yield return null;
                    }
                    bool isWaiting = Singleton<MangoAdsManager>.instance.IsRewardedVideoReady();
                    if (isWaiting) {
                        logicReferences.musicController.FadeOut(0.3f, null);
                        logicReferences.audioManager.RefreshSoundEnabled(false);
                        Singleton<MangoAdsManager>.instance.ShowRewardVideo((r) => {
                            isWaiting = false;
                        });
                    }
                    while (isWaiting) {
                        yield return null;
                    }
                }

                // Otherwise, if the player is eligible, show a full screen video.
                else if( canShowVideo ) {

                    float giveUpTime = Time.realtimeSinceStartup + Singleton<MangoAdsManager>.instance.MAX_TIME_TO_WAIT_FOR_AD;
                    while (!Singleton<MangoAdsManager>.instance.IsVideoReady() && Time.realtimeSinceStartup < giveUpTime) {
                        
                        yield return null;
                    }

                    // If the video is still not ready after the timeout, the flag starts true and
                    // the wait loop below ends at once. Otherwise it is set true only by the show
                    // callback.
                    bool wasVideoSeen = !Singleton<MangoAdsManager>.instance.IsVideoReady();
                    if (!wasVideoSeen) {
                        logicReferences.musicController.FadeOut(0.3f, null);
                        logicReferences.audioManager.RefreshSoundEnabled(false);
                        Singleton<MangoAdsManager>.instance.ShowVideo(() => {
                            wasVideoSeen = true;
                        });
                    }

                    while (!wasVideoSeen) {
                        yield return null;
                    }

                    yield return null;
                }

                // Setup Home with the games reward info and the start flag
                HomeController.HomeModel homeModel = new HomeController.HomeModel(dm.reward, originalReward, true, dm.isTutorial);//ES322-210: Place Reward in position 0 if player died
                HomeController.model = homeModel;

                Singleton<MangoAdsManager>.instance.forceVideoEnabled = true;   // Enable forced video
                SceneManager.LoadScene("HomeScene", LoadSceneMode.Single);
            }
        }

        else
        {
            // Progress and scoring only count outside the tutorial. Killing the highest-level
            // monster marks the area as finished, and each win records the level and adds this
            // fight's time.
            if (!dm.isTutorial)
            {
                if (dm.monsterLevel == maxMonsterLevel)
                {
                    Singleton<PersistenceManager>.instance.SetLastMonsterKilled(dm.areaId);
                }

                Singleton<PersistenceManager>.instance.SetMaxMonsterKilledLevel(dm.monsterLevel, dm.areaId);

                dm.timeSpentHunting += totalFightingTime;
                dm.levelLastMonsterKilled = dm.monsterLevel;
                ReportScore();
            }

            // The blocker stays up through the outro, and the scene change that follows removes
            // it.
            tapBlocker.gameObject.SetActive(true);

            yield return StartCoroutine(OutroCoroutine());
        }
    }

    /// <summary>
    /// Used when the player declines to revive. Fades to black over 6 seconds while an ad loads,
    /// shows it if ready within the timeout, then loads home with both the scaled and the snapshot
    /// reward.
    /// </summary>
    private IEnumerator ReturnHomeFromDeathCoroutine(RewardDefinition originalReward)
    {
        // Fade screen to hide the menu freeze
        bool isWaiting = true;
        bool showVideo = Singleton<MangoAdsManager>.instance.CanForceVideo();
        if (showVideo) {
            Singleton<MangoAdsManager>.instance.LoadVideoWithTag(() => { });
        }
        ShowFadeScreen(false, Color.black, 6.0f, () => { isWaiting = false; });
        while (isWaiting)
        {
            yield return null;
        }

        if (showVideo) {

            float giveUpTime = Time.realtimeSinceStartup + Singleton<MangoAdsManager>.instance.MAX_TIME_TO_WAIT_FOR_AD;
            while (!Singleton<MangoAdsManager>.instance.IsVideoReady() && Time.realtimeSinceStartup < giveUpTime) {
                // Will wait till video is loaded, or give up on it

                yield return null;
            }

            // Same rule as in the end sequence: not ready after the timeout counts as already
            // seen.
            bool wasVideoSeen = !Singleton<MangoAdsManager>.instance.IsVideoReady();
            if (!wasVideoSeen) {
                logicReferences.musicController.FadeOut(0.3f, null);
                logicReferences.audioManager.RefreshSoundEnabled(false);
                Singleton<MangoAdsManager>.instance.ShowVideo(() => {
                    wasVideoSeen = true;
                });
            }

            while (!wasVideoSeen) {
                yield return null;
            }

            yield return null;
        }

        // Setup Home with the games reward info and the start flag
        HomeController.HomeModel homeModel = new HomeController.HomeModel(dm.reward, originalReward, true, dm.isTutorial);//ES322-210: Place Reward in position 0 if player died
        HomeController.model = homeModel;
        // forceVideoEnabled is set after the load call, which in single mode only switches scenes
        // at the end of the frame, so the flag is in place when home starts.
        SceneManager.LoadScene("HomeScene", LoadSceneMode.Single);
        Singleton<MangoAdsManager>.instance.forceVideoEnabled = true;
        yield return null;
    }

    /// <summary>
    /// Posts a leaderboard score only when a level above 0 has been killed in a real area; areas
    /// below 0 come from the debug model.
    /// </summary>
    private void ReportScore()
    {
        int levelLastMonsterKilled = dm.levelLastMonsterKilled;

        if (levelLastMonsterKilled <= 0) {

            return;
        }

        if (dm.areaId < 0) {

            return;
        }

        Log.Debug("ReportScore: timeSpentHunting... " + dm.timeSpentHunting);
        Log.Debug("ReportScore: levelLastMonsterKilled... " + levelLastMonsterKilled);

        // The score starts near (level + 1) × 1000 and drops toward level × 1000 as hunting time
        // grows. For example, level 3 with 108 seconds gives 108 / 108 = 1, atan(1) = π/4,
        // 2(π/4)/π = 0.5, and (3 + 1 − 0.5) × 1000 = 3500.
        long score = (long)((levelLastMonsterKilled + 1 - (2 * Mathf.Atan(dm.timeSpentHunting / (36 * levelLastMonsterKilled)) / Mathf.PI)) * 1000);

        Log.Debug("ReportScore: score... " + score);

        Singleton<SocialManager>.instance.PostLeaderBoardScore(score, dm.areaId);
    }

    /// <summary>
    /// The flags and state are restored only when the ship's revive callback fires, so end-of-game
    /// checks stay blocked until the ship is back.
    /// </summary>
    private void OnRevive()
    {
        sceneReferences.ship.Revive(() =>
        {
            isGameFinished = false;
            isGameInTransition = false;
            state = State.Play;
        });
    }

    /// <summary>
    /// Sets the flag that OutroCoroutine waits for after a win.
    /// </summary>
    public void TriggerFadeOut()
    {
        shouldFadeOut = true;
    }

    /// <summary>
    /// Adds the defeated monster's reward to the running total once the fade-out trigger arrives.
    /// At the highest level or in the tutorial, it saves the total and goes home after 2.5 seconds.
    /// Otherwise it opens the rewards popup with continue, harder and home choices.
    /// </summary>
    private IEnumerator OutroCoroutine()
    {
        while (!shouldFadeOut)
        {
            yield return null;
        }

        dm.reward.AddReward(sceneReferences.monster.monsterDefinition.reward);

        if (dm.monsterLevel == maxMonsterLevel || dm.isTutorial)
        {
            Singleton<PersistenceManager>.instance.ReceiveReward(dm.reward);

            yield return new WaitForSeconds(2.5f);

            ReturnHome();
        }

        else
        {
            RewardsPopupController.model = new RewardsPopupController.RewardsPopupPopupModel();

            RewardsPopupController.model.onContinueCb = ContinueHunting;
            RewardsPopupController.model.onIncreaseLevelCb = IncreaseMonsterLevel;
            RewardsPopupController.model.onReturnHomeCb = ReturnHome;

            RewardsPopupController.model.totalReward = dm.reward;
            RewardsPopupController.model.newReward = sceneReferences.monster.monsterDefinition.reward;

            RewardsPopupController.model.audioManager = DisposableSingleton<LogicReferences>.instance.audioManager;

            RewardsPopupController.model.maxMonsterLevel = maxMonsterLevel;
            // Both offered levels can exceed maxMonsterLevel; Start clamps whichever one is
            // chosen.
            RewardsPopupController.model.nextMonsterLevel = dm.monsterLevel + 1;
            RewardsPopupController.model.harderMonsterLevel = dm.monsterLevel + levelsAdvancedWhenSkip;

            RewardsPopupController.model.maxShipHp = dm.shipMaxHp;
            RewardsPopupController.model.currentShipHp = sceneReferences.ship.currentHp;

            SceneManager.LoadScene("RewardsPopupScene", LoadSceneMode.Additive);
        }
    }

    /// <summary>
    /// Disables the event system so no other popup button can fire during the fade, then reloads
    /// this scene with the next level. The reward, ship hit points, revive state and hunting
    /// statistics carry over, and isTutorial is false.
    /// </summary>
    private void ContinueHunting()
    {
        EventSystem.current.enabled = false;

        ShowFadeScreen(false, Color.black, 1.0f,
                        () =>
                        {
                            MiniGameSceneModel model = new MiniGameSceneModel(dm.monsterLevel + 1, dm.areaId, dm.monsterDefinitions, dm.shipPrefab, dm.reward, dm.shipMaxHp, sceneReferences.ship.currentHp, dm.sceneryPrefab, dm.blessingType, false, dm.canRevive, dm.didRevive, dm.levelLastMonsterKilled, dm.timeSpentHunting);
                            MinigameController.model = model;

                            SceneManager.LoadScene("MinigameScene", LoadSceneMode.Single);
                        }
        );
    }

    /// <summary>
    /// Same as ContinueHunting but skips ahead. For example, level 7 with levelsAdvancedWhenSkip 5
    /// requests 12, which Start clamps to the highest defined level if needed.
    /// </summary>
    private void IncreaseMonsterLevel()
    {
        EventSystem.current.enabled = false;

        ShowFadeScreen(false, Color.black, 1.0f,
                        () =>
                        {
                            MiniGameSceneModel model = new MiniGameSceneModel(dm.monsterLevel + levelsAdvancedWhenSkip, dm.areaId, dm.monsterDefinitions, dm.shipPrefab, dm.reward, dm.shipMaxHp, sceneReferences.ship.currentHp, dm.sceneryPrefab, dm.blessingType, false, dm.canRevive, dm.didRevive, dm.levelLastMonsterKilled, dm.timeSpentHunting);
                            MinigameController.model = model;

                            SceneManager.LoadScene("MinigameScene", LoadSceneMode.Single);
                        }
        );
    }

    /// <summary>
    /// Unpauses and disables revive before damaging the ship through its DoDamage(true) path, so no
    /// revive popup can follow from this quit.
    /// </summary>
    private void QuitMinigame() {

        Pause(false);

        dm.canRevive = false;
        sceneReferences.ship.DoDamage(true);
    }

    private void ReturnHome() {

        EventSystem.current.enabled = false;

        StartCoroutine(ReturnHomeCoroutine());
    }

    /// <summary>
    /// Interstitial ads are for eligible players who did not revive; players who revived get a
    /// rewarded video instead. Both load during the 1 second fade and are skipped if not ready
    /// within the timeout. Home then receives the reward with no snapshot and a false flag.
    /// </summary>
    private IEnumerator ReturnHomeCoroutine() {

        // Fade screen to hide the menu freeze
        bool isWaiting = true;
        // ES320-1306: Add video to back home forced by the player. Even after minigame loses.
        bool showVideo = Singleton<MangoAdsManager>.instance.CanForceVideo() && !dm.didRevive;
        if (showVideo) {
            Singleton<MangoAdsManager>.instance.LoadVideoWithTag(() => { });
        } else if (dm.didRevive) {
            Singleton<MangoAdsManager>.instance.LoadRewardedVideoWithTag(() => { });
        }
        ShowFadeScreen(false, Color.black, 1.0f, () => { isWaiting = false; });
        while (isWaiting) {
            yield return null;
        }

        if (showVideo) {

            float giveUpTime = Time.realtimeSinceStartup + Singleton<MangoAdsManager>.instance.MAX_TIME_TO_WAIT_FOR_AD;
            while (!Singleton<MangoAdsManager>.instance.IsVideoReady() && Time.realtimeSinceStartup < giveUpTime) {
                // Will wait till video is loaded, or give up on it

                yield return null;
            }

            bool wasVideoSeen = !Singleton<MangoAdsManager>.instance.IsVideoReady();
            if (!wasVideoSeen) {
                logicReferences.musicController.FadeOut(0.3f, null);
                logicReferences.audioManager.RefreshSoundEnabled(false);
                Singleton<MangoAdsManager>.instance.ShowVideo(() => {
                    wasVideoSeen = true;
                });
            }

            while (!wasVideoSeen) {
                yield return null;
            }

            yield return null;

        } else if (dm.didRevive) {

            float giveUpTime = Time.realtimeSinceStartup + Singleton<MangoAdsManager>.instance.MAX_TIME_TO_WAIT_FOR_AD;
            while (!Singleton<MangoAdsManager>.instance.IsRewardedVideoReady() && Time.realtimeSinceStartup < giveUpTime) {
                // Will wait till video is loaded, or give up on it

                yield return null;
            }

            // Inverted readiness: a video still unavailable after the timeout counts as done, so
            // the wait below ends at once.
            bool ready = !Singleton<MangoAdsManager>.instance.IsRewardedVideoReady();
            if (!ready) {
                logicReferences.musicController.FadeOut(0.3f, null);
                logicReferences.audioManager.RefreshSoundEnabled(false);
                Singleton<MangoAdsManager>.instance.ShowRewardVideo((r) => {

                    ready = true;
                });
            }

            while (!ready) {

                yield return null;
            }
        }

        // Setup Home with the games reward info and the start flag
        HomeController.HomeModel homeModel = new HomeController.HomeModel(dm.reward, null, false, dm.isTutorial);
        HomeController.model = homeModel;
        SceneManager.LoadScene("HomeScene", LoadSceneMode.Single);
        // Forced video stays off after the tutorial.
        if(!dm.isTutorial) {
            Singleton<MangoAdsManager>.instance.forceVideoEnabled = true;
        }
        yield return null;
    }

    /// <summary>
    /// Ignored while already paused, so two popups cannot stack. Pauses the game and hands the
    /// popup callbacks that close and apply sound and music changes.
    /// </summary>
    public void OnSettingsButton()
    {
        if (isPaused)
        {
            return;
        }

        DisposableSingleton<LogicReferences>.instance.audioManager.Play(AudioManager.AudioID.SFX_system);
        Pause(true);

        SettingsPopupController.model = new SettingsPopupController.SettingsPopupModel();

        SettingsPopupController.model.onCloseCb = OnSettingsClosed;
        SettingsPopupController.model.onSoundEnabledCb = OnSoundEnabled;
        SettingsPopupController.model.onMusicEnabledCb = OnMusicEnabled;
        SettingsPopupController.model.isMinigame = true;
        SettingsPopupController.model.audioManager = logicReferences.audioManager;

        SceneManager.LoadScene("SettingsPopup", LoadSceneMode.Additive);
    }

    /// <summary>
    /// Like OnSettingsButton, but opens the quit popup. Cancelling reuses OnSettingsClosed to
    /// unpause, and confirming runs QuitMinigame.
    /// </summary>
    public void OnExitButton() {

        if (isPaused) {

            return;
        }

        DisposableSingleton<LogicReferences>.instance.audioManager.Play(AudioManager.AudioID.SFX_system);
        Pause(true);

        QuitMinigamePopup.model = new QuitMinigamePopup.QuitMinigamePopupModel();

        QuitMinigamePopup.model.onCancelCb = OnSettingsClosed;
        QuitMinigamePopup.model.onQuitCb = QuitMinigame;
        QuitMinigamePopup.model.audioManager = DisposableSingleton<LogicReferences>.instance.audioManager;

        SceneManager.LoadScene("QuitMinigamePopup", LoadSceneMode.Additive);
    }

    /// <summary>
    /// Stops the game three ways: the Update early return, the tentacles' own pause, and a zero
    /// timeScale, which also halts scaled time for the rest of the scene.
    /// </summary>
    public void Pause(bool shouldPause)
    {
        isPaused = shouldPause;

        foreach (TentacleController tentacle in sceneReferences.monster.tentacles)
        {
            tentacle.Pause(shouldPause);
        }

        // Didn't use proper timeManager since it's not instantiated to a component
        Time.timeScale = shouldPause ? 0.0f : 1.0f;
    }

    /// <summary>
    /// Reapplies control settings the settings popup may have changed before resuming play.
    /// </summary>
    public void OnSettingsClosed()
    {
        logicReferences.rotationController.UpdateSensitivity();
        logicReferences.rotationController.UpdateControls();

        Pause(false);
    }

    public void OnSoundEnabled()
    {
        logicReferences.audioManager.OnSoundSettingsChanged();
    }

    public void OnMusicEnabled() {

        logicReferences.musicController.OnMusicEnabled();
    }
}
