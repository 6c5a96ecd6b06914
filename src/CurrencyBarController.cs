using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Currency bar that counts each label from its shown value to the saved balance over about
/// ANIMATION_FRAMES frames.
/// </summary>
public class CurrencyBarController : DisposableSingleton<CurrencyBarController>
{
    /// <summary>
    /// The step size is the difference divided by this and rounded up, so any change completes
    /// within 40 frames.
    /// </summary>
    const int ANIMATION_FRAMES = 40;

    public Text goldLabel;
    public Text pearlsLabel;
    public Text embersLabel;

    private int currentGoldValue;
    private int currentPearlsValue;
    private int currentEmbersValue;

    private int targetGoldValue;
    private int targetPearlsValue;
    private int targetEmbersValue;

    private Coroutine currentGoldCoroutine;
    private Coroutine currentPearlsCoroutine;
    private Coroutine currentEmbersCoroutine;

    private bool isUpdateEnabled = true;

    private void Start()
    {
        // Init values
        currentGoldValue = Singleton<PersistenceManager>.instance.playerGold;
        targetGoldValue = Singleton<PersistenceManager>.instance.playerGold;
        currentPearlsValue = Singleton<PersistenceManager>.instance.playerPearls;
        targetPearlsValue = Singleton<PersistenceManager>.instance.playerPearls;
        currentEmbersValue = Singleton<PersistenceManager>.instance.playerEmbers;
        targetEmbersValue = Singleton<PersistenceManager>.instance.playerEmbers;

        // Config UI
        goldLabel.text = currentGoldValue.ToString();
        pearlsLabel.text = currentPearlsValue.ToString();
        embersLabel.text = currentEmbersValue.ToString();
    }

    /// public void ForceValues(int _gold, int _pearls, int _embers)
    /// Description: Forces specific values for each currency
    /// Input: [int _gold] - the forced gold value
    ///        [int _pearls] - the forced pearls value
    ///        [int _embers] - the forced embers value
    /// Output: n/a
    public void ForceValues(int _gold, int _pearls, int _embers)
    {
        // Disables updates so later persistence changes don't overwrite the forced values until
        // SetUpdateEnabled(true).
        SetUpdateEnabled(false);

        currentGoldValue = _gold;
        targetGoldValue = _gold;
        currentPearlsValue = _pearls;
        targetPearlsValue = _pearls;
        currentEmbersValue = _embers;
        targetEmbersValue = _embers;

        // Config UI
        goldLabel.text = currentGoldValue.ToString();
        pearlsLabel.text = currentPearlsValue.ToString();
        embersLabel.text = currentEmbersValue.ToString();
    }

    /// public void SetUpdateEnabled(bool _isUpdateEnabled)
    /// Description: Sets whether the currency bar should update persistence events
    /// Input: [bool _isUpdateEnabled] - whether persistence should be reflected in the currency bar
    /// Output: n/a
    public void SetUpdateEnabled(bool _isUpdateEnabled)
    {
        isUpdateEnabled = _isUpdateEnabled;

        // Re-enabling animates straight to the current saved balances, discarding any forced
        // values.
        if(isUpdateEnabled)
        {
            OnGoldChanged();
            OnPearlsChanged();
            OnEmbersChanged();
        }
    }

    /// public void OnGoldChanged(
    /// Description: Assume that persistenceManager has been updated, and current labels should refresh
    /// Input: n/a
    /// Output: n/a
    public void OnGoldChanged()
    {
        if (!isUpdateEnabled)
        {
            return;
        }

        targetGoldValue = Singleton<PersistenceManager>.instance.playerGold;
        // Stops the previous animation so only one coroutine writes currentGoldValue; the new one
        // starts from wherever the old one stopped.
        if (currentGoldCoroutine != null)
        {
            StopCoroutine(currentGoldCoroutine);
        }
        currentGoldCoroutine = StartCoroutine(GoldChangedCoroutine());
    }

