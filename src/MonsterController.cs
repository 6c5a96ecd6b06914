/*
 * Builds and runs the sea monster: Configure instantiates the head, its eye anchors, one eye per
 * configured count, the tentacles and one attack component per pattern, then parks the monster far
 * to the right. Configure must run before Appear or _Update, since the fields they use are null
 * until then. Appear plays the head's appear animation and sets isActive only after OnAppearDone
 * is called; from then on _Update moves the monster and runs the current attack pattern, picking a
 * new random pattern whenever it finishes. Health lives in the eyes, and currentHp here reaches
 * zero only when every eye is dead, which triggers OnKilled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MonsterController : MonoBehaviour
{
    public const float SPAWN_POS_Y = -2.6f;
    
    public Transform headTransform;
    public Transform headContainer;
    public List<TentacleController> tentacles;
    public MonsterEyeController eyePrefab;
    public TentacleController tentaclePrefab;
	public Transform tentacleBgContainer;
	public Transform tentacleFgContainer;
    [NonSerialized]
    public bool isDead = false;
    [NonSerialized]
    public bool isReviving;
    float _currentHp;
    /// <summary>
    /// Every assignment refreshes the scene's health bar, so ReceiveDamage updates the bar on each
    /// write, including the clamp that follows the subtraction.
    /// </summary>
    public float currentHp { get { return _currentHp; } set { _currentHp = value; DisposableSingleton<SceneReferences>.instance.monsterHealthBar.UpdateBar(); } }
    MonsterMovementBehavior movementBehavior;
    [NonSerialized]
    public MonsterBaseConfig baseConfig;
    ShipController ship;
    float oceanWidth;
    
    /// <summary>
    /// Reads baseConfig, so it is valid only after Configure has assigned it.
    /// </summary>
    public float monsterWidth
    {
        get
        {
            return baseConfig.monsterWidth;
        }
    }

    
    
    [NonSerialized]
    public MonsterDefinition monsterDefinition;
    
    AttackConfiguration currentAttackConfig;    
    MonsterAttackBehavior currentAttackBehavior;
    /// <summary>
    /// Holds one component per pattern, added once in Configure; switching patterns reuses these
    /// components and re-configures them instead of adding new ones.
    /// </summary>
    Dictionary<AttackPatternType, MonsterAttackBehavior> attackBehaviors;
    
    [NonSerialized]
    public List<MonsterEyeController> eyes;
    [NonSerialized]
    public bool isActive = false;

    public Vector3 headPosition { get { return headTransform.position; } }

    public void Configure(float _oceanWidth, MonsterDefinition _monsterDefinition)
    {
    monsterDefinition = _monsterDefinition;

    // creating head
    MonsterHeadController monsterHeadInstance = Instantiate(monsterDefinition.monsterHeadPrefab);

    Transform monsterHeadTransformInstance = monsterHeadInstance.transform;

    // Reparenting keeps the world transform and so rewrites localScale; the prefab's own scale is
    // saved here and put back after the move.
    Vector3 scale = monsterHeadTransformInstance.localScale;
    
    
    monsterHeadTransformInstance.parent = headContainer;
    monsterHeadTransformInstance.localPosition = Vector3.zero;
    monsterHeadTransformInstance.localRotation = Quaternion.identity;
    monsterHeadTransformInstance.localScale = scale;

    EyePositionConfig epcInstance = Instantiate(monsterDefinition.eyePositionConfigPrefab);
    monsterHeadInstance.SetEyePositions(epcInstance);

    isHeadBusy = false;

    headAnimator = headTransform.GetComponentInChildren<Animator>();

    MonsterConfig monsterConfig = GetComponent<MonsterConfig>();
    baseConfig = monsterConfig.baseConfig;
    ship = DisposableSingleton<SceneReferences>.instance.ship;
    this.oceanWidth = _oceanWidth;

    tentacles = new List<TentacleController>();
    eyes = new List<MonsterEyeController>();
    // Splits the total evenly, so the eyes' health adds up to totalHp; for example, 300 over 3
    // eyes gives each eye 100.
    float eyeMaxLife = monsterDefinition.totalHp / monsterDefinition.eyesQuantity;
    for (int i = 0; i < monsterDefinition.eyesQuantity; i++)
    {
        MonsterEyeController newEye = Instantiate(eyePrefab);
        eyes.Add(newEye);
        // The head's eye anchor list needs at least eyesQuantity entries, or this index fails.
        newEye.transform.parent = monsterHeadInstance.eyesPositions[i];
        newEye.transform.localPosition = Vector3.zero;
        newEye.transform.localScale = Vector3.one;
        newEye.transform.localRotation = Quaternion.identity;
        newEye.Configure(eyeMaxLife);
    }
    
    currentHp = monsterDefinition.totalHp;
    
    movementBehavior = GetComponent<MonsterMovementBehavior>();
    movementBehavior.Configure(headTransform, baseConfig, oceanWidth);
    // The start point is two ocean widths to the right of the root, well off to the side. The
    // target of 0 gives the movement a centre to head for.
    movementBehavior.SetPosition(GetStartLocalPos());
    movementBehavior.SetTargetX(0f);

        attackBehaviors = new Dictionary<AttackPatternType, MonsterAttackBehavior>();
    attackBehaviors.Add(AttackPatternType.Regular, gameObject.AddComponent<RegularAttackBehavior>());
    attackBehaviors.Add(AttackPatternType.Simultaneous, gameObject.AddComponent<SimultaneusAttackBehavior>());
    attackBehaviors.Add(AttackPatternType.Succession, gameObject.AddComponent<SuccessionAttackBehavior>());
        attackBehaviors.Add(AttackPatternType.Figure, gameObject.AddComponent<FigureAttackBehavior>());

        SetState();
    }

    /// <summary>
    /// currentAttackBehavior is cleared before the random pick so that no pattern is left out as
    /// the one already in use.
    /// </summary>
    void SetState()
    {
	    isActive = false;
	    currentAttackConfig = monsterDefinition.attackConfiguration;
	    CreateTentacles(monsterDefinition.limbsQuantity);
	    
	    currentAttackBehavior = null;
	    SetRandomAttackBehavior();

	    isDead = false;
	    isReviving = false;
    }

    /// <summary>
    /// The eyes hold the real health; this total is clamped to at least 1 while any eye is alive,
    /// so the bar never reads zero early. For example, 5 hp minus 10 damage with one eye left alive
    /// gives -5, which is clamped to 1. Once every eye is dead it is set to 0 and the scene's
    /// monster is told it was killed.
    /// </summary>
    public void ReceiveDamage(float damage)
    {
    currentHp -= damage;

	    bool allEyesAreDead = true;
	    foreach (MonsterEyeController monsterEyeController in eyes)
	    {
		    if(!monsterEyeController.isDead){
				allEyesAreDead = false;
			    currentHp = Mathf.Clamp(currentHp, 1f, monsterDefinition.totalHp);
			    break;
		    }
	    }
	    if(allEyesAreDead){
                
			    currentHp = 0f;
			    DisposableSingleton<SceneReferences>.instance.monster.OnKilled();
	    }
    }
    
    /// <summary>
    /// Collects every enabled pattern except the one now running and picks one at random. For
    /// example, if Regular and Figure are enabled and Regular is running, Figure is the only
    /// choice. If the list ends up empty, as when the only enabled pattern is the current one, the
    /// choice falls back to Regular.
    /// </summary>
    void SetRandomAttackBehavior()
    {
	    List<AttackPatternType> possibleNewPatterns = new List<AttackPatternType>();

	    bool alreadyUsingRegular = currentAttackBehavior != null && currentAttackBehavior.attackPatternType == AttackPatternType.Regular;
	    if (currentAttackConfig.regularAttackConfiguration.isEnabled && !alreadyUsingRegular)
	    {
		    possibleNewPatterns.Add(AttackPatternType.Regular);
	    }

	    bool alreadyUsingSimultaneus = currentAttackBehavior != null && currentAttackBehavior.attackPatternType == AttackPatternType.Simultaneous;
	    if (currentAttackConfig.simultaneusAttackConfiguration.isEnabled && !alreadyUsingSimultaneus)
	    {
		    possibleNewPatterns.Add(AttackPatternType.Simultaneous);
		    
	    }

	    bool alreadyUsingSuccession = currentAttackBehavior != null && currentAttackBehavior.attackPatternType == AttackPatternType.Succession;
	    if (currentAttackConfig.successionAttackConfiguration.isEnabled && !alreadyUsingSuccession)
	    {
		    possibleNewPatterns.Add(AttackPatternType.Succession);
	    }

	    bool alreadyUsingFigure = currentAttackBehavior != null && currentAttackBehavior.attackPatternType == AttackPatternType.Figure;
	    if (currentAttackConfig.figureAttackConfiguration.isEnabled && !alreadyUsingFigure)
	    {
		    possibleNewPatterns.Add(AttackPatternType.Figure);
	    }
	    
	    AttackPatternType newPattern = AttackPatternType.Regular;
	    if (possibleNewPatterns.Count > 0)
	    {
		    int randomIndex = UnityEngine.Random.Range(0, possibleNewPatterns.Count);
		    newPattern = possibleNewPatterns[randomIndex];
	    }

	    SetAttackBehaviour(newPattern);

    }

    /// <summary>
    /// The chosen behaviour is re-configured and its timer restarted on every pick, so a reused
    /// component starts fresh.
    /// </summary>
    void SetAttackBehaviour(AttackPatternType attackPatternType)
    {
	    currentAttackBehavior = attackBehaviors[attackPatternType];
	    currentAttackBehavior.Configure(oceanWidth, currentAttackConfig);
	    currentAttackBehavior.ResetAttackTimer();
    }

    /// <summary>
    /// Grows or shrinks the list to the requested count. Removed tentacles come off the end and end
    /// any projectile in flight before they are destroyed. New tentacles stay hidden until
    /// MakeTentaclesVisible.
    /// </summary>
    void CreateTentacles(int tentacleQuantity)
    {
	    TentacleController tentacleInstance = null;

	    while (tentacles.Count > tentacleQuantity)
	    {
		    tentacleInstance = tentacles[tentacles.Count - 1];
		    tentacles.RemoveAt(tentacles.Count - 1);
		    if(tentacleInstance.projectile != null){
			    tentacleInstance.projectile.EndTrajectory();
		    }
		    Destroy(tentacleInstance.gameObject);
	    }
	    while (tentacles.Count < tentacleQuantity)
	    {
		    tentacleInstance = Instantiate(tentaclePrefab);
		    tentacleInstance.transform.parent = tentacleBgContainer;
		    tentacleInstance.transform.localScale = Vector3.one;
		    tentacleInstance.transform.localPosition = Vector3.zero;
		    tentacleInstance.container.gameObject.SetActive(false);
		    tentacles.Add(tentacleInstance);
		    int tentacleIndex = tentacles.Count - 1;
		    // Spreads the tentacles evenly around the centre using the final count. With
		    // oceanWidth 10 and 4 tentacles, indices 0 to 3 give -3.75, -1.25, 1.25 and 3.75.
		    float spawnOffset = (oceanWidth*(tentacleIndex-(tentacleQuantity-1)*0.5f)/(tentacleQuantity));
		    tentacleInstance.Configure(ship, this,  oceanWidth , spawnOffset);
	    }
    }

    public void MakeTentaclesVisible(){
		foreach (TentacleController tentacleController in tentacles)
		{
			tentacleController.MakeVisible();
		}
    }

    /// <summary>
    /// Returns the first eye in list order whose enabled hurt box contains the point, or null. Dead
    /// eyes have their hurt box disabled, so they are skipped.
    /// </summary>
    public MonsterEyeController CheckCollision(Vector2 point)
    {
	    MonsterEyeController eyeTouched = null;
	    for (int i = 0; i < eyes.Count; i++)
	    {
		    Collider2D hurtBox = eyes[i].hurtBox;
		    if(!hurtBox.enabled){
			    continue;
		    }
		    if (hurtBox.OverlapPoint(point))
		    {
			    eyeTouched = eyes[i];
			    break;
		    }
	    }
	    return eyeTouched;
    }

    public void _Update()
    {
	    // A zero delta means time is paused, and nothing updates.
	    if (Time.deltaTime == 0)
	    {
		    return;
	    }
	    
	    // Eyes keep tracking the ship even while the monster is inactive or dead.
	    for (int i = 0; i < eyes.Count; i++)
	    {
		    eyes[i]._Update();
	    }
	    if (!isDead && isActive)
	    {
		    movementBehavior._Update();
		    // During the intro the attack timer does not advance, but the pattern can still be
		    // switched below.
		    if(DisposableSingleton<LogicReferences>.instance.minigameController.state != MinigameController.State.Intro){
                    currentAttackBehavior._Update();
		    }
		    if (currentAttackBehavior.HasFinished())
		    {
			    SetRandomAttackBehavior();
		    }
	    }else{
                    // UpdateSink does nothing unless the monster is dead and not reviving, so an
                    // inactive monster that has not yet appeared stays put.
                    movementBehavior.UpdateSink();
	    }
    }

    Animator headAnimator;

    public void Appear()
    {
        // The flag is set before the coroutine starts so that its wait loop holds until
        // OnAppearDone clears the flag.
        isOnAppearAnimation = true;
        StartCoroutine(AppearCoroutine());
    }

    bool isOnAppearAnimation = false;
    bool isOnCreateDebrisAnimation = false;
    [NonSerialized]
    public bool isHeadBusy;

    [NonSerialized]
    public bool isWaitingForDebrisTrigger;

    [NonSerialized]
    public bool hasAppeared = false;

    public void OnAppearDone()
    {
        isOnAppearAnimation = false;
    }

    /// <summary>
    /// Moves the monster to the world origin, overriding the off-screen start from Configure.
    /// Attacks and movement begin only after the appear animation reports done.
    /// </summary>
    public IEnumerator AppearCoroutine()
    {
	    movementBehavior.SetPosition(Vector3.zero);
	    movementBehavior.SetTargetX(0f);
	    hasAppeared = true;

	    headAnimator.SetTrigger("Appear");
            while (isOnAppearAnimation)
            {
                yield return null;
            }
	    isActive = true;
    }

    public void OnCreateDebrisDone()
    {
        isOnCreateDebrisAnimation = false;
    }

    public void OnDebrisTrigger()
    {
        isWaitingForDebrisTrigger = false;
    }

    /// <summary>
    /// isWaitingForDebrisTrigger is cleared by OnDebrisTrigger, and isHeadBusy is cleared by the
    /// coroutine once OnCreateDebrisDone ends its wait.
    /// </summary>
    public void CreateDebrisAnimation()
    {
	    isWaitingForDebrisTrigger = true;
        isHeadBusy = true;
        isOnCreateDebrisAnimation = true;
        StartCoroutine(CreateDebrisAnimationCoroutine());
    }

    IEnumerator CreateDebrisAnimationCoroutine()
    {
	    headAnimator.SetTrigger("CreateDebris");
            while (isOnCreateDebrisAnimation)
            {
                yield return null;
            }
        isHeadBusy = false;
    }

    public void OnKilled()
    {
	    isDead = true;

	    if (currentAttackBehavior != null)
	    {
		    currentAttackBehavior.OnMonsterDead();
	    }

	    // The loop walks backwards because each tentacle is removed from the list inside it. Each
	    // tentacle is destroyed only in its hide callback, which keeps its own copy of the loop
	    // variable.
	    for (int i = tentacles.Count - 1; i >= 0; i--)
	    {
		    TentacleController tentacle = tentacles[i];

		    if(tentacle.projectile != null){
			    tentacle.projectile.EndTrajectory();
		    }
		    
		    tentacle.OnMonsterDead();

		    tentacle.PlayHide(() =>
		    {
			    Destroy(tentacle.gameObject);
		    });
		    tentacles.Remove(tentacle);
	    }

	    // Achievements
	    SocialManager.instance.IncrementAchievement(SocialManager.AchievementType.Seaworthy, 1);
		SocialManager.instance.IncrementAchievement(SocialManager.AchievementType.Seasoned_Hunter, 1);
		SocialManager.instance.IncrementAchievement(SocialManager.AchievementType.Veteran_Hunter, 1);
		
		PersistenceManager.instance.OnMonsterKilled();

		// sounds stop
		DisposableSingleton<LogicReferences>.instance.audioManager.StopLoop(AudioManager.AudioID.AMB_seaStorm);
		DisposableSingleton<LogicReferences>.instance.audioManager.StopLoop(AudioManager.AudioID.AMB_seaShip);
		DisposableSingleton<LogicReferences>.instance.musicController.FadeOut(0.3f, null);
		headAnimator.SetTrigger("Die");
		DisposableSingleton<SceneReferences>.instance.screenShakeController.Shake(Int32.MaxValue, 0.03f);

		// Game over is signalled last, after the achievements, the save, the audio cut and the
		// death animation.
		DisposableSingleton<LogicReferences>.instance.minigameController.OnEndGame();
    }
    
    /// <summary>
    /// In the editor this can run before Configure, so baseConfig is fetched on demand. It draws a
    /// square, monsterWidth on a side, centred on the head.
    /// </summary>
    void OnDrawGizmos() {
    	Gizmos.color = Color.red;
        if (baseConfig == null)
        {
            baseConfig = GetComponent<MonsterConfig>().baseConfig;
        }

        Vector3 topRight = headTransform.position + new Vector3(baseConfig.monsterWidth * 0.5f, baseConfig.monsterWidth * 0.5f, 0);
        Vector3 topLeft = headTransform.position + new Vector3(baseConfig.monsterWidth * -0.5f, baseConfig.monsterWidth * 0.5f, 0);
        Vector3 bottomLeft = headTransform.position + new Vector3(baseConfig.monsterWidth * -0.5f, baseConfig.monsterWidth * -0.5f, 0);
        Vector3 bottomRight = headTransform.position + new Vector3(baseConfig.monsterWidth * 0.5f, baseConfig.monsterWidth * -0.5f, 0);
        Gizmos.DrawLine(topRight, topLeft);
        Gizmos.DrawLine(topLeft, bottomLeft);
        Gizmos.DrawLine(bottomLeft, bottomRight);
        Gizmos.DrawLine(bottomRight, topRight);
    }

    Vector3 GetStartLocalPos()
    {
	    Transform monsterRootTransform = headTransform.parent;
	    // Despite the name, the result is a world-space point: two ocean widths along the root's
	    // local x axis.
	    return monsterRootTransform.TransformPoint(new Vector3(oceanWidth * 2f, 0f, 0f));
    }

	/// <summary>
	/// Picks a random idle tentacle. It returns false when every tentacle is busy, so the caller
	/// knows the attack was skipped. The chase and range variants below choose their tentacle the
	/// same way.
	/// </summary>
	public bool AttackWithTentacleMelee(float meleeBubbleTime, bool aimAtShip=true, float targetX=0f)
	{
		List<int> availableTentacles = new List<int>();
		
		for (int i = 0; i < tentacles.Count; i++)
		{
			if (!tentacles[i].isBusy)
			{
				availableTentacles.Add(i);
			}
		}
		if (availableTentacles.Count == 0)
		{
			Log.Debug("AttackWithTentacleMelee: no available tentacle...skipping attack");
			return false;
		}
		int randomIndex = UnityEngine.Random.Range(0, availableTentacles.Count);
		TentacleController tentacle = tentacles[availableTentacles[randomIndex]];
		
		tentacle.PlayAttackSequence(aimAtShip, meleeBubbleTime , targetX);
		
		return true;
	}
	
	public bool AttackWithTentacleChase()
	{
		List<int> availableTentacles = new List<int>();

		for (int i = 0; i < tentacles.Count; i++)
		{
			if (!tentacles[i].isBusy)
			{
				availableTentacles.Add(i);
			}
		}
		if (availableTentacles.Count == 0)
		{
			Log.Debug("AttackWithTentacleChase: no available tentacle...skipping attack");
			return false;
		}
		int randomIndex = UnityEngine.Random.Range(0, availableTentacles.Count);
		TentacleController tentacle = tentacles[availableTentacles[randomIndex]];
		
		tentacle.PlayChaseAttackSequence();
		
		return true;
	}

	public bool AttackWithTentacleRange(bool aimAtShip, float targetX, bool isTint)
	{
		List<int> availableTentacles = new List<int>();
		
		for (int i = 0; i < tentacles.Count; i++)
		{
			if (!tentacles[i].isBusy)
			{
				availableTentacles.Add(i);
			}
		}
		if (availableTentacles.Count == 0)
		{
			Log.Debug("AttackWithTentacleRange: no available tentacle...skipping attack");
			return false;
		}
		int randomIndex = UnityEngine.Random.Range(0, availableTentacles.Count);
		TentacleController tentacle = tentacles[availableTentacles[randomIndex]];
		
		tentacle.PlayRangeAttackSequence(aimAtShip, targetX, isTint);
		
		return true;
	}

	/// <summary>
	/// One random draw is tested against cumulative thresholds. With melee 0.3, range 0.2, tint
	/// 0.1, debris 0.1 and fish 0.1, a roll of 0.45 fires a range attack and 0.75 summons fish. A
	/// roll of 0.9 falls through to a chase, which takes whatever probability is left.
	/// </summary>
	public bool DoRegularAttack(float meleeBubbleTime)
	{
		
		float rand = UnityEngine.Random.value;

		float meleeChance = baseConfig.GetMeleeChanceOnRegular();
		float rangeChance = baseConfig.GetRangeChanceOnRegular();
		float tintChance = baseConfig.GetTintChanceOnRegular();
		float debrisChance = baseConfig.GetDebrisChanceOnRegular();

		if (rand < meleeChance)
		{
			return AttackWithTentacleMelee(meleeBubbleTime, true, 0f); //melee
		}
		
		if (rand < meleeChance + baseConfig.GetRangeChanceOnRegular())
		{
			return AttackWithTentacleRange(true, 0f, false); //ranged
		}
		
		if (rand < meleeChance + rangeChance + baseConfig.GetTintChanceOnRegular())
		{
			return AttackWithTentacleRange(true, 0f, true); //tint
		}

		if (rand < meleeChance + rangeChance + tintChance + baseConfig.GetDebrisChanceOnRegular())
		{
			return AttackWithDebris(baseConfig.debrisMaxQuantity);
		}

		if (rand < meleeChance + rangeChance + tintChance + debrisChance + baseConfig.GetFishEnemyChanceOnRegular())
		{
			return AttackWithFish();
		}

		return AttackWithTentacleChase();
	}

	
	/// <summary>
	/// Forwards to the scene's debris manager and passes its success flag back unchanged.
	/// </summary>
	public bool AttackWithDebris(int quantity)
	{
		return DisposableSingleton<SceneReferences>.instance.debrisManager.AttackWithDebris(quantity);
	}

	public bool AttackWithFish()
	{
		return DisposableSingleton<SceneReferences>.instance.fishEnemyManager.AttackWithFish();
	}
}
