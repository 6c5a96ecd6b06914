/*
 * Runs the home screen. Start takes the static model left by the caller and clears it, records
 * where the UI controls rest, spawns the idle ship and shows trophies, then RegularIntroCoroutine
 * fades the scene in and may open a recap popup. Each popup button is ignored while isPopupOpen is
 * set; otherwise it fills that popup's static model with callbacks into this controller and loads
 * the popup scene additively, and closing calls OnPopupClosed. Map selection hands back
 * GoToMinigame, which walks the crew aboard and fires the "shipStart" trigger; TriggerFadeToBlack
 * then leads, through an optional tutorial slide and rewarded video, to loading MinigameScene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HomeController : MonoBehaviour
{
	/// <summary>
	/// Data handed to the home scene through the static model field; a nonzero totalReward makes
	/// the intro rewind the currency bar and open the recap popup.
	/// </summary>
	public class HomeModel
	{
		/// <summary>
		/// Subtracted from stored currency to preset the bar, and passed to the recap popup as its
		/// real reward.
		/// </summary>
		public RewardDefinition totalReward;
		public RewardDefinition originalReward;
		public bool wasShipDestroyed;
		public bool comesFromTutorial;
		
		public HomeModel(RewardDefinition _totalReward, RewardDefinition _originalReward, bool _wasShipDestroyed, bool _comesFromTutorial)
		{
			totalReward = _totalReward;
			wasShipDestroyed = _wasShipDestroyed;
			originalReward = _originalReward;
			comesFromTutorial = _comesFromTutorial;
		}
	}
		
	/// <summary>
	/// Private copy of model taken in Start; null when the scene loads without a model, which
	/// selects the white-fade intro with no recap.
	/// </summary>
	HomeModel dm;
	/// <summary>
	/// Set by the caller before this scene loads; Start moves it into dm and nulls it, so a later
	/// load without a new model does not replay an old reward.
	/// </summary>
	public static HomeModel model;

	/// <summary>
	/// Number of viking paths OnGoToMinigameCoroutine spawns, and the count it waits to see arrive
	/// before the ship leaves.
	/// </summary>
	public const int CREW_NUMBER = 5;
	public ShipController shipPrefab;
		
	public Camera sceneryCamera;
	public float speedFactor = 0.5f;
	/// <summary>
	/// World width the scenery camera is fitted to; also passed to the ship and used by the editor
	/// gizmos.
	/// </summary>
	public float oceanWidth = 5f;

	public SceneryController sceneryController;
	public MusicController musicController;
	public AudioManager audioManager;
		
	public Transform shipContainer;
	public Transform arrivingShipContainer;
	public Transform vikingContainer;
		
	public Button playButton;
	public Button blacksmithButton;
	public Button tapToContinueButton;
	public RectTransform currencyBarTransform;
	public Button quitButton;
	public Button settingsButton;
	public Button storeButton;
	public Button gameCenterButton;
		
	public Image titleImage;
	public Image fadeScreenImage;
	public Image popupFadeScreenImage;
		
	public Text currentWinstreakText;
	public Text maxWinstreakText;
	public CurrencyBarController currencyBar;
	public GameObject blacksmithNotificationIcon;
	/// <summary>
	/// Active during the intro and while a popup is open; Update ignores Escape while it is active.
	/// </summary>
	public GameObject touchBlocker;

	public VikingPath vikingPathPrefab;
	public VikingController vikingPrefab;

	public GameObject trophy1;
	public GameObject trophy2;
	public GameObject trophy3;
	
	public MapSelectionPopupController.MapSelectionPopupModel mapSelectionModel;

	private ShipController ship;
	private Animator animator;

	/// <summary>
	/// Rest positions read from the scene layout in Start; ShowCornerButtons and ShowCurrencyBar
	/// tween relative to them, so they must be read before any tween moves the controls.
	/// </summary>
	private float cornerQuitButtonShownPosY;
	private float cornerSettingsButtonShownPosY;

	private float playButtonShownPosX;
	private float blacksmithButtonShownPosX;
	private float currencyBarShownPosY;

	private float storeButtonShownPosY;
	private float gameCenterButtonShownPosY;

	/// <summary>
	/// Makes TriggerFadeToBlack run only once per scene.
	/// </summary>
	private bool fadeToBlackStarted = false;
	/// <summary>
	/// Set when music is faded for departure or double loot, so PlayMusicCoroutine does not restart
	/// it after its delay.
	/// </summary>
	private bool musicFaded = false;
	private bool isPopupOpen = false;
	/// <summary>
	/// True only when all three last monsters are killed; ShowRecapPopup uses it to mark the game
	/// as beaten.
	/// </summary>
	private bool isTotemComplete = false;
	
	void Start () 
	{
		// The FPS counter is created only in the editor or development builds.
		if (Application.isEditor || Debug.isDebugBuild)
		{
			Singleton<FpsCounter>.Instantiate ();
		}

		Singleton<SocialManager>.Instantiate ();
		touchBlocker.SetActive(true);
		// Puts time back to normal speed in case a previous scene left Time.timeScale changed.
		Time.timeScale = 1;
		
		dm = model;
		model = null;

		ConfigureSceneryCamera ();
		tapToContinueButton.gameObject.SetActive (false);

		// Captured before the intro can call ShowCornerButtons, which moves these controls off
		// screen.
		cornerQuitButtonShownPosY = quitButton.GetComponent<RectTransform>().anchoredPosition.y;
		cornerSettingsButtonShownPosY = settingsButton.GetComponent<RectTransform>().anchoredPosition.y;

		playButtonShownPosX = playButton.GetComponent<RectTransform>().anchoredPosition.x;
		blacksmithButtonShownPosX = blacksmithButton.GetComponent<RectTransform>().anchoredPosition.x;
		currencyBarShownPosY = currencyBarTransform.anchoredPosition.y;

		storeButtonShownPosY = storeButton.GetComponent<RectTransform>().anchoredPosition.y;
		gameCenterButtonShownPosY = gameCenterButton.GetComponent<RectTransform>().anchoredPosition.y;

		// Title starts transparent and is faded in by ShowTitleImage during the intro.
		titleImage.color = new Color(1, 1, 1, 0);
		fadeScreenImage.gameObject.SetActive(false);

		// Passes GoToMinigame, OnPopupClosed and HidePopupFadeScreen to the map selection popup as
		// its callbacks.
		mapSelectionModel = new MapSelectionPopupController.MapSelectionPopupModel(shipPrefab, GoToMinigame, OnPopupClosed, HidePopupFadeScreen, audioManager);
		animator = GetComponent<Animator>();
		
		// The home ship comes from the same prefab held by the map selection model, reset to the
		// container's origin.
		ship = GameObject.Instantiate<ShipController>(mapSelectionModel.shipPrefab);
		ship.transform.parent = shipContainer;
		ship.transform.localScale = Vector3.one;
		ship.transform.localPosition = Vector3.zero;
		ship.Configure(oceanWidth, sceneryController, 3, 3, sceneryController.shipWaveColor);
		ship.SetSailAnimation (ShipController.SailAnimation.Idle);

		maxWinstreakText.gameObject.SetActive (false);
		currentWinstreakText.gameObject.SetActive (false);

		musicController.Configure ();

		// Counts how many of areas 0 to 2 have their last monster killed; only the trophy matching
		// that count is shown, so areas 0 and 2 done gives 2 and shows trophy2 alone, and 0 shows
		// none.
		int trophyNumber = 0;
		if (Singleton<PersistenceManager>.instance.HasKilledLastMonster(0))
		{
			trophyNumber++;
		}
		if (Singleton<PersistenceManager>.instance.HasKilledLastMonster(1))
		{
			trophyNumber++;
		}
		if (Singleton<PersistenceManager>.instance.HasKilledLastMonster(2))
		{
			trophyNumber++;
		}

		trophy1.SetActive (false);
		trophy2.SetActive (false);
		trophy3.SetActive (false);

		switch (trophyNumber) {
		case 1:
			trophy1.SetActive (true);
			break;
		case 2:
			trophy2.SetActive (true);
			break;
		case 3:
			trophy3.SetActive (true);
			isTotemComplete = true;
			break;
		}

		// this is so the user doesn't enter standby mode
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// play ambient sounds
		audioManager.Play (AudioManager.AudioID.AMB_seaIdle);

		CheckBlacksmithNotification ();

		// The intro receives dm, which is null when no model was handed over.
		StartCoroutine (RegularIntroCoroutine (dm));
	}

	private void GoToMinigame(MinigameParams minigameParams)
	{
		// Sets the popup flag without the touch blocker, so buttons and Escape stay inert while
		// the crew boards.
		isPopupOpen = true;
		touchBlocker.SetActive(false);

		// Minigame model with an empty reward and current HP set to maxHp; FadeToBlack later reads
		// its blessingType.
		MinigameController.model = new MinigameController.MiniGameSceneModel(1, minigameParams.areaId, minigameParams.monsterDefinitions, minigameParams.shipPrefab, new RewardDefinition(), minigameParams.maxHp, minigameParams.maxHp, minigameParams.sceneryPrefab, minigameParams.blessingType, false, true, false, 0, 0);
		StartCoroutine(OnGoToMinigameCoroutine());
	}

	public void ConfigureSceneryCamera()
	{
		if (sceneryCamera == null) 
		{
			return;
		}
		
		// Orthographic size is half the view height, so this makes the view exactly oceanWidth
		// wide; a 1920x1080 screen with width 5 gives height 2.8125 and size 1.40625.
		float cameraHeight = (float) Screen.height / (float) Screen.width * oceanWidth;
		sceneryCamera.orthographicSize = cameraHeight * 0.5f;
	}

	/// <summary>
	/// Editor-only outline: with width 5 the ocean box is 3.75 tall and the two camera lines sit at
	/// y ±1.40625, the same height ConfigureSceneryCamera gives on a 1920x1080 screen.
	/// </summary>
	void OnDrawGizmos()
	{
	   Gizmos.color = Color.yellow;
	   
	   float oceanHeight = 0.75f * oceanWidth;
	   float cameraHeight = 0.5625f * oceanWidth;
	   
	   Vector3 topRight = new Vector3(oceanWidth * 0.5f, oceanHeight * 0.5f, 0);
	   Vector3 topLeft = new Vector3(oceanWidth * -0.5f, oceanHeight * 0.5f, 0);
	   Vector3 bottomLeft = new Vector3(oceanWidth * -0.5f, oceanHeight * -0.5f, 0);
	   Vector3 bottomRight = new Vector3(oceanWidth * 0.5f, oceanHeight * -0.5f, 0);
	   
	   Vector3 topRightCamera = new Vector3(oceanWidth * 0.5f, cameraHeight * 0.5f, 0);
	   Vector3 topLeftCamera = new Vector3(oceanWidth * -0.5f, cameraHeight * 0.5f, 0);
	   Vector3 bottomRightCamera = new Vector3(oceanWidth * 0.5f, cameraHeight * -0.5f, 0);
	   Vector3 bottomLeftCamera = new Vector3(oceanWidth * -0.5f, cameraHeight * -0.5f, 0);
	   
	   Gizmos.DrawLine(topRight, topLeft);
	   Gizmos.DrawLine(topLeft, bottomLeft);
	   Gizmos.DrawLine(bottomLeft , bottomRight);
	   Gizmos.DrawLine(bottomRight, topRight);
	   
	   Gizmos.DrawLine(topRightCamera, topLeftCamera);
	   Gizmos.DrawLine(bottomRightCamera, bottomLeftCamera);
	   
	   Gizmos.color = Color.red;
	   Gizmos.DrawSphere(shipContainer.transform.position, 0.1f);
	}
	
	public void Update () 
	{
		// Ship and scenery advance every frame at speedFactor, whether or not a popup is open.
		ship._HomeUpdate (speedFactor);
		sceneryController._Update (speedFactor);

		// Escape opens the quit popup only when no popup is open and the touch blocker is off.
		if (Input.GetKeyDown(KeyCode.Escape) && !isPopupOpen && !touchBlocker.activeSelf)
		{
			OnQuitButton();
		}
	}

	public IEnumerator RegularIntroCoroutine(HomeModel dm)
	{
		Log.Debug("RegularIntroCoroutine start");

		bool shouldShowLogo = true;

		if (dm != null)
		{
			if (dm.comesFromTutorial)
			{
				// After the tutorial the corner, play and blacksmith buttons hide at once;
				// ShowRecapPopup or its close callback brings them back.
				ShowCornerButtons(false, true);
			}

			// The bar is preset to stored totals minus this run's reward, so 500 stored gold with
			// a 120 reward shows 380.
			if (dm.totalReward.gold != 0 || dm.totalReward.embers != 0 || dm.totalReward.pearls != 0)
			{
				currencyBar.ForceValues (Singleton<PersistenceManager>.instance.playerGold - dm.totalReward.gold,
				                         Singleton<PersistenceManager>.instance.playerPearls - dm.totalReward.pearls,
				                         Singleton<PersistenceManager>.instance.playerEmbers - dm.totalReward.embers);
			}
			
			bool waiting = true;
			// Fades in from black over 4 s after the tutorial, 0.5 s otherwise; the loop below
			// polls until the tween callback clears waiting.
			float fadeDuration = dm.comesFromTutorial ? 4 : 0.5f;
			ShowFadeScreen(true, Color.black, fadeDuration, ()=>
			{
				waiting = false;
			});
			
			while (waiting)
			{
				yield return null;
			}
				
			// After the tutorial the title fades in 0.5 s later over 2 s and the intro waits 3.5
			// s; the delayed logo fade below is then skipped.
			if (dm.comesFromTutorial)
			{
				shouldShowLogo = false;
				ShowTitleImage(true, false, 0.5f);
				yield return new WaitForSeconds(3.5f);
			}
			
			yield return new WaitForSeconds(0.2f);

			// Returns early when a popup is already open or nothing was earned.
			ShowRecapPopup();
		}
		else
		{
			bool waiting = true;
			
			// Without a model the scene fades in from white over 1 s and no recap is shown.
			ShowFadeScreen(true, Color.white, 1.0f, ()=>
			{
				waiting = false;
			});
			
			while (waiting)
			{
				yield return null;
			}
			
			yield return new WaitForSeconds(0.2f);
		}

		// Play is enabled and the touch blocker is cleared on both paths; the title, when not
		// already shown, fades in after a 5 s delay.
		playButton.gameObject.SetActive(true);
		touchBlocker.SetActive(false);
		if (shouldShowLogo)
		{
			ShowTitleImage(true, false, 5.0f);
		}

		StartCoroutine(PlayMusicCoroutine());
		
		yield return null;
	}

	/// <summary>
	/// Waits 3 s, then starts primary music unless musicFaded was set meanwhile by departure or
	/// double loot.
	/// </summary>
	public IEnumerator PlayMusicCoroutine()
	{
		yield return new WaitForSeconds (3f);
		if (musicFaded)
		{
			yield break;
		}
		musicController.Play (MusicController.MusicType.Primary);
	}

	public void OnPlayButton()
	{
		if (isPopupOpen)
		{
			return;
		}

		audioManager.Play (AudioManager.AudioID.SFX_crew03);

		// The popup backdrop starts transparent and darkens to half alpha over 0.5 s;
		// HidePopupFadeScreen later fades it back out.
		ShowPopupFadeScreen(new Color(0, 0, 0, 0), 0.5f, 0.5f, null);
		OnPopupOpen();
		// The static model is assigned before LoadScene so the popup scene can read it once
		// loaded.
		MapSelectionPopupController.model = mapSelectionModel;
		UnityEngine.SceneManagement.SceneManager.LoadScene("MapSelectionPopupScene", UnityEngine.SceneManagement.LoadSceneMode.Additive);
	}

	/// <summary>
	/// Fades over 2 s, or at once when isInstantaneous; the delay applies in both cases.
	/// </summary>
	public void ShowTitleImage(bool shouldShow, bool isInstantaneous, float delay)
	{
		float time = isInstantaneous ? 0 : 2f;
	
		float endValue = shouldShow ? 1f : 0f;
		titleImage.DOFade(endValue, time).SetDelay(delay);
	}

	public void ShowPopupFadeScreen(Color color, float endAlpha, float time, System.Action cb)
	{
		popupFadeScreenImage.gameObject.SetActive(true);
		popupFadeScreenImage.color = color;
		popupFadeScreenImage.DOFade(endAlpha, time).OnComplete(()=>
		                                                       {
			// A fully faded-out backdrop is also deactivated, before the callback runs.
			if (endAlpha == 0)
			{
				popupFadeScreenImage.gameObject.SetActive(false);
			}

			if (cb != null)
			{
				cb();
			}
		});
	}

	/// <summary>
	/// Fade in starts at the given color's alpha and goes to 0, revealing the scene; fade out
	/// starts at alpha 0 and goes to 1. The image stays active after a fade in.
	/// </summary>
	public void ShowFadeScreen(bool isfadeIn, Color color, float time, System.Action cb)
	{
		fadeScreenImage.gameObject.SetActive(true);

		if (!isfadeIn)
		{
			color.a = 0;
		}

		fadeScreenImage.color = color;
		float endAlpha = isfadeIn ? 0 : 1;
		fadeScreenImage.DOFade(endAlpha, time).OnComplete(()=>
		{
			if (cb != null)
			{
				cb();
			}
		});
	}

	public void ShowCurrencyBar(bool shouldShow, bool isInstantaneous = false)
	{
		float time = isInstantaneous ? 0 : 0.5f;
		
		// Hidden means 200 units above the rest position; isInstantaneous makes the tween take 0
		// s.
		float endValue = shouldShow ? currencyBarShownPosY : currencyBarShownPosY + 200f;
		currencyBarTransform.DOAnchorPosY(endValue, time);
	}

	/// <summary>
	/// Each control is disabled while it moves and re-enabled at the end only when shown. Top
	/// controls hide 200 units up, play 650 units along +x and blacksmith 650 units along −x.
	/// </summary>
	public void ShowCornerButtons(bool shouldShow, bool isInstantaneous)
	{
		float time = isInstantaneous ? 0 : 0.5f;
		
		float endValue = shouldShow ? cornerQuitButtonShownPosY : cornerQuitButtonShownPosY + 200f;
		RectTransform rect = quitButton.GetComponent<RectTransform>();
		quitButton.enabled = false;
		rect.DOAnchorPosY(endValue, time).OnComplete(()=>
		{
			quitButton.enabled = shouldShow;
		});
		
		endValue = shouldShow ? cornerSettingsButtonShownPosY : cornerSettingsButtonShownPosY + 200f;
		RectTransform rect2 = settingsButton.GetComponent<RectTransform>();
		settingsButton.enabled = false;
		rect2.DOAnchorPosY(endValue, time).OnComplete(()=>
		{
			settingsButton.enabled = shouldShow;
		});


		endValue = shouldShow ? storeButtonShownPosY : storeButtonShownPosY + 200f;
		RectTransform rect3 = storeButton.GetComponent<RectTransform>();
		storeButton.enabled = false;
		rect3.DOAnchorPosY(endValue, time).OnComplete(()=>
		{
			storeButton.enabled = shouldShow;
		});

		endValue = shouldShow ? gameCenterButtonShownPosY : gameCenterButtonShownPosY + 200f;
		RectTransform rect4 = gameCenterButton.GetComponent<RectTransform>();
		gameCenterButton.enabled = false;
		rect4.DOAnchorPosY(endValue, time).OnComplete(()=>
		                                              {
			gameCenterButton.enabled = shouldShow;
		});

		endValue = shouldShow ? playButtonShownPosX : playButtonShownPosX + 650f;
		RectTransform rect5 = playButton.GetComponent<RectTransform>();
		playButton.enabled = false;
		rect5.DOAnchorPosX(endValue, time).OnComplete(()=>
		{
			playButton.enabled = shouldShow;
		});

		endValue = shouldShow ? blacksmithButtonShownPosX : blacksmithButtonShownPosX - 650f;
		RectTransform rect6 = blacksmithButton.GetComponent<RectTransform>();
		blacksmithButton.enabled = false;
		rect6.DOAnchorPosX(endValue, time).OnComplete(()=>
		{
			blacksmithButton.enabled = shouldShow;
		});
	}

	public IEnumerator OnGoToMinigameCoroutine()
	{
		// Hides the menu UI, then spawns the crew one by one, 0.1 to 0.3 s apart.
		tapToContinueButton.gameObject.SetActive(true);
		ShowCornerButtons(false, false);
		ShowCurrencyBar(false, false);
		ShowTitleImage(false, false, 0f);

		int remaining = CREW_NUMBER;
		List<VikingPath> paths = new List<VikingPath>();

		for (int i = 0; i < CREW_NUMBER; i++)
		{
			VikingPath path = GameObject.Instantiate<VikingPath>(vikingPathPrefab);
			path.transform.parent = vikingContainer;
			path.transform.localPosition = Vector3.zero;
			path.transform.localScale = Vector3.one;
			// Each path's callback counts down remaining, hides the path and adds one crew member
			// to the ship; the coroutine only moves on once all five have reported.
			path.CreateViking(vikingPrefab, () =>
			{
				remaining--;
				path.gameObject.SetActive(false);
				ship.SpawnCrew();
			});
			paths.Add(path);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.3f));
		}

		while (remaining > 0)
		{
			yield return null;
		}

		// Walking from the end keeps the remaining indices valid while entries are removed and
		// destroyed.
		for (int i = paths.Count - 1; i >= 0; i--)
		{
			VikingPath path = paths[i];
			paths.Remove(paths[i]);
			GameObject.Destroy(path.gameObject);
		}

		// Starts the departure on this object's Animator.
		animator.SetTrigger ("shipStart");

		yield return null;
	}

	public void SpawnCrew()
	{
		ship.SpawnCrew();
	}

	public void SetSail()
	{
		ship.SetSailAnimation (ShipController.SailAnimation.Right);
	}

	public void TriggerFadeToBlack()
	{
		if (fadeToBlackStarted)
		{
			return;
		}

		fadeToBlackStarted = true;
		// If tutorial part 2 is not done, a tutorial slide shows first; closing it marks the part
		// done and then fades.
		if (Singleton<PersistenceManager>.instance.IsTutorialPart2Done())
		{
			FadeToBlack();
		}
		else
		{
			TutorialPopupController.model = new TutorialPopupController.TutorialPopupModel ();
			
			TutorialPopupController.model.onClose = () =>
			{
				Singleton<PersistenceManager>.instance.SetTutorialPart2AsDone ();
				FadeToBlack ();
			};
			
			TutorialPopupController.model.audioManager = audioManager;
			TutorialPopupController.model.isFirstSlide = true;
			UnityEngine.SceneManagement.SceneManager.LoadScene ("TutorialSlide3Popup", UnityEngine.SceneManagement.LoadSceneMode.Additive);
		}
	}

	public void FadeToBlack()
	{
		// musicFaded stops PlayMusicCoroutine from restarting the music if its delay has not run
		// out yet.
		musicController.FadeOut (1f, null);
		musicFaded = true;

		ShowFadeScreen (false, Color.black, 1f, () =>
		                          {
			// Reads the model built in GoToMinigame; the EMBER blessing skips the rewarded video
			// and loads the minigame directly.
			if (MinigameController.model.blessingType == BlessingType.EMBER)
			{
				UnityEngine.SceneManagement.SceneManager.LoadScene("MinigameScene");
			}
			else
			{
				StartCoroutine(ShowRewardedVideoCoroutine());
			}
		});
	}

	private IEnumerator ShowRewardedVideoCoroutine()
	{
		// Waits for an ad at most MAX_TIME_TO_WAIT_FOR_AD seconds; with none ready by then (offline,
		// or no ad to show) the minigame loads without the video.
		float giveUpTime = Time.realtimeSinceStartup + Singleton<MangoAdsManager>.instance.MAX_TIME_TO_WAIT_FOR_AD;
		// Real time is used so the wait is not affected by Time.timeScale.
		while(!Singleton<MangoAdsManager>.instance.IsRewardedVideoReady())
		{
			if (Time.realtimeSinceStartup >= giveUpTime)
			{
				UnityEngine.SceneManagement.SceneManager.LoadScene("MinigameScene");
				yield break;
			}
			yield return null;
		}

		musicController.FadeOut(0.3f, null);
		// Game sound is turned off before the video; the minigame loads in the ad callback
		// whatever reward value comes back.
		audioManager.RefreshSoundEnabled(false);

		Singleton<MangoAdsManager>.instance.ShowRewardVideo((MangoAdsManager.AdsReward r) =>
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene("MinigameScene");
		});
	}

	public void StartMusic()
	{
		musicController.FadeToMainVolume(15f);
	}

	public void OnQuitButton()
	{
		if (isPopupOpen)
		{
			return;
		}
		audioManager.Play (AudioManager.AudioID.SFX_system);
		OnPopupOpen();
		ShowCurrencyBar (false, false);
		// Only a cancel callback is set; cancelling clears the popup state and slides the currency
		// bar back in.
		QuitGamePopupController.model = new QuitGamePopupController.QuitGamePopupModel();
		QuitGamePopupController.model.audioManager = audioManager;
		QuitGamePopupController.model.onCancelCb = () =>
		{
			OnPopupClosed();
			ShowCurrencyBar (true, false);
		};

		UnityEngine.SceneManagement.SceneManager.LoadScene("QuitGamePopup", UnityEngine.SceneManagement.LoadSceneMode.Additive);
	}

	/// <summary>
	/// Pairs with OnPopupOpen; together they keep isPopupOpen and the touch blocker in step.
	/// </summary>
	private void OnPopupClosed()
	{
		isPopupOpen = false;
		touchBlocker.SetActive(false);
	}

	private void OnPopupOpen()
	{
		isPopupOpen = true;
		touchBlocker.SetActive(true);
	}

	private void HidePopupFadeScreen()
	{
		// Fades the backdrop from half-black to 0 over 0.5 s, and ShowPopupFadeScreen then
		// deactivates it.
		ShowPopupFadeScreen(new Color(0, 0, 0, 0.5f), 0, 0.5F, null);
	}

	private void ShowRecapPopup()
	{
		if (isPopupOpen)
		{
			return;
		}
		// With no reward only the tutorial buttons are restored, and no popup opens.
		if (dm.totalReward.gold == 0 && dm.totalReward.embers == 0 && dm.totalReward.pearls == 0)
		{
			if (dm.comesFromTutorial)
			{
				ShowCornerButtons(true, false);
			}

			return;
		}

		bool gameBeatThisRun = false;

		// The achievement is reported and the game marked beaten only the first time the totem is
		// complete, so wasGameBeat is true for that run alone.
		if (isTotemComplete && !Singleton<PersistenceManager>.instance.WasGameBeat())
		{
			Singleton<SocialManager>.instance.ReportAchievement(SocialManager.AchievementType.Legendary_Hunter);
			Singleton<PersistenceManager>.instance.SetGameAsBeat();
			gameBeatThisRun = true;
		}

		OnPopupOpen();
		RecapPopupController.model = new RecapPopupController.RecapPopupPopupModel ();
		RecapPopupController.model.realReward = dm.totalReward;
		RecapPopupController.model.originalReward = dm.originalReward;
		RecapPopupController.model.wasShipDestroyed = dm.wasShipDestroyed;
		// Double loot sets musicFaded so the delayed music start is skipped; when it finishes, the
		// flag clears and primary music plays again.
		RecapPopupController.model.onDoubleLoot = () =>
		{
			musicFaded = true;
		};
		RecapPopupController.model.onDoubleLootFinished = () =>
		{
			musicFaded = false;
			musicController.Play(MusicController.MusicType.Primary);
		};
		RecapPopupController.model.onCloseCb = () =>
		{
			if (dm.comesFromTutorial)
			{
				ShowCornerButtons(true, false);
			}

			// Currency has changed, so the blacksmith icon is checked again before the popup state
			// clears.
			CheckBlacksmithNotification();
			OnPopupClosed();
		};
		RecapPopupController.model.onTransitionInCb = () =>
		{
			currencyBar.SetUpdateEnabled(true);
		};
		RecapPopupController.model.audioManager = audioManager;
		RecapPopupController.model.musicController = musicController;
		RecapPopupController.model.wasGameBeat = gameBeatThisRun;

		UnityEngine.SceneManagement.SceneManager.LoadScene("RecapPopupScene", UnityEngine.SceneManagement.LoadSceneMode.Additive);
	}

	public void OnSettingsButton()
	{
		if (isPopupOpen)
		{
			return;
		}

		audioManager.Play (AudioManager.AudioID.SFX_system);
		OnPopupOpen();
		SettingsPopupController.model = new SettingsPopupController.SettingsPopupModel();
		SettingsPopupController.model.onSoundEnabledCb = OnSoundEnabled;
		SettingsPopupController.model.onMusicEnabledCb = OnMusicEnabled;
		SettingsPopupController.model.onCloseCb = OnPopupClosed;
		SettingsPopupController.model.isMinigame = false;
		SettingsPopupController.model.audioManager = audioManager;
		
		UnityEngine.SceneManagement.SceneManager.LoadScene("SettingsPopup", UnityEngine.SceneManagement.LoadSceneMode.Additive);
	}

	public void OnBlacksmithButton()
	{
		if (isPopupOpen)
		{
			return;
		}

		audioManager.Play (AudioManager.AudioID.SFX_system);
		OnPopupOpen();
		BlacksmithPopupController.model = new BlacksmithPopupController.BlacksmithPopupModel(OnPopupClosed, CheckBlacksmithNotification, audioManager);
		UnityEngine.SceneManagement.SceneManager.LoadScene("BlacksmithPopupScene", UnityEngine.SceneManagement.LoadSceneMode.Additive);
	}

	public void OnStoreButton()
	{
		if (isPopupOpen)
		{
			return;
		}

		audioManager.Play (AudioManager.AudioID.SFX_system);
		OnPopupOpen();
		StorePopupController.model = new StorePopupController.StorePopupModel();
		StorePopupController.model.audioManager = audioManager;
		StorePopupController.model.onCloseCb = OnPopupClosed;

		UnityEngine.SceneManagement.SceneManager.LoadScene("StorePopupScene", UnityEngine.SceneManagement.LoadSceneMode.Additive);
	}

	public void OnGameCenterButton()
	{
		if (isPopupOpen)
		{
			return;
		}

		audioManager.Play (AudioManager.AudioID.SFX_system);

		// When not logged in, login runs first and opens the popup only if it succeeds.
		if (Singleton<SocialManager>.instance.isLoggedIn)
		{
			ShowAndroidUIPopup();
		}
		else
		{
			StartCoroutine(LoginCoroutine());
		}
	}

	private IEnumerator LoginCoroutine()
	{
		// Sets the same state as OnPopupOpen by hand while login is pending, and clears it before
		// ShowAndroidUIPopup, which returns early if isPopupOpen is still set.
		isPopupOpen = true;
		touchBlocker.gameObject.SetActive(true);

		bool isLogged = false;
		bool isWaiting = true;
		
		Singleton<SocialManager>.instance.LogIn((bool success) =>
		{
			isWaiting = false;
			isLogged = success;
		});
		
		while(isWaiting)
		{
			yield return null;
		}

		Log.Debug("Logged in : " + isLogged);

		isPopupOpen = false;
		touchBlocker.gameObject.SetActive(false);
		
		if (isLogged)
		{
			ShowAndroidUIPopup();
		}
		
		yield return null;
	}

	private void ShowAndroidUIPopup()
	{
		if (isPopupOpen)
		{
			return;
		}
		audioManager.Play (AudioManager.AudioID.SFX_system);
		OnPopupOpen();
		NotificationPopupController.model = new NotificationPopupController.NotificationPopupModel();
		NotificationPopupController.model.audioManager = audioManager;
		NotificationPopupController.model.cancelButtonText = Singleton<LocalizationManager>.instance.GetString("android_social_achievements_button");
		NotificationPopupController.model.okButtonText = Singleton<LocalizationManager>.instance.GetString("android_social_leaderboard_button");
		NotificationPopupController.model.descriptionText = Singleton<LocalizationManager>.instance.GetString("android_social_description");
		
		// The cancel button opens achievements and the OK button opens the leaderboard; each then
		// closes the popup state.
		NotificationPopupController.model.onCancelCb = () =>
		{
			Singleton<SocialManager>.instance.ShowAchievementsUI();
			OnPopupClosed();
		};
		
		NotificationPopupController.model.onOkCb = () =>
		{
			Singleton<SocialManager>.instance.ShowLeaderboardUI();
			OnPopupClosed();
		};
		
		NotificationPopupController.model.onExitCb = () =>
		{
			OnPopupClosed();
		};
		
		UnityEngine.SceneManagement.SceneManager.LoadScene("NotificationPopupScene", UnityEngine.SceneManagement.LoadSceneMode.Additive);
	}
	
	public void OnSoundEnabled()
	{
		audioManager.OnSoundSettingsChanged ();
	}
	
	public void OnMusicEnabled()
	{
		musicController.OnMusicEnabled ();
	}

	/// <summary>
	/// Shows the icon if any projectile type has a next upgrade the player can buy. The stored
	/// level indexes the upgrade list: level 2 with four upgrades checks index 3, while level 3
	/// gives 4 ≥ 4 and is skipped as maxed.
	/// </summary>
	public void CheckBlacksmithNotification()
	{
		blacksmithNotificationIcon.gameObject.SetActive (false);
		ProjectileType [] values = (ProjectileType[])Enum.GetValues(typeof(ProjectileType));

		foreach (ProjectileType value in values)
		{
			int level = Singleton<PersistenceManager>.instance.GetProjectileLevel (value);
			List<ProjectileUpgrade> upgrades = Singleton<PersistenceManager>.instance.projectileProgression.GetUpgrades(value);
			
			int nextLevel = level + 1;
			if (nextLevel >= upgrades.Count)
			{
				continue;
			}
			
			ProjectileUpgrade upgrade = upgrades[nextLevel];
			
			if (!Singleton<PersistenceManager>.instance.CanBuy(upgrade.costDefinition))
			{
				continue;
			}

			blacksmithNotificationIcon.gameObject.SetActive (true);
		}
	}
}
