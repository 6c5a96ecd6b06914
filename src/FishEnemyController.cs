/*
 * Drives one jumping fish hazard across the ocean from one edge to the other, using a fixed
 * step-by-step motion under gravity with velocity and gravity set in Configure. The owner must
 * call Configure before _Update, because _Update relies on the cached transform, speeds and
 * callback. Each frame it runs either a bouncing trajectory or, after the fish hits the ship's
 * hurtbox, a single falling arc. Both paths, and EndTrajectory, hand the fish back through the
 * callback together with its prefab.
 */
using UnityEngine;

public class FishEnemyController : MonoBehaviour
{
    public const float extraMarginX = 0.5f;
    public Transform assetTransform;

    private float xSpeed;
    private float gravity;
    private float currentYSpeed;
    private float jumpDuration;
    [System.NonSerialized] public Collider2D hitbox;
    private bool isActive;
    private bool didCollide;
    private Transform myTransform;
    private System.Action<FishEnemyController, FishEnemyController> onEndTrajectory;

    private FishEnemyController prefab;
    private float oceanWidth;

    public float minPositionY = -1.052f;

    public float travellingDurationTime = 1.5f;
    public float height = 2f;
    public int jumpsQuantity = 3;

    public float deadYInitialSpeed = 1f;
    public float deadXSpeed = 1f;
    public float deadGravity = 1f;

    public void Configure(FishEnemyController _prefab, System.Action<FishEnemyController, FishEnemyController> _onEndTrajectory, bool isLeft)
    {
        oceanWidth = DisposableSingleton<LogicReferences>.instance.minigameController.oceanWidth;

        myTransform = transform;
        // The spawn point is extraMarginX beyond the ocean edge. Starting on the left, it is
        // mirrored to negative x.
        float newXPosition = 0.5f * oceanWidth + extraMarginX;
        newXPosition = isLeft ? -newXPosition : newXPosition;
        // The fish starts at the top of a jump with zero vertical speed, so its first move is half
        // a jump falling to minPositionY.
        myTransform.position = new Vector3(newXPosition, minPositionY + height, DisposableSingleton<SceneReferences>.instance.ship.position.z - 0.2f);

        // Flipping y on the right side keeps the art upright once the Atan2 rotation turns it
        // about 180° to face left.
        assetTransform.localScale = isLeft ? Vector3.one : new Vector3(1f, -1f, 1f);

        prefab = _prefab;
        onEndTrajectory = _onEndTrajectory;

        hitbox = GetComponent<Collider2D>();
        hitbox.enabled = true;

        isActive = true;
        didCollide = false;

        // The distance is oceanWidth plus both 0.5 margins. For example, width 10 and 1.5 s give
        // 11 / 1.5 ≈ 7.33 units/s.
        xSpeed = ((oceanWidth + 1.0f) / travellingDurationTime);
        xSpeed = isLeft ? xSpeed : -xSpeed;
        currentYSpeed = 0f;

        jumpDuration = travellingDurationTime / jumpsQuantity;
        // Height is reached at half a jump: h = g·T²/8. With h = 2 and T = 1.5/3 = 0.5, g = 64.
        gravity = 8f * height / (jumpDuration * jumpDuration);
    }

    public void _Update()
    {
        if (didCollide)
        {
            currentYSpeed -= gravity * Time.deltaTime;

            myTransform.position += new Vector3(xSpeed, currentYSpeed, 0f) * Time.deltaTime;
            // Rotates the art to point along the current velocity.
            assetTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, Mathf.Rad2Deg * Mathf.Atan2(currentYSpeed, xSpeed)));

            // The speed check lets an upward knock-off from below the water line rise before it
            // ends.
            if (myTransform.position.y < minPositionY && currentYSpeed < 0f)
            {
                onEndTrajectory(this, prefab);
            }
        }
        else
        {
            if (myTransform.position.y < minPositionY)
            {
                myTransform.position = new Vector3(myTransform.position.x, minPositionY, myTransform.position.z);
                // Relaunch speed g·T/2 reaches `height` again after half a jump. With g = 64 and T
                // = 0.5, this is 16.
                currentYSpeed = (gravity * jumpDuration) / 2f;

                // Once the ship is dead, a fish ends at its next water landing instead of bouncing
                // on.
                if (DisposableSingleton<SceneReferences>.instance.ship.isDead)
                {
                    onEndTrajectory(this, prefab);
                    return;
                }
            }

            currentYSpeed -= gravity * Time.deltaTime;

            myTransform.position += new Vector3(xSpeed, currentYSpeed, 0f) * Time.deltaTime;
            assetTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, Mathf.Rad2Deg * Mathf.Atan2(currentYSpeed, xSpeed)));

            if (xSpeed > 0)
            {
                // Exits past the far margin, mirroring the spawn offset.
                if (myTransform.position.x > 0.5f * oceanWidth + extraMarginX)
                {
                    onEndTrajectory(this, prefab);
                    return;
                }
            }

            if (xSpeed < 0)
            {
                if (myTransform.position.x < (-0.5f * oceanWidth) - extraMarginX)
                {
                    onEndTrajectory(this, prefab);
                    return;
                }
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!isActive) return;
        if (didCollide) return;

        if (other != DisposableSingleton<SceneReferences>.instance.ship.hurtbox) return;
        if (DisposableSingleton<SceneReferences>.instance.ship.isDead) return;
        // Damage is skipped while the monster is dead or the ship is invincible, but the fish is
        // still knocked off below.
        if (!DisposableSingleton<SceneReferences>.instance.monster.isDead && !DisposableSingleton<SceneReferences>.instance.ship.isInvincible) DisposableSingleton<SceneReferences>.instance.ship.DoDamage(false);

        hitbox.enabled = false;

        didCollide = true;
        currentYSpeed = deadYInitialSpeed;
        // Keeps the travel direction and swaps to the slower death motion.
        xSpeed = Mathf.Sign(xSpeed) * deadXSpeed;
        gravity = deadGravity;
    }

    public void EndTrajectory()
    {
        isActive = false;
        // Only when the callback has been set. Clearing isActive also blocks later trigger hits.
        if (onEndTrajectory != null) onEndTrajectory(this, prefab);
    }
}
