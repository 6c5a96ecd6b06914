/*
 * Shows one currency reward row and animates its counter. Configure sets the icon, the localized
 * name and a starting count, and hides both fly-ups. ChangeValue then counts the label toward a
 * new total in steps of about 1/ANIMATION_FRAMES of the distance. It shows the gain split between
 * a regular fly-up and a blessing fly-up. currentValue holds the number on screen and targetValue
 * the goal, and both are shared between calls and the running coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RewardItemController : MonoBehaviour
{
    private const int ANIMATION_FRAMES = 40;

    public Sprite goldSprite;
    public Sprite pearlsSprite;
    public Sprite embersSprite;
    public Text nameLabel;
    public Image iconImage;
    public Text valueLabel;

    int currentValue;
    int targetValue;
    public RewardFlyupController flyup;
    public RewardFlyupController blessingFlyup;
    Coroutine currentCoroutine;

    public void Configure(int quantity, CurrencyType currencyType)
    {
        string nameLocKey = null;
        switch( currencyType ) {
            case CurrencyType.Gold:
                iconImage.sprite = goldSprite;
                nameLocKey = "currency_1_name";
                break;
            case CurrencyType.Pearls:
                iconImage.sprite = pearlsSprite;
                nameLocKey = "currency_2_name";
                break;
            case CurrencyType.Embers:
                iconImage.sprite = embersSprite;
                nameLocKey = "currency_3_name";
                break;
            default:
                Log.Error("undefined currency type");
                break;
        }

        LocalizationManager.instance.SetFont(nameLabel);
        nameLabel.text = LocalizationManager.instance.GetString(nameLocKey);

        Configure(quantity);

    }

    public void Configure(int quantity)
    {
        currentValue = quantity;
        targetValue = quantity;
        valueLabel.text = $"x{currentValue}";

        flyup.gameObject.SetActive(false);
        blessingFlyup.gameObject.SetActive(false);
    }

    public void ChangeValue(int newQuantity, int blessingValue)
    {
        targetValue = newQuantity;
        // Stopping the previous run keeps one animation at a time. currentValue stays where it was
        // interrupted, so the new count starts from the number already shown.
        if( currentCoroutine != null ) {
            StopCoroutine(currentCoroutine);
        }
        currentCoroutine = StartCoroutine(ChangeValueCoroutine(newQuantity, blessingValue));
    }

    IEnumerator ChangeValueCoroutine(int newQuantity, int blessingValue)
    {
        targetValue = newQuantity;
        if( newQuantity == currentValue ) {
            currentCoroutine = null;
            yield break;
        }

        // The regular fly-up shows the gain minus the blessing part. Going from 10 to 55 with
        // blessing 5, flyup shows 40 and blessingFlyup shows 5.
        int flyupValue = newQuantity - currentValue - blessingValue;
        if( flyupValue != 0 ) {
            flyup.gameObject.SetActive(true);
            flyup.Configure(flyupValue);
        }
        if( blessingValue != 0 ) {
            blessingFlyup.gameObject.SetActive(true);
            blessingFlyup.Configure(blessingValue);
        }


        int minValue = Mathf.Min(currentValue, targetValue);
        int maxValue = Mathf.Max(currentValue, targetValue);
        // The step is the distance divided by ANIMATION_FRAMES, rounded up so it is at least 1. A
        // distance of 45 gives a step of 2, so 10 reaches 55 in 23 frames, with the last step
        // clamped from 56.
        int deltaValue = Mathf.CeilToInt((maxValue - minValue) / (float)ANIMATION_FRAMES);

        deltaValue = currentValue < targetValue ? deltaValue : -deltaValue;
        while( currentValue != targetValue ) {
            currentValue += deltaValue;
            // Clamping stops the last step from overshooting, so the loop's equality test is
            // reached.
            currentValue = Mathf.Clamp(currentValue, minValue, maxValue);
            valueLabel.text = $"x{currentValue}";
            yield return null;
        }

        currentCoroutine = null;
    }
}
