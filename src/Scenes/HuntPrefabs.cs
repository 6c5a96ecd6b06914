/*
 * RegisterPrefabs sets the layer collision rules, then registers each hunt builder under a path
 * name. Builders find each other by name through Engine.Prefab: the ship uses "Crew", the monster
 * "Hunt/Eye" and "Hunt/Tentacle", and the tentacle "Hunt/TentacleProjectile". Small helpers wrap
 * ViewKit and add colliders, Spine skeletons with timed events, meshes with their own materials,
 * and particle children. Every root is built at the origin with null parent, so child offsets are
 * relative to it.
 */
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Code-built prefabs of the hunt, in place of the editor's prefab files. World layout (x, y):
/// the ocean spans oceanWidth 5 around x 0, the ship sails at y ShipY, the monster's head sits at
/// y 0 with its eyes about 2 above the ship, so the ship's arcs come down through them; a tentacle
/// strikes in the foreground container at the ship's height and idles in the background one.
/// </summary>
public static partial class HuntViews
{
	/// <summary>
	/// Used by the wave layers, the foreground tentacle container and the fish, so they all line up
	/// with the ship's height.
	/// </summary>
	public const float ShipY = -1.5f;
	/// <summary>
	/// The background tentacles idle 0.2 higher, at -1.3.
	/// </summary>
	const float TentacleBgY = ShipY + 0.2f;

	/// <summary>
	/// The project's layer collision matrix: the monster's thrown projectiles and fish only touch
	/// the ship's hurtbox, not eyes, tentacles or each other.
	/// </summary>
	static void SetCollisionLayers()
	{
		// Both names must exist as project layers; NameToLayer returns -1 for an unknown name.
		int monster = LayerMask.NameToLayer(MonsterLayer), enemy = LayerMask.NameToLayer(EnemyLayer);
		Physics2D.IgnoreLayerCollision(monster, monster);
		// Eyes and tentacle hitboxes are on the Monster layer, and thrown projectiles and fish are
		// on Enemy. The ship's hurtbox stays on Default, so it still collides with both.
		Physics2D.IgnoreLayerCollision(monster, enemy);
		Physics2D.IgnoreLayerCollision(enemy, enemy);
	}

	const string MonsterLayer = "Monster", EnemyLayer = "Enemy";

	static void RegisterPrefabs()
	{
		SetCollisionLayers();
		Engine.RegisterPrefab("Ship", BuildShip);
		// The index is copied into a local so each lambda keeps its own value. Capturing i would
		// leave every builder reading Sceneries.Length after the loop.
		for (int i = 0; i < Sceneries.Length; i++)
		{
			int index = i;
			Engine.RegisterPrefab("Scenery/" + Sceneries[i], () => BuildScenery(index));
		}
		// The three monster prefabs differ only in the movement behaviour component added to them.
		Engine.RegisterPrefab("Monster", () => BuildMonster<ChaseMovementBehavior>("Monster"));
		Engine.RegisterPrefab("EscapeMonster", () => BuildMonster<EscapeMovementBehavior>("EscapeMonster"));
		Engine.RegisterPrefab("MirrorMonster", () => BuildMonster<MirrorMovementBehavior>("MirrorMonster"));
		Engine.RegisterPrefab("MonsterHead", BuildMonsterHead);
		Engine.RegisterPrefab("EyePositions", BuildEyePositions);
		Engine.RegisterPrefab("Hunt/Eye", BuildEye);
		Engine.RegisterPrefab("Hunt/Tentacle", BuildTentacle);
		Engine.RegisterPrefab("Hunt/TentacleProjectile", () => BuildTentacleProjectile("TentacleProjectile", false));
		Engine.RegisterPrefab("Hunt/TintProjectile", () => BuildTentacleProjectile("TintProjectile", true));
		// type, fireDelay, burstDelay, projectiles per burst, horizontalDistance, deviation
		RegisterProjectile(ProjectileType.Base, 0.8f, 0.1f, 1, 0.4f, 0.1f);
		// For example, Arrow gets fireDelay 1.0, burstDelay 0.15 and three projectiles per burst;
		// per ProjectileController.Shoot, the second and third scatter by up to 0.2 around
		// distance 0.4.
		RegisterProjectile(ProjectileType.Arrow, 1.0f, 0.15f, 3, 0.4f, 0.2f);
		RegisterProjectile(ProjectileType.Hammer, 1.2f, 0.1f, 1, 0.45f, 0.1f);
		RegisterProjectile(ProjectileType.Spear, 0.6f, 0.12f, 2, 0.4f, 0.15f);
		Engine.RegisterPrefab("Hunt/Debris", BuildDebris);
		Engine.RegisterPrefab("Hunt/Fish", BuildFish);
		Engine.RegisterPrefab("Hunt/DamageFlyup", BuildDamageFlyup);
		Engine.RegisterPrefab("Hunt/Vfx/ShipHit", () => BuildVfx("ShipHitVfx", 0.6f));
		Engine.RegisterPrefab("Hunt/Vfx/TintBallExplosion", () => BuildVfx("TintBallExplosionVfx", 0.8f));
	}

