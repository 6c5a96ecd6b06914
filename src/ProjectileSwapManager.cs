using UnityEngine;

/// <summary>
/// Power-ups during a hunt (not in the tutorial): every spawnPeriod seconds of play a pickup appears
/// at a random spot of the ocean; when the ship sails over it the ship gets a random power-up
/// projectile for powerupDuration seconds. The ship goes back to Base by itself.
/// </summary>
public class ProjectileSwapManager : MonoBehaviour
{
    static readonly ProjectileType[] powerupTypes = { ProjectileType.Arrow, ProjectileType.Hammer, ProjectileType.Spear };

    public Transform pickup;
    public float spawnPeriod = 10f;
    public float powerupDuration = 8f;
    public float pickupDistance = 0.4f;

    private float oceanWidth;
    private float nextSpawnTime;

    public void Configure(float _oceanWidth)
    {
        oceanWidth = _oceanWidth;
        pickup.gameObject.SetActive(false);
        nextSpawnTime = Singleton<TimeManager>.instance.time + spawnPeriod;
    }

    public void _Update()
    {
        if (Time.deltaTime == 0) { return; }

        if (DisposableSingleton<LogicReferences>.instance.minigameController.state != MinigameController.State.Play)
        {
            return;
        }

        ShipController ship = DisposableSingleton<SceneReferences>.instance.ship;
        if (ship.isDead)
        {
            return;
        }

        if (!pickup.gameObject.activeSelf)
        {
            if (Singleton<TimeManager>.instance.time >= nextSpawnTime)
            {
                // Kept inside the ocean by the pickup distance on both sides.
                float halfWidth = oceanWidth * 0.5f - pickupDistance;
                pickup.position = new Vector3(Random.Range(-halfWidth, halfWidth), pickup.position.y, pickup.position.z);
                pickup.gameObject.SetActive(true);
            }
            return;
        }

        if (Mathf.Abs(ship.position.x - pickup.position.x) < pickupDistance)
        {
            pickup.gameObject.SetActive(false);
            nextSpawnTime = Singleton<TimeManager>.instance.time + spawnPeriod;

            ProjectileType projectileType = powerupTypes[Random.Range(0, powerupTypes.Length)];
            ship.SetCurrentProjectile(projectileType, powerupDuration);

            DisposableSingleton<LogicReferences>.instance.audioManager.Play(AudioManager.AudioID.SFX_WeaponBuff);
        }
    }
}
