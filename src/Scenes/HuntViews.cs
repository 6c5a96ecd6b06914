/*
 * Builds the hunt scene in code and registers it with Engine under "MinigameScene", together with
 * the hunt's prefabs. BuildMinigame creates objects in dependency order: the camera, then a
 * LogicReferences root with its managers, then the MinigameController, then a SceneReferences root
 * with the world managers, and last a 1080×1920 canvas of UI. Each controller's fields are set by
 * direct assignment right after its component is added: its camera, canvas, prefabs loaded through
 * Engine or Resources, and child nodes. Rect places UI boxes, and BuildHpBar lays out one shield
 * group for every hit-point total a ship can reach.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Code-built MinigameScene (the hunt) and the hunt's prefabs (HuntPrefabs.cs), in place of the
/// editor's scene and prefab files.
/// </summary>
public static partial class HuntViews
{
	/// <summary>
	/// Hands BuildMinigame to Engine without calling it, so nothing is built here; the prefab
	/// builders are registered right after.
	/// </summary>
	public static void Register()
	{
		Engine.RegisterScene("MinigameScene", BuildMinigame);
		RegisterPrefabs();
	}

	/// <summary>
	/// Reuses the component's RectTransform when it has one and adds one otherwise, then sets
	/// anchored position and size. With the defaults, Rect(icon, -440, -860) gives a 100×100 box
	/// offset (-440, -860) from its anchors.
	/// </summary>
	static RectTransform Rect(Component component, float x, float y, float width = 100, float height = 100)
	{
		RectTransform rect = component.GetComponent<RectTransform>();
		if (rect == null) rect = component.gameObject.AddComponent<RectTransform>();
		rect.anchoredPosition = new Vector2(x, y);
		rect.sizeDelta = new Vector2(width, height);
		return rect;
	}

	static void BuildMinigame()
	{
		// The camera is made first because the controller, the screen shake and the tutorial
		// bubbles all take it. At z = -10 it sits in front of the ship's spawn depth of -1.
		Camera camera = Add<Camera>("MainCamera", null);
		camera.transform.position = new Vector3(0, 0, -10);

		// Logic
		LogicReferences logic = Add<LogicReferences>("LogicReferences", null);
		// Every manager below is both parented under the LogicReferences object and stored in one
		// of its fields.
		Transform lt = logic.transform;
		logic.objectPoolManager = Add<ObjectPoolManager>("ObjectPoolManager", lt);
		logic.timeManager = Add<TimeManager>("TimeManager", lt);
		logic.tintManager = Add<TintManager>("TintManager", lt);
		logic.audioManager = ViewKit.Audio(lt);
		logic.musicController = ViewKit.Music("MusicController", lt, "hunt_music_");
		logic.rotationController = Add<RotationController>("RotationController", lt);

		MinigameController minigame = Add<MinigameController>("MinigameController", lt);
		logic.minigameController = minigame;
		minigame.mainCamera = camera;
		minigame.logicReferences = logic;
		minigame.oceanWidth = 5f;
		// ShipY is also the height given below to the pickup, the debris line, the revive particle
		// and the ship bubbles, so all of them sit on the ship's row.
		minigame.shipSpawnPointY = ShipY;
		minigame.shipSpawnPointZ = -1f;
		minigame.blessingsConfig = Resources.Load<BlessingsConfig>("BlessingsConfig");
		// Used when the scene is loaded with no model handed over.
		MinigameConfiguration configuration = minigame.gameObject.AddComponent<MinigameConfiguration>();
		configuration.monsterLevel = 0;
		configuration.monsterProgression = Resources.Load<TextAsset>("MonsterProgression/Minigame");
		configuration.shipPrefab = Engine.Prefab<ShipController>("Ship");
		configuration.sceneryPrefab = Engine.Prefab<SceneryController>("Scenery/Map0");
		configuration.shipHp = 3;
		configuration.blessingType = BlessingType.None;

		// Scene objects; ship, scenery and monster are added under SceneReferences by the controller.
		SceneReferences scene = Add<SceneReferences>("SceneReferences", null);
		Transform st = scene.transform;
		minigame.sceneReferences = scene;
		// Screen shake is added to the camera's own GameObject rather than to a new node.
		scene.screenShakeController = camera.gameObject.AddComponent<ScreenShakeController>();
		scene.projectileManager = Add<ProjectileManager>("ProjectileManager", st);
		scene.projectileManager.projectilePrefabs = new List<ProjectileController>();
		// One prefab per ProjectileType, in the enum's value order, loaded from a path built from
		// the value's name; ProjectileType.Arrow, for example, loads Hunt/Projectile/Arrow.
		foreach (ProjectileType type in Enum.GetValues(typeof(ProjectileType)))
			scene.projectileManager.projectilePrefabs.Add(Engine.Prefab<ProjectileController>("Hunt/Projectile/" + type));
		scene.projectileSwapManager = Add<ProjectileSwapManager>("ProjectileSwapManager", st);
		scene.projectileSwapManager.pickup = Node("Pickup", scene.projectileSwapManager.transform, 0f, ShipY).transform;
		scene.tentacleProjectileManager = Add<TentacleProjectileManager>("TentacleProjectileManager", st);
		scene.tentacleProjectileManager.regularProjectilePrefabs = new List<TentacleProjectileController> { Engine.Prefab<TentacleProjectileController>("Hunt/TentacleProjectile") };
		scene.tentacleProjectileManager.tintProjectilePrefab = Engine.Prefab<TentacleProjectileController>("Hunt/TintProjectile");
		scene.debrisManager = Add<DebrisManager>("DebrisManager", st);
		// The debris list holds a single entry, for level 1 only.
		DebrisManager.DebrisReference debris = new DebrisManager.DebrisReference();
		debris.level = DebrisManager.DebrisLevel.Lvl_1;
		debris.prefab = Engine.Prefab<DebrisController>("Hunt/Debris");
		scene.debrisManager.debrisPrefabsReference = new List<DebrisManager.DebrisReference> { debris };
		scene.debrisManager.debrisPositionY = ShipY;
		scene.fishEnemyManager = Add<FishEnemyManager>("FishEnemyManager", st);
		scene.fishEnemyManager.fishEnemyPrefab = Engine.Prefab<FishEnemyController>("Hunt/Fish");
		scene.vfxManager = Add<VfxManager>("VfxManager", st);
		scene.vfxManager.shipHitVfxPrefab = Engine.Prefab<VfxController>("Hunt/Vfx/ShipHit");
		scene.vfxManager.tintBallExplosionPrefab = Engine.Prefab<VfxController>("Hunt/Vfx/TintBallExplosion");

		// Blessings in the world: the storm's lightning strikes an eye on its attack clip's event.
		StormBlessingController storm = Add<StormBlessingController>("StormBlessing", st);
		storm.lightningTransform = Node("Lightning", storm.transform, 0f, 1f).transform;
		ViewKit.Animator(storm.gameObject, ViewKit.Clip("idle", 1f), ViewKit.Clip("attack", 1f, 0.6f, "OnExecute"));
		scene.stormBlessing = storm;
		scene.cloudBlessingController = Add<CloudBlessingController>("CloudBlessing", st, 0f, 2.2f);
		scene.reviveParticle = Node("ReviveParticle", st, 0f, ShipY).transform;
		scene.leftShipTextBubble = ShipTextBubble("LeftShipTextBubble", st);
		scene.rightShipTextBubble = ShipTextBubble("RightShipTextBubble", st);

		// UI
		Canvas canvas = Add<Canvas>("Canvas", null);
		// The canvas is made before the flyup manager because that manager is handed it. Rect
		// reuses the RectTransform a Canvas brings and sizes it 1080×1920, the frame that every UI
		// offset below is measured in.
		RectTransform ct = Rect(canvas, 0, 0, 1080, 1920);

		// The flyup manager is parented with the world managers under SceneReferences but holds
		// the UI canvas.
		DamageFlyupManager flyups = Add<DamageFlyupManager>("DamageFlyupManager", st);
		flyups.flyupPrefab = Engine.Prefab<DamageFlyupController>("Hunt/DamageFlyup");
		flyups.canvas = canvas;
		scene.damageFlyupManager = flyups;

		MonsterHealthBar healthBar = ViewKit.Image("MonsterHealthBar", ct).gameObject.AddComponent<MonsterHealthBar>();
		Rect(healthBar, 0, 820, 800, 60);
		healthBar.bar = ViewKit.Image("Bar", healthBar.transform);
		healthBar.levelLabel = ViewKit.Text("LevelLabel", healthBar.transform);
		healthBar.hpLabel = ViewKit.Text("HpLabel", healthBar.transform);
		scene.monsterHealthBar = healthBar;

		logic.hpBarController = BuildHpBar(ct);

		ProjectileIconController projectileIcon = ViewKit.Image("ProjectileIcon", ct).gameObject.AddComponent<ProjectileIconController>();
		Rect(projectileIcon, -440, -860);
		projectileIcon.icons = new List<ProjectileIconController.ProjectileIconPair>();
		// Every ProjectileType gets an icon named after its value, such as ArrowIcon, so each type
		// in the projectile list has a matching icon.
		foreach (ProjectileType type in Enum.GetValues(typeof(ProjectileType)))
		{
			ProjectileIconController.ProjectileIconPair pair = new ProjectileIconController.ProjectileIconPair();
			pair.projectileType = type;
			pair.icon = ViewKit.Image(type + "Icon", projectileIcon.transform);
			projectileIcon.icons.Add(pair);
		}
		// The veil container is added after all the icons, so as a later sibling the Veil image
		// inside it draws over them.
		projectileIcon.veilContainer = Node("VeilContainer", projectileIcon.transform).transform;
		ViewKit.Image("Veil", projectileIcon.veilContainer);
		scene.projectileIconController = projectileIcon;

		BlessingIconController blessingIcon = ViewKit.Image("BlessingIcon", ct).gameObject.AddComponent<BlessingIconController>();
		Rect(blessingIcon, 440, -860);
		blessingIcon.icons = new List<BlessingIconController.BlessingIconPair>();
		foreach (BlessingType type in Enum.GetValues(typeof(BlessingType)))
		{
			// None gets no icon, so this list is one entry shorter than the enum.
			if (type == BlessingType.None) continue;
			BlessingIconController.BlessingIconPair pair = new BlessingIconController.BlessingIconPair();
			pair.blessingType = type;
			pair.icon = ViewKit.Image(type + "Icon", blessingIcon.transform);
			blessingIcon.icons.Add(pair);
		}
		scene.blessingIcon = blessingIcon;

		// Steering: a pointer held on a half of the screen; these show it.
		logic.rotationController.leftButton = DirectionButton("LeftButton", ct, -400);
		// The two steering indicators mirror each other at x = ±400 on the row y = -700.
		logic.rotationController.rightButton = DirectionButton("RightButton", ct, 400);

		minigame.quitButton = ViewKit.Button("QuitButton", ct, minigame.OnExitButton);
		Rect(minigame.quitButton, -440, 860);
		minigame.settingsButton = ViewKit.Button("SettingsButton", ct, minigame.OnSettingsButton);
		Rect(minigame.settingsButton, 440, 860);

		ShipUiTExtBubbleController tutorialBubbles = ViewKit.Image("TutorialTextBubbles", ct).gameObject.AddComponent<ShipUiTExtBubbleController>();
		tutorialBubbles.worldCamera = camera;
		tutorialBubbles.canvasRectTransform = ct;
		tutorialBubbles.appearDuration = 3f;
		ViewKit.Label("TutorialBubbleText", tutorialBubbles.transform, "ui_minigame_steer");
		// Starts inactive, like the ship text bubbles.
		tutorialBubbles.gameObject.SetActive(false);
		scene.tutorialTextBubbles = tutorialBubbles;

		// The tap blocker and the fade screen are added last, so as the last siblings they draw
		// above the rest of the UI, the fade screen above the blocker. The fade screen is sized to
		// cover the whole 1080×1920 canvas.
		minigame.tapBlocker = ViewKit.FullScreen("TapBlocker", ct).gameObject;
		minigame.fadeScreenImage = ViewKit.Image("FadeScreen", ct);
		Rect(minigame.fadeScreenImage, 0, 0, 1080, 1920);

		// Serves the buttons here and any popup opened over the hunt.
		ViewKit.EventSystem();
	}



	/// <summary>A world-space bubble that follows the ship for a moment when it is hit.</summary>
	static ShipTextBubbleController ShipTextBubble(string name, Transform parent)
	{
		// The bubble starts at the ship's height. Its localized hit text sits on a child Canvas
		// raised 0.9 above that point, and the bubble starts inactive.
		ShipTextBubbleController bubble = Add<ShipTextBubbleController>(name, parent, 0f, ShipY);
		ViewKit.Label("ShipHitText", Add<Canvas>("Canvas", bubble.transform, 0f, 0.9f).transform, "ui_minigame_ship_hit");
		bubble.gameObject.SetActive(false);
		return bubble;
	}

	/// <summary>
	/// Returns a 200×200 indicator at (x, -700). It rests at alpha 0.4, and pressedAlpha is set to
	/// 1.
	/// </summary>
	static ShipDirectionButton DirectionButton(string name, Transform canvas, float x)
	{
		Image image = ViewKit.Image(name, canvas);
		Rect(image, x, -700, 200, 200);
		image.color = new Color(1, 1, 1, 0.4f);
		ShipDirectionButton button = image.gameObject.AddComponent<ShipDirectionButton>();
		button.image = image;
		button.pressedAlpha = 1f;
		return button;
	}

	/// <summary>
	/// One shield group for each hit-point count a hunt can have (1 up to the base hit points plus
	/// every buyable one), each with one shield per hit point.
	/// </summary>
	static HpBarController BuildHpBar(Transform canvas)
	{
		HpBarController hpBar = ViewKit.Image("HpBar", canvas).gameObject.AddComponent<HpBarController>();
		Rect(hpBar, 0, -860, 600, 80);
		ShipHpProgression progression = Resources.Load<ShipHpProgression>("ShipHpProgression");
		// The count is the base hit points plus one for each entry in the gold-cost list. With
		// baseHp 3 and two costs, maxHp is 5, giving groups Shields1 to Shields5 with 1 to 5
		// shields each, 15 in all.
		int maxHp = progression.baseHp + progression.additionalHpGoldCost.Count;
		hpBar.groups = new List<ShieldGroupController>();
		for (int hp = 1; hp <= maxHp; hp++)
		{
			ShieldGroupController group = Add<ShieldGroupController>("Shields" + hp, hpBar.transform);
			for (int i = 0; i < hp; i++)
			{
				Image shield = ViewKit.Image("Shield" + i, group.transform);
				// Centres each group on x = 0 with a 90 spacing. For hp = 3, i = 0, 1, 2 gives x =
				// -90, 0, 90; for hp = 1 the single shield sits at 0.
				Rect(shield, (i - (hp - 1) * 0.5f) * 90, 0, 80, 80);
				// Each shield gets an idle clip and a shieldLost clip, and a ShieldUIController
				// beside them.
				ViewKit.Animator(shield.gameObject, ViewKit.Clip("idle", 1f), ViewKit.Clip("shieldLost", 0.4f));
				shield.gameObject.AddComponent<ShieldUIController>();
			}
			hpBar.groups.Add(group);
		}
		return hpBar;
	}
}
