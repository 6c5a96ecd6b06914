/*
 * Builds each popup scene in code and registers the builders with Engine by scene name. Every
 * builder except the tutorial slides starts from Popup<T>, which adds the controller, an
 * AnimatorListener and an Animator with one intro clip and one clip per outro trigger, all running
 * on unscaled time. Each builder then copies that Animator and listener back into the controller
 * and wires child labels, buttons and loaded config assets into its fields. Shared helpers make
 * buttons with optional localized labels, reward items, blessing buttons, shield groups and icon
 * configs. The three tutorial slides are chained by name: each points to the next, and the last
 * points to none.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Code-built popup scenes (map selection, ship stats, blacksmith, settings, store, quit, notification,
/// recap, end game, rewards, revive, quit hunt and the tutorial slides), in place of the editor's scene
/// files. Popups have no EventSystem of their own: they share the one of the scene that opens them.
/// </summary>
public static class PopupViews
{
	/// <summary>
	/// Greys out the labels of actions that can't be taken now, as the cannotHunt and cannotUpgrade
	/// colours.
	/// </summary>
	static readonly Color grey = new Color(0.5f, 0.5f, 0.5f, 1f);
	/// <summary>
	/// Marks prices the player can't afford, as notEnoughCurrencyColor.
	/// </summary>
	static readonly Color red = new Color(1f, 0.2f, 0.2f, 1f);
	/// <summary>
	/// This order sets which click handler and which icon field each type gets in BuildBlacksmith,
	/// so it must match those two lists index by index.
	/// </summary>
	static readonly ProjectileType[] projectileTypes = { ProjectileType.Base, ProjectileType.Arrow, ProjectileType.Hammer, ProjectileType.Spear };

	/// <summary>
	/// Only builders are registered; nothing is built here. Each tutorial lambda captures its slide
	/// number and the name of the slide that follows it.
	/// </summary>
	public static void Register()
	{
		Engine.RegisterScene("MapSelectionPopupScene", BuildMapSelection);
		Engine.RegisterScene("ShipStatsPopupScene", BuildShipStats);
		Engine.RegisterScene("BlacksmithPopupScene", BuildBlacksmith);
		Engine.RegisterScene("SettingsPopup", BuildSettings);
		Engine.RegisterScene("StorePopupScene", BuildStore);
		Engine.RegisterScene("QuitGamePopup", BuildQuitGame);
		Engine.RegisterScene("NotificationPopupScene", BuildNotification);
		Engine.RegisterScene("RecapPopupScene", BuildRecap);
		Engine.RegisterScene("EndGamePopupScene", BuildEndGame);
		Engine.RegisterScene("RewardsPopupScene", BuildRewards);
		Engine.RegisterScene("RevivePopupScene", BuildRevive);
		Engine.RegisterScene("QuitMinigamePopup", BuildQuitMinigame);
		Engine.RegisterScene("TutorialSlide1Popup", () => BuildTutorialSlide(1, "TutorialSlide2Popup"));
		Engine.RegisterScene("TutorialSlide2Popup", () => BuildTutorialSlide(2, "TutorialSlide3Popup"));
		Engine.RegisterScene("TutorialSlide3Popup", () => BuildTutorialSlide(3, null));
	}

	static void BuildMapSelection()
	{
		// Two outro triggers are passed, so the animator gets three clips: transitionIn, quit and
		// outroRight.
		MapSelectionPopupController popup = Popup<MapSelectionPopupController>("MapSelectionPopup", "quit", "outroRight");
		popup.myAnimator = popup.GetComponent<Animator>();
		popup.animatorListener = popup.GetComponent<AnimatorListener>();
		Transform root = popup.transform;
		ViewKit.Label("Title", root, "ui_map_selection_title");
		popup.generalDescriptionLabel = ViewKit.Label("GeneralDescription", root, "ui_map_selection_description");
		popup.stageTitleLabel = ViewKit.Text("StageTitle", root);
		popup.stageDescriptionLabel = ViewKit.Text("StageDescription", root);
		// Maps 1 and 2 both require level 5; no requirement is set here for map 0.
		popup.map1ReqLevel = 5;
		popup.map2ReqLevel = 5;
		popup.mapButtons = new List<MapButton>();
		// Three buttons, Map0Button to Map2Button, each loading the progression and scenery assets
		// that share its index.
		for (int i = 0; i < 3; i++)
		{
			MapButton map = ViewKit.Button("Map" + i + "Button", root).gameObject.AddComponent<MapButton>();
			map.monsterProgression = Resources.Load<TextAsset>("MonsterProgression/Map" + i);
			map.sceneryPrefab = Engine.Prefab<SceneryController>("Scenery/Map" + i);
			map.iconConfig = Icons();
			popup.mapButtons.Add(map);
		}
		// Only maps 1 and 2 get a lock image, parented to their own buttons.
		popup.LockMap1 = ViewKit.Image("Lock", popup.mapButtons[1].transform).gameObject;
		popup.LockMap2 = ViewKit.Image("Lock", popup.mapButtons[2].transform).gameObject;
		// A null key adds no label here; the label is made on the next line so the controller can
		// hold it and tint it with cannotHuntLabelColor.
		popup.continueButton = Button("HuntButton", root, popup.OnContinueButton, null);
		popup.huntLabel = ViewKit.Label("Label", popup.continueButton.transform, "ui_map_selection_hunt");
		popup.cannotHuntLabelColor = grey;
		Button("ExitButton", root, popup.OnExitButton, null);
	}

	static void BuildShipStats()
	{
		ShipStatsPopupController popup = Popup<ShipStatsPopupController>("ShipStatsPopup", "quit");
		popup.myAnimator = popup.GetComponent<Animator>();
		popup.animatorListener = popup.GetComponent<AnimatorListener>();
		Transform root = popup.transform;
		popup.shipHpProgression = Resources.Load<ShipHpProgression>("ShipHpProgression");
		ViewKit.Label("Title", root, "ui_ship_stats_title");
		popup.hpBar = ViewKit.Image("HpBar", root).gameObject.AddComponent<HpBarController>();
		// These are the same shield groups the hunt's hit-point bar uses: one group for each total
		// from 1 up to the maximum.
		popup.hpBar.groups = ShieldGroups(popup.hpBar.transform);
		popup.hpLabel = ViewKit.Text("HpLabel", root);
		popup.costLabel = ViewKit.Text("CostLabel", root);
		popup.regularTextColor = Color.white;
		popup.notEnoughCurrencyColor = red;
		popup.cannotHuntLabelColor = grey;
		// The plus and minus buttons carry no labels.
		popup.plusButton = Button("PlusButton", root, popup.OnPlusHpButton, null);
		popup.minusButton = Button("MinusButton", root, popup.OnMinusHpButton, null);
		// Two hunt buttons, one shown at a time: without and with a chosen blessing.
		popup.continueButton = Button("HuntButton", root, popup.OnContinueButton, null);
		popup.huntLabel = ViewKit.Label("Label", popup.continueButton.transform, "ui_ship_stats_hunt");
		// Both hunt buttons have the same name and the same handler; only their labels and fields
		// differ.
		popup.continueButtonBlessing = Button("HuntButton", root, popup.OnContinueButton, null);
		popup.blessingHuntLabel = ViewKit.Label("Label", popup.continueButtonBlessing.transform, "ui_ship_stats_blessed_hunt");
		// Three blessing buttons, each wired to its own controller by Blessing.
		popup.slowMonsterBlessing = Blessing("SlowMonsterButton", root);
		popup.stormBlessing = Blessing("StormButton", root);
		popup.criticalHitBlessing = Blessing("CriticalHitButton", root);
		popup.blessingName = ViewKit.Text("BlessingName", root);
		popup.blessingDescription = ViewKit.Text("BlessingDescription", root);
		popup.blessingNotSelectedTitle = ViewKit.Label("BlessingNotSelectedTitle", root, "ui_ship_stats_blessing_title");
		popup.blessingNotSelectedDescription = ViewKit.Label("BlessingNotSelectedDescription", root, "ui_ship_stats_blessing_description");
		Button("ExitButton", root, popup.OnExitButton, null);
	}

	static void BuildBlacksmith()
	{
		BlacksmithPopupController popup = Popup<BlacksmithPopupController>("BlacksmithPopup", "quit");
		popup.myAnimator = popup.GetComponent<Animator>();
		popup.animatorListener = popup.GetComponent<AnimatorListener>();
		Transform root = popup.transform;
		ViewKit.Label("Title", root, "ui_blacksmith_title");
		// A parent button per projectile type, then one icon per level above the start (icon i shows level i+1).
		ProjectileProgression progression = Resources.Load<ProjectileProgression>("ProjectileProgression");
		// Index t here must name the same type as projectileTypes[t]; reordering one list without
		// the other would hand a type's button another type's handler.
		UnityAction[] parentClicks = { popup.OnBaseParentClick, popup.OnArrowParentClick, popup.OnHammerParentClick, popup.OnSpearParentClick };
		// One icon list per entry of projectileTypes, filled in the loop and then copied to the
		// four fields below.
		List<ProjectileUpgradeIcon>[] icons = new List<ProjectileUpgradeIcon>[4];
		for (int t = 0; t < 4; t++)
		{
			Button("" + projectileTypes[t] + "Button", root, parentClicks[t], null);
			icons[t] = new List<ProjectileUpgradeIcon>();
			// Runs from 1 through GetMaxLevel inclusive, so a type whose maximum is 2 gets
			// Hammer1Button and Hammer2Button, and a maximum of 0 leaves its list empty.
			for (int level = 1; level <= progression.GetMaxLevel(projectileTypes[t]); level++)
			{
				// The leading "" makes this a string concatenation. Without it, projectileTypes[t]
				// + level would be enum arithmetic and yield another ProjectileType value rather
				// than a name.
				ProjectileUpgradeIcon icon = ViewKit.Button("" + projectileTypes[t] + level + "Button", root).gameObject.AddComponent<ProjectileUpgradeIcon>();
				icon.notificationIcon = ViewKit.Image("NotificationIcon", icon.transform).gameObject;
				// Each icon gets its own pair of configs, so no two icons share sprite objects.
				icon.purchasedtIconConfig = Icons();
				icon.notPurchasedIconConfig = Icons();
				icons[t].Add(icon);
			}
		}
		popup.baseProjectileIcons = icons[0];
		popup.arrowProjectileIcons = icons[1];
		popup.hammerProjectileIcons = icons[2];
		popup.spearProjectileIcons = icons[3];

		// The NoUpgrade label is itself the container, shown in place of the Upgrade container.
		popup.noUpgradeContainer = ViewKit.Label("NoUpgrade", root, "ui_blacksmith_select").gameObject;
		popup.upgradeContainer = ViewKit.Node("Upgrade", root);
		Transform upgrade = popup.upgradeContainer.transform;
		popup.bigDescriptionBG = ViewKit.Image("BigDescriptionBG", upgrade).gameObject;
		popup.upgradeTitle = ViewKit.Text("UpgradeTitle", upgrade);
		popup.upgradeDescription = ViewKit.Text("UpgradeDescription", upgrade);
		popup.purchasedContainer = ViewKit.Label("Purchased", upgrade, "ui_blacksmith_purchased").gameObject;
		// NotPurchased holds the three costs and the buy button, beside the Purchased label under
		// the same Upgrade parent.
		popup.notPurchasedContainer = ViewKit.Node("NotPurchased", upgrade);
		Transform buy = popup.notPurchasedContainer.transform;
		popup.goldCost = ViewKit.Text("GoldCost", buy);
		popup.pearlsCost = ViewKit.Text("PearlsCost", buy);
		popup.embersCost = ViewKit.Text("EmbersCost", buy);
		popup.upgradeButton = Button("UpgradeButton", buy, popup.OnBuyUpgradeButton, null);
		popup.upgradeLabel = ViewKit.Label("Label", popup.upgradeButton.transform, "ui_blacksmith_upgrade");
		popup.cannotUpgradeLabelColor = grey;
		popup.regularPriceColor = Color.white;
		popup.notEnoughCurrencyColor = red;
		Button("ExitButton", root, popup.OnExitButton, null);
	}

	static void BuildSettings()
	{
		SettingsPopupController popup = Popup<SettingsPopupController>("SettingsPopup", "quit");
		popup.myAnimator = popup.GetComponent<Animator>();
		popup.animatorListener = popup.GetComponent<AnimatorListener>();
		Transform root = popup.transform;
		ViewKit.Label("Title", root, "ui_settings_title");
		// The toggle's new bool value is dropped, because OnMusicToggle and OnSoundToggle take no
		// argument.
		popup.musicToggle = ViewKit.Toggle("MusicToggle", root, isOn => popup.OnMusicToggle());
		ViewKit.Label("Label", popup.musicToggle.transform, "ui_settings_music");
		popup.soundToggle = ViewKit.Toggle("SoundToggle", root, isOn => popup.OnSoundToggle());
		ViewKit.Label("Label", popup.soundToggle.transform, "ui_settings_sound");
		// The slider is added onto an Image's GameObject, and its label is a child of that object.
		popup.sensitivitySlider = ViewKit.Image("SensitivitySlider", root).gameObject.AddComponent<Slider>();
		ViewKit.Label("Label", popup.sensitivitySlider.transform, "ui_settings_sensitivity");
		// These buttons take a key, so Button adds their localized labels itself.
		popup.activateMotionControlButton = Button("ActivateMotionButton", root, popup.OnActivateMotionControlButton, "ui_settings_motion_on");
		popup.disableMotionControlButton = Button("DisableMotionButton", root, popup.OnDisableMotionControlButton, "ui_settings_motion_off");
		Button("TutorialButton", root, popup.OnShowTutorialButton, "ui_settings_tutorial");
		// The settings popup shows the static currency bar, whose three labels are its children.
		StaticCurrencyBarController bar = ViewKit.Image("CurrencyBar", root).gameObject.AddComponent<StaticCurrencyBarController>();
		bar.goldLabel = ViewKit.Text("GoldLabel", bar.transform);
		bar.pearlsLabel = ViewKit.Text("PearlsLabel", bar.transform);
		bar.embersLabel = ViewKit.Text("EmbersLabel", bar.transform);
		popup.currencyBar = bar;
		Button("ExitButton", root, popup.OnExitButton, null);
	}

	static void BuildStore()
	{
		StorePopupController popup = Popup<StorePopupController>("StorePopup", "quit");
		popup.myAnimator = popup.GetComponent<Animator>();
		popup.animatorListener = popup.GetComponent<AnimatorListener>();
		Transform root = popup.transform;
		// The store root gets a Canvas of its own as well as its controller and animator.
		popup.gameObject.AddComponent<Canvas>();
		ViewKit.Label("Title", root, "ui_store_title");
		// One bundle per BundleConfig entry, its buy button showing the price.
		List<StoreBundle> bundles = Resources.Load<BundleConfig>("BundleConfig").bundles;
		// Names count from 1: with three bundles the loop makes Bundle1 to Bundle3 with Buy1Button
		// to Buy3Button. An empty bundle list makes no bundles.
		for (int i = 0; i < bundles.Count; i++)
		{
			StoreBundleController bundle = ViewKit.Add<StoreBundleController>("Bundle" + (i + 1), root);
			bundle.bundleId = bundles[i].storeId;
			bundle.goldQuantityLabel = ViewKit.Text("GoldQuantity", bundle.transform);
			bundle.pearlsQuantityLabel = ViewKit.Text("PearlsQuantity", bundle.transform);
			bundle.embersQuantityLabel = ViewKit.Text("EmbersQuantity", bundle.transform);
			// The price Text sits inside the buy button, and the button's clicks go to the
			// bundle's controller, not to the popup's.
			bundle.priceLabel = ViewKit.Text("Price", Button("Buy" + (i + 1) + "Button", bundle.transform, bundle.OnBuyButton, null).transform);
		}
		Button("ExitButton", root, popup.OnExitButton, null);
		// The tap blocker is made last, so it is the root's last sibling.
		popup.tapBlocker = ViewKit.FullScreen("TapBlocker", root).gameObject;
	}

	static void BuildQuitGame()
	{
		QuitGamePopupController popup = Popup<QuitGamePopupController>("QuitGamePopup", "quit");
		popup.myAnimator = popup.GetComponent<Animator>();
		popup.animatorListener = popup.GetComponent<AnimatorListener>();
		ViewKit.Label("Description", popup.transform, "ui_quit_game_description");
		// OK and Cancel sit side by side at x = -200 and 200.
		Button("OkButton", popup.transform, popup.OnOkButton, "ui_quit_game_ok", -200);
		Button("CancelButton", popup.transform, popup.OnCancelButton, "ui_quit_game_cancel", 200);
	}

	static void BuildNotification()
	{
		NotificationPopupController popup = Popup<NotificationPopupController>("NotificationPopup", "quit");
		popup.myAnimator = popup.GetComponent<Animator>();
		popup.animatorListener = popup.GetComponent<AnimatorListener>();
		Transform root = popup.transform;
		popup.descriptionLabel = ViewKit.Text("Description", root);
		// Neither button gets a key: the controller holds both label Texts and fills them in.
		popup.okButton = Button("OkButton", root, popup.OnOkButton, null, -200, -300);
		popup.okLabel = ViewKit.Text("Label", popup.okButton.transform);
		popup.cancelButton = Button("CancelButton", root, popup.OnCancelButton, null, 200, -300);
		popup.cancelLabel = ViewKit.Text("Label", popup.cancelButton.transform);
		Button("ExitButton", root, popup.OnExitButton, null);
	}

	static void BuildRecap()
	{
		RecapPopupController popup = Popup<RecapPopupController>("RecapPopup", "quit", "outroRight");
		popup.myAnimator = popup.GetComponent<Animator>();
		popup.animatorListener = popup.GetComponent<AnimatorListener>();
		Transform root = popup.transform;
		ViewKit.Label("Title", root, "ui_recap_title");
		// The three currency items sit at x = -300, 0 and 300, each named by a localized currency
		// key.
		popup.goldRewardItem = RewardItem("GoldReward", root, -300, "currency_1_name");
		popup.pearlsRewardItem = RewardItem("PearlsReward", root, 0, "currency_2_name");
		popup.embersRewardItem = RewardItem("EmbersReward", root, 300, "currency_3_name");
		popup.shipLostLabel = ViewKit.Label("ShipLost", root, "ui_recap_ship_lost").gameObject;
		popup.returnHomeLabel = ViewKit.Label("ReturnHome", root, "ui_recap_return_home").gameObject;
		// Double loot and continue share the row y = -500, at x = -200 and 200.
		popup.doubleLootButton = Button("DoubleLootButton", root, popup.OnDoubleLootButton, null, -200, -500);
		popup.doubleLootLabel = ViewKit.Label("Label", popup.doubleLootButton.transform, "ui_recap_double_loot");
		popup.continueButton = Button("ContinueButton", root, popup.OnContinueButton, "ui_recap_continue", 200, -500);
	}

	static void BuildEndGame()
	{
		EndGamePopupController popup = Popup<EndGamePopupController>("EndGamePopup", "quit");
		popup.myAnimator = popup.GetComponent<Animator>();
		popup.animatorListener = popup.GetComponent<AnimatorListener>();
		ViewKit.Label("Title", popup.transform, "ui_end_game_title");
		ViewKit.Label("Description", popup.transform, "ui_end_game_description");
		Button("ContinueButton", popup.transform, popup.OnContinueButton, "ui_end_game_continue");
	}

	static void BuildRewards()
	{
		RewardsPopupController popup = Popup<RewardsPopupController>("RewardsPopup", "quit");
		popup.myAnimator = popup.GetComponent<Animator>();
		popup.animatorListener = popup.GetComponent<AnimatorListener>();
		Transform root = popup.transform;
		ViewKit.Label("Title", root, "ui_rewards_title");
		popup.descriptionLabel = ViewKit.Text("Description", root);
		// Unlike ShipStats, the rewards popup uses StaticHpBarController, built over the same
		// shield groups.
		popup.hpBar = ViewKit.Image("HpBar", root).gameObject.AddComponent<StaticHpBarController>();
		popup.hpBar.groups = ShieldGroups(popup.hpBar.transform);
		popup.firstRewardItem = RewardItem("FirstReward", root, -200, null);
		popup.secondRewardItem = RewardItem("SecondReward", root, 200, null);
		CurrencyBarController bar = ViewKit.Image("CurrencyBar", root).gameObject.AddComponent<CurrencyBarController>();
		bar.goldLabel = ViewKit.Text("GoldLabel", bar.transform);
		bar.pearlsLabel = ViewKit.Text("PearlsLabel", bar.transform);
		bar.embersLabel = ViewKit.Text("EmbersLabel", bar.transform);
		popup.currencyBar = bar;
		// The two monster labels hold format strings that Start fills with the level.
		popup.nextMonsterButton = Button("KeepHuntingButton", root, popup.OnKeepHuntingButton, null);
		popup.nextMonsterLabel = ViewKit.Label("Label", popup.nextMonsterButton.transform, "ui_rewards_next_monster");
		// continueButton and nextMonsterButton point to the same Button.
		popup.continueButton = popup.nextMonsterButton;
		// The harder-monster button itself is kept in no field; only its label is stored on the
		// popup.
		Button harderMonsterButton = Button("HarderMonsterButton", root, popup.OnIncreaseLevelButton, null);
		popup.harderMonsterLabel = ViewKit.Label("Label", harderMonsterButton.transform, "ui_rewards_harder_monster");
		Button("BackToTownButton", root, popup.OnBackToTownButton, "ui_rewards_back_to_town");
	}

	static void BuildRevive()
	{
		RevivePopupController popup = Popup<RevivePopupController>("RevivePopup", "quit");
		popup.myAnimator = popup.GetComponent<Animator>();
		popup.animatorListener = popup.GetComponent<AnimatorListener>();
		ViewKit.Label("Title", popup.transform, "ui_revive_title");
		ViewKit.Label("Description", popup.transform, "ui_revive_description");
		// Only the revive button is stored; go-home is reached through its handler alone.
		popup.reviveButton = Button("ReviveButton", popup.transform, popup.OnReviveButton, "ui_revive_revive");
		Button("GoHomeButton", popup.transform, popup.OnGoHomeButton, "ui_revive_go_home");
	}

	static void BuildQuitMinigame()
	{
		QuitMinigamePopup popup = Popup<QuitMinigamePopup>("QuitMinigamePopup", "quit");
		popup.myAnimator = popup.GetComponent<Animator>();
		popup.animatorListener = popup.GetComponent<AnimatorListener>();
		ViewKit.Label("Description", popup.transform, "ui_quit_minigame_description");
		Button("OkButton", popup.transform, popup.OnOkButton, "ui_quit_minigame_ok", -200);
		Button("CancelButton", popup.transform, popup.OnCancelButton, "ui_quit_minigame_cancel", 200);
	}

	// The slide unloads the scene of its sceneName; its own animator events end the transitions.
	static void BuildTutorialSlide(int slide, string nextSceneName)
	{
		// For slide 2 this gives "TutorialSlide2Popup", the same name it is registered under in
		// Register.
		string sceneName = "TutorialSlide" + slide + "Popup";
		// The slide root gets no AnimatorListener; Animate alone adds its animator.
		TutorialPopupController popup = ViewKit.Add<TutorialPopupController>(sceneName);
		popup.sceneName = sceneName;
		popup.nextSceneName = nextSceneName;
		// A single outro trigger, transitionOut, so the animator has two clips.
		popup.animator = Animate(popup.gameObject, "OnTransitionInFinished", "OnTransitionOutFinished", "transitionOut");
		popup.overlay = ViewKit.Image("Overlay", popup.transform);
		// The overlay is black at 70 % opacity.
		popup.overlay.color = new Color(0f, 0f, 0f, 0.7f);
		ViewKit.Label("Text", popup.transform, "ui_tutorial_slide" + slide + "_text");
		// The controller keeps the continue button's GameObject, not the Button.
		popup.ContinueButton = Button("ContinueButton", popup.transform, popup.OnContinue, "ui_tutorial_continue").gameObject;
	}

	// A popup's root: its controller beside an AnimatorListener and the animator, whose intro ends in
	// OnAction1 and each outro (one per trigger) in OnAction2.
	static T Popup<T>(string name, params string[] outTriggers) where T : MonoBehaviour
	{
		// The root is created with no parent.
		T popup = ViewKit.Add<T>(name);
		popup.gameObject.AddComponent<AnimatorListener>();
		// The triggers are forwarded as they are: Popup<T>(name, "quit", "outroRight") passes the
		// two-element array { "quit", "outroRight" }.
		Animate(popup.gameObject, "OnAction1", "OnAction2", outTriggers);
		return popup;
	}

	// Popups also open over a paused hunt (timeScale 0), so their animators run on unscaled time.
	static Animator Animate(GameObject go, string inEvent, string outEvent, params string[] outTriggers)
	{
		// One slot for transitionIn plus one per trigger: two triggers give three clips, and none
		// gives just the intro clip.
		AnimationClip[] clips = new AnimationClip[outTriggers.Length + 1];
		clips[0] = ViewKit.Clip("transitionIn", 0.5f, 0.4f, inEvent);
		// Every outro clip carries the same outEvent; only its trigger name differs.
		for (int i = 0; i < outTriggers.Length; i++) clips[i + 1] = ViewKit.Clip(outTriggers[i], 0.5f, 0.4f, outEvent);
		Animator animator = ViewKit.Animator(go, clips);
		animator.updateMode = AnimatorUpdateMode.UnscaledTime;
		return animator;
	}

	// One shield group for each hit point total a ship can have, up to the base plus every extra HP on sale.
	static List<ShieldGroupController> ShieldGroups(Transform parent)
	{
		// The asset is loaded on every call, and the group count is recomputed from it on each
		// pass through the loop.
		ShipHpProgression hp = Resources.Load<ShipHpProgression>("ShipHpProgression");
		List<ShieldGroupController> groups = new List<ShieldGroupController>();
		// With baseHp 3 and two extra-HP costs, count runs from 1 to 5 and gives groups Shields1
		// to Shields5.
		for (int count = 1; count <= hp.baseHp + hp.additionalHpGoldCost.Count; count++)
		{
			ShieldGroupController group = ViewKit.Add<ShieldGroupController>("Shields" + count, parent);
			// Shields are named from 1 and get no position or animator of their own.
			for (int i = 0; i < count; i++) ViewKit.Image("Shield" + (i + 1), group.transform).gameObject.AddComponent<ShieldUIController>();
			groups.Add(group);
		}
		return groups;
	}

	static BlessingButtonController Blessing(string name, Transform parent)
	{
		// The button is made with no handler; the listener is added once the blessing controller
		// exists on the same object.
		Button button = ViewKit.Button(name, parent);
		BlessingButtonController blessing = button.gameObject.AddComponent<BlessingButtonController>();
		// The blessing's icon is the button's own Image, and it starts on a sprite object separate
		// from selectedSprite.
		blessing.icon = button.GetComponent<Image>();
		blessing.icon.sprite = new Sprite();
		blessing.selectedSprite = new Sprite();
		button.onClick.AddListener(blessing.OnButtonClick);
		return blessing;
	}

	static RewardItemController RewardItem(string name, Transform parent, float x, string nameKey)
	{
		RewardItemController item = ViewKit.Image(name, parent).gameObject.AddComponent<RewardItemController>();
		((RectTransform)item.transform).anchoredPosition = new Vector2(x, 0);
		item.goldSprite = new Sprite();
		item.pearlsSprite = new Sprite();
		item.embersSprite = new Sprite();
		// With a key the name is a localized Label; with null it is a plain Text for the
		// controller to fill, as the two reward items in BuildRewards use.
		item.nameLabel = nameKey != null ? ViewKit.Label("Name", item.transform, nameKey) : ViewKit.Text("Name", item.transform);
		item.iconImage = ViewKit.Image("Icon", item.transform);
		item.valueLabel = ViewKit.Text("Value", item.transform);
		// Two flyups per item, a regular one and a blessing one, each with its own quantity Text.
		item.flyup = ViewKit.Add<RewardFlyupController>("Flyup", item.transform);
		item.flyup.quantityLabel = ViewKit.Text("Quantity", item.flyup.transform);
		item.blessingFlyup = ViewKit.Add<RewardFlyupController>("BlessingFlyup", item.transform);
		item.blessingFlyup.quantityLabel = ViewKit.Text("Quantity", item.blessingFlyup.transform);
		return item;
	}

	/// <summary>
	/// Builds a new config on each call with four fresh sprite objects, so callers never share one
	/// config.
	/// </summary>
	static ProjectileUpgradeIcon.IconConfig Icons()
	{
		ProjectileUpgradeIcon.IconConfig icons = new ProjectileUpgradeIcon.IconConfig();
		icons.baseSprite = new Sprite();
		icons.highlightedSprite = new Sprite();
		icons.pressedSprite = new Sprite();
		icons.disabledSprite = new Sprite();
		return icons;
	}

	static Button Button(string name, Transform parent, UnityAction onClick, string key, float x = 0, float y = 0)
	{
		Button button = ViewKit.Button(name, parent, onClick);
		((RectTransform)button.transform).anchoredPosition = new Vector2(x, y);
		// A null key leaves the button unlabeled, so the caller can add its own Text or Label and
		// keep it.
		if (key != null) ViewKit.Label("Label", button.transform, key);
		return button;
	}

}
