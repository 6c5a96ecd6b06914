/*
 * Drives the ship's HP bar. Configure shows the child group whose shield count equals maxHp, hides
 * the other groups, and lights or dims each shield in that group. OnHpChanged redraws the shields
 * and shakes every one of them. Hide and Show slide the bar vertically with DOTween.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class HpBarController : MonoBehaviour {
	public List<ShieldGroupController> groups;

	private ShieldGroupController selectedGroup;

	private RectTransform myRectTransform;
	private float initialPosY;

	public void Configure(int maxHp, int currentHp) {
		myRectTransform = GetComponent<RectTransform>();
		initialPosY = myRectTransform.anchoredPosition.y;

		//Activate necessary group
		foreach (var group in groups)
		{
			group.Configure();

			int shieldCount = group.shields.Length;
			// A group is chosen only when its shield count exactly equals maxHp, so the scene
			// needs a group with that many ShieldUIController children.
			if (shieldCount == maxHp) {
				selectedGroup = group;
				group.gameObject.SetActive(true);
			} else {
				group.gameObject.SetActive(false);
				continue;
			}

			foreach (var shield in group.shields)
			{
				shield.gameObject.SetActive(true);
			}
		}

		//Configure necessary shields
		foreach (var shield in selectedGroup.shields) {
			shield.Configure();
		}

		// Shields below currentHp are lit and the rest are dimmed: maxHp 3 with currentHp 1 lights
		// index 0 and dims 1 and 2.
		for (int i = 0; i < maxHp; i++) {
			ShieldUIController shield = selectedGroup.shields[i];

			if (i >= currentHp) {
				shield.SetOff();
			} else {
				shield.SetOn();
			}
		}
	}

	public void OnHpChanged(int maxHp, int currentHp) {
		for (int i = 0; i < maxHp; i++) {
			ShieldUIController shield = selectedGroup.shields[i];

			if (i >= currentHp) {
				shield.SetOff();
			} else {
				shield.SetOn();
			}
		}

		foreach (var shield in selectedGroup.shields)
		{
			shield.Vibrate();
		}
	}

	/// <summary>
	/// Slides 200 units below the Y that Configure stored, over 0.8 s, so Configure must run before
	/// Hide or Show.
	/// </summary>
	public void Hide() {
		myRectTransform.DOAnchorPosY(initialPosY - 200, .8f);
	}

	public void Show() {
		myRectTransform.DOAnchorPosY(initialPosY, .8f);
	}
}
