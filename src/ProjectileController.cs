using System;
using UnityEngine;

/// <summary>
/// The ship's pooled projectile, one prefab per ProjectileType. ProjectileManager calls Shoot on
/// each spawn and drives _Update. It flies an arc toward the monster's side; on the way down the
/// first live eye it touches takes the damage of the player's upgrade level, and the projectile
/// goes back to its pool on that hit or once it has fallen into the sea.
/// </summary>
public class ProjectileController : MonoBehaviour
{
    public enum Direction
    {
        Left,
        Right
    }

    public ProjectileType projectileType;

    [Header("Firing")]
    public float fireDelay = 1f;
    public float burstDelay = 0.1f;
    public int numberOfProjectilesFired = 1;

    [Header("Flight")]
    public float horizontalDistance = 2f; // Distance covered when the arc is back at its launch height.
    public float horizontalDeviation = 0.3f; // Later projectiles of a burst scatter by up to this much.
    public float maxHeight = 2f;
    public float travellingDurationTime = 1f; // Time to rise and come back down to the launch height.
    public float distanceToFloor = 1f;
    public float rotationAngularSpeed = 10f;

    public AudioManager.AudioID throwSfx = AudioManager.AudioID.SFX_projectileThrow01;

    private float gravity;
    private float xSpeed;
    private float currentYSpeed;
    private float initialHeight;
    private Transform myTransform;

    private ProjectileController prefab;
    private Action<ProjectileController, ProjectileController> onEndTrajectory;

    /// <summary>
    /// Resets every per-flight field because the instance is reused from the pool. The position
    /// must already be set: the arc starts from it.
    /// </summary>
    public void Shoot(Direction direction, int index, ProjectileController _prefab, Action<ProjectileController, ProjectileController> _onEndTrajectory)
    {
        this.prefab = _prefab;
        this.onEndTrajectory = _onEndTrajectory;
        this.myTransform = transform;

        // The first projectile of a burst flies the nominal distance, the rest scatter around it.
        float distanceToMove = horizontalDistance;
        if (index > 0)
        {
            distanceToMove += UnityEngine.Random.Range(-horizontalDeviation, horizontalDeviation);
        }

        // Peaks at maxHeight halfway through travellingDurationTime, e.g. height 2 and time 1 give
        // gravity 16 and a start speed of 8.
        gravity = 8f * maxHeight / (travellingDurationTime * travellingDurationTime);
        currentYSpeed = gravity * travellingDurationTime / 2f;
        xSpeed = distanceToMove / travellingDurationTime;
        xSpeed = (direction == Direction.Left) ? -xSpeed : xSpeed;
        initialHeight = myTransform.position.y;
        myTransform.rotation = Quaternion.identity;

        DisposableSingleton<LogicReferences>.instance.audioManager.Play(throwSfx);
    }

    public void _Update()
    {
        currentYSpeed -= gravity * Time.deltaTime;
        myTransform.position += new Vector3(xSpeed, currentYSpeed, 0) * Time.deltaTime;

        Vector3 axis = xSpeed > 0 ? Vector3.back : Vector3.forward;
        myTransform.Rotate(axis, rotationAngularSpeed * Time.deltaTime * Mathf.Rad2Deg);

        // Eyes are only hit on the way down.
        if (currentYSpeed < 0)
        {
            MonsterController monster = DisposableSingleton<SceneReferences>.instance.monster;
            MonsterEyeController eye = monster.CheckCollision(new Vector2(myTransform.position.x, myTransform.position.y));
            if (eye != null)
            {
                HitEye(monster, eye);
                EndTrajectory();
                return;
            }
        }

        if (myTransform.position.y < initialHeight - distanceToFloor)
        {
            EndTrajectory();
        }
    }

    /// <summary>
    /// Damage is the upgrade damage at the player's saved level for this type. Under the
    /// CriticalHit blessing a hit is critical at criticalHitRate and multiplied by
    /// criticalHitDamageFactor.
    /// </summary>
    void HitEye(MonsterController monster, MonsterEyeController eye)
    {
        PersistenceManager persistence = Singleton<PersistenceManager>.instance;
        float damage = persistence.projectileProgression.GetUpgrades(projectileType)[persistence.GetProjectileLevel(projectileType)].damage;

        MinigameController minigameController = DisposableSingleton<LogicReferences>.instance.minigameController;
        bool isCritical = minigameController.dm.blessingType == BlessingType.CriticalHit
            && UnityEngine.Random.value < minigameController.blessingsConfig.criticalHitRate;
        if (isCritical)
        {
            damage *= minigameController.blessingsConfig.criticalHitDamageFactor;
        }

        DisposableSingleton<LogicReferences>.instance.audioManager.Play(AudioManager.AudioID.SFX_projectileHit);

        monster.ReceiveDamage(eye.DoDamage(damage, false, isCritical));
    }

    /// <summary>
    /// The callback gets the prefab because it is the pool key.
    /// </summary>
    void EndTrajectory()
    {
        onEndTrajectory(this, prefab);
    }
}