	// ---- helpers ----

	static GameObject Node(string name, Transform parent, float x = 0, float y = 0)
	{
		// These wrappers only forward to ViewKit, keeping the builders short.
		return ViewKit.Node(name, parent, x, y);
	}

	static T Add<T>(string name, Transform parent, float x = 0, float y = 0) where T : Component
	{
		return ViewKit.Add<T>(name, parent, x, y);
	}

	static BoxCollider2D Box(GameObject go, float width, float height, string layer = MonsterLayer)
	{
		// Sets the layer of the whole GameObject, not just the collider; the layer defaults to
		// Monster.
		go.layer = LayerMask.NameToLayer(layer);
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(width, height);
		return box;
	}

	static CircleCollider2D Circle(GameObject go, float radius, string layer = MonsterLayer)
	{
		go.layer = LayerMask.NameToLayer(layer);
		CircleCollider2D circle = go.AddComponent<CircleCollider2D>();
		circle.radius = radius;
		return circle;
	}

	/// <summary>Spine animation with (time, event name) pairs.</summary>
	static Spine.Animation Anim(string name, float duration, params object[] timesAndEvents)
	{
		Spine.Animation animation = new Spine.Animation(name, duration);
		// Steps through the list in pairs and ignores a trailing unpaired entry. Convert.ToSingle
		// accepts int or double times, so ("rangedAttack", 1f, 0.5f, "proyectileAttack") gives one
		// event at 0.5.
		for (int i = 0; i + 1 < timesAndEvents.Length; i += 2)
			animation.Events.Add(new Spine.Event(Convert.ToSingle(timesAndEvents[i]), new Spine.EventData((string)timesAndEvents[i + 1])));
		return animation;
	}

	static SkeletonAnimation Skeleton(string name, Transform parent, params Spine.Animation[] animations)
	{
		SkeletonAnimation skeleton = Add<SkeletonAnimation>(name, parent);
		// Each skeleton gets a new data asset that holds only the given animations.
		skeleton.skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
		skeleton.skeletonDataAsset.name = name + "_SkeletonData";
		skeleton.skeletonDataAsset.animations.AddRange(animations);
		return skeleton;
	}

	static MeshRenderer Mesh(string name, Transform parent, Color color)
	{
		MeshRenderer renderer = Add<MeshRenderer>(name, parent);
		// Each renderer gets its own material, so setting its colour does not tint any other mesh.
		renderer.sharedMaterial = new Material();
		renderer.sharedMaterial.name = name + "Material";
		renderer.sharedMaterial.color = color;
		return renderer;
	}

	static void Particles(GameObject parent, int count)
	{
		// Children are named Particles0, Particles1 and so on.
		for (int i = 0; i < count; i++) Add<ParticleSystem>("Particles" + i, parent.transform);
	}

	// ---- ship ----

