/*
 * Projectile and pickup code reads ship and monster through this component every frame. The hunt
 * therefore needs them set before any projectile flies or any pickup spawns. The serialized fields
 * below them are set in the scene.
 */
using System;
using UnityEngine;

/// <summary>
/// Hunt-scene holder of the scene's objects, reached through
/// DisposableSingleton&lt;SceneReferences&gt;.instance. ship, monster and sceneryController are
/// created by MinigameController when the hunt starts.
/// </summary>
public class SceneReferences : DisposableSingleton<SceneReferences>
{
    /// <summary>
    /// Not serialized, so these fields stay null until they are assigned at run time.
    /// </summary>
    [NonSerialized]
    public ShipController ship;
    [NonSerialized]
    public MonsterController monster;
    [NonSerialized]
    public SceneryController sceneryController;

    public ProjectileManager projectileManager;
    public ProjectileSwapManager projectileSwapManager;
    public ProjectileIconController projectileIconController;
    public TentacleProjectileManager tentacleProjectileManager;
    public DamageFlyupManager damageFlyupManager;
    public DebrisManager debrisManager;
    public FishEnemyManager fishEnemyManager;
    public VfxManager vfxManager;
    public MonsterHealthBar monsterHealthBar;
    public CloudBlessingController cloudBlessingController;
    public StormBlessingController stormBlessing;
    public BlessingIconController blessingIcon;
    public ScreenShakeController screenShakeController;
    public Transform reviveParticle;
    public ShipTextBubbleController leftShipTextBubble;
    public ShipTextBubbleController rightShipTextBubble;
    public ShipUiTExtBubbleController tutorialTextBubbles;
}
