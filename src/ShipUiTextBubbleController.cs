/*
 * Shows a UI bubble that tracks the ship's on-screen position for appearDuration seconds and then
 * hides itself. Show activates the object and restarts the tracking coroutine, resetting the timer
 * if the bubble is already showing. Each frame the ship's world position is projected through
 * worldCamera into viewport space and then mapped onto the canvas.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShipUiTExtBubbleController : MonoBehaviour
{
    public Camera worldCamera;
    public RectTransform canvasRectTransform;

    Coroutine currentCoroutine;
    private RectTransform myTransform;

    public float appearDuration = .5f;

    public void Show()
    {
        this.myTransform = this.GetComponent<RectTransform>();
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
            Vector2 viewportPosition = this.worldCamera.WorldToViewportPoint(DisposableSingleton<SceneReferences>.instance.ship.position);
            // Scales the 0–1 viewport coordinates by the canvas size, e.g. viewport (0.5, 0.75) on
            // a 1080×1920 canvas gives (540, 1440).
            Vector2 proportionalPosition = new Vector2(viewportPosition.x * this.canvasRectTransform.sizeDelta.x, viewportPosition.y * this.canvasRectTransform.sizeDelta.y);
            // Subtracting half the canvas size turns that into an offset from the canvas centre:
            // (540, 1440) − (540, 960) = (0, 480).
            Vector3 pos = proportionalPosition - .5f * this.canvasRectTransform.sizeDelta;
            this.myTransform.anchoredPosition = new Vector3(pos.x, pos.y, this.myTransform.position.z);
            yield return null;
        }
        currentCoroutine = null;
        gameObject.SetActive(false);
    }
}
