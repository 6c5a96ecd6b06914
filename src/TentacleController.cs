/*
 * Drives one tentacle of a monster through Spine animation sequences: melee attacks that rise from
 * the water, a chase that slides toward the ship, ranged attacks that spawn and throw a
 * projectile, and a hide-and-wait cycle that reports back through callbacks. Configure must run
 * first, because it stores the ship, monster and ocean width and subscribes to skeleton events.
 * Each sequence sets track 0, queues follow-up animations, and in their Start or Complete handlers
 * moves the tentacle between foreground and background containers, repositions it, tints it and
 * switches its layer. Spine events from the attack animations trigger the hit check and the
 * projectile throw.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;
using Spine;
using Spine.Unity;

public class TentacleController : MonoBehaviour
{
    /// <summary>
    /// Logical animation names, mapped to Spine animation names by animationIds.
    /// </summary>
    public enum TentacleAnimation
    {
        MeleeAttack,
        WaterAttackBubbles,
        Dive,
        TentacleIdle,
        WaitingAttack,
        RangedAttack,
        WaterOut,
    }

    /// <summary>
    /// Selects which particle group ActivateParticles toggles: chaseParticles or bubbleParticles.
    /// </summary>
    public enum ParticleType
    {
        Chase,
        Bubble
    }

    /// <summary>
    /// Passed as the AddAnimation delay, so each queued animation is timed from the end of the one
    /// before it, shifted by this small negative amount.
    /// </summary>
    private const float ANIMATION_DELAY = -0.02f;
	/// <summary>
	/// Local z offset given to the tentacle while it plays a ranged attack in the foreground
	/// container.
	/// </summary>
	public const float RANGE_LOCAL_Z = 1.13f;

    /* Inspector */
    [Header("Main")]
    public Transform container;
    public SkeletonAnimation skeletonAnimation;

    [Header("Projectile")]
    public Transform projectileSpawnPoint;
    public TentacleProjectileController projectilePrefab;

    [Header("Water")]
    public GameObject waterSplashParticle;
    public GameObject waterBubbleParticle;
    public GameObject chaseWaterBubbleParticle;

    [Header("Chase")]
    public float chaseMaxSpeed = 1f;
    /// <summary>
    /// The chase stops once the container's x is within this distance of the ship's x.
    /// </summary>
    public float chaseRange = 0.07f;
    public float chaseWaitToMoveTime = 0.5f;
    public float chaseWaitToAttackTime = 0.5f;
    /// <summary>
    /// Half-width of the band around the ship's x where a chase may not spawn.
    /// </summary>
    public float chaseMinSpawnDistance = 0.8f;

    [Header("Attack")]
    public Color bgTint = Color.gray;
    /// <summary>
    /// Tint applied while a ranged attack plays in the foreground.
    /// </summary>
    public Color rangeTint = Color.gray;

    /* Private */
    private Dictionary<TentacleAnimation, string> animationIds = new Dictionary<TentacleAnimation, string>()
    {
        { TentacleAnimation.MeleeAttack,          "meleeAttack" },
        { TentacleAnimation.WaterAttackBubbles,   "waterAttackBubbles" },
        { TentacleAnimation.Dive,                 "dive" },
        { TentacleAnimation.TentacleIdle,         "tentacleIdle" },
        { TentacleAnimation.WaitingAttack,        "waitingAttack" },
        { TentacleAnimation.RangedAttack,         "rangedAttack" },
        { TentacleAnimation.WaterOut,             "waterOut" },
    };
    /// <summary>
    /// Set by Configure; the sequences read its head position, attack deviation and
    /// foreground/background containers.
    /// </summary>
    private MonsterController monster;
    private ShipController ship;
    private Transform myTransform;

    /// <summary>
    /// Full width of the playable ocean; positions are clamped to half of it, minus half the ship's
    /// width.
    /// </summary>
    private float oceanWidth;
    [NonSerialized]
    public bool isBusy = false;
    public Collider2D hitbox;
    [NonSerialized]
    public TentacleProjectileController projectile;

    private ParticleSystem[] chaseParticles;
    private ParticleSystem[] bubbleParticles;

    /// <summary>
    /// Offset from the monster head's x at which the tentacle rests when idle in the background.
    /// </summary>
    private float idlePosX;

    private int defaultLayerId;
    private int invisibleLayerId;

    /* Behaviour */

    public void Configure(ShipController _ship, MonsterController _monster, float _oceanWidth, float _idlePosX)
    {
        ship = _ship;
        monster = _monster;
        oceanWidth = _oceanWidth;
        idlePosX = _idlePosX;
        myTransform = transform;

        SetOnPosition(monster.headPosition.x + idlePosX);

        /* Activate listener */
        TentacleListener listener = skeletonAnimation.GetComponent<TentacleListener>();
        listener.Configure(this);

        skeletonAnimation.state.Event += OnAnimationEvent;

        defaultLayerId = LayerMask.NameToLayer("Default");
        invisibleLayerId = LayerMask.NameToLayer("Invisible");

        skeletonAnimation.gameObject.layer = invisibleLayerId;

        chaseParticles = chaseWaterBubbleParticle.GetComponentsInChildren<ParticleSystem>();
        bubbleParticles = waterBubbleParticle.GetComponentsInChildren<ParticleSystem>();

        waterSplashParticle.SetActive(false);
        ActivateParticles(ParticleType.Bubble, false);
        ActivateParticles(ParticleType.Chase, false);
    }

    /* For hideAndAttack mechanic */
    public void MakeVisible()
    {
        StartCoroutine(MakeVisibleCoroutine());
    }

    private IEnumerator MakeVisibleCoroutine()
    {
        PlayAppear();
        yield return null;

        skeletonAnimation.gameObject.layer = defaultLayerId;
    }

    /// <summary>
    /// Stops whichever sequence is running and turns the particles off. Handlers already added to
    /// track entries and the isBusy flag are left as the stopped coroutine had them.
    /// </summary>
    public void OnMonsterDead()
    {
        StopAllCoroutines();
        ActivateParticles(ParticleType.Bubble, false);
        ActivateParticles(ParticleType.Chase, false);
    }

    /// <summary>
    /// Receives events authored in the Spine animations: attackBubbles checks for a hit, plays the
    /// sound, shows the splash and stops both particle groups; proyectileAttack throws the
    /// projectile held in the projectile field.
    /// </summary>
    private void OnAnimationEvent(TrackEntry trackEntry, Spine.Event e)
    {
        if (e.Data.Name == "attackBubbles")
        {
            ActivateHitboxes();
            DisposableSingleton<LogicReferences>.instance.audioManager.Play(AudioManager.AudioID.SFX_waterTentacleHit);
            waterSplashParticle.SetActive(true);
            ActivateParticles(ParticleType.Bubble, false);
            ActivateParticles(ParticleType.Chase, false);
        }
        else if (e.Data.Name == "proyectileAttack")
        {
            ThrowProjectile();
        }
        else
        {
            Log.Debug("OnAnimationEvent: Unkwown event '{0}'", e.Data.Name);
        }
    }

    /* Attack mechanic */
    public void PlayAttackSequence(bool aimAtShip, float _meleeBubbleTime, float targetX)
    {
        if (isBusy)
        {
            Log.Error("PlayAttackSequenceCoroutine: tentacle is busy");
            return;
        }

        StartCoroutine(PlayAttackSequenceCoroutine(aimAtShip, _meleeBubbleTime, targetX));
    }

    private IEnumerator PlayAttackSequenceCoroutine(bool aimAtShip, float _meleeBubbleTime, float targetX)
    {
        isBusy = true;
        bool isReady = false;

        // Dive replaces whatever track 0 was playing; everything after it is queued behind it.
        skeletonAnimation.state.SetAnimation(0, animationIds[TentacleAnimation.Dive], false);

        bool didStart = false;
        // Runs when WaitingAttack starts after the dive. With aimAtShip, x is random within
        // attackXDeviation of the ship; the clamp keeps it within the ocean minus half a ship
        // width, e.g. ocean 4 and ship 0.6 give the range -1.7 to 1.7.
        Spine.AnimationState.TrackEntryDelegate cb1 = (tEntry) =>
        {
            float posX = 0;
            if (aimAtShip)
            {
                posX = UnityEngine.Random.Range(ship.position.x - monster.baseConfig.attackXDeviation, ship.position.x + monster.baseConfig.attackXDeviation);
            }
            else
            {
                posX = targetX;
            }
            posX = Mathf.Clamp(posX, -oceanWidth * 0.5f + ship.shipWidth * 0.5f, oceanWidth * 0.5f - ship.shipWidth * 0.5f);

            myTransform.parent = monster.tentacleFgContainer;
            myTransform.localPosition = Vector3.zero;
            myTransform.localScale = Vector3.one;
            skeletonAnimation.skeleton.SetColor(Color.white);

            skeletonAnimation.gameObject.layer = invisibleLayerId;

            SetOnPosition(posX);
            ActivateParticles(ParticleType.Bubble, true);
            didStart = true;
        };
        TrackEntry entry1 = skeletonAnimation.state.AddAnimation(0, animationIds[TentacleAnimation.WaitingAttack], true, ANIMATION_DELAY);
        entry1.Start += cb1;

        // The coroutine holds here until cb1 has placed the tentacle, so the bubble timer starts
        // only once it is in position.
        while (!didStart) { yield return null; }

        float remainingTime = _meleeBubbleTime;
        while (remainingTime > 0)
        {
            remainingTime -= Time.deltaTime;
            yield return null;
        }
        
        // The hit check and splash come from this animation's attackBubbles event, handled in
        // OnAnimationEvent.
        skeletonAnimation.state.SetAnimation(0, animationIds[TentacleAnimation.WaterAttackBubbles], false);

        // When WaterOut starts, the tentacle is returned to the background container, tinted, and
        // put back at its idle x next to the monster head.
        Spine.AnimationState.TrackEntryDelegate cb3 = (tEntry) =>
        {
            myTransform.parent = monster.tentacleBgContainer;
            myTransform.localScale = Vector3.one;
            myTransform.localPosition = Vector3.zero;
            skeletonAnimation.skeleton.SetColor(bgTint);
            SetOnPosition(monster.headPosition.x + idlePosX);
        };
        TrackEntry entry3 = skeletonAnimation.state.AddAnimation(0, animationIds[TentacleAnimation.WaterOut], false, ANIMATION_DELAY);
        entry3.Start += cb3;

        // Starting TentacleIdle marks the end of the whole sequence.
        Spine.AnimationState.TrackEntryDelegate cb4 = (tEntry) =>
        {
            isReady = true;
        };
        TrackEntry entry4 = skeletonAnimation.state.AddAnimation(0, animationIds[TentacleAnimation.TentacleIdle], true, ANIMATION_DELAY);
        entry4.Start += cb4;

        // The skeleton moves from the Invisible layer back to Default one frame after the attack
        // animation is set.
        yield return null;
        skeletonAnimation.gameObject.layer = defaultLayerId;

        while (!isReady)
        {
            yield return 0;
        }

        // Handlers are removed only after all three entries have started, so each has fired once.
        waterSplashParticle.SetActive(false);

        entry1.Start -= cb1;
        entry3.Start -= cb3;
        entry4.Start -= cb4;

        isBusy = false;
    }

    /* Chase Mechanic */
    public void PlayChaseAttackSequence()
    {
        if (isBusy)
        {
            Log.Error("PlayChaseAttackSequenceCoroutine: tentacle is busy");
            return;
        }

        // Picks x in [-W/2, W/2 - 2d], with W the ocean width and d chaseMinSpawnDistance; any
        // value to the right of shipX - d is shifted by 2d, so the band (shipX - d, shipX + d] is
        // skipped. Example: W 4, d 0.8, ship at 0: range -2 to 0.4, and -0.5 becomes 1.1.
        float posX = UnityEngine.Random.value * (oceanWidth - 2f * chaseMinSpawnDistance) - oceanWidth * 0.5f;
        if (posX > ship.position.x - chaseMinSpawnDistance)
        {
            posX += 2f * chaseMinSpawnDistance;
        }
        // The clamp to the ship-width margins runs after the shift and can pull the spawn point
        // back inward.
        posX = Mathf.Clamp(posX, -oceanWidth * 0.5f + ship.shipWidth * 0.5f, oceanWidth * 0.5f - ship.shipWidth * 0.5f);

        StartCoroutine(PlayChaseAttackSequenceCoroutine(posX));
    }

    private IEnumerator PlayChaseAttackSequenceCoroutine(float spawnPosX)
    {
        isBusy = true;
        bool isReady = false;

        skeletonAnimation.state.SetAnimation(0, animationIds[TentacleAnimation.Dive], false);

        bool waitStarted = false;
        // Runs when WaitingAttack starts after the dive: moves to the foreground at the spawn x,
        // hidden on the Invisible layer, with chase particles on.
        Spine.AnimationState.TrackEntryDelegate cb1 = (tEntry) =>
        {
            myTransform.parent = monster.tentacleFgContainer;
            myTransform.localPosition = Vector3.zero;
            myTransform.localScale = Vector3.one;
            skeletonAnimation.skeleton.SetColor(Color.white);

            skeletonAnimation.gameObject.layer = invisibleLayerId;

            SetOnPosition(spawnPosX);
            ActivateParticles(ParticleType.Chase, true);
            waitStarted = true;
        };
        TrackEntry entry1 = skeletonAnimation.state.AddAnimation(0, animationIds[TentacleAnimation.WaitingAttack], true, ANIMATION_DELAY);
        entry1.TimeScale = 1f;
        entry1.Start += cb1;

        while (!waitStarted) { yield return null; }

        float time = 0;
        // Pause before moving, measured in scaled frame time.
        while (time < chaseWaitToMoveTime)
        {
            time += Time.deltaTime;
            yield return null;
        }

        // Each frame moves the container chaseMaxSpeed * deltaTime toward the ship, clamped to the
        // playable range. It stops when within chaseRange of the ship or when the ship is dead;
        // otherwise it keeps following.
        while (true)
        {
            float speedX = ship.position.x > container.position.x ? chaseMaxSpeed : -chaseMaxSpeed;
            float posX = container.position.x + speedX * Time.deltaTime;
            posX = Mathf.Clamp(posX, -oceanWidth * 0.5f + ship.shipWidth * 0.5f, oceanWidth * 0.5f - ship.shipWidth * 0.5f);
            container.position = new Vector3(posX, container.position.y, container.position.z);

            if (Mathf.Abs(container.position.x - ship.position.x) <= chaseRange)
            {
                break;
            }
            else if (ship.isDead)
            {
                break;
            }

            yield return null;
        }

        // Bubble particles mark the strike point during the wait before the attack.
        ActivateParticles(ParticleType.Bubble, true);

        time = 0;
        while (time < chaseWaitToAttackTime)
        {
            time += Time.deltaTime;
            yield return null;
        }
        // As in the melee sequence, the attackBubbles event of this animation performs the hit
        // check and stops the particles.
        skeletonAnimation.state.SetAnimation(0, animationIds[TentacleAnimation.WaterAttackBubbles], false);

        yield return null;
        skeletonAnimation.gameObject.layer = defaultLayerId;

        // On WaterOut start the tentacle returns to its idle place in the background.
        Spine.AnimationState.TrackEntryDelegate cb3 = (tEntry) =>
        {
            myTransform.parent = monster.tentacleBgContainer;
            myTransform.localScale = Vector3.one;
            myTransform.localPosition = Vector3.zero;
            skeletonAnimation.skeleton.SetColor(bgTint);
            SetOnPosition(monster.headPosition.x + idlePosX);
        };
        TrackEntry entry3 = skeletonAnimation.state.AddAnimation(0, animationIds[TentacleAnimation.WaterOut], false, ANIMATION_DELAY);
        entry3.Start += cb3;

        Spine.AnimationState.TrackEntryDelegate cb4 = (tEntry) =>
        {
            isReady = true;
        };
        TrackEntry entry4 = skeletonAnimation.state.AddAnimation(0, animationIds[TentacleAnimation.TentacleIdle], true, ANIMATION_DELAY);
        entry4.Start += cb4;

        while (!isReady)
        {
            yield return 0;
        }

        waterSplashParticle.SetActive(false);

        entry1.Start -= cb1;
        entry3.Start -= cb3;
        entry4.Start -= cb4;

        isBusy = false;
    }

	/* Range Attack Mechanic */
	public void PlayRangeAttackSequence(bool aimAtShip, float targetX, bool isTint)
    {
        if (isBusy)
        {
            Log.Error("PlayAttackSequenceCoroutine: tentacle is busy");
            return;
        }

        StartCoroutine(PlayRangeAttackSequenceCoroutine(aimAtShip, targetX, isTint));
    }

    private IEnumerator PlayRangeAttackSequenceCoroutine(bool aimAtShip, float targetX, bool isTint)
    {
        isBusy = true;
        bool isReady = false;

        skeletonAnimation.state.SetAnimation(0, animationIds[TentacleAnimation.Dive], false);

        // Runs when RangedAttack starts. The tentacle stands distanceFromTarget from the target on
        // the side toward x = 0, and its flip follows the target's side rather than its own x.
        // Example: target 0.3, distance 0.5: tentacle at -0.2, SetOnPosition leaves scale 1, then
        // scale becomes -1 because the target is right of 0.
        Spine.AnimationState.TrackEntryDelegate cb1 = (tEntry) =>
        {
            float posX = 0;
            if (aimAtShip)
            {
                posX = UnityEngine.Random.Range(ship.position.x - monster.baseConfig.attackXDeviation, ship.position.x + monster.baseConfig.attackXDeviation);
            }
            else
            {
                posX = targetX;
            }
            posX = Mathf.Clamp(posX, -oceanWidth * 0.5f + ship.shipWidth * 0.5f, oceanWidth * 0.5f - ship.shipWidth * 0.5f);

            float projectilePosX = posX > 0 ? posX - projectilePrefab.distanceFromTarget : posX + projectilePrefab.distanceFromTarget;

            myTransform.parent = monster.tentacleFgContainer;
            myTransform.localPosition = Vector3.forward * RANGE_LOCAL_Z;
            myTransform.localScale = Vector3.one;
            skeletonAnimation.skeleton.SetColor(rangeTint);
            SetOnPosition(projectilePosX);
            container.localScale = new Vector3(posX > 0 ? -1 : 1, 1, 1);

            // The spawned projectile is parented to the spawn point with zeroed local position and
            // rotation, so it follows the tentacle until thrown.
            projectile = DisposableSingleton<SceneReferences>.instance.tentacleProjectileManager.SpawnProjectiles(projectileSpawnPoint.position, posX, isTint);
            projectile.transform.parent = projectileSpawnPoint;
            projectile.transform.localPosition = Vector3.zero;
            projectile.transform.localRotation = Quaternion.identity;
        };
        TrackEntry entry1 = skeletonAnimation.state.AddAnimation(0, animationIds[TentacleAnimation.RangedAttack], false, ANIMATION_DELAY);
        entry1.Start += cb1;

        // On WaterOut start the tentacle returns to its idle place in the background with bgTint.
        Spine.AnimationState.TrackEntryDelegate cb2 = (tEntry) =>
        {
            myTransform.parent = monster.tentacleBgContainer;
            myTransform.localScale = Vector3.one;
            myTransform.localPosition = Vector3.zero;
            skeletonAnimation.skeleton.SetColor(bgTint);
            SetOnPosition(monster.headPosition.x + idlePosX);
        };
        TrackEntry entry2 = skeletonAnimation.state.AddAnimation(0, animationIds[TentacleAnimation.WaterOut], false, ANIMATION_DELAY);
        entry2.Start += cb2;

        Spine.AnimationState.TrackEntryDelegate cb4 = (tEntry) =>
        {
            isReady = true;
        };
        TrackEntry entry4 = skeletonAnimation.state.AddAnimation(0, animationIds[TentacleAnimation.TentacleIdle], true, ANIMATION_DELAY);
        entry4.Start += cb4;

        while (!isReady)
        {
            yield return 0;
        }

        entry1.Start -= cb1;
        entry2.Start -= cb2;
        entry4.Start -= cb4;

        isBusy = false;
    }

    /// <summary>
    /// Rises out of the water at the idle position in the background and ends in TentacleIdle.
    /// </summary>
    public void PlayAppear()
    {
        if (isBusy)
        {
            Log.Error("PlayAttackSequenceCoroutine: tentacle is busy");
            return;
        }

        StartCoroutine(PlayAppearCoroutine());
    }

    private IEnumerator PlayAppearCoroutine()
    {
        isBusy = true;
        bool isReady = false;

        // Reactivates the container that PlayHide deactivates.
        container.gameObject.SetActive(true);

        myTransform.parent = monster.tentacleBgContainer;
        myTransform.localScale = Vector3.one;
        myTransform.localPosition = Vector3.zero;
        skeletonAnimation.skeleton.SetColor(bgTint);
        SetOnPosition(monster.headPosition.x + idlePosX);

        skeletonAnimation.state.SetAnimation(0, animationIds[TentacleAnimation.WaterOut], false);

        Spine.AnimationState.TrackEntryDelegate cb1 = (tEntry) =>
        {
            isReady = true;
        };
        TrackEntry entry1 = skeletonAnimation.state.AddAnimation(0, animationIds[TentacleAnimation.TentacleIdle], true, ANIMATION_DELAY);
        entry1.Start += cb1;

        while (!isReady)
        {
            yield return 0;
        }

        entry1.Start -= cb1;

        isBusy = false;
    }

    /* Hide and Attack mechanic */
    public void PlayHideAndWait(Action cb)
    {
        if (isBusy)
        {
            Log.Error("PlayHideAndWait: tentacle is busy");
            return;
        }

        StartCoroutine(PlayHideAndWaitCoroutine(cb));
    }

    private IEnumerator PlayHideAndWaitCoroutine(Action cb)
    {
        isBusy = true;
        bool isReady = false;

        skeletonAnimation.state.SetAnimation(0, animationIds[TentacleAnimation.Dive], false);

        Spine.AnimationState.TrackEntryDelegate cb2 = (tEntry) =>
        {
            skeletonAnimation.gameObject.layer = invisibleLayerId;
            isReady = true;
        };

        TrackEntry entry2 = skeletonAnimation.state.AddAnimation(0, animationIds[TentacleAnimation.WaitingAttack], true, ANIMATION_DELAY);
        entry2.Start += cb2;

        while (!isReady)
        {
            yield return 0;
        }

        entry2.Start -= cb2;

        isBusy = false;
        // cb runs after isBusy is cleared, so the caller can start the next sequence from inside
        // it.
        cb();
    }

    /// <summary>
    /// Strikes at posX from the hidden waiting state, then goes back to waiting hidden and invokes
    /// cb. posX is used as given, without the clamp the other sequences apply.
    /// </summary>
    public void PlayAttackFromWait(float posX, float _meleeBubbleTime, Action cb)
    {
        if (isBusy)
        {
            Log.Error("PlayAttackFromWait: tentacle is busy");
            return;
        }

        StartCoroutine(PlayAttackFromWaitCoroutine(posX, _meleeBubbleTime, cb));
    }

    private IEnumerator PlayAttackFromWaitCoroutine(float posX, float _meleeBubbleTime, Action cb)
    {
        // Clears a splash that may still be showing from a previous strike.
        waterSplashParticle.SetActive(false);
        isBusy = true;
        bool isReady = false;

        myTransform.parent = monster.tentacleFgContainer;
        myTransform.localScale = Vector3.one;
        myTransform.localPosition = Vector3.zero;
        skeletonAnimation.skeleton.SetColor(Color.white);

        SetOnPosition(posX);
        ActivateParticles(ParticleType.Bubble, true);

        // The bubble delay here is timed by TimeManager's WaitForSeconds coroutine, unlike the
        // deltaTime loops in the other sequences.
        yield return StartCoroutine(Singleton<TimeManager>.instance.WaitForSeconds(_meleeBubbleTime));

        skeletonAnimation.state.SetAnimation(0, animationIds[TentacleAnimation.WaterAttackBubbles], false);

        // When the looping WaitingAttack starts again after the strike, the tentacle goes back to
        // the Invisible layer and the sequence is done.
        Spine.AnimationState.TrackEntryDelegate cb2 = (tEntry) =>
        {
            skeletonAnimation.gameObject.layer = invisibleLayerId;
            isReady = true;
        };

        TrackEntry entry2 = skeletonAnimation.state.AddAnimation(0, animationIds[TentacleAnimation.WaitingAttack], true, ANIMATION_DELAY);
        entry2.Start += cb2;

        // One frame after the attack animation is set, the skeleton is moved to the Default layer.
        yield return null;

        skeletonAnimation.gameObject.layer = defaultLayerId;

        while (!isReady)
        {
            yield return 0;
        }

        entry2.Start -= cb2;

        isBusy = false;
        ActivateParticles(ParticleType.Bubble, false);
        cb();
    }

    /// <summary>
    /// Ranged attack from the hidden waiting state, placed and flipped as in
    /// PlayRangeAttackSequence, ending back in WaitingAttack and then invoking cb.
    /// </summary>
    public void PlayRangeAttackFromWait(float targetPosX, Action cb)
    {
        if (isBusy)
        {
            Log.Error("PlayRangeAttackFromWait: tentacle is busy");
            return;
        }

        StartCoroutine(PlayRangeAttackFromWaitCoroutine(targetPosX, cb));
    }

    private IEnumerator PlayRangeAttackFromWaitCoroutine(float targetPosX, Action cb)
    {
        isBusy = true;
        bool isReady = false;

        float posX = targetPosX > 0 ? targetPosX - projectilePrefab.distanceFromTarget : targetPosX + projectilePrefab.distanceFromTarget;

        myTransform.parent = monster.tentacleFgContainer;
        myTransform.localPosition = Vector3.forward * RANGE_LOCAL_Z;
        myTransform.localScale = Vector3.one;
        skeletonAnimation.skeleton.SetColor(rangeTint);
        SetOnPosition(posX);
        container.localScale = new Vector3(targetPosX > 0 ? -1 : 1, 1, 1);

        skeletonAnimation.state.SetAnimation(0, animationIds[TentacleAnimation.RangedAttack], false);

        Spine.AnimationState.TrackEntryDelegate cb2 = (tEntry) =>
        {
            skeletonAnimation.gameObject.layer = invisibleLayerId;
            isReady = true;
        };

        TrackEntry entry2 = skeletonAnimation.state.AddAnimation(0, animationIds[TentacleAnimation.WaitingAttack], true, ANIMATION_DELAY);
        entry2.Start += cb2;

        // The projectile is spawned on the frame after RangedAttack is set, always with isTint
        // false.
        yield return null;

        skeletonAnimation.gameObject.layer = defaultLayerId;

        projectile = DisposableSingleton<SceneReferences>.instance.tentacleProjectileManager.SpawnProjectiles(projectileSpawnPoint.position, targetPosX, false);
        projectile.transform.parent = projectileSpawnPoint;
        projectile.transform.localPosition = Vector3.zero;
        projectile.transform.localRotation = Quaternion.identity;

        while (!isReady)
        {
            yield return 0;
        }

        entry2.Start -= cb2;

        isBusy = false;
        ActivateParticles(ParticleType.Bubble, false);
        cb();
    }

    /// <summary>
    /// Leaves the hidden waiting state by rising at the idle position in the background; cb runs
    /// once TentacleIdle has started.
    /// </summary>
    public void PlayAppearFromWait(Action cb)
    {
        if (isBusy)
        {
            Log.Error("PlayAppearFromWait: tentacle is busy");
            return;
        }

        StartCoroutine(PlayAppearFromWaitCoroutine(cb));
    }

    private IEnumerator PlayAppearFromWaitCoroutine(Action cb)
    {
        isBusy = true;
        bool isReady = false;

        myTransform.parent = monster.tentacleBgContainer;
        myTransform.localScale = Vector3.one;
        myTransform.localPosition = Vector3.zero;
        skeletonAnimation.skeleton.SetColor(bgTint);
        SetOnPosition(monster.headPosition.x + idlePosX);
        skeletonAnimation.state.SetAnimation(0, animationIds[TentacleAnimation.WaterOut], false);

        Spine.AnimationState.TrackEntryDelegate cb2 = (tEntry) =>
        {
            isReady = true;
        };

        TrackEntry entry2 = skeletonAnimation.state.AddAnimation(0, animationIds[TentacleAnimation.TentacleIdle], true, ANIMATION_DELAY);
        entry2.Start += cb2;

        yield return null;
        skeletonAnimation.gameObject.layer = defaultLayerId;

        while (!isReady)
        {
            yield return 0;
        }

        entry2.Start -= cb2;

        isBusy = false;
        waterSplashParticle.SetActive(false);
        cb();
    }

    /// <summary>
    /// Has no busy check, so it can interrupt a running sequence: that sequence is stopped first.
    /// It sets isBusy and clears it again itself.
    /// </summary>
    public void PlayHide(Action cb)
    {
        StopAllCoroutines();
        StartCoroutine(PlayHideCoroutine(cb));
    }

    /// <summary>
    /// Waits for the Complete event of Dive itself rather than a queued animation, then deactivates
    /// the container; PlayAppear turns it back on.
    /// </summary>
    private IEnumerator PlayHideCoroutine(Action cb)
    {
        isBusy = true;
        bool isReady = false;

        TrackEntry entry1 = skeletonAnimation.state.SetAnimation(0, animationIds[TentacleAnimation.Dive], false);
        Spine.AnimationState.TrackEntryDelegate cb1 = (tEntry) =>
        {
            isReady = true;
        };
        entry1.Complete += cb1;

        while (!isReady)
        {
            yield return 0;
        }

        entry1.Complete -= cb1;

        isBusy = false;
        container.gameObject.SetActive(false);
        cb();
    }

    /// <summary>
    /// Moves the container to world x = posX, keeping y and z, and flips it horizontally for
    /// positive x; x = 0 counts as the unflipped side.
    /// </summary>
    public void SetOnPosition(float posX)
    {
        container.position = new Vector3(posX, container.position.y, container.position.z);
        if (posX > 0)
        {
            container.localScale = new Vector3(-1f, 1f, 1f); // yes, I'm also surprised that this is needed, flipping in Spine with an odd position
        }
        else
        {
            container.localScale = Vector3.one;
        }
    }

    /* Collisions */
    public void ActivateHitboxes()
    {
        if (ship == null || ship.isDead || monster.isDead)
        {
            return;
        }

        if (ship.isInvincible)
        {
            return;
        }

        if (hitbox.IsTouching(ship.hurtbox))
        {
            ship.DoDamage(false);
        }
    }

    /// <summary>
    /// Releases the held projectile: it is reparented under the ship's parent so it stops following
    /// the spawn point, activated, and the field cleared so a second event only logs an error.
    /// </summary>
    public void ThrowProjectile()
    {
        if (projectile == null)
        {
            Log.Error("Projectile not found");
            return;
        }

        DisposableSingleton<LogicReferences>.instance.audioManager.Play(AudioManager.AudioID.SFX_projectileThrow03);

        projectile.transform.parent = DisposableSingleton<SceneReferences>.instance.ship.transform.parent;
        projectile.Activate();

        projectile = null;
    }

    /// <summary>
    /// While valid is false, SkeletonAnimation skips its updates, so the animation and its queued
    /// Start events hold still.
    /// </summary>
    public void Pause(bool shouldPause)
    {
        skeletonAnimation.valid = !shouldPause;
    }

    /// <summary>
    /// Enables the group's parent object, then for each child system sets emission on or off
    /// between deactivating and reactivating its object.
    /// </summary>
    private void ActivateParticles(ParticleType particleType, bool shouldActivate)
    {
        ParticleSystem[] particles = null;
        
        if (particleType == ParticleType.Chase)
        {
            particles = chaseParticles;
            chaseWaterBubbleParticle.SetActive(true);
        }
        else if (particleType == ParticleType.Bubble)
        {
            particles = bubbleParticles;
            waterBubbleParticle.SetActive(true);
        }

        foreach (ParticleSystem particle in particles)
        {
            particle.gameObject.SetActive(false);
            ParticleSystem.EmissionModule em = particle.emission;
            em.enabled = shouldActivate;
            particle.gameObject.SetActive(true);
        }
    }
}
