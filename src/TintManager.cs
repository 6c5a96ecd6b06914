/*
 * Tints the ocean, recolours the ship's waves and marks the ship as swamped for a given duration,
 * then reverts all three.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TintManager : MonoBehaviour
{
    private Coroutine currentCorouutine;

    /// <summary>
    /// A new call stops any running tint and starts a fresh timer, so the latest duration wins and
    /// no revert happens in between.
    /// </summary>
    public void TintOcean(float duration)
    {
        if (currentCorouutine != null)
        {
            StopCoroutine(currentCorouutine);
        }

        currentCorouutine = StartCoroutine(TintOceanCoroutine(duration));

    }

    private IEnumerator TintOceanCoroutine(float duration)
    {
        SceneReferences.instance.sceneryController.wavesController.TintOcean(true);
        SceneReferences.instance.ship.ChangeWaveColor(true, 0.3f);

        SceneReferences.instance.ship.SetAsSwamped(true);

        yield return new WaitForSeconds(duration);

        SceneReferences.instance.sceneryController.wavesController.TintOcean(false);

        SceneReferences.instance.ship.ChangeWaveColor(false, 0.3f);

        SceneReferences.instance.ship.SetAsSwamped(false);

        this.currentCorouutine = null;
        yield return null;
    }


}
