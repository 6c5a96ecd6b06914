/*
 * Shows one pooled damage number. Configure sets the text and colour, moves the label back to its
 * origin and tweens it upward. When the tween completes, the instance hands itself and its prefab
 * to the callback so the owner can return it to the pool.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class DamageFlyupController : MonoBehaviour
{
	public Text quantityLabel;

	public Color stormDamageColor;
	public Color criticalHitColor;

	public float moveDistance = 50;
	public float duration = 0.7f;

	private System.Action<DamageFlyupController,DamageFlyupController> onEndCb;
	private Tweener currentTweener;
	private DamageFlyupController prefab;
	private bool wasOriginalColorSet = false;
	private Color originalColor;

	public void Configure (int quantity, DamageFlyupController _prefab, System.Action<DamageFlyupController, DamageFlyupController> _onEndCb, bool isStormDamage, bool isCritical)
	{
		Singleton<LocalizationManager>.instance.SetFont (quantityLabel);

		if (isCritical)
			quantityLabel.text = Singleton<LocalizationManager>.instance.GetString ("critical_damage", quantity);
		else
			quantityLabel.text = quantity.ToString ();

		onEndCb = _onEndCb;
		prefab = _prefab;
		// The first Configure records the label's authored colour before any override. Reused
		// instances can then restore it after a storm or critical colour was applied.
		if (!wasOriginalColorSet) {
			originalColor = quantityLabel.color;
			wasOriginalColorSet = true;
		}
		// Storm colour takes precedence over critical colour, but a critical hit still uses the
		// critical text.
		if (isStormDamage)
			quantityLabel.color = stormDamageColor;
		else if (isCritical)
			quantityLabel.color = criticalHitColor;
		else
			quantityLabel.color = originalColor;

		// A reused instance may still be mid-tween. Killing that tween stops it from moving the
		// label alongside the new one.
		if (currentTweener != null && !currentTweener.IsComplete ())
			currentTweener.Kill ();

		RectTransform rt = quantityLabel.GetComponent<RectTransform> ();
		rt.anchoredPosition = new Vector2 (0, 0);

		// With the defaults, the label rises 50 units over 0.7 s and slows toward the end.
		currentTweener = rt.DOAnchorPosY (moveDistance, duration).SetEase (Ease.OutQuad).OnComplete (() => {
			if (onEndCb != null)
				onEndCb (this, prefab);
		});
	}
}