	static GameObject BuildShip()
	{
		ShipController ship = Add<ShipController>("Ship", null);
		Transform t = ship.transform;
		ship.crewPrefab = Engine.Prefab<GameObject>("Crew");
		// One crew position more than the five vikings: the home screen's shipStart spawns a sixth.
		ship.crewPositions = new List<Transform>();
		// Six positions at x -0.3, -0.18, -0.06, 0.06, 0.18 and 0.3, all 0.15 up.
		for (int i = 0; i < 6; i++) ship.crewPositions.Add(Node("CrewPosition" + i, t, -0.3f + 0.12f * i, 0.15f).transform);
		ship.ropeEndPoint = Node("RopeEndPoint", t, -0.35f, 0.1f).transform;
		ship.deadMonsterContainer = Node("DeadMonsterContainer", t, -1.2f, 0f).transform;
		ship.rope = Node("Rope", t, -0.6f, 0.05f).transform;
		// Projectiles launch 0.3 above the ship's origin; their arc (see RegisterProjectile) peaks
		// 2.6 above this point.
		ship.projectileSpawnPoint = Node("ProjectileSpawnPoint", t, 0f, 0.3f).transform;
		ship.powerupParticles = Node("PowerupParticles", t);
		ship.waveSprite = Add<SpriteRenderer>("Wave", t, 0f, -0.2f);
		// Hull and mast: 0.7 wide (shipWidth), from 0.4 below to 0.6 above the waterline.
		ship.hurtbox = Box(Node("Hurtbox", t, 0f, 0.1f), 0.7f, 1f, "Default");
		ship.sails = new List<ShipController.SailReference>();
		Transform sails = Node("Sails", t, 0f, 0.4f).transform;
		// One sail per ProjectileType member (SailBase, SailArrow and so on), so a new member gets
		// a sail without further code.
		foreach (ProjectileType type in Enum.GetValues(typeof(ProjectileType)))
		{
			ShipController.SailReference sail = new ShipController.SailReference();
			sail.projectileType = type;
			sail.sailSkeletonAnimation = Skeleton("Sail" + type, sails,
				Anim("sailAnimation", 1f), Anim("sailLeft", 1f), Anim("sailRight", 1f));
			ship.sails.Add(sail);
		}
		return ship.gameObject;
	}

	// ---- scenery ----

	static readonly string[] Sceneries = { "Home", "Tutorial", "Map0", "Map1", "Map2" };

	static GameObject BuildScenery(int index)
	{
		// Indexed in step with Sceneries, so both arrays need five entries in the same order.
		Color[] seaColors = {
			new Color(0.2f, 0.5f, 0.8f), new Color(0.25f, 0.6f, 0.7f), new Color(0.2f, 0.45f, 0.75f),
			new Color(0.15f, 0.35f, 0.55f), new Color(0.1f, 0.25f, 0.4f) };
		SceneryController scenery = Add<SceneryController>("Scenery" + Sceneries[index], null);
		scenery.shipWaveColor = seaColors[index];
		scenery.shipAngularSpeed = 1.5f;
		// Sway grows with the index: Home gets 4 degrees and 0.08 vertical movement, Map2 gets 8
		// and 0.16.
		scenery.shipMaxAngle = 4f + index;
		scenery.shipVerticalMovement = 0.08f + 0.02f * index;

		WavesController waves = Add<WavesController>("Waves", scenery.transform);
		waves.waveLayers = new List<WaveLayerController>();
		string[] names = { "WaveBack", "WaveMiddle", "WaveFront" };
		for (int i = 0; i < names.Length; i++)
		{
			// The back, middle and front layers sit at -1.2, -1.5 and -1.8. Each step is lightened
			// a further 0.2 toward white, and only the back layer is left untinted.
			WaveLayerController layer = Add<WaveLayerController>(names[i], waves.transform, 0f, ShipY + 0.3f - 0.3f * i);
			layer.waveMeshRenderer = Mesh("Mesh", layer.transform, Color.Lerp(seaColors[index], Color.white, 0.2f * i));
			layer.shouldTint = i > 0;
			layer.verticalMovement = 0.05f + 0.05f * i;
			layer.maxSpeed = 0.2f + 0.1f * i;
			waves.waveLayers.Add(layer);
		}
		scenery.wavesController = waves;
		return scenery.gameObject;
	}

	// ---- monster ----

	/// <summary>The monster, moving with the movement behaviour T.</summary>
	static GameObject BuildMonster<T>(string name) where T : MonsterMovementBehavior
	{
		MonsterController monster = Add<MonsterController>(name, null);
		Transform t = monster.transform;
		MonsterBaseConfig config = new MonsterBaseConfig();
		config.maxAccel = 3f;
		config.maxSpeed = 1.2f;
		config.sinkSpeed = 0.3f;
		config.movementSmoothing = 0.9f;
		config.monsterWidth = 1.4f;
		config.attackXDeviation = 0.25f;
		config.fishEnemyWeight = 2f;
		monster.gameObject.AddComponent<MonsterConfig>().baseConfig = config;
		monster.gameObject.AddComponent<T>();

		monster.headTransform = Node("Head", t).transform;
		// The head container sits 0.5 above the head transform.
		monster.headContainer = Node("HeadContainer", monster.headTransform, 0f, 0.5f).transform;
		monster.tentacleBgContainer = Node("TentacleBgContainer", t, 0f, TentacleBgY).transform;
		// Strikes happen in the foreground container at the ship's height; idling uses the
		// background one 0.2 higher.
		monster.tentacleFgContainer = Node("TentacleFgContainer", t, 0f, ShipY).transform;
		monster.tentacles = new List<TentacleController>();
		monster.eyePrefab = Engine.Prefab<MonsterEyeController>("Hunt/Eye");
		monster.tentaclePrefab = Engine.Prefab<TentacleController>("Hunt/Tentacle");
		return monster.gameObject;
	}

