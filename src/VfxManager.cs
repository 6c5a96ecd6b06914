/*
 * Maps each VFX value to a prefab and hands out pooled instances of them. Configure must run
 * first: it builds the lookup table and creates one pool per assigned prefab. GetVfx takes an
 * instance from the matching pool, activates it and configures it with ReturnVfx. Each instance
 * later calls ReturnVfx to go back into its prefab's pool.
 */
using System.Collections.Generic;
using UnityEngine;


public class VfxManager : MonoBehaviour
{
    public enum VFX
    {
        ShipHit,
        TintBallExplosion
    }

    public VfxController shipHitVfxPrefab;
    public VfxController tintBallExplosionPrefab;

    Dictionary<VFX, VfxController> prefabs;

    public void Configure()
    {
        this.prefabs = new Dictionary<VFX, VfxController>
        {
            { VFX.ShipHit, this.shipHitVfxPrefab },
            { VFX.TintBallExplosion, this.tintBallExplosionPrefab },
        };

        foreach (VfxController pair in this.prefabs.Values)
        {
            // Unassigned prefabs get no pool; requesting that effect later fails at the dictionary
            // value's gameObject.
            if (pair == null)
            {
                continue;
            }
            DisposableSingleton<LogicReferences>.instance.objectPoolManager.CreatePool(pair.gameObject);
        }
    }

    public VfxController GetVfx(VFX vfx)
    {
        GameObject instance = DisposableSingleton<LogicReferences>.instance.objectPoolManager.GetObjectFromPool(this.prefabs[vfx].gameObject);
        VfxController controller = instance.GetComponent<VfxController>();
        instance.SetActive(true);
        // The prefab is passed along so the instance can name the pool it must return to.
        controller.Configure(this.prefabs[vfx], ReturnVfx);
        return controller;
    }

    void ReturnVfx(VfxController vfxInstance, VfxController prefab)
    {
        DisposableSingleton<LogicReferences>.instance.objectPoolManager.ReturnObjectToPool(vfxInstance.gameObject, prefab.gameObject);
    }
}
