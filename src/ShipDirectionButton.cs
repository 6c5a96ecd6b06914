/*
 * Dims a button image while pressed by switching its alpha between the value captured in Awake and
 * pressedAlpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShipDirectionButton : MonoBehaviour
{
    public Image image;

    float normalAlpha;
    [Range(0, 1)]
    public float pressedAlpha;

    private void Awake()
    {
        this.normalAlpha = this.image.color.a;
    }

    public void OnPressed(bool isPressed)
    {
        // Rebuilds the colour as white, so any tint set on the image is replaced and only alpha is
        // kept.
        image.color = new Color(1, 1, 1, isPressed ? this.pressedAlpha : this.normalAlpha);
    }
}
