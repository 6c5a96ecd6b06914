/*
 * Plays whole hunts through typed commands, from the tutorial hunt to revives, blessings,
 * power-ups and the end of the game. The checks read the printed screen, the save and the ship and
 * monster objects. The constructor sends console output to a StringWriter so that Log() can check
 * ad and monster-level messages, and Dispose unhooks the ad handler and restores the console.
 * WaitFor lets game time pass in quarter-second steps until some text shows and keeps every screen
 * it passed in `seen`. StartHome, OpenShipStats, Hunt and AfterKill build on one another to reach
 * each point of a hunt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 1, 4, 5, 6, 7 and 12 (issue 8) played with the typed commands, then the rules they rest on.
/// </summary>
public class HuntJobTests : TestGame, IDisposable
{
	/// <summary>
	/// The console is captured before the constructor replaces it, so that Dispose can put it back.
	/// </summary>
	readonly TextWriter console = Console.Out;
	readonly StringWriter log = new StringWriter();

	public HuntJobTests()
	{
		Console.SetOut(log);
	}

	/// <summary>
	/// Because this class names IDisposable again, this method is the one that disposal calls in
	/// place of TestGame's, and it ends by calling base.Dispose. Removing a handler that was never
	/// added does nothing, and the handler is on the static Engine.OnFrame, so it has to be removed
	/// here or it would run in later tests.
	/// </summary>
	public new void Dispose()
	{
		Engine.OnFrame -= TakeEveryRewardedVideo;
		Console.SetOut(console);
		base.Dispose();
	}

	/// <summary>What the program printed so far.</summary>
	string Log()
	{
		return log.ToString();
	}

	/// <summary>Lets the game run until the screen shows the text; every screen seen is kept in seen.</summary>
	string WaitFor(string text, float maxSeconds = 60)
	{
		// The condition is checked before each step, so text already shown returns at once. With
		// maxSeconds 5 there can be at most 20 waits of 0.25 s before the assert fails and prints
		// the screen.
		for (float t = 0; !Screen().Contains(text); t += 0.25f)
		{
			Assert.True(t < maxSeconds, "never showed '" + text + "':\n" + Screen());
			Play("wait 0.25");
			// Only screens seen after a wait are added, and nothing here clears the list, so tests
			// clear `seen` just before the stretch they want to inspect.
			seen.Add(Screen());
		}
		return Screen();
	}

	readonly List<string> seen = new List<string>();

	/// <summary>A later start on a save seeded through the game's own PersistenceManager, at Home.</summary>
	void StartHome(int gold, bool tutorialPart2Done = true, Action seed = null)
	{
		// Like HomeJobTests.StartAtHome, this starts twice. The seed runs on the first start's
		// save before PlayerPrefs.Save, and part 2 of the tutorial can be left undone.
		Start();
		Save.SetTutorialPart1AsDone();
		if (tutorialPart2Done) Save.SetTutorialPart2AsDone();
		Save.playerGold = gold;
		if (seed != null) seed();
		PlayerPrefs.Save();
		Start();
		WaitFor("(PlayButton)", 20);
		Play("wait 1");
	}

	/// <summary>Play, the first map, then the ship stats with the given clicks and Hunt.</summary>
	void OpenShipStats()
	{
		Play("click PlayButton");
		WaitFor("[MapSelectionPopupScene]");
		// Each popup gets a second after it shows before its buttons are clicked.
		Play("wait 1", "click HuntButton");
		WaitFor("[ShipStatsPopupScene]");
		Play("wait 1");
	}

	void Hunt(params string[] shipStatsClicks)
	{
		OpenShipStats();
		Play(shipStatsClicks);
		Play("click HuntButton");
		// With no clicks given, Play gets an empty array and the hunt starts with the default ship
		// stats.
		WaitFor("[MinigameScene]", 30);
		Play("wait 2");
	}

	static ShipController Ship()
	{
		return Find<ShipController>("Ship(Clone)");
	}

	/// <summary>Waits for the rewards popup of the monster just killed and clicks one of its buttons.</summary>
	void AfterKill(string button)
	{
		WaitFor("[RewardsPopupScene]", 40);
		// The popup is given 1.5 s before its button is clicked.
		Play("wait 1.5", "click " + button);
	}

	[Fact]
	public void FirstStart_PlaysTheTutorialHunt_ThenHomeWithTheRecap()
	{
		Start();
		// On a first start with no save there is only the landing scene. The tutorial hunt follows
		// within 10 s, an interstitial ad is shown, and no QuitButton appears.
		Assert.Equal("[LandingScene]", Screen().Trim());
		WaitFor("[MinigameScene]", 10);
		Assert.Contains("Ad Configuration ready", Log());
		Assert.Contains("showing INTERSTITIAL", Log());
		Assert.DoesNotContain("(QuitButton)", Screen());

		WaitFor("Hold left or right to steer", 10);
		WaitFor("Tilt your device or hold the left and right side of the screen to sail.", 20);
		Assert.Contains("HpLabel: 30/30", Screen());
		Play("wait 1", "click ContinueButton");
		WaitFor("The crew throws at the monster by itself.", 5);
		Play("wait 1", "click ContinueButton");
		Assert.False(Save.IsTutorialPart1Done());

		// Tutorial part 1 counts as done only after the hunt has taken the ship from 30/30 to
		// 0/30.
		WaitFor("HpLabel: 0/30", 30);
		Assert.True(Save.IsTutorialPart1Done());

		string recap = WaitFor("[RecapPopupScene]", 30);
		// The tutorial hunt pays 40 gold and 1 pearl, and its recap offers no double loot.
		Assert.Equal(40, Save.playerGold);
		Assert.Equal(1, Save.playerPearls);
		Assert.Contains("[HomeScene]", recap);
		Assert.Contains("You are back home with your loot.", recap);
		Assert.DoesNotContain("(DoubleLootButton)", recap);
		// The bar shows the totals from before the hunt, then counts up to the saved ones while the recap is in.
		Assert.Contains("GoldLabel: 0\n", recap);
		seen.Clear();
		WaitFor("GoldLabel: 40", 5);
		// The pattern matches 1–9, 11–19, 21–29 and 31–39 but not 0, 10, 20, 30 or 40. A match
		// therefore shows that some screen caught the count partway up.
		Assert.Contains(seen, screen => Regex.IsMatch(screen, "GoldLabel: [1-3]?[1-9]\n"));
		Play("wait 2", "click ContinueButton", "wait 2");
		Assert.DoesNotContain("[RecapPopupScene]", Screen());
		Assert.Contains("(PlayButton)", Screen());
		Assert.Contains("GoldLabel: 40", Screen());
	}

	[Fact]
	public void ShipStats_ExtraHpAndBlessing_ThenHuntBoardsTheCrewAndOpensTheHunt()
	{
		// There are 30 gold and part 2 of the tutorial is still to do. One extra HP costs 20, and
		// the label reads 60 after a second, which is more than 30 and disables Hunt.
		StartHome(30, tutorialPart2Done: false);
		OpenShipStats();

		Play("click PlusButton");
		Assert.Contains("HpLabel: +1 HP", Screen());
		Assert.Contains("CostLabel: 20", Screen());
		Assert.Contains("(HuntButton)", Screen());
		Play("click PlusButton");
		Assert.Contains("CostLabel: 60", Screen());
		Assert.Contains("(HuntButton, disabled)", Screen());
		Play("click MinusButton");
		Assert.Contains("(HuntButton)", Screen());

		Play("click StormButton");
		Assert.Contains("BlessingName: Storm", Screen());
		Play("click CriticalHitButton");
		Assert.Contains("BlessingName: Critical Hit", Screen());
		// Clicking the blessing that is already chosen clears it, and the prompt to pick one comes
		// back.
		Play("click CriticalHitButton");
		Assert.DoesNotContain("BlessingName", Screen());
		Assert.Contains("Pick a blessing to help you in this hunt.", Screen());
		Play("click StormButton", "click HuntButton");

		WaitFor("[TutorialSlide3Popup]", 20);
		// The extra HP takes 20 of the 30 gold. While tutorial part 2 runs, no rewarded ad has
		// been shown yet.
		Assert.Equal(10, Save.playerGold);
		Assert.True(Save.WasBlessingUsed(BlessingType.Storm));
		// five vikings boarded, then the departure clip's SpawnCrew fills the last place
		Assert.Equal(6, CrewOnBoard());
		Assert.DoesNotContain("showing REWARD_AD", Log());
		Play("wait 1", "click ContinueButton");
		Assert.True(Save.IsTutorialPart2Done());

		WaitFor("[MinigameScene]", 20);
		// The rewarded ad for the Storm blessing is shown only after the tutorial slide is closed.
		// The one bought HP gives the ship 4 max and current HP.
		Assert.Contains("showing REWARD_AD", Log());
		Assert.Equal(4, Ship().maxHp);
		Assert.Equal(4, Ship().currentHp);
		Play("wait 6");
		Assert.NotNull(Find<StormBlessingController>("StormBlessing"));
	}

	[Fact]
	public void Hunt_SteersFiresKillsAndGoesOn_ThenBackToTownSavesTheLoot()
	{
		StartHome(0);
		Hunt();
		// Holding left for a second must move the ship more than 0.3 to the left, and holding
		// right for two seconds more than 0.3 to the right.
		float x = Ship().position.x;
		Play("hold left 1");
		Assert.True(Ship().position.x < x - 0.3f);
		x = Ship().position.x;
		Play("hold right 2");
		Assert.True(Ship().position.x > x + 0.3f);

		// The first throw shows a damage flyup of 10 before the rewards popup opens.
		WaitFor("QuantityLabel: 10", 10);
		WaitFor("[RewardsPopupScene]", 30);
		Play("wait 1.5");
		string rewards = Screen();
		Assert.Contains("HpLabel: 0/30", rewards);
		Assert.Contains("Quantity: +15", rewards);
		Assert.Contains("Next monster: level 2", rewards);
		Assert.Contains("Harder monster: level 6", rewards);
		// Gold is still 0 while the rewards popup shows 15, because the loot is only saved when
		// the hunt ends.
		Assert.Equal(0, Save.playerGold);
		Play("click KeepHuntingButton");
		WaitFor("LevelLabel: 2", 10);
		Assert.Contains("HpLabel: 45/45", Screen());

		AfterKill("BackToTownButton");
		string recap = WaitFor("[RecapPopupScene]", 20);
		Assert.Contains("You are back home with your loot.", recap);
		// Back to town saves the 15 + 20 = 35 gold from the two kills and records level 2 as the
		// highest killed in area 0.
		Assert.Equal(35, Save.playerGold);
		Assert.Equal(2, Save.GetMaxMonsterKilledLevel(0));
	}

	[Fact]
	public void ShipDestroyed_RevivePopup_ReturnHomeKeepsThreeQuartersOfTheLoot()
	{
		StartHome(0);
		Hunt();
		AfterKill("HarderMonsterButton");
		WaitFor("LevelLabel: 6", 10);
		Assert.Contains("Using monster level: 6", Log());
		// The HP is taken before the level 6 monster's hit text shows, to prove that the hit
		// lowered it.
		int hp = Ship().currentHp;
		WaitFor("ShipHitText", 30);
		Assert.True(Ship().currentHp < hp);

		WaitFor("[RevivePopupScene]", 60);
		Assert.True(Ship().isDead);
		Play("wait 1.5", "click GoHomeButton");
		string recap = WaitFor("[RecapPopupScene]", 30);
		// After death, going home keeps 12 of the 15 gold of loot, and the recap's multiplier
		// counts from x15 down to x12.
		Assert.Equal(12, Save.playerGold);
		Assert.Contains("Your ship was lost, but you kept part of the loot.", recap);
		Assert.Contains("Value: x15", recap);
		WaitFor("Value: x12", 5);
	}

	/// <summary>As on a device with no ad to show: every rewarded video that loads is used up before the game sees it.</summary>
	static void TakeEveryRewardedVideo()
	{
		// Runs every frame while it is hooked: whenever a rewarded video tagged "rewarded" is
		// ready it is shown at once, so the game never finds one ready.
		if (Tapdaq.AdManager.IsRewardedVideoReadyWithTag("rewarded")) Tapdaq.AdManager.ShowRewardVideo("rewarded");
	}

	[Fact]
	public void Blessing_WithoutAnAudioManagerOrAnAd_StillStartsTheHunt()
	{
		StartHome(0);
		OpenShipStats();
		// The popup's audio manager is set to null so the Storm click and the hunt start have to
		// cope without it.
		Find<ShipStatsPopupController>("ShipStatsPopup").dm.audioManager = null;
		Play("click StormButton");
		Assert.Contains("BlessingName: Storm", Screen());
		Engine.OnFrame += TakeEveryRewardedVideo;
		Play("click HuntButton");
		WaitFor("[MinigameScene]", 30);
	}

	/// <summary>Without an ad to show, the rewarded video the revive asks for is given up and Home opens.</summary>
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void Revive_GoesOnWithOneHp_OnlyOnce_AndTheRewardedVideoPlaysBeforeHome(bool adToShow)
	{
		StartHome(0);
		Hunt();
		AfterKill("HarderMonsterButton");
		WaitFor("[RevivePopupScene]", 60);
		// With adToShow false the handler uses up every video before the revive asks for one.
		if (!adToShow) Engine.OnFrame += TakeEveryRewardedVideo;
		Play("wait 1.5", "click ReviveButton");
		WaitFor("[MinigameScene]", 5);
		Play("wait 2");
		Assert.DoesNotContain("[RevivePopupScene]", Screen());
		Assert.False(Ship().isDead);
		// Revive brings the ship back with exactly 1 HP.
		Assert.Equal(1, Ship().currentHp);

		seen.Clear();
		WaitFor("[HomeScene]", 90);
		// The next death goes straight home with no second revive popup, and the saved gold is the
		// same 12 as without a revive.
		Assert.DoesNotContain(seen, screen => screen.Contains("[RevivePopupScene]"));
		Assert.Contains("showing REWARD_AD", Log());
		WaitFor("[RecapPopupScene]", 10);
		Assert.Equal(12, Save.playerGold);
	}

	[Fact]
	public void QuitHunt_CancelResumes_QuitCountsAsALossWithoutRevive()
	{
		StartHome(0);
		Hunt();
		AfterKill("KeepHuntingButton");
		WaitFor("LevelLabel: 2", 10);
		Play("wait 2", "key escape");
		WaitFor("[QuitMinigamePopup]", 5);
		Play("wait 1.5");
		// The quit popup pauses the hunt with timeScale 0, and Cancel restores 1.
		Assert.Equal(0f, Time.timeScale);
		Play("click CancelButton", "wait 1");
		Assert.DoesNotContain("[QuitMinigamePopup]", Screen());
		Assert.Equal(1f, Time.timeScale);

		Play("click QuitButton");
		WaitFor("[QuitMinigamePopup]", 5);
		Play("wait 1.5", "click OkButton");
		seen.Clear();
		string recap = WaitFor("[RecapPopupScene]", 30);
		Assert.DoesNotContain(seen, screen => screen.Contains("[RevivePopupScene]"));
		Assert.Contains("Your ship was lost, but you kept part of the loot.", recap);
		// OK ends the hunt as a loss: there is no revive popup, 12 gold is kept and the killstreak
		// goes back to 0.
		Assert.Equal(12, Save.playerGold);
		Assert.Equal(0, Save.GetCurrentKillstreak());
	}

	[Fact]
	public void Recap_DoubleLootOnce_EndGamePopupOnceAfterAllThreeAreas()
	{
		// The last monsters of all three areas are seeded as killed, so the first return home
		// opens the end game popup and marks the game beaten.
		StartHome(0, seed: () => { Save.SetLastMonsterKilled(0); Save.SetLastMonsterKilled(1); Save.SetLastMonsterKilled(2); });
		Hunt();
		AfterKill("BackToTownButton");
		WaitFor("[RecapPopupScene]", 20);
		Play("wait 2", "click ContinueButton");
		WaitFor("[EndGamePopupScene]", 10);
		Assert.True(Save.WasGameBeat());
		Play("wait 2", "click ContinueButton", "wait 2");
		Assert.DoesNotContain("[EndGamePopupScene]", Screen());
		// The first hunt's 15 gold is saved without doubling.
		Assert.Equal(15, Save.playerGold);

		Play("wait 2");
		Hunt();
		AfterKill("BackToTownButton");
		WaitFor("(DoubleLootButton)", 20);
		Play("wait 2", "click DoubleLootButton");
		seen.Clear();
		Play("wait 1");
		// Doubling turns the loot of 15 into x30, so the save holds 15 + 30 = 45.
		WaitFor("Value: x30", 5);
		Assert.Contains("showing REWARD_AD", Log());
		Assert.Equal(45, Save.playerGold);
		Play("wait 5");
		Assert.DoesNotContain("[RecapPopupScene]", Screen());
		// The recap closes by itself after doubling, and the end game popup does not open a second
		// time.
		Assert.DoesNotContain(seen, screen => screen.Contains("[EndGamePopupScene]"));
		Assert.Equal(45, Save.playerGold);
	}

	[Fact]
	public void PowerUp_ChangesTheProjectileForAWhile()
	{
		// 140 gold pays for the three PlusButton clicks of extra HP.
		StartHome(140);
		Hunt("click PlusButton", "click PlusButton", "click PlusButton");
		AfterKill("HarderMonsterButton");
		WaitFor("LevelLabel: 6", 10);
		GameObject pickup = null;
		// Looks for the pickup for up to 60 quarter-second waits, or 15 s.
		for (int i = 0; i < 60 && (pickup = Engine.Find("Pickup")) == null; i++) Play("wait 0.25");
		Assert.NotNull(pickup);
		Assert.Equal(ProjectileType.Base, Ship().currentProjectilePrefab.projectileType);
		// Steers toward the pickup in 0.1 s holds until it is inactive, at most 60 times.
		for (int i = 0; i < 60 && pickup.activeSelf; i++) Play(Ship().position.x > pickup.transform.position.x ? "hold left 0.1" : "hold right 0.1");
		Assert.NotEqual(ProjectileType.Base, Ship().currentProjectilePrefab.projectileType);
		// Nine seconds later the power-up has run out and the base projectile is back.
		Play("wait 9");
		Assert.Equal(ProjectileType.Base, Ship().currentProjectilePrefab.projectileType);
	}

	[Fact]
	public void HarderMonsterPastTheTable_IsTheTopMonster_WhoseKillClearsTheArea()
	{
		// With the axe at level 3 and three extra HP, two harder jumps go from level 1 to 6 and
		// then to 10.
		StartHome(140, seed: () => Save.SetProjectileLevel(ProjectileType.Base, 3));
		Hunt("click PlusButton", "click PlusButton", "click PlusButton");
		AfterKill("HarderMonsterButton");
		AfterKill("HarderMonsterButton");
		WaitFor("LevelLabel: 10", 10);
		Assert.Contains("Using monster level: 10", Log());
		// Area 0 is not cleared while the level 10 monster lives.
		Assert.False(Save.HasKilledLastMonster(0));
		seen.Clear();
		WaitFor("[RecapPopupScene]", 90);
		// Killing that monster clears area 0 and goes straight to the recap, with no rewards popup
		// in between.
		Assert.DoesNotContain(seen, screen => screen.Contains("[RewardsPopupScene]"));
		Assert.True(Save.HasKilledLastMonster(0));
		Assert.Equal(10, Save.GetMaxMonsterKilledLevel(0));
		Assert.Equal(115, Save.playerGold);
		Assert.Equal(3, Save.playerPearls);
	}

	[Fact]
	public void TapBlockerUnderTheRewardsPopup_RefusesTheHuntsButtonsUntilTheNextRound()
	{
		StartHome(0);
		Hunt();
		WaitFor("[RewardsPopupScene]", 40);
		Play("wait 1.5");
		int hp = Ship().currentHp;
		// While the rewards popup is up, the QuitButton is disabled, so clicking it and then OK
		// opens no quit popup.
		Assert.Contains("(QuitButton, disabled)", Screen());
		Play("click QuitButton", "wait 1.5", "click OkButton");
		Assert.DoesNotContain("[QuitMinigamePopup]", Screen());

		Play("click KeepHuntingButton");
		WaitFor("LevelLabel: 2", 10);
		// The ship's HP carries over into the next round unchanged.
		Assert.Equal(hp, Ship().currentHp);
		Play("wait 2", "click QuitButton");
		WaitFor("[QuitMinigamePopup]", 5);
	}

	/// <summary>A critical hit needs more throws than the first monster takes, so that case fights the harder one.</summary>
	[Theory]
	[InlineData(3, "", false, "QuantityLabel: 24")]
	[InlineData(0, "CriticalHitButton", true, "QuantityLabel: Critical! 20")]
	[InlineData(0, "StormButton", false, "QuantityLabel: 3")]
	public void EyeHits_DamageByBlacksmithLevel_CriticalAndStormFlyups(int baseLevel, string blessing, bool harder, string flyup)
	{
		StartHome(0, seed: () => Save.SetProjectileLevel(ProjectileType.Base, baseLevel));
		// An empty blessing becomes an empty click list.
		Hunt(blessing.Length > 0 ? new[] { "click " + blessing } : new string[0]);
		// The critical case fights the level 6 monster. "Critical! 20" is twice the level 0 hit of
		// 10 seen in the steering test, while axe level 3 shows 24.
		if (harder) AfterKill("HarderMonsterButton");
		WaitFor(flyup, 20);
	}

	[Theory]
	[InlineData("SlowMonsterButton", true)]
	[InlineData("", false)]
	public void SlowMonsterBlessing_HalvesTheMonsterSpeed(string blessing, bool slow)
	{
		StartHome(0);
		Hunt(blessing.Length > 0 ? new[] { "click " + blessing } : new string[0]);
		// The CloudBlessing object exists only when the slow blessing was picked.
		Assert.Equal(slow, Find<CloudBlessingController>("CloudBlessing") != null);
		AfterKill("HarderMonsterButton");
		WaitFor("LevelLabel: 6", 10);
		Play("wait 5");
		MonsterController monster = Find<MonsterController>("Monster(Clone)");
		float maxSpeed = 0, last = monster.headPosition.x;
		for (int i = 0; i < 8 && !monster.isDead && !Ship().isDead; i++)
		{
			// The pointer is held at the left (x 100) and then at the right (x 1000) for 15 frames
			// each, up to 8 times, stopping once either side dies.
			Engine.SetPointer(true, new Vector2(i % 2 == 0 ? 100 : 1000, 500));
			for (int f = 0; f < 15; f++)
			{
				Engine.Frame();
				// Speed is the head's movement in one frame divided by the frame time, and the
				// fastest value is kept.
				maxSpeed = Math.Max(maxSpeed, Math.Abs(monster.headPosition.x - last) / Engine.FrameTime);
				last = monster.headPosition.x;
			}
		}
		// the monster prefab's top speed is 1.2; the blessing's factor is 0.5
		Assert.True(maxSpeed > 0.1f);
		// 0.1 shows that the monster moved. 1.2 × 0.5 = 0.6 is the slowed top speed, with 0.01 of
		// tolerance.
		Assert.Equal(slow, maxSpeed <= 0.6f + 0.01f);
	}

	/// <summary>The monster closes as much of the gap to its target in one 30 fps frame as in two 60 fps frames.</summary>
	[Fact]
	public void MonsterSmoothing_DoesNotDependOnTheFrameRate()
	{
		StartHome(0);
		Hunt();
		MonsterController monster = Find<MonsterController>("Monster(Clone)");
		MonsterMovementBehavior movement = monster.GetComponent<MonsterMovementBehavior>();
		float[] reached = new float[2];
		for (int frames = 1; frames <= 2; frames++)
		{
			// Each pass puts the head back at x 0 with a target x of 1, so both passes start from
			// the same gap.
			movement.SetPosition(new Vector3(0f, monster.headPosition.y, monster.headPosition.z));
			movement.SetTargetX(1f);
			// The first pass runs one 1/30 s step and the second runs two 1/60 s steps, so both
			// cover the same time.
			Time.deltaTime = 1f / 30f / frames;
			for (int f = 0; f < frames; f++) movement.UpdatePosition(1000f, 1000000f);
			reached[frames - 1] = monster.headPosition.x;
		}
		// The single 30 fps step reaches 0.19 to three decimal places, and the two 60 fps steps
		// must reach the same point.
		Assert.Equal(0.19f, reached[0], 3);
		Assert.Equal(reached[0], reached[1], 3);
	}

	/// <summary>Map 1 opens on a monster that escapes the ship's range, map 2 on one that mirrors the ship.</summary>
	[Theory]
	[InlineData("Map1Button", "EscapeMonster(Clone)")]
	[InlineData("Map2Button", "MirrorMonster(Clone)")]
	public void EscapeAndMirrorMonsters_KeepAwayFromOrMirrorTheShip(string map, string monsterName)
	{
		// Level 5 kills in areas 0 and 1 unlock maps 1 and 2.
		StartHome(0, seed: () => { Save.SetMaxMonsterKilledLevel(5, 0); Save.SetMaxMonsterKilledLevel(5, 1); });
		Play("click PlayButton", "wait 1", "click " + map, "click HuntButton", "wait 1", "click HuntButton");
		WaitFor("[MinigameScene]", 30);
		Play("wait 4", "hold left 0.5", "wait 2");
		float ship = Ship().position.x, monster = Find<MonsterController>(monsterName).headPosition.x;
		Assert.True(ship < -0.5f);
		// The escape monster stays beyond the ship's range. The mirror monster's x is about the
		// negative of the ship's, so their sum stays under 0.1.
		if (monsterName.StartsWith("Escape")) Assert.True(Math.Abs(monster - ship) > Ship().range);
		else Assert.True(Math.Abs(monster + ship) < 0.1f);
	}

	/// <summary>Crew members standing on the Home ship.</summary>
	static int CrewOnBoard()
	{
		// Counts active crew clones across every loaded scene.
		return Engine.LoadedScenes.SelectMany(Engine.SceneObjects).Count(o => o.activeInHierarchy && o.name == "Crew(Clone)");
	}
}
