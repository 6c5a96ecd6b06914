/*
 * Moves and drives the player's ship. Configure sets the starting state, and then the caller's
 * per-frame _Update turns relativeAngle into acceleration, applies friction, clamps the ship to
 * the ocean, rolls and bobs the hull, picks the sail animation and fires projectile bursts.
 * _HomeUpdate only rolls and bobs the hull in place. SetCurrentProjectile swaps the sail, icon and
 * firing stats for a timed powerup, and _Update reverts to Base when it expires. DoDamage counts
 * HP down; at zero the ship is marked dead, so _Update sinks it while the crew are thrown. Revive
 * restores the ship over a short coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using Spine.Unity;
using DG.Tweening;

public class ShipController : MonoBehaviour {
	/// <summary>
	/// None is the default value of currentSailAnimation and has no entry in animationKeys, so the
	/// first SetSailAnimation call with Idle, Left or Right always plays its clip.
	/// </summary>
	public enum SailAnimation
	{
			None,
			Left,
			Right,
			Idle
	}

	/// <summary>
	/// Pairs a Spine sail with a projectile type; SetCurrentProjectile activates only the entries
	/// whose type matches.
	/// </summary>
	[Serializable]
	public class SailReference
	{
		public SkeletonAnimation sailSkeletonAnimation;
		public ProjectileType projectileType;
	}

	/// <summary>
	/// Overwritten by Configure and passed to the HP bar, which picks a shield group of exactly
	/// this size.
	/// </summary>
	[System.NonSerialized]
	public int maxHp = 3;

	/// <summary>
	/// maxSpeed, maxAccel and frictionAccel apply when not swamped; the real* properties choose
	/// between them and the swamped values.
	/// </summary>
	public float maxSpeed = 3f;

	public float maxAccel = 3f;

	public float frictionAccel = 0.5f;

	public GameObject crewPrefab;
	/// <summary>
	/// Indexed by the current crew count in SpawnCrew, so it needs at least as many entries as crew
	/// spawned at once (five in SpawnAllCrew).
	/// </summary>
	public List<Transform> crewPositions;

	public Transform ropeEndPoint;
	public Transform deadMonsterContainer;
	public Transform rope;
	public Transform projectileSpawnPoint;

	public GameObject powerupParticles;

	/// <summary>
	/// The firing fields are copied from the projectile prefab: fireDelay spaces bursts, burstDelay
	/// spaces shots within a burst, and numberOfProjectilesFired sets the burst size.
	/// </summary>
	private float fireDelay;
	private float lastFireTime;
	private float burstDelay;
	private int numberOfProjectilesFired;
	/// <summary>
	/// Downward units per second while sinking in UpdateSink.
	/// </summary>
	public float sinkSpeed = 0.2f;

	/// <summary>
	/// Half of this width keeps the hull inside the ocean edges when X is clamped, and it sizes the
	/// magenta gizmo.
	/// </summary>
	public float shipWidth = 0.7f;

	private Transform myTransform;
	private float initialYPos;
	private float initialZPos;
	private float onDeadPositionX;
	private float _currentSpeed;
	/// <summary>
	/// Phase in radians shared by the roll and bob, taken modulo 2π each update.
	/// </summary>
	private float currentPhase;

	#region const
	/// <summary>
	/// Seconds after a hit during which DoDamage is ignored; also the first wait of
	/// ReviveCoroutine.
	/// </summary>
	private const float INVINCIBLE_TIME = 0.7f;
	#endregion

	[System.NonSerialized]
	public int currentHp;

	[System.NonSerialized]
	public bool isDead;
	/// <summary>
	/// True from Revive until ReviveCoroutine ends; while set, the ship does not sink, move, fire
	/// or take damage.
	/// </summary>
	private bool isReviving;

	private SkeletonAnimation currentSail;
	public List<SailReference> sails;
	public SpriteRenderer waveSprite;
	/// <summary>
	/// tintWaveColor is baseWaveColor moved 70% toward black, computed in Configure;
	/// ChangeWaveColor tweens between the two.
	/// </summary>
	private Color baseWaveColor, tintWaveColor;

	private Tweener currentWaveTweener;

	public float currentSpeed {
		get { return this._currentSpeed; }
	}

	private float lastTimeHit;

	/// <summary>
	/// Is invincible after you get hit
	/// </summary>
	public bool isInvincible {
		// Example: a hit at time 5 keeps the ship invincible while TimeManager time is below 5.7.
		get { return DisposableSingleton<LogicReferences>.instance.timeManager.time < this.lastTimeHit + INVINCIBLE_TIME; }
	}

	private SceneryController sceneryController;
	private float oceanWidth;
	/// <summary>
	/// Projectile horizontalDistance plus horizontalDeviation, set in SetCurrentProjectile and
	/// drawn as the blue gizmo.
	/// </summary>
	private float _range;

	public Collider2D hurtbox;
	public float minSailAnimSpeed = 0.5f;

	public float range {
		get { return this._range; }
	}

	/// <summary>
	/// Must run before any update. It caches the transform, creates the crew list, records the
	/// resting Y and Z, resets to the Base projectile, and stores the world offsets of the
	/// dead-monster slot and rope end from the hull so _HomeUpdate can keep them attached.
	/// </summary>
	public void Configure(float _oceanWidth, SceneryController _sceneryController, int _maxHp, int _currentHp, Color waveColor) {
		this.maxHp = _maxHp;
		this.myTransform = transform;
		this.crewMen = new List<GameObject>();
		this.baseWaveColor = waveColor;
		this.tintWaveColor = Color.Lerp(Color.black, this.baseWaveColor, .3f);
		this.waveSprite.color = (this.baseWaveColor);

		this.initialYPos = myTransform.position.y;
		this.initialZPos = myTransform.position.z;

		rope.gameObject.SetActive(false);

		this.sceneryController = _sceneryController;
		this.SetCurrentProjectile(ProjectileType.Base, 0);
		this.currentHp = _currentHp;
		this.isDead = false;
		this.oceanWidth = _oceanWidth;

		// Setting lastFireTime to now makes the first shot wait one fireDelay, overriding the 0
		// that SetCurrentProjectile may have written.
		if (DisposableSingleton<LogicReferences>.instance != null) {
			this.lastFireTime = DisposableSingleton<LogicReferences>.instance.timeManager.time;
		}

		// The offsets are measured once here and are added back to the hull position on each home
		// update.
		this.monsterOffset = deadMonsterContainer.position - myTransform.position;
		this.ropeEndOffset = ropeEndPoint.position - myTransform.position;
	}

	private Vector3 monsterOffset;
	private Vector3 ropeEndOffset;
	private Transform deadMonsterTransform;
	private List<GameObject> crewMen;

	private SailAnimation currentSailAnimation;

	/// <summary>
	/// Spine animation names for each sail state; SetSailAnimation looks them up directly.
	/// </summary>
	private Dictionary<SailAnimation, string> animationKeys = new Dictionary<SailAnimation, string>() {
		{SailAnimation.Idle, "sailAnimation"},
		{SailAnimation.Left, "sailLeft"},
		{SailAnimation.Right, "sailRight"}
	};

	///Sets current projectile to 'projectileType'. 
	public void SetCurrentProjectile(ProjectileType projectileType, float activeDuration) {

		//If we already are in the same current projectile. Just set the duration
		if (this._currentProjectilePrefab != null && this._currentProjectilePrefab.projectileType == projectileType) {
			// For the same type again, the expiry is reset to now plus activeDuration rather than
			// added to the old expiry, and the icon is refreshed so its veil restarts.
			this.timeToChangeProjectile = Singleton<TimeManager>.instance.time + activeDuration;

			//This is done to handle registering a new powerup of the same type while you already have it
			if (DisposableSingleton<SceneReferences>.instance != null) {
				DisposableSingleton<SceneReferences>.instance.projectileIconController.SetProjectile(projectileType);
			}
			return;
		}


		// Each sail whose type matches is shown and becomes currentSail, and the others are
		// hidden; if none matches, currentSail keeps its earlier value.
		foreach (var item in sails)
		{
			if (item.projectileType == projectileType) {
				item.sailSkeletonAnimation.gameObject.SetActive(true);
				currentSail = item.sailSkeletonAnimation;
			} else {
				item.sailSkeletonAnimation.gameObject.SetActive(false);
			}
		}

		powerupParticles.SetActive(projectileType != ProjectileType.Base);

		// Without SceneReferences the sail and particles still change, but the prefab, firing
		// stats, range and expiry stay as they were.
		if (DisposableSingleton<SceneReferences>.instance == null) {
			return;
		}


		DisposableSingleton<SceneReferences>.instance.projectileIconController.SetProjectile(projectileType);

		this._currentProjectilePrefab = DisposableSingleton<SceneReferences>.instance.projectileManager.GetProjectilePrefab(projectileType);

		this.timeToChangeProjectile = Singleton<TimeManager>.instance.time + activeDuration;

		// Zeroing lastFireTime lets the new projectile fire on the first Play-state update once
		// TimeManager time exceeds fireDelay.
		this.lastFireTime = 0;
		this.fireDelay = this._currentProjectilePrefab.fireDelay;
		this.burstDelay = this._currentProjectilePrefab.burstDelay;
		this.numberOfProjectilesFired = this._currentProjectilePrefab.numberOfProjectilesFired;

		// Example: a horizontalDistance of 3 with a deviation of 0.5 gives a range of 3.5.
		this._range = this._currentProjectilePrefab.horizontalDistance + this._currentProjectilePrefab.horizontalDeviation;

		Log.Debug("ShipController: projectile changed to '{0}'", this._currentProjectilePrefab.gameObject.name);
	}

	public void SetSailAnimation(SailAnimation animation)
	{
		// Skips re-setting a clip that is already playing, so Spine does not restart the loop
		// every frame.
		if (animation == this.currentSailAnimation) {
			return;
		}
		
		this.currentSailAnimation = animation;
		// Plays on track 0 and loops; the key must exist in animationKeys.
		this.currentSail.state.SetAnimation(0, animationKeys[animation], true);
	}

	public GameObject SpawnCrew() {
		GameObject crewInstance = Instantiate(crewPrefab);
		// The slot is crewPositions at the current crew count, so the first crew member goes to
		// slot 0 and the next to slot 1.
		Transform parent = crewPositions[this.crewMen.Count];
		crewInstance.transform.parent = parent;
		crewInstance.transform.localScale = Vector3.one;
		crewInstance.transform.localPosition = Vector3.zero;
		this.crewMen.Add(crewInstance);

		return crewInstance;
	}

	public void SpawnAllCrew() {
		// Spawns five crew into the slots after those already held, and each starts its idle
		// animation.
		for (int i = 0; i < 5; i++) {
			GameObject newCrew = SpawnCrew();

			CrewController cc = newCrew.GetComponent<CrewController>();
			cc.PlayIdle();
		}
	}

	private void UpdateSail(float xSpeed)
	{
		// Example with minSailAnimSpeed 0.5: speed 0.8 gives Right, -0.8 gives Left, and 0.3 gives
		// Idle.
		if (xSpeed > minSailAnimSpeed) {
			SetSailAnimation(SailAnimation.Right);
		} else if (xSpeed < -minSailAnimSpeed) { 
			SetSailAnimation(SailAnimation.Left);
		} else {
			SetSailAnimation(SailAnimation.Idle);
		}
	}

	/// <summary>
	/// Rolls and bobs the ship in place without steering or firing: X is kept, Y and Z return to
	/// rest before the bob is added, and any attached dead monster and its rope follow.
	/// </summary>
	public virtual void _HomeUpdate(float relativeAngle) {
		Vector3 t;
		Vector3 oldPos = myTransform.position;
		// Resetting to initialYPos before adding the bob stops the offset from adding up frame
		// after frame.
		Vector3 pos = new Vector3(oldPos.x, this.initialYPos, this.initialZPos);
		myTransform.position = pos;
		t = pos;


		this.currentPhase += this.sceneryController.shipAngularSpeed * Time.deltaTime;
		this.currentPhase = this.currentPhase % (2 * Mathf.PI);
		// Roll is cos(phase) times shipMaxAngle while bob is sin(phase), so the hull tips most
		// when it passes its resting height.
		myTransform.rotation = Quaternion.Euler(0, 0, Mathf.Cos(this.currentPhase) * this.sceneryController.shipMaxAngle);

		// The bob reaches half of shipVerticalMovement above or below rest, so 0.4 gives ±0.2.
		t.y += .5f * this.sceneryController.shipVerticalMovement * Mathf.Sin(this.currentPhase);

		myTransform.position = t;

		// Set only after CreateDeadMonster; the monster is kept upright and the rope turns about
		// its pivot to point at the rope-end offset.
		if (deadMonsterTransform != null) {
			deadMonsterTransform.position = myTransform.position + monsterOffset;
			deadMonsterTransform.rotation = Quaternion.identity;

			Vector3 delta = myTransform.position + ropeEndOffset - rope.position;
			float desiredAngle = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg;
			rope.rotation = Quaternion.Euler(new Vector3(0, 0, desiredAngle));
		}
	}

	public void _Update(float relativeAngle) {
		// A zero deltaTime skips the frame; the speed recomputation further on divides by
		// Time.deltaTime.
		if (Time.deltaTime == 0) {
			return;
		}

		// A dead ship that is not reviving only sinks, with no steering or firing.
		if (this.isDead && ! isReviving) {
			this.UpdateSink();
			return;
		}

		if (this._currentProjectilePrefab.projectileType != ProjectileType.Base && Singleton<TimeManager>.instance.time > this.timeToChangeProjectile) {
			this.SetCurrentProjectile(ProjectileType.Base, 0);
		}

		// Acceleration scales linearly with relativeAngle. Speed is then clamped to the limit
		// times the per-side factors, which reset to 1 right after, so SetSpeedFactor has to be
		// called every frame for its effect to last.
		float accel = relativeAngle * this.realMaxAccel;
		this._currentSpeed = this._currentSpeed + accel * Time.deltaTime;
		this._currentSpeed = Mathf.Clamp(this._currentSpeed, -this.realMaxSpeed * this.leftSpeedFactor, this.realMaxSpeed * this.rightSpeedFactor);
		this.leftSpeedFactor = 1;
		this.rightSpeedFactor = 1;

		// Friction pulls speed toward zero but never past it: speed 0.1 with friction 0.5 and
		// deltaTime 0.5 gives -0.25, capped to -0.1, leaving 0.
		float frictionAccel = 0;
		if (this._currentSpeed > 0) {
			frictionAccel = - this.realFrictionAccel * Time.deltaTime;
			if (frictionAccel < -this._currentSpeed) {
				frictionAccel = -this._currentSpeed;
			}
		}
		else if (this._currentSpeed < 0) {
			frictionAccel = this.realFrictionAccel * Time.deltaTime;
			if (frictionAccel > -this._currentSpeed) {
				frictionAccel = -this._currentSpeed;
			}
		}

		this._currentSpeed += frictionAccel;


		///Ship rotation

		this.currentPhase += this.sceneryController.shipAngularSpeed * Time.deltaTime;
		this.currentPhase = this.currentPhase % (2 * Mathf.PI);

		myTransform.rotation = Quaternion.Euler(0, 0, Mathf.Cos(this.currentPhase) * this.sceneryController.shipMaxAngle);

		if (!isReviving) {
			float movement = this._currentSpeed * Time.deltaTime;
			float shipX = myTransform.position.x + movement;
			// Keeps the whole hull inside the ocean: oceanWidth 10 with shipWidth 0.7 clamps X to
			// [-4.65, 4.65].
			shipX = Mathf.Clamp(shipX, -.5f * this.oceanWidth + .5f * this.shipWidth, .5f * this.oceanWidth - .5f * this.shipWidth);

			// Speed is recomputed from the clamped move, so reaching an edge zeroes it instead of
			// building speed into the wall.
			this._currentSpeed = (shipX - myTransform.position.x) / Time.deltaTime;

			Vector3 t;
			Vector3 pos = new Vector3(shipX, this.initialYPos, this.initialZPos);
			myTransform.position = pos;
			t = pos;

			t.y += .5f * this.sceneryController.shipVerticalMovement * Mathf.Sin(this.currentPhase);

			myTransform.position = t;
		}

		UpdateSail(this._currentSpeed);

		// Engine volume is speed as a fraction of the current limit, 0 at rest.
		DisposableSingleton<LogicReferences>.instance.audioManager.SetShipMoveVolume(Mathf.Abs(this._currentSpeed/realMaxSpeed));

		// Movement and sails still update outside Play, but firing does not.
		if (DisposableSingleton<LogicReferences>.instance.minigameController.state != MinigameController.State.Play) {
			return;
		}

		// A burst starts once fireDelay has passed since the last burst and the monster is alive;
		// the timer resets only when a burst starts.
		if (!isReviving && this.lastFireTime + this.fireDelay < DisposableSingleton<LogicReferences>.instance.timeManager.time) {
			if (!DisposableSingleton<SceneReferences>.instance.monster.isDead) {
				this.lastFireTime = DisposableSingleton<LogicReferences>.instance.timeManager.time;

				StartCoroutine(this.FireBurstCoroutine());
			}
		}
	}

	IEnumerator FireBurstCoroutine() {
		// The direction is fixed for the whole burst, toward the side of the monster's head at
		// burst start.
		ProjectileController.Direction direction = 
			this.projectileSpawnPoint.position.x > DisposableSingleton<SceneReferences>.instance.monster.headPosition.x ?
				ProjectileController.Direction.Left : ProjectileController.Direction.Right;

		// The captured prefab ends the burst early if the projectile changes mid-burst, so no
		// shots of the old type follow a switch.
		ProjectileController projectilePrefab = this._currentProjectilePrefab;
		for (int i = 0; i < this.numberOfProjectilesFired; i++) {
			if (projectilePrefab != this._currentProjectilePrefab) {
				break;
			}

			DisposableSingleton<SceneReferences>.instance.projectileManager.ShootProjectile(projectileSpawnPoint.position, direction, projectilePrefab, i);

			//We don't care about Update time here, because the slowdown effect will be achieved by TimeManager
			yield return StartCoroutine(Singleton<TimeManager>.instance.WaitForSeconds(this.burstDelay));
		}
	}

	/// <summary>
	/// Drifts the dead ship sideways while it sinks at sinkSpeed. The clamp is relative to the
	/// current X, so it bounds only one frame's move. With currentHp at zero, speed becomes 0 after
	/// the first sinking frame.
	/// </summary>
	private void UpdateSink() {
		if (! this.isDead) {
			return;
		}

		float shipX = this.myTransform.position.x;
		float movement = this._currentSpeed * Time.deltaTime;
		float xTarget = shipX + movement;
		xTarget = Mathf.Clamp(xTarget, shipX - this.oceanWidth * .5f, shipX + this.oceanWidth * .5f);

		this.myTransform.position = new Vector3(xTarget, this.myTransform.position.y - this.sinkSpeed * Time.deltaTime, myTransform.position.z);
		this._currentSpeed = this.currentHp * 0.7f;
	}

	/// <summary>
	/// Removes one HP unless the ship is invincible, reviving or dead; forceQuit bypasses
	/// invincibility and drops HP straight to zero. Every accepted hit shakes the screen, updates
	/// the HP bar, shows a text bubble, spawns a hit effect and plays a clang.
	/// </summary>
	public void DoDamage(bool forceQuit = false) {
		if (isInvincible && !forceQuit) {
			return;
		}

		if (isReviving || isDead) {
			return;
		}



		this.lastTimeHit = DisposableSingleton<LogicReferences>.instance.timeManager.time;

		DisposableSingleton<SceneReferences>.instance.screenShakeController.Shake(6, 0.03f);

		// Dropping to exactly 1 HP switches to the secondary music; forceQuit skips this.
		this.currentHp--;

		if (forceQuit) {
			this.currentHp = 0;
		}
		else if (this.currentHp == 1)
		{
			DisposableSingleton<LogicReferences>.instance.minigameController.ChangeToSencondaryMusic();
		}

		DisposableSingleton<LogicReferences>.instance.hpBarController.OnHpChanged(maxHp, currentHp);

		// At zero the ship dies: its X is saved for Revive, persistence and the minigame are told,
		// and the crew are thrown one per frame.
		if (this.currentHp <= 0)
		{
			isDead = true;

			onDeadPositionX = myTransform.position.x;

			Singleton<PersistenceManager>.instance.OnShipDead();
			DisposableSingleton<LogicReferences>.instance.minigameController.OnEndGame();

			StartCoroutine(ThrowCrewCoroutine());
		}

		// A ship left of center shows the right bubble, and a ship at or right of center shows the
		// left one.
		if (position.x < 0) {
			DisposableSingleton<SceneReferences>.instance.rightShipTextBubble.Show();
		} else {
			DisposableSingleton<SceneReferences>.instance.leftShipTextBubble.Show();
		}

		//Dirty way to spawn the ship hit vfx
		VfxController vfx = DisposableSingleton<SceneReferences>.instance.vfxManager.GetVfx(VfxManager.VFX.ShipHit);
		Transform vfxTransform = vfx.transform;
		vfxTransform.parent = this.myTransform;
		// The effect sits 1.3 units along negative Z from the hull and follows it as a child.
		vfxTransform.position = this.myTransform.position - Vector3.forward * 1.3f;
		vfxTransform.localScale = Vector3.one;

		DisposableSingleton<LogicReferences>.instance.audioManager.Play(AudioManager.AudioID.SFX_shieldClang);
	}

	IEnumerator ThrowCrewCoroutine() {
		// Throws from the last crew member to the first, one per frame; the list is cleared only
		// after all are thrown, and each CrewController destroys its object on landing.
		for (int i = crewMen.Count - 1; i >= 0; i--) {
			GameObject crewMan = crewMen[i];
			CrewController crew = crewMan.GetComponent<CrewController>();
			crew.Throw();

			yield return null;
		}

		this.crewMen.Clear();
	}

	/// <summary>
	/// Attaches a dead-monster instance at the container and enables the rope; _HomeUpdate then
	/// keeps both with the ship.
	/// </summary>
	public void CreateDeadMonster(GameObject deadMonsterPrefab) {
		GameObject newDeadMonster = Instantiate(deadMonsterPrefab);
		newDeadMonster.transform.parent = this.deadMonsterContainer;
		newDeadMonster.transform.localPosition = Vector3.zero;
		newDeadMonster.transform.localScale = Vector3.one;
		newDeadMonster.transform.localRotation = Quaternion.identity;

		deadMonsterTransform = newDeadMonster.transform;
		rope.gameObject.SetActive(true);

	}

	/// <summary>
	/// Draws editor gizmos: a blue square reaching range on each side of the ship and a magenta
	/// square of shipWidth, the width used for the X clamp.
	/// </summary>
	private void OnDrawGizmos() {
		if (DisposableSingleton<SceneReferences>.instance == null || DisposableSingleton<SceneReferences>.instance.projectileManager == null) {
			return;
		}

		Gizmos.color = Color.blue;

		Vector3 a = transform.position + new Vector3(this.range, this.range, 0);
		Vector3 b = transform.position + new Vector3(-this.range, this.range, 0);
		Vector3 c = transform.position + new Vector3(-this.range, -this.range, 0);
		Vector3 d = transform.position + new Vector3(this.range, -this.range, 0);

		Gizmos.DrawLine(a, b);
		Gizmos.DrawLine(b, c);
		Gizmos.DrawLine(c, d);
		Gizmos.DrawLine(d, a);

		Gizmos.color = Color.magenta;
		// myTransform may not be set yet in edit mode, before Configure has run.
		if (myTransform == null) {
			myTransform = transform;
		}

		a = myTransform.position + new Vector3(this.shipWidth * .5f, this.shipWidth * .5f, 0);
		b = myTransform.position + new Vector3(this.shipWidth * -.5f, this.shipWidth * .5f, 0);
		c = myTransform.position + new Vector3(this.shipWidth * -.5f, this.shipWidth * -.5f, 0);
		d = myTransform.position + new Vector3(this.shipWidth * .5f, this.shipWidth * -.5f, 0);

		Gizmos.DrawLine(a, b);
		Gizmos.DrawLine(b, c);
		Gizmos.DrawLine(c, d);
		Gizmos.DrawLine(d, a);
	}

	public Vector3 position {
		get { return myTransform.position; }
	}

	[NonSerialized]
	private ProjectileController _currentProjectilePrefab;

	public ProjectileController currentProjectilePrefab {
		get { return this._currentProjectilePrefab; }
	}

	/// <summary>
	/// Represents the time at which 'currentProjectile' changes to 'BaseProjectile' if it is a 'PowerupProjectile'
	/// </summary>
	[NonSerialized]
	public float timeToChangeProjectile;

	#region Powerup stat modidifiers
	private float leftSpeedFactor = 1, rightSpeedFactor = 1;
	#endregion
	/// <summary>
	/// While swamped, the real* properties return the swamped speed, acceleration and friction
	/// values.
	/// </summary>
	public void SetAsSwamped(bool _isSwamped) {
		this.isSwamped = _isSwamped;
	}

	public void ChangeWaveColor(bool isTint, float duration) {
		// Killing an unfinished tween stops two color tweens from fighting over the wave sprite.
		if (currentWaveTweener != null && ! currentWaveTweener.IsComplete()) {
			currentWaveTweener.Kill();
		}

		var desiredColor = isTint ? tintWaveColor : baseWaveColor;
		currentWaveTweener = waveSprite.DOColor(desiredColor, duration);
	}

	/// <summary>
	/// Scales one side's speed limit for the next _Update only; factor 0.5 on the left caps
	/// leftward speed at half.
	/// </summary>
	public void SetSpeedFactor(float factor, bool isLeft) {
		if (isLeft) {
			this.leftSpeedFactor = factor;
		} else {
			this.rightSpeedFactor = factor;
		}
	}

	/// <summary>
	/// Sets isReviving at once, so damage, sinking, movement and firing stop before the coroutine
	/// runs; cb runs once the ship is alive again.
	/// </summary>
	public void Revive(Action cb) {
		isReviving = true;
		StartCoroutine(ReviveCoroutine(cb));
	}

	IEnumerator ReviveCoroutine(Action cb) {
		// HP is set to 1 at once, but the bar shows it only after INVINCIBLE_TIME seconds.
		currentHp = 1;

		// WaitForSeconds here uses Unity's scaled time, while bursts wait on TimeManager.
		yield return new WaitForSeconds(INVINCIBLE_TIME);

		DisposableSingleton<LogicReferences>.instance.hpBarController.Show();
		DisposableSingleton<LogicReferences>.instance.hpBarController.OnHpChanged(maxHp, currentHp);

		_currentSpeed = 0;

		DisposableSingleton<SceneReferences>.instance.reviveParticle.gameObject.SetActive(true);
		DisposableSingleton<SceneReferences>.instance.reviveParticle.position = new Vector3(onDeadPositionX, initialYPos, initialZPos);

		yield return new WaitForSeconds(.5f);

		SpawnAllCrew();
		// After the crew respawn, the ship snaps back to its death X at the resting height.
		myTransform.position = new Vector3(onDeadPositionX, initialYPos, initialZPos);

		yield return new WaitForSeconds(.5f);

		DisposableSingleton<SceneReferences>.instance.reviveParticle.gameObject.SetActive(false);
		// _Update keeps integrating speed during revive without moving the ship, so speed is
		// zeroed again before control returns.
		_currentSpeed = 0;

		isReviving = false;

		// isDead is cleared last, after isReviving, so the frames in between still skip movement.
		isDead = false;

		if (cb != null) {
			cb();
		}
	}

	#region Swamped
	[Header("Swamped")] 
	public float swampedMaxSpeed = 1.4f;
	public float swampedMaxAccel = 4f;
	public float swampedFrictionAccel = 2f;

	/// <summary>
	/// Each real* property returns the swamped value while isSwamped is set, and the normal value
	/// otherwise.
	/// </summary>
	private float realMaxSpeed { get { return this.isSwamped ? this.swampedMaxSpeed : this.maxSpeed; } }
	private float realMaxAccel { get { return this.isSwamped ? this.swampedMaxAccel : this.maxAccel; } }
	private float realFrictionAccel { get { return this.isSwamped ? this.swampedFrictionAccel : this.frictionAccel; } }

	private bool isSwamped;
	#endregion
}