	static GameObject BuildMonsterHead()
	{
		MonsterHeadController head = Add<MonsterHeadController>("MonsterHead", null);
		head.gameObject.AddComponent<MonsterAnimationReference>();
		head.eyeContainer = Node("EyeContainer", head.transform).transform;
		// Appear plays the water-out sound at 0.2, shows tentacles at 1 and reports done at 1.9,
		// before its 2-second end. CreateDebris triggers debris at 0.6.
		ViewKit.Animator(head.gameObject,
			ViewKit.Clip("Idle", 1f),
			ViewKit.Clip("Appear", 2f, 0.2f, "TriggerWaterOutSfx", 1f, "ShowTentacles", 1.9f, "OnAppearDone"),
			ViewKit.Clip("CreateDebris", 1.2f, 0.6f, "OnDebrisTrigger", 1.1f, "OnCreateDebrisDone"),
			ViewKit.Clip("Die", 2.5f, 2.4f, "TriggerFadeOut"));
		return head.gameObject;
	}

	static GameObject BuildEyePositions()
	{
		EyePositionConfig config = Add<EyePositionConfig>("EyePositions", null);
		// First the middle eye (one-eyed monsters), then left and right, all at one height.
		Node("EyePosition0", config.transform, 0f, 0.3f);
		Node("EyePosition1", config.transform, -0.45f, 0.3f);
		Node("EyePosition2", config.transform, 0.45f, 0.3f);
		return config.gameObject;
	}

	static GameObject BuildEye()
	{
		MonsterEyeController eye = Add<MonsterEyeController>("Eye", null);
		// A 0.35-radius circle on the Monster layer, so thrown enemy projectiles and fish pass
		// through eyes.
		eye.hurtBox = Circle(eye.gameObject, 0.35f);
		eye.openEye = Node("OpenEye", eye.transform);
		eye.pupil = Mesh("Pupil", eye.openEye.transform, Color.white);
		eye.closedEye = Node("ClosedEye", eye.transform);
		// Eyes start open: the closed eye and the hit overlay begin hidden.
		eye.closedEye.SetActive(false);
		eye.eyeHit = Node("EyeHit", eye.transform);
		eye.eyeHit.SetActive(false);
		eye.pupilOffsetRange = 0.1f;
		return eye.gameObject;
	}

	// ---- tentacle ----

	static GameObject BuildTentacle()
	{
		TentacleController tentacle = Add<TentacleController>("Tentacle", null);
		tentacle.container = Node("Container", tentacle.transform).transform;
		// waterAttackBubbles raises attackBubbles at 0.3, and rangedAttack raises its throw event
		// at 0.5.
		tentacle.skeletonAnimation = Skeleton("Skeleton", tentacle.container,
			Anim("dive", 0.5f),
			Anim("waitingAttack", 0.6f),
			Anim("waterAttackBubbles", 0.7f, 0.3f, "attackBubbles"),
			Anim("rangedAttack", 1f, 0.5f, "proyectileAttack"),
			Anim("waterOut", 0.6f),
			Anim("tentacleIdle", 1f));
		// The listener sits on the skeleton's object, beside the SkeletonAnimation that raises the
		// events.
		tentacle.skeletonAnimation.gameObject.AddComponent<TentacleListener>();
		// The strike covers 0.6 across from just below to 0.8 above the waterline of its spot.
		tentacle.hitbox = Box(Node("Hitbox", tentacle.container, 0f, 0.3f), 0.6f, 1f);
		// Projectiles leave 1 above the container, the height the tentacle projectile's
		// distanceToFloor of 1.3 is measured from.
		tentacle.projectileSpawnPoint = Node("ProjectileSpawnPoint", tentacle.container, 0f, 1f).transform;
		tentacle.projectilePrefab = Engine.Prefab<TentacleProjectileController>("Hunt/TentacleProjectile");
		tentacle.waterSplashParticle = Node("WaterSplash", tentacle.container);
		tentacle.waterBubbleParticle = Node("WaterBubbles", tentacle.container);
		Particles(tentacle.waterBubbleParticle, 2);
		tentacle.chaseWaterBubbleParticle = Node("ChaseWaterBubbles", tentacle.container);
		Particles(tentacle.chaseWaterBubbleParticle, 2);
		return tentacle.gameObject;
	}

