/*
 * Places damage numbers on a UI canvas over world positions, using instances from the shared
 * object pool. Configure must run first because it creates the pool. CreateFlyup converts the
 * world point to canvas coordinates and configures the instance with ReturnFlyup as its end
 * callback. ReturnFlyup drops the instance from the active list and gives it back to the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class DamageFlyupManager : MonoBehaviour
{
	public DamageFlyupController flyupPrefab;

	public Canvas canvas;

	private List<DamageFlyupController> activeFlyups = new List<DamageFlyupController> ();

	public void Configure ()
	{
		DisposableSingleton<LogicReferences>.instance.objectPoolManager.CreatePool (flyupPrefab.gameObject);

		// Creates one instance at world (0, 1000, 0) with quantity 1 as soon as the pool exists.
		// It returns itself when its tween ends.
		CreateFlyup (Vector3.up * 1000, 1, false, false);
	}

	public DamageFlyupController CreateFlyup (Vector3 scenePosition, int quantity, bool isStormDamage, bool isCritical)
	{
		Camera cam = DisposableSingleton<LogicReferences>.instance.minigameController.mainCamera;
		Vector3 viewport = cam.WorldToViewportPoint (scenePosition);

		GameObject newFlyup = DisposableSingleton<LogicReferences>.instance.objectPoolManager.GetObjectFromPool (flyupPrefab.gameObject);
		RectTransform canvasRt = canvas.GetComponent<RectTransform> ();
		RectTransform newFlyupRt = newFlyup.GetComponent<RectTransform> ();
		newFlyupRt.SetParent (canvasRt);
		newFlyupRt.localScale = Vector3.one;
		// Viewport values run from 0 to 1, and this shifts them so the canvas centre is 0. For
		// example, x 0.75 on an 800-wide canvas gives 0.75 * 800 - 400 = 200.
		newFlyupRt.anchoredPosition = new Vector2 (viewport.x * canvasRt.sizeDelta.x - canvasRt.sizeDelta.x * 0.5f, viewport.y * canvasRt.sizeDelta.y - canvasRt.sizeDelta.y * 0.5f);

		DamageFlyupController newFlyByController = newFlyup.GetComponent<DamageFlyupController> ();
		// ReturnFlyup is passed as the end callback, so pool return happens only through the
		// tween's completion.
		newFlyByController.Configure (quantity, flyupPrefab, ReturnFlyup, isStormDamage, isCritical);

		newFlyup.SetActive (true);

		activeFlyups.Add (newFlyByController);
		return newFlyByController;
	}

	private void ReturnFlyup (DamageFlyupController flyupInstance, DamageFlyupController flyupPrefab)
	{
		// The prefab argument identifies which pool the instance goes back to.
		activeFlyups.Remove (flyupInstance);

		DisposableSingleton<LogicReferences>.instance.objectPoolManager.ReturnObjectToPool (flyupInstance.gameObject, flyupPrefab.gameObject);
	}
}
