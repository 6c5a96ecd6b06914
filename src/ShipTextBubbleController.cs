/*
 * Shows a world-space bubble that follows the ship for appearDuration seconds and then hides
 * itself. Show activates the object and restarts the coroutine, so calling it again while visible
 * resets the timer instead of running two followers. Each frame the coroutine copies the ship's x
 * and y from SceneReferences and keeps the bubble's own z. The timer advances by TimeManager's
 * deltaTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShipTextBubbleController : MonoBehaviour
{
    Coroutine currentCoroutine;
    private Transform myTransform;

    public float appearDuration = .5f;

    public void Show()
    {
        // Cached here rather than in Awake, so Show must run before the coroutine reads it.
        this.myTransform = this.transform;
        gameObject.SetActive(true);
        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
        }
        currentCoroutine = StartCoroutine(UpdateCoroutine());
    }

    IEnumerator UpdateCoroutine()
    {
        float timePassed = 0;
        while (timePassed < appearDuration)
        {
            timePassed += Singleton<TimeManager>.instance.deltaTime;
            Vector3 pos = DisposableSingleton<SceneReferences>.instance.ship.position;
            this.myTransform.position = new Vector3(pos.x, pos.y, this.myTransform.position.z);
            yield return null;
        }
        // Cleared before deactivating, so the next Show does not try to stop a finished coroutine.
        currentCoroutine = null;
        gameObject.SetActive(false);
    }
}
