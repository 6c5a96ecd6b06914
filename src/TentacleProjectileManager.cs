/*
 * Spawns tentacle projectiles from object pools, advances them every frame, and recycles them when
 * their flight ends. Configure creates one pool per regular prefab and one for the tint prefab,
 * and must run before SpawnProjectiles. Each spawned projectile gets ReturnProjectile as its end
 * callback, which removes it from activeProjectiles and returns it to the pool keyed by its
 * prefab.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class TentacleProjectileManager : MonoBehaviour
{
    public List<TentacleProjectileController> regularProjectilePrefabs;
    public TentacleProjectileController tintProjectilePrefab;

    private Transform myTransform;

    /// <summary>
    /// Holds only projectiles that were spawned and have not yet ended their trajectory.
    /// </summary>
    [NonSerialized] public List<TentacleProjectileController> activeProjectiles = new List<TentacleProjectileController>();


    public void Configure()
    {

        foreach (TentacleProjectileController prefab in regularProjectilePrefabs)
        {
            DisposableSingleton<LogicReferences>.instance.objectPoolManager.CreatePool(prefab.gameObject);
        }

        DisposableSingleton<LogicReferences>.instance.objectPoolManager.CreatePool(tintProjectilePrefab.gameObject);


        myTransform = transform;

    }

    /// <summary>
    /// The returned projectile is active and placed but not yet flying; Activate must be called on
    /// it to start the arc.
    /// </summary>
    public TentacleProjectileController SpawnProjectiles(Vector3 position, float targetX, bool isTint)
    {
        TentacleProjectileController prefab = isTint ? tintProjectilePrefab : GetRandomProjectilePrefab();

        GameObject projectile = DisposableSingleton<LogicReferences>.instance.objectPoolManager.GetObjectFromPool(prefab.gameObject);
        projectile.transform.parent = myTransform;
        projectile.transform.position = position;
        projectile.transform.localScale = Vector3.one;

        TentacleProjectileController prefabController = projectile.GetComponent<TentacleProjectileController>();
        prefabController.Configure(targetX, prefab, ReturnProjectile);

        projectile.SetActive(true);

        this.activeProjectiles.Add(prefabController);
        return prefabController;
    }

    public TentacleProjectileController GetRandomProjectilePrefab()
    {
        // The int overload excludes the upper bound, so every regular prefab is equally likely. An
        // empty list makes the indexing throw.
        int randomProjectileIndex = UnityEngine.Random.Range(0, regularProjectilePrefabs.Count);
        return regularProjectilePrefabs[randomProjectileIndex];
    }

    public void _Update()
    {
        if (Time.deltaTime == 0) { return; }

        // Iterates backwards because a projectile that lands calls ReturnProjectile during its
        // _Update and removes itself from this list.
        for (int i = this.activeProjectiles.Count - 1; i >= 0; i--)
        {
            TentacleProjectileController trajectory = this.activeProjectiles[i];
            trajectory._Update();
        }

    }


    void ReturnProjectile(TentacleProjectileController projectile, TentacleProjectileController projectilePrefab)
    {
        activeProjectiles.Remove(projectile);
        DisposableSingleton<LogicReferences>.instance.objectPoolManager.ReturnObjectToPool(projectile.gameObject, projectilePrefab.gameObject);
    }
}
