/*
 * Moves one projectile along a gravity arc from its spawn point toward a target x, spinning as it
 * flies, and ends the flight once it falls a set distance below its starting height. Configure
 * must run first to reset flags and store the callback. Activate then computes gravity and speeds,
 * and _Update is driven from outside each frame. Contact with the ship while descending damages it
 * once, while tint projectiles never damage and instead tint the ocean on landing. Ending the
 * flight passes this instance and its prefab to the stored callback so the owner can recycle it.
 */
using DG.Tweening;
using UnityEngine;

using System;

public class TentacleProjectileController : MonoBehaviour
{
    public float distanceToFloor;

    [System.NonSerialized] public Collider2D hitbox;
    public float extraHeight = 1f;
    public float travellingDurationTime = 1.5f;
    public float rotationAngularSpeed = 10f;


    public float distanceFromTarget = 1f;

    public AudioManager.AudioID onExplodeSfx = AudioManager.AudioID.SFX_none;

    private float xSpeed;
    private float initialHeight;
    private float gravity;
    private float targetX;
    private float currentYSpeed;
    private Transform myTransform;

    /// <summary>
    /// Called by EndTrajectory with this instance and the prefab it was pooled from.
    /// </summary>
    private Action<TentacleProjectileController, TentacleProjectileController> onEndTrajectory;

    private bool isActive;
    private bool didCollide;
    public bool isTint;

    /// <summary>
    /// The prefab this instance came from, passed back through onEndTrajectory as the pool key.
    /// </summary>
    private TentacleProjectileController prefab;




    public void Configure(float _targetX, TentacleProjectileController _prefab, Action<TentacleProjectileController, TentacleProjectileController> _onEndTrajectory)
    {
        this.isActive = false;
        this.didCollide = false;
        this.prefab = _prefab;
        this.myTransform = this.transform;
        this.onEndTrajectory = _onEndTrajectory;
        this.targetX = _targetX;

        this.hitbox = this.GetComponent<Collider2D>();
        this.hitbox.enabled = true;
    }

    public void Activate()
    {
        // Moves the projectile 1.13 units toward negative local z. SpawnProjectiles resets the
        // position on each reuse, so the offset does not build up across flights.
        myTransform.localPosition -= Vector3.forward * 1.13f;

        this.isActive = true;
        ShipController ship = SceneReferences.instance.ship;
        float currentHeight = Mathf.Abs(myTransform.position.y - ship.position.y);
        float halfDistance = targetX - myTransform.position.x;


        // Gravity is chosen so that sqrt(2*extraHeight/gravity) + sqrt(2*currentHeight/gravity)
        // equals travellingDurationTime. Example: extraHeight 1, currentHeight 2 and duration 1.5
        // give g = (1.414 + 2) / 1.5 ≈ 2.276, so gravity ≈ 5.18.
        float g = (Mathf.Sqrt(2f * extraHeight) + Mathf.Sqrt(2f * currentHeight)) / travellingDurationTime;
        gravity = Mathf.Pow(g, 2f);

        // A NaN result, such as from a negative extraHeight, falls back to a gravity of 2.5.
        if (float.IsNaN(gravity))
        {
            Log.Warning("gravity is NaN... a: {0}", g);
            Log.Warning("travellingDurationTime: {0}", travellingDurationTime);
            Log.Warning("(Mathf.Sqrt(2f * extraHeight) + Mathf.Sqrt(2f * currentHeight)) = {0} ", Mathf.Sqrt(2f * extraHeight) + Mathf.Sqrt(2f * currentHeight));
            gravity = 2.5f;
        }

        // halfDistance is the whole horizontal gap to targetX, covered at constant speed over
        // travellingDurationTime.
        xSpeed = halfDistance / travellingDurationTime;
        // This starting vertical speed rises exactly extraHeight under this gravity; with gravity
        // 5.18 and extraHeight 1 it is about 3.22.
        currentYSpeed = Mathf.Sqrt(2 * gravity * extraHeight);
        // A leftward flight flips the y scale to mirror the sprite.
        myTransform.localScale = (halfDistance < 0f) ? new Vector3(1f, -1f, 1f) : Vector3.one;
        initialHeight = myTransform.position.y;

    }

    public void _Update()
    {
        // Nothing moves while time is paused or before Activate.
        if (Time.deltaTime == 0) { return; }

        if (!this.isActive) { return; }

        currentYSpeed -= gravity * Time.deltaTime;

        if (float.IsNaN(currentYSpeed))
        {
            Log.Warning("currentYSpeed is NaN...gravity: {0}", gravity);
            currentYSpeed = 0;
            return;
        }

        myTransform.position += new Vector3(xSpeed, currentYSpeed, 0) * Time.deltaTime;

        Vector3 rotationSide = xSpeed > 0 ? Vector3.back : Vector3.forward;
        // rotationAngularSpeed is treated as radians per second and converted to degrees. The axis
        // flips with horizontal direction so the spin follows the direction of travel.
        myTransform.Rotate(rotationSide, rotationAngularSpeed * Time.deltaTime * Mathf.Rad2Deg);

        // Landing is measured against the starting height, not the ship or the target.
        if (myTransform.position.y < initialHeight - distanceToFloor) //explode
        {
            DisposableSingleton<LogicReferences>.instance.audioManager.Play(onExplodeSfx);
            if (isTint)
            {
                DisposableSingleton<LogicReferences>.instance.tintManager.TintOcean(DisposableSingleton<SceneReferences>.instance.monster.baseConfig.tintDuration);
            }
            EndTrajectory();
            return;
        }
    }

    /// <summary>
    /// Damage applies at most once per flight and only while falling. The hitbox is disabled even
    /// when the ship is invincible or the monster is dead, so such contacts are used up without
    /// damage.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        if (!this.isActive) { return; }
        if (didCollide)
        {
            return;
        }

        if (isTint)
        {
            return;
        }


        if (!SceneReferences.instance.ship.isDead && currentYSpeed < 0)
        {
            if (!SceneReferences.instance.monster.isDead && !SceneReferences.instance.ship.isInvincible)
            {
                SceneReferences.instance.ship.DoDamage();
            }
            this.hitbox.enabled = false;

            didCollide = true;
        }
    }

    /// <summary>
    /// Deactivates before invoking the callback, which may return this object to its pool and
    /// remove it from the manager's list.
    /// </summary>
    public void EndTrajectory()
    {
        this.isActive = false;

        if (onEndTrajectory != null)
        {
            this.onEndTrajectory(this, this.prefab);
        }
    }

    /// <summary>
    /// Places the tint-ball explosion effect under the same parent, 1.3 units toward negative z
    /// from the projectile, then ends the flight.
    /// </summary>
    public void Explode()
    {
        VfxController explosionVFXInstance = SceneReferences.instance.vfxManager.GetVfx(VfxManager.VFX.TintBallExplosion);
        Transform explosionVFXTransform = explosionVFXInstance.transform;
        explosionVFXTransform.parent = this.myTransform.parent;
        explosionVFXTransform.position = this.myTransform.position - Vector3.forward * 1.3f;
        explosionVFXTransform.localScale = Vector3.one;

        EndTrajectory();
    }



}
