/*
 * Plays the Home screen's jobs through typed commands and checks the results in the printed screen
 * text, the PersistenceManager `Save` and the engine state. Most tests begin with StartAtHome,
 * which starts the game twice so that the second start reads a save seeded through the game's own
 * PersistenceManager, as a later launch would. Each job test then drives clicks, keys, slider
 * moves and waits with `Play` and reads the screen with `Screen()`. The tests after the divider
 * call PersistenceManager, LocalizationManager, MusicController and the parsers directly, checking
 * the rules the jobs rely on.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The jobs a player does at Home (issue 8: jobs 2, 3, 8, 9, 10, 11, 13, 14), each played with the
/// typed commands, then the rules they rest on.
/// </summary>
public class HomeJobTests : TestGame
{
	/// <summary>A later start: the save is seeded with both tutorial parts done, then read by a second start.</summary>
	void StartAtHome(Action<PersistenceManager> seed = null)
	{
		// The first Start creates the save; both tutorial parts are marked done so the next start
		// goes to Home rather than to the tutorial hunt.
		Start();
		Save.SetTutorialPart1AsDone();
		Save.SetTutorialPart2AsDone();
		if (seed != null) seed(Save);
		// PlayerPrefs.Save writes the seeded values out before the second Start, which then loads
		// them as a returning player's save.
		PlayerPrefs.Save();
		Start();
		// A later start still opens on the landing scene; the four seconds of waiting afterwards
		// let it move on to Home.
		Assert.Contains("[LandingScene]", Screen());
		Play("wait 4");
	}

	static bool Shown(string name)
	{
		// True only when Engine.Find returns an object for the name; the trophies and the
		// blacksmith notice are checked this way.
		return Engine.Find(name) != null;
	}

	static bool Playing(string name)
	{
		// Engine.Find must return an object, because GetComponents on a null result throws; any
		// one playing AudioSource on that object counts.
		return Engine.Find(name).GetComponents<AudioSource>().Any(s => s.isPlaying);
	}

	[Fact]
	public void LaterStartOpensHomeWithTotalsTrophyAndBlacksmithNotice()
	{
		// With kills recorded for areas 0 and 2, only Trophy2 of the three shows;
		// ProgressPersistsBetweenStarts shows Trophy1 after a single recorded area.
		StartAtHome(save =>
		{
			save.playerGold = 50;
			save.playerPearls = 3;
			save.playerEmbers = 1;
			save.SetLastMonsterKilled(0);
			save.SetLastMonsterKilled(2);
		});

		string screen = Screen();
		Assert.DoesNotContain("[LandingScene]", screen);
		Assert.Contains("[HomeScene]", screen);
		Assert.Contains("(PlayButton)", screen);
		Assert.Contains("GoldLabel: 50", screen);
		Assert.Contains("PearlsLabel: 3", screen);
		Assert.Contains("EmbersLabel: 1", screen);
		Assert.False(Shown("Trophy1"));
		Assert.True(Shown("Trophy2"));
		Assert.False(Shown("Trophy3"));
		// 50 gold pays the first axe upgrade (30).
		Assert.True(Shown("BlacksmithNotificationIcon"));
	}

	[Fact]
	public void MapSelectionShowsEachMapLocksByLevelRemembersAndExits()
	{
		// A level 5 monster killed in area 0 unlocks map 1; map 2 needs one in area 1.
		StartAtHome(save => save.SetMaxMonsterKilledLevel(5, 0));

		// With no unlock for area 1, map 2 shows its unlock requirement in place of its
		// description and keeps its Hunt button disabled.
		Play("click PlayButton", "wait 1");
		string screen = Screen();
		Assert.Contains("[MapSelectionPopupScene]", screen);
		Assert.Contains("StageTitle: Calm Bay", screen);
		Assert.Contains("StageDescription: Quiet waters for young hunters.", screen);
		Assert.Contains("(HuntButton)", screen);

		Play("click Map2Button");
		screen = Screen();
		Assert.Contains("StageTitle: Storm Deep", screen);
		Assert.Contains("StageDescription: Defeat a level 5 monster in the Misty Straits to sail here.", screen);
		Assert.Contains("(HuntButton, disabled)", screen);
		// A click on the disabled Hunt button must do nothing, so the ship stats popup must not
		// open.
		Play("click HuntButton", "wait 1");
		Assert.DoesNotContain("[ShipStatsPopupScene]", Screen());

		// Map 1 is picked before Exit, so when the popup reopens on Misty Straits it shows that
		// the choice outlived the popup.
		Play("click Map1Button", "click ExitButton", "wait 1");
		Assert.DoesNotContain("[MapSelectionPopupScene]", Screen());

		Play("click PlayButton", "wait 1");
		screen = Screen();
		Assert.Contains("StageTitle: Misty Straits", screen);
		Assert.Contains("StageDescription: Fog hides quick beasts", screen);
		// Hunt on an unlocked map replaces the map selection popup with the ship stats popup.
		Play("click HuntButton", "wait 1");
		screen = Screen();
		Assert.Contains("[ShipStatsPopupScene]", screen);
		Assert.DoesNotContain("[MapSelectionPopupScene]", screen);
	}

	[Fact]
	public void SettingsAtHomeApplySaveAndReplayTheTutorial()
	{
		StartAtHome();
		// The extra three seconds let both the Home music and the AudioManager's sounds start
		// before they are checked.
		Play("wait 3");
		Assert.True(Playing("Music"));
		Assert.True(Playing("AudioManager"));

		Play("click SettingsButton", "wait 1");
		Assert.Contains("(MusicToggle, on)", Screen());
		Assert.Contains("(DisableMotionButton, disabled)", Screen());
		// Each toggle takes effect the moment it is clicked: the Music and AudioManager sources
		// stop before the popup closes.
		Play("click MusicToggle", "click SoundToggle", "click ActivateMotionButton", "slide SensitivitySlider 0.8");
		Assert.False(Playing("Music"));
		Assert.False(Playing("AudioManager"));
		Assert.False(SettingsPopupController.IsMusicEnabled());
		Assert.False(SettingsPopupController.IsSoundEnabled());
		Assert.True(SettingsPopupController.AreMotionControlsEnabled());
		Assert.Contains("(ActivateMotionButton, disabled)", Screen());
		// While the popup is still open, GetSensitivity gives 3/13 (about 0.2308) rather than the
		// slider's 0.8; the 0.8 is only seen after Exit. The last argument compares to four
		// decimal places.
		Assert.Equal(3f / 13f, SettingsPopupController.GetSensitivity(), 4);

		// Music is turned on again but sound is not, so after Exit only the Music object plays.
		Play("click MusicToggle", "click DisableMotionButton", "click ExitButton", "wait 1");
		Assert.DoesNotContain("[SettingsPopup]", Screen());
		Assert.True(Playing("Music"));
		Assert.False(Playing("AudioManager"));
		Assert.False(SettingsPopupController.AreMotionControlsEnabled());
		Assert.Equal(0.8f, SettingsPopupController.GetSensitivity(), 4);

		Play("click SettingsButton", "wait 1", "click TutorialButton", "wait 1");
		// Replaying the tutorial from Settings runs three slides in turn, and each one is closed
		// with its Continue button.
		for (int slide = 1; slide <= 3; slide++)
		{
			Assert.Contains("[TutorialSlide" + slide + "Popup]", Screen());
			Play("click ContinueButton", "wait 1");
		}
		// The "Popup]" text matches scene names that end in Popup, such as the tutorial slides and
		// SettingsPopup, but not names ending in PopupScene.
		Assert.DoesNotContain("Popup]", Screen());
		// Home takes input again.
		Play("click StoreButton", "wait 1");
		Assert.Contains("[StorePopupScene]", Screen());
	}

	[Fact]
	public void SettingsInAHuntApplyAtOnceAndOnClose()
	{
		StartAtHome();
		// The first HuntButton belongs to the map selection and the second to the ship stats. Nine
		// seconds bring the minigame up with its on-screen steering buttons.
		Play("click PlayButton", "wait 1", "click HuntButton", "wait 1", "click HuntButton", "wait 9");
		Assert.Contains("[MinigameScene]", Screen());
		Assert.True(Shown("LeftButton"));
		Assert.True(Playing("MusicController"));

		// Opening Settings in a hunt pauses it with timeScale 0. The music toggle applies at once,
		// while the motion setting leaves LeftButton on screen until the popup closes.
		Play("click SettingsButton", "wait 1", "click MusicToggle", "click ActivateMotionButton");
		Assert.Equal(0f, Time.timeScale);
		Assert.False(Playing("MusicController"));
		Assert.True(Shown("LeftButton"));
		Play("click ExitButton", "wait 1");
		Assert.DoesNotContain("[SettingsPopup]", Screen());
		// Closing restores timeScale 1 and applies motion control, which hides both steering
		// buttons.
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Shown("LeftButton"));
		Assert.False(Shown("RightButton"));

		Play("click SettingsButton", "wait 1", "click DisableMotionButton", "click ExitButton", "wait 1");
		Assert.True(Shown("LeftButton"));
	}

	[Fact]
	public void BlacksmithShowsCostsBuysTheTopLevelAndRefusesWhatCannotBePaid()
	{
		// Level 2 of the base axe is seeded, together with exactly 150 gold, 4 pearls and 1 ember.
		// Those are the level 3 costs checked below, so the notice icon shows that an upgrade can
		// be paid for.
		StartAtHome(save =>
		{
			save.SetProjectileLevel(ProjectileType.Base, 2);
			save.playerGold = 150;
			save.playerPearls = 4;
			save.playerEmbers = 1;
		});
		Assert.True(Shown("BlacksmithNotificationIcon"));

		Play("click BlacksmithButton", "wait 1", "click Base3Button");
		string screen = Screen();
		Assert.Contains("UpgradeTitle: Berserker Axe", screen);
		Assert.Contains("UpgradeDescription: The finest axe in the north.", screen);
		Assert.Contains("GoldCost: 150", screen);
		Assert.Contains("PearlsCost: 4", screen);
		Assert.Contains("EmbersCost: 1", screen);
		// A cost label stays white while the player can pay that cost; an unaffordable cost
		// changes its color, as the arrow check below shows.
		Assert.Equal(Color.white, Find<Text>("GoldCost").color);

		// The purchase uses up every currency, to 0, 0 and 0. It raises the axe to level 3 and
		// reports the "berserker" achievement at 100, without reporting "industrious".
		Play("click UpgradeButton");
		Assert.Equal(3, Save.GetProjectileLevel(ProjectileType.Base));
		Assert.Equal(new[] { 0, 0, 0 }, new[] { Save.playerGold, Save.playerPearls, Save.playerEmbers });
		Assert.Contains("Purchased: Owned", Screen());
		Assert.Equal(100.0, Social.reportedProgress["berserker"]);
		Assert.False(Social.reportedProgress.ContainsKey("industrious"));

		// Barbed Arrows costs 30 gold against the 0 left, so its gold cost changes color and its
		// Upgrade button is disabled. The pearl cost stays white.
		Play("click Arrow1Button");
		screen = Screen();
		Assert.Contains("UpgradeTitle: Barbed Arrows", screen);
		Assert.Contains("GoldCost: 30", screen);
		Assert.Contains("(UpgradeButton, disabled)", screen);
		Assert.NotEqual(Color.white, Find<Text>("GoldCost").color);
		Assert.Equal(Color.white, Find<Text>("PearlsCost").color);
		// Clicking the disabled button must leave the arrow level at 0.
		Play("click UpgradeButton");
		Assert.Equal(0, Save.GetProjectileLevel(ProjectileType.Arrow));

		// The ArrowButton entry shows its title and description but no UpgradeButton at all.
		Play("click ArrowButton");
		screen = Screen();
		Assert.Contains("UpgradeTitle: Arrows", screen);
		Assert.Contains("UpgradeDescription: A volley of three arrows at once.", screen);
		Assert.DoesNotContain("UpgradeButton", screen);

		Play("click ExitButton", "wait 1");
		Assert.DoesNotContain("[BlacksmithPopupScene]", Screen());
		// After Exit the Home bar shows the gold that was spent, and the notice goes away because
		// nothing can be paid for now.
		Assert.Contains("GoldLabel: 0", Screen());
		Assert.False(Shown("BlacksmithNotificationIcon"));
	}

	[Fact]
	public void StoreShowsBundlesAndGrantsNothingUnpaid()
	{
		StartAtHome();
		Play("click StoreButton", "wait 1");
		string screen = Screen();
		Assert.Contains("GoldQuantity: 200", screen);
		Assert.Contains("PearlsQuantity: 5", screen);
		Assert.Contains("Price: $0.99", screen);
		Assert.Contains("GoldQuantity: 3000", screen);
		Assert.Contains("Price: $9.99", screen);

		// Without a paid answer from billing, a Buy click adds no gold or pearls.
		Play("click Buy1Button", "wait 1");
		Assert.Equal(0, Save.playerGold);
		Assert.Equal(0, Save.playerPearls);

		// Only billing's answer stands between Buy and the reward.
		Billing.AnswerPaidForTest(true);
		// Once billing answers paid, the second bundle adds 1200 gold, 30 pearls and 3 embers to
		// the empty save, and the Home bar shows the new gold.
		Play("click Buy2Button", "wait 2");
		Assert.Equal(new[] { 1200, 30, 3 }, new[] { Save.playerGold, Save.playerPearls, Save.playerEmbers });
		Assert.Contains("GoldLabel: 1200", Screen());
	}

	[Fact]
	public void GameCenterSignsInThenOffersAchievementsAndLeaderboards()
	{
		// The seeded first login and logged-out state leave the local user unauthenticated at
		// start, so the Game Center button has to sign in.
		StartAtHome(save =>
		{
			save.SetFirstLogin();
			save.SetAsLoggedIn(false);
		});
		Assert.False(Social.localUser.authenticated);

		// Console output is sent to a StringWriter to catch what the social calls print; the
		// finally block puts the console back for later tests.
		TextWriter console = Console.Out;
		StringWriter printed = new StringWriter();
		Console.SetOut(printed);
		try
		{
			Play("click GameCenterButton", "wait 1");
			Assert.True(Social.localUser.authenticated);
			Assert.True(Save.WasLoggedIn());
			string screen = Screen();
			Assert.Contains("[NotificationPopupScene]", screen);
			Assert.Contains("Description: See your achievements", screen);
			Assert.Contains("Label: Achievements", screen);
			Assert.Contains("Label: Leaderboards", screen);

			// Cancel prints the achievements and OK prints the leaderboards; either choice closes
			// the notification popup.
			Play("click CancelButton", "wait 1");
			Assert.Contains("Achievements:", printed.ToString());
			Assert.DoesNotContain("[NotificationPopupScene]", Screen());

			Play("click GameCenterButton", "wait 1", "click OkButton", "wait 1");
			Assert.Contains("Leaderboards:", printed.ToString());
			Assert.DoesNotContain("[NotificationPopupScene]", Screen());
		}
		finally
		{
			Console.SetOut(console);
		}
	}

	[Fact]
	public void QuitGameCancelsBackHomeOrEndsTheProgram()
	{
		StartAtHome();
		// Escape opens the same quit popup that the QuitButton opens; Cancel closes it without
		// asking the engine to quit.
		Play("key escape", "wait 1");
		Assert.Contains("[QuitGamePopup]", Screen());
		Play("click CancelButton", "wait 1");
		Assert.DoesNotContain("[QuitGamePopup]", Screen());
		Assert.False(Engine.quitRequested);

		Play("click QuitButton", "wait 1");
		Assert.Contains("Description: Leave the game?", Screen());
		// OK is sent through Program.Execute so its return value can be checked, which is false
		// here while Engine.quitRequested turns true.
		Assert.False(Program.Execute("click OkButton"));
		Assert.True(Engine.quitRequested);
	}

	[Fact]
	public void ProgressPersistsBetweenStarts()
	{
		// The Base1 upgrade costs 30 of the seeded 50 gold and leaves 20. Sound, sensitivity and
		// the Map2 choice are changed through the popups so that the game saves them by itself.
		StartAtHome(save =>
		{
			save.playerGold = 50;
			save.SetLastMonsterKilled(1);
		});
		Play("click BlacksmithButton", "wait 1", "click Base1Button", "click UpgradeButton", "click ExitButton", "wait 1");
		Play("click SettingsButton", "wait 1", "click SoundToggle", "slide SensitivitySlider 0.5", "click ExitButton", "wait 1");
		Play("click PlayButton", "wait 1", "click Map2Button", "click ExitButton", "wait 1");

		// Start runs with no seeding, so only what the game saved carries over into this start.
		Start();
		Play("wait 4");
		string screen = Screen();
		Assert.Contains("[HomeScene]", screen);
		Assert.Contains("GoldLabel: 20", screen);
		Assert.True(Shown("Trophy1"));
		Play("click SettingsButton", "wait 1");
		Assert.Contains("(SoundToggle, off)", Screen());
		Assert.Contains("(MusicToggle, on)", Screen());
		Assert.Equal(0.5f, Find<Slider>("SensitivitySlider").value, 4);
		Play("click ExitButton", "wait 1", "click BlacksmithButton", "wait 1", "click Base1Button");
		Assert.Contains("Purchased: Owned", Screen());
		Play("click ExitButton", "wait 1", "click PlayButton", "wait 1");
		Assert.Contains("StageTitle: Storm Deep", Screen());
	}

	// ---- rules the jobs rest on ----

	[Fact]
	public void CurrenciesCanBuySpendAndReceiveReward()
	{
		// CanBuy passes when every balance covers its cost, including an exact match, and fails
		// when any one cost is higher by even 1.
		Start();
		Save.playerGold = 100;
		Save.playerPearls = 5;
		Save.playerEmbers = 2;
		Assert.True(Save.CanBuy(new CostDefinition { goldCost = 100, pearlCost = 5, emberCost = 2 }));
		Assert.False(Save.CanBuy(new CostDefinition { goldCost = 101 }));
		Assert.False(Save.CanBuy(new CostDefinition { pearlCost = 6 }));
		Assert.False(Save.CanBuy(new CostDefinition { emberCost = 3 }));

		// Worked totals: gold 100 − 30 + 12000 = 12070, pearls 5 − 2 + 1 = 4, embers 2 − 1 + 4 =
		// 5.
		Save.Spend(new CostDefinition { goldCost = 30, pearlCost = 2, emberCost = 1 });
		Save.ReceiveReward(new RewardDefinition { gold = 12000, pearls = 1, embers = 4 });
		Assert.Equal(new[] { 12070, 4, 5 }, new[] { Save.playerGold, Save.playerPearls, Save.playerEmbers });
		// The gold achievement's progress is capped at 100% while the saved count goes on.
		Assert.Equal(100.0, Social.reportedProgress["seas_bounty"]);
		Assert.Equal(12000, PlayerPrefs.GetInt("achievement_progress_seas_bounty"));

		// A fresh Start must read back the same three totals from the save.
		Start();
		Assert.Equal(new[] { 12070, 4, 5 }, new[] { Save.playerGold, Save.playerPearls, Save.playerEmbers });
	}

	[Fact]
	public void KillstreaksLevelsAndAchievementSteps()
	{
		Start();
		// Two kills give a streak of 2. The ship's death resets the current streak, so the next
		// kill makes it 1 while the maximum stays 2.
		Save.OnMonsterKilled();
		Save.OnMonsterKilled();
		Save.OnShipDead();
		Save.OnMonsterKilled();
		Assert.Equal(1, Save.GetCurrentKillstreak());
		Assert.Equal(2, Save.GetMaxKillstreak());

		// The level is kept only when it is higher: 6 stays after 3, and area 0 is not touched.
		Save.SetMaxMonsterKilledLevel(6, 1);
		Save.SetMaxMonsterKilledLevel(3, 1);
		Assert.Equal(6, Save.GetMaxMonsterKilledLevel(1));
		Assert.Equal(0, Save.GetMaxMonsterKilledLevel(0));

		// A level above the table is clamped to the Spear's top level from the projectile
		// progression.
		Save.SetProjectileLevel(ProjectileType.Spear, 99);
		Assert.Equal(Save.projectileProgression.GetMaxLevel(ProjectileType.Spear), Save.GetProjectileLevel(ProjectileType.Spear));

		// Four steps report 40 percent, so each step is worth 10; with 4 + 9 = 13 steps the 130
		// percent is reported as 100.
		Singleton<SocialManager>.instance.IncrementAchievement(SocialManager.AchievementType.Seaworthy, 4);
		Assert.Equal(40.0, Social.reportedProgress["seaworthy"], 6);
		Singleton<SocialManager>.instance.IncrementAchievement(SocialManager.AchievementType.Seaworthy, 9);
		Assert.Equal(100.0, Social.reportedProgress["seaworthy"], 6);
	}

	[Fact]
	public void LocalizationFallsBackToEnglishThenToTheKey()
	{
		// French is set as the system language and is restored in finally, because the setting
		// lives on the static Application.
		SystemLanguage language = Application.systemLanguage;
		Application.systemLanguage = SystemLanguage.French;
		try
		{
			Start();
			LocalizationManager localization = Singleton<LocalizationManager>.instance;
			Assert.Equal("Play", localization.GetString("ui_home_play"));
			// The number argument is placed in the English text for the key.
			Assert.Equal("Critical! 12", localization.GetString("critical_damage", 12));
			Assert.Equal("no_such_key", localization.GetString("no_such_key"));
		}
		finally
		{
			Application.systemLanguage = language;
		}
	}

	[Fact]
	public void LocalizationReadsLinesWithLeadingWhiteSpace()
	{
		string shipped = Engine.resourcesFolder;
		// A new Guid gives each run its own temporary resources folder, and the finally block
		// deletes it and puts back the shipped folder.
		Engine.resourcesFolder = Path.Combine(Path.GetTempPath(), "hunt-test-resources-" + Guid.NewGuid().ToString("N"));
		try
		{
			Directory.CreateDirectory(Path.Combine(Engine.resourcesFolder, "Localization"));
			// The first line has two leading spaces before a tab-separated key and value. The
			// second has a leading tab before a key with no value, for which GetString must give
			// back the key itself.
			File.WriteAllText(Path.Combine(Engine.resourcesFolder, "Localization", "localization_english.txt"), "  ui_home_play\tPlay\n\tui_home_quit\n");
			// Reset restarts the engine with the same prefs file, so LocalizationManager loads its
			// text from the temporary folder.
			Engine.Reset(prefsFile);
			Assert.Equal("Play", Singleton<LocalizationManager>.instance.GetString("ui_home_play"));
			Assert.Equal("ui_home_quit", Singleton<LocalizationManager>.instance.GetString("ui_home_quit"));
		}
		finally
		{
			Directory.Delete(Engine.resourcesFolder, true);
			Engine.resourcesFolder = shipped;
		}
	}

	[Fact]
	public void MusicPlayedAgainAfterItFadedOutIsHeard()
	{
		StartAtHome();
		Play("wait 3");
		MusicController music = Find<MusicController>("Music");
		// A 0.3 s fade followed by a one-second wait leaves the volume at exactly 0. Play must
		// raise it back to mainVolume and start the source again.
		music.FadeOut(0.3f, null);
		Play("wait 1");
		Assert.Equal(0f, music.GetComponent<AudioSource>().volume);
		music.Play(MusicController.MusicType.Primary);
		Assert.Equal(music.mainVolume, music.GetComponent<AudioSource>().volume);
		Assert.True(Playing("Music"));
	}

	[Theory]
	[InlineData("2+4", 2, 4)]
	[InlineData("3+3", 3, 3)]
	[InlineData("", -1, -1)]
	[InlineData("2", -1, -1)]
	[InlineData("1+2+3", -1, -1)]
	[InlineData("a+4", -1, -1)]
	[InlineData("2+b", -1, -1)]
	[InlineData("5+2", -1, -1)]
	public void AttackPatternRangeParse(string text, int min, int max)
	{
		AttackPatternRange range = AttackPatternRange.Parse(text);
		// A negative min in the data means Parse is expected to return null. The accepted form is
		// two whole numbers joined by one plus with min no greater than max: "3+3" passes and
		// "5+2" does not.
		if (min < 0)
		{
			Assert.Null(range);
			return;
		}
		Assert.Equal(min, range.min);
		Assert.Equal(max, range.max);
	}

	[Fact]
	public void MonsterDefinitionsParseRowsAndStopAtTheFirstBadColumn()
	{
		// The first row ends in \r\n and has a space after "AttackConfigs/Regular" and before
		// "MonsterHead", and both names are read without the spaces. The second row has an "x"
		// where a number goes, and the third row repeats its level.
		string csv = "header\n"
			+ "1,0,1,2,15,10,0,0,AttackConfigs/Regular , MonsterHead,Monster,EyePositions,1\r\n"
			+ "1,1,2,3,40.5,20,x,0,AttackConfigs/Basic,MonsterHead,Monster,EyePositions,2\n"
			+ "2,1,3,3,50,30,1,1,AttackConfigs/Basic,MonsterHead,Monster,EyePositions,3";
		// Only two levels appear in the rows, so the list holds 2 entries.
		var definitions = MonsterDefinition.GetMonsterDefinitions(csv);
		Assert.Equal(2, definitions.Count);
		MonsterDefinition first = definitions[0];
		Assert.Equal("AttackConfigs/Regular", first.attackConfigName);
		Assert.Equal("MonsterHead", first.headAssetName);
		Assert.Equal(1, first.stormDamage);
		// The same level twice: the last row wins.
		Assert.Equal(2, definitions[1].tier);
		Assert.Equal(3, definitions[1].eyesQuantity);

		// Fields before the bad "x" are still filled, such as the 20 gold reward, while fields
		// after it, such as the attack config name, stay null.
		MonsterDefinition bad = MonsterDefinition.GetMonsterDefinitions("header\n1,1,2,3,40,20,x,0,A,B,C,D,2")[1];
		Assert.Equal(20, bad.reward.gold);
		Assert.Null(bad.attackConfigName);
		// A bad value in the very first column leaves the row's only entry at index 0 with no
		// reward.
		Assert.Null(MonsterDefinition.GetMonsterDefinitions("header\nx,1,2,3,40,20,0,0,A,B,C,D,2")[0].reward);
	}

	[Theory]
	[InlineData("Tutorial")]
	[InlineData("Map0")]
	[InlineData("Map1")]
	[InlineData("Map2")]
	[InlineData("Minigame")]
	public void ShippedMonsterProgressionsLoadEveryLevel(string name)
	{
		Start();
		// Each shipped table is parsed from its text asset; the index of every entry must equal
		// its level.
		var definitions = MonsterDefinition.GetMonsterDefinitions(Resources.Load<TextAsset>("MonsterProgression/" + name).text);
		for (int level = 0; level < definitions.Count; level++)
		{
			MonsterDefinition definition = definitions[level];
			Assert.Equal(level, definition.level);
			Assert.True(definition.totalHp > 0);
			Assert.NotNull(definition.reward);
			Assert.NotNull(definition.monsterControllerPrefab);
			Assert.NotNull(definition.monsterHeadPrefab);
			Assert.NotNull(definition.eyePositionConfigPrefab);
			Assert.NotNull(definition.attackConfiguration);
			// The eye position prefab needs at least as many child transforms as the monster has
			// eyes.
			Assert.True(definition.eyesQuantity <= definition.eyePositionConfigPrefab.transform.childCount);
		}
	}
}