	static GameObject BuildTentacleProjectile(string name, bool isTint)
	{
		TentacleProjectileController projectile = Add<TentacleProjectileController>(name, null);
		// A 0.15-radius circle on the Enemy layer, so it only meets the ship's Default-layer
		// hurtbox.
		Circle(projectile.gameObject, 0.15f, EnemyLayer);
		// Thrown from 1 above the waterline; it lands 0.3 below it, through the ship's hull.
		projectile.distanceToFloor = 1.3f;
		projectile.extraHeight = 1f;
		projectile.travellingDurationTime = 1.5f;
		projectile.distanceFromTarget = 1f;
		// The two tentacle projectile prefabs differ only in this flag and their name.
		projectile.isTint = isTint;
		projectile.onExplodeSfx = AudioManager.AudioID.SFX_waterShield;
		return projectile.gameObject;
	}

	// ---- ship's projectiles ----

	static void RegisterProjectile(ProjectileType type, float fireDelay, float burstDelay, int count, float distance, float deviation)
	{
		// The lambda captures the parameters, so each type's builder keeps its own values under
		// "Hunt/Projectile/" plus the type name.
		Engine.RegisterPrefab("Hunt/Projectile/" + type, () =>
		{
			ProjectileController projectile = Add<ProjectileController>("Projectile" + type, null);
			projectile.projectileType = type;
			projectile.fireDelay = fireDelay;
			projectile.burstDelay = burstDelay;
			projectile.numberOfProjectilesFired = count;
			projectile.horizontalDistance = distance;
			projectile.horizontalDeviation = deviation;
			// Peaks 2.6 above the spawn point, above the eyes, and falls through them.
			projectile.maxHeight = 2.6f;
			projectile.travellingDurationTime = 1.2f;
			projectile.distanceToFloor = 0.5f;
			// Base uses the first throw sound; Arrow, Hammer and Spear share the second.
			projectile.throwSfx = type == ProjectileType.Base ? AudioManager.AudioID.SFX_projectileThrow01 : AudioManager.AudioID.SFX_projectileThrow02;
			return projectile.gameObject;
		});
	}

	// ---- debris, fish, flyup, vfx ----

	static GameObject BuildDebris()
	{
		DebrisController debris = Add<DebrisController>("Debris", null);
		// Plays each time the pooled piece is enabled.
		ViewKit.Animator(debris.gameObject, ViewKit.Clip("appear", 0.8f, 0.75f, "OnAppearDone"));
		return debris.gameObject;
	}

	static GameObject BuildFish()
	{
		FishEnemyController fish = Add<FishEnemyController>("Fish", null);
		Circle(fish.gameObject, 0.15f, EnemyLayer);
		fish.assetTransform = Node("Asset", fish.transform).transform;
		// Set to ShipY, so the fish shares the ship's y level.
		fish.minPositionY = ShipY;
		fish.height = 1f;
		fish.jumpsQuantity = 3;
		fish.travellingDurationTime = 1.5f;
		return fish.gameObject;
	}

	static GameObject BuildDamageFlyup()
	{
		DamageFlyupController flyup = Add<DamageFlyupController>("DamageFlyup", null);
		// Gets a RectTransform before its text label is added beneath it.
		flyup.gameObject.AddComponent<RectTransform>();
		flyup.quantityLabel = ViewKit.Text("QuantityLabel", flyup.transform);
		// Colours for storm damage and critical hits.
		flyup.stormDamageColor = new Color(0.5f, 0.8f, 1f);
		flyup.criticalHitColor = new Color(1f, 0.8f, 0.1f);
		return flyup.gameObject;
	}

	static GameObject BuildVfx(string name, float activeTime)
	{
		VfxController vfx = Add<VfxController>(name, null);
		// The ship-hit effect stays active 0.6 seconds and the tint explosion 0.8.
		vfx.activeTime = activeTime;
		return vfx.gameObject;
	}
}
