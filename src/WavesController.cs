/*
 * Drives every wave layer from one shared phase and one clamped relative angle each frame. _Update
 * and _UpdateTransition differ only in the layer method they call. TintOcean fades all layers
 * toward or away from their tint.
 */
using System.Collections.Generic;
using UnityEngine;

public class WavesController : MonoBehaviour
{
    public List<WaveLayerController> waveLayers;

    [Range(0, 1)]
    public float minRelativeAngle = .1f;

    float currentPhase = 0;
    public float phaseSpeed = .1f;

    /// <summary>
    /// Starts positive, so small angles seen before any larger one are pushed to +minRelativeAngle.
    /// </summary>
    float lastRelativeAngle = 1;

    public void _Update(float relativeAngle)
    {
        if (Time.deltaTime == 0)
        {
            return;
        }

        // Keeps the waves moving when the angle is near zero: with minRelativeAngle 0.1 and a last
        // angle of 0.4, an input of −0.05 becomes 0.1, keeping the previous direction.
        if (Mathf.Abs(relativeAngle) < this.minRelativeAngle)
        {
            relativeAngle = Mathf.Sign(this.lastRelativeAngle) * this.minRelativeAngle;
        }
        else
        {
            this.lastRelativeAngle = relativeAngle;
        }

        this.currentPhase += this.phaseSpeed * Time.deltaTime;
        // Wrapping at 2π keeps the phase small without changing the sine the layers take of it.
        this.currentPhase = this.currentPhase % (2 * Mathf.PI);

        foreach (WaveLayerController layer in this.waveLayers)
        {
            layer._Update(relativeAngle, this.currentPhase);
        }
    }

    public void _UpdateTransition(float relativeAngle)
    {
        if (Time.deltaTime == 0)
        {
            return;
        }
        if (Mathf.Abs(relativeAngle) < this.minRelativeAngle)
        {
            relativeAngle = Mathf.Sign(this.lastRelativeAngle) * this.minRelativeAngle;
        }
        else
        {
            this.lastRelativeAngle = relativeAngle;
        }

        this.currentPhase += this.phaseSpeed * Time.deltaTime;
        this.currentPhase = this.currentPhase % (2 * Mathf.PI);

        foreach (WaveLayerController layer in this.waveLayers)
        {
            layer._UpdateTransition(relativeAngle, this.currentPhase);
        }
    }

    public void TintOcean(bool isTint)
    {
        foreach (WaveLayerController layer in this.waveLayers)
        {
            // The fade duration is TINT_COLOR_SCALE, so the colour change takes 0.3 seconds.
            layer.ChangeColor(isTint, WaveLayerController.TINT_COLOR_SCALE);
        }
    }
}
