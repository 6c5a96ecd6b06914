/*
 * Registers two scene builders and three prefab builders under the names the game loads them by.
 * Each builder makes components with ViewKit and fills in their fields. BuildHome lays out the
 * home canvas: currency bar, title, trophies, winstreak texts, six labelled buttons and the fade
 * and blocker images. It also gives the Home object an animator whose clips call home-controller
 * methods at set times.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Code-built LandingScene and HomeScene, and the crew, viking and viking path prefabs, in place of
/// the editor's scene and prefab files.
/// </summary>
public static class HomeViews
{

	public static void Register()
	{
		// The names must match the ones passed to SceneManager.LoadScene, such as "LandingScene"
		// in Program.Start.
		Engine.RegisterScene("LandingScene", BuildLanding);
		Engine.RegisterScene("HomeScene", BuildHome);
		Engine.RegisterPrefab("Crew", BuildCrew);
		Engine.RegisterPrefab("Viking", BuildViking);
		Engine.RegisterPrefab("VikingPath", BuildVikingPath);
	}

	static void BuildLanding()
	{
		// The landing controller gets the Tutorial scenery and the tutorial monster progression.
		LandingSceneController landing = ViewKit.Add<LandingSceneController>("Landing");
		landing.shipHpProgression = Resources.Load<ShipHpProgression>("ShipHpProgression");
		landing.shipPrefab = Engine.Prefab<ShipController>("Ship");
		landing.sceneryPrefab = Engine.Prefab<SceneryController>("Scenery/Tutorial");
		landing.monsterProgression = Resources.Load<TextAsset>("MonsterProgression/Tutorial");
		landing.audioManager = ViewKit.Audio();
		// Without an EventSystem, UI clicks would not reach the buttons.
		ViewKit.EventSystem();
	}

	static void BuildHome()
	{
		// The bar is set up before the Home controller, so that its Start runs first and the
		// values Home forces for the recap stand.
		Transform canvas = ViewKit.Add<Canvas>("Canvas").transform;
		CurrencyBarController bar = ViewKit.Image("CurrencyBar", canvas).gameObject.AddComponent<CurrencyBarController>();
		((RectTransform)bar.transform).anchoredPosition = new Vector2(0, 860);
		bar.goldLabel = ViewKit.Text("GoldLabel", bar.transform);
		bar.pearlsLabel = ViewKit.Text("PearlsLabel", bar.transform);
		bar.embersLabel = ViewKit.Text("EmbersLabel", bar.transform);
		HomeController home = ViewKit.Add<HomeController>("Home");
		// Read with the same time-then-event layout as HuntViews.Anim: shipStart lasts 3 seconds
		// and calls SpawnCrew at 0.3, SetSail at 0.8 and TriggerFadeToBlack at 2.5.
		ViewKit.Animator(home.gameObject,
			ViewKit.Clip("intro", 1f, 0.5f, "StartMusic"),
			ViewKit.Clip("shipStart", 3f, 0.3f, "SpawnCrew", 0.8f, "SetSail", 2.5f, "TriggerFadeToBlack"));
		home.shipPrefab = Engine.Prefab<ShipController>("Ship");
		home.vikingPathPrefab = Engine.Prefab<VikingPath>("VikingPath");
		home.vikingPrefab = Engine.Prefab<VikingController>("Viking");
		home.audioManager = ViewKit.Audio();

		Camera camera = ViewKit.Add<Camera>("SceneryCamera");
		camera.transform.position = new Vector3(0, 0, -10);
		home.sceneryCamera = camera;
		// The scenery is an instantiated copy. The ship, viking path and viking stay as prefabs
		// for the home controller to spawn.
		home.sceneryController = Object.Instantiate(Engine.Prefab<SceneryController>("Scenery/Home"));
		// The ship container sits at y -1.5, the same height as HuntViews.ShipY; the viking
		// container sits at (2, -1.2).
		home.shipContainer = ViewKit.Node("ShipContainer", null, 0, -1.5f).transform;
		home.vikingContainer = ViewKit.Node("VikingContainer", null, 2f, -1.2f).transform;

		home.musicController = ViewKit.Music("Music", null, "music_");

		home.titleImage = ViewKit.Image("TitleImage", canvas);
		home.trophy1 = ViewKit.Image("Trophy1", canvas).gameObject;
		home.trophy2 = ViewKit.Image("Trophy2", canvas).gameObject;
		home.trophy3 = ViewKit.Image("Trophy3", canvas).gameObject;
		home.currentWinstreakText = ViewKit.Text("CurrentWinstreakText", canvas);
		home.maxWinstreakText = ViewKit.Text("MaxWinstreakText", canvas);

		// The play button starts hidden.
		home.playButton = Button("PlayButton", canvas, home.OnPlayButton, 340, -700, "ui_home_play");
		home.playButton.gameObject.SetActive(false);
		home.blacksmithButton = Button("BlacksmithButton", canvas, home.OnBlacksmithButton, -340, -700, "ui_home_blacksmith");
		// A child of the blacksmith button, so it moves and hides with it.
		home.blacksmithNotificationIcon = ViewKit.Image("BlacksmithNotificationIcon", home.blacksmithButton.transform).gameObject;
		home.quitButton = Button("QuitButton", canvas, home.OnQuitButton, -440, 860, "ui_home_quit");
		home.settingsButton = Button("SettingsButton", canvas, home.OnSettingsButton, 440, 860, "ui_home_settings");
		home.storeButton = Button("StoreButton", canvas, home.OnStoreButton, 440, 700, "ui_home_store");
		// Quit and settings take the top corners level with the currency bar (y 860). Store and
		// social sit below them at 700, and play and blacksmith sit at the bottom at -700.
		home.gameCenterButton = Button("GameCenterButton", canvas, home.OnGameCenterButton, -440, 700, "ui_home_social");

		home.currencyBar = bar;
		home.currencyBarTransform = (RectTransform)bar.transform;

		home.popupFadeScreenImage = ViewKit.Image("PopupFadeScreen", canvas);
		home.popupFadeScreenImage.gameObject.SetActive(false);
		// Calls the same TriggerFadeToBlack that ends the shipStart clip.
		home.tapToContinueButton = Button("TapToContinueButton", canvas, home.TriggerFadeToBlack, 0, 0, "ui_home_tap_to_continue");
		// Created after the buttons, so as a later sibling it draws over them.
		home.touchBlocker = ViewKit.FullScreen("TouchBlocker", canvas).gameObject;
		// Created last, so it sits above everything else on the canvas.
		home.fadeScreenImage = ViewKit.Image("FadeScreen", canvas);
		ViewKit.EventSystem();
	}

	static GameObject BuildCrew()
	{
		CrewController crew = ViewKit.Add<CrewController>("Crew");
		// The crew's distanceToFloor is 1.5.
		crew.distanceToFloor = 1.5f;
		ViewKit.Animator(crew.gameObject, ViewKit.Clip("idle", 1f));
		return crew.gameObject;
	}

	static GameObject BuildViking()
	{
		VikingController viking = ViewKit.Add<VikingController>("Viking");
		// The viking keeps a reference to its animator, which has an idle clip and a walk clip.
		viking.animator = ViewKit.Animator(viking.gameObject, ViewKit.Clip("idle", 1f), ViewKit.Clip("walk", 0.5f));
		return viking.gameObject;
	}

	static GameObject BuildVikingPath()
	{
		VikingPath path = ViewKit.Add<VikingPath>("VikingPath");
		path.container = ViewKit.Node("Container", path.transform).transform;
		// The path clip fires OnJump at 1.4 and OnFinished at its end, at 2.
		ViewKit.Animator(path.gameObject, ViewKit.Clip("path", 2f, 1.4f, "OnJump", 2f, "OnFinished"));
		return path.gameObject;
	}

	/// <summary>
	/// Places a button and gives it a label named by swapping "Button" for "Label" (PlayButton gets
	/// PlayLabel), with key as the label's text key.
	/// </summary>
	static Button Button(string name, Transform parent, UnityEngine.Events.UnityAction onClick, float x, float y, string key)
	{
		Button button = ViewKit.Button(name, parent, onClick);
		((RectTransform)button.transform).anchoredPosition = new Vector2(x, y);
		ViewKit.Label(name.Replace("Button", "Label"), button.transform, key);
		return button;
	}

}
