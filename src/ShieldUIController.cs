/*
 * Shows one shield icon: opaque white when on, 30% alpha when off. Vibrate fires the hashed
 * "shieldLost" animator trigger, so Configure must run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShieldUIController : MonoBehaviour {
	private Animator animator;
	private Image image;
	private int animationId;

	public void Configure() {
		this.animator = GetComponent<Animator>();
		this.image = GetComponent<Image>();

		animationId = Animator.StringToHash("shieldLost");
	}

	public void SetOn() {
		image.color = Color.white;
	}

	public void SetOff() {
		image.color = new Color(1, 1, 1, 0.3f);
	}

	public void Vibrate() {
		animator.SetTrigger(animationId);
	}
}
