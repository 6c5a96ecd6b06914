/*
 * Returns a pooled effect after activeTime seconds of TimeManager time. Configure stores the
 * prefab and return callback and starts the countdown, so it must be called each time the instance
 * is taken from the pool. When the wait ends, the callback receives this instance and its prefab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VfxController : MonoBehaviour
{
    public float activeTime = 1;

    System.Action<VfxController, VfxController> returnProjectile;
    VfxController prefab;

    public void Configure(VfxController _prefab, System.Action<VfxController, VfxController> _returnProjectile)
    {
        this.returnProjectile = _returnProjectile;
        this.prefab = _prefab;

        StartCoroutine(ReturnCoroutine());
    }

    IEnumerator ReturnCoroutine()
    {
        // Waits on the TimeManager held by LogicReferences, so the effect only times out while
        // that clock is being advanced.
        yield return StartCoroutine(DisposableSingleton<LogicReferences>.instance.timeManager.WaitForSeconds(this.activeTime));
        returnProjectile(this, this.prefab);
    }
}
