using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns the pools of the ship's projectile prefabs (one per ProjectileType) and updates every
/// projectile in flight.
/// </summary>
public class ProjectileManager : MonoBehaviour
{
    public List<ProjectileController> projectilePrefabs;

    private Transform myTransform;

    private List<ProjectileController> activeProjectiles = new List<ProjectileController>();

    /// <summary>
    /// Must run once before any shot.
    /// </summary>
    public void Configure()
    {
        foreach (ProjectileController prefab in projectilePrefabs)
        {
            DisposableSingleton<LogicReferences>.instance.objectPoolManager.CreatePool(prefab.gameObject);
        }

        myTransform = transform;
    }

    /// <summary>
    /// The first prefab of that type, or null when there is none.
    /// </summary>
    public ProjectileController GetProjectilePrefab(ProjectileType projectileType)
    {
        foreach (ProjectileController prefab in projectilePrefabs)
        {
            if (prefab.projectileType == projectileType)
            {
                return prefab;
            }
        }

        Log.Error("ProjectileManager: no projectile prefab for '{0}'", projectileType);
        return null;
    }

    /// <summary>
    /// index is the projectile's place in its burst.
    /// </summary>
    public void ShootProjectile(Vector3 position, ProjectileController.Direction direction, ProjectileController prefab, int index)
    {
        GameObject projectile = DisposableSingleton<LogicReferences>.instance.objectPoolManager.GetObjectFromPool(prefab.gameObject);
        projectile.transform.parent = myTransform;
        projectile.transform.position = position;
        projectile.transform.localScale = Vector3.one;

        ProjectileController projectileController = projectile.GetComponent<ProjectileController>();
        projectileController.Shoot(direction, index, prefab, ReturnProjectile);

        projectile.SetActive(true);

        activeProjectiles.Add(projectileController);
    }

    public void _Update()
    {
        if (Time.deltaTime == 0) { return; }

        // Iterates backwards because a projectile that ends removes itself from this list during
        // its _Update.
        for (int i = activeProjectiles.Count - 1; i >= 0; i--)
        {
            activeProjectiles[i]._Update();
        }
    }

    void ReturnProjectile(ProjectileController projectile, ProjectileController projectilePrefab)
    {
        activeProjectiles.Remove(projectile);
        DisposableSingleton<LogicReferences>.instance.objectPoolManager.ReturnObjectToPool(projectile.gameObject, projectilePrefab.gameObject);
    }
}