    IEnumerator GoldChangedCoroutine()
    {
        int minValue = Mathf.Min(currentGoldValue, targetGoldValue);
        int maxValue = Mathf.Max(currentGoldValue, targetGoldValue);
        // Rounding up gives a step of at least 1 whenever values differ, so the loop always ends.
        // For example, 0 to 100 gives a step of ceil(2.5) = 3, reaching 100 in 34 frames.
        int deltaValue = Mathf.CeilToInt((maxValue - minValue)/(float)ANIMATION_FRAMES);
        deltaValue = (currentGoldValue < targetGoldValue ? deltaValue : -deltaValue);
        while (currentGoldValue != targetGoldValue)
        {
            currentGoldValue += deltaValue;
            // The clamp keeps the last step from overshooting the target, so the inequality check
            // can end the loop.
            currentGoldValue = Mathf.Clamp(currentGoldValue, minValue, maxValue);
            goldLabel.text = currentGoldValue.ToString();
            yield return null;
        }
        currentGoldCoroutine = null;
    }

    /// public void OnPearlsChanged(
    /// Description: Assume that persistenceManager has been updated, and current labels should refresh
    /// Input: n/a
    /// Output: n/a
    public void OnPearlsChanged()
    {
        if (!isUpdateEnabled)
        {
            return;
        }

        targetPearlsValue = Singleton<PersistenceManager>.instance.playerPearls;
        if (currentPearlsCoroutine != null)
        {
            StopCoroutine(currentPearlsCoroutine);
        }
        currentPearlsCoroutine = StartCoroutine(PearlsChangedCoroutine());
    }

    IEnumerator PearlsChangedCoroutine()
    {
        int minValue = Mathf.Min(currentPearlsValue, targetPearlsValue);
        int maxValue = Mathf.Max(currentPearlsValue, targetPearlsValue);
        // Same stepping as gold: rounding up ensures progress and the clamp prevents overshoot.
        int deltaValue = Mathf.CeilToInt((maxValue - minValue) / (float)ANIMATION_FRAMES);
        deltaValue = (currentPearlsValue < targetPearlsValue ? deltaValue : -deltaValue);
        while (currentPearlsValue != targetPearlsValue)
        {
            currentPearlsValue += deltaValue;
            currentPearlsValue = Mathf.Clamp(currentPearlsValue, minValue, maxValue);
            pearlsLabel.text = currentPearlsValue.ToString();
            yield return null;
        }
        currentPearlsCoroutine = null;
    }

    /// public void OnEmbersChanged(
    /// Description: Assume that persistenceManager has been updated, and current labels should refresh
    /// Input: n/a
    /// Output: n/a
    public void OnEmbersChanged()
    {
        if (!isUpdateEnabled)
        {
            return;
        }

        targetEmbersValue = Singleton<PersistenceManager>.instance.playerEmbers;
        if (currentEmbersCoroutine != null)
        {
            StopCoroutine(currentEmbersCoroutine);
        }
        currentEmbersCoroutine = StartCoroutine(EmbersChangedCoroutine());
    }

    IEnumerator EmbersChangedCoroutine()
    {
        int minValue = Mathf.Min(currentEmbersValue, targetEmbersValue);
        int maxValue = Mathf.Max(currentEmbersValue, targetEmbersValue);
        // Same stepping as gold: rounding up ensures progress and the clamp prevents overshoot.
        int deltaValue = Mathf.CeilToInt((maxValue - minValue) / (float)ANIMATION_FRAMES);
        deltaValue = (currentEmbersValue < targetEmbersValue ? deltaValue : -deltaValue);
        while (currentEmbersValue != targetEmbersValue)
        {
            currentEmbersValue += deltaValue;
            currentEmbersValue = Mathf.Clamp(currentEmbersValue, minValue, maxValue);
            embersLabel.text = currentEmbersValue.ToString();
            yield return null;
        }
        currentEmbersCoroutine = null;
    }
}
