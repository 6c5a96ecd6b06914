using UnityEngine;

/// <summary>
/// A map's scenery: the ship's sway and wave colour for this sea, and the waves that follow the
/// player's steering.
/// </summary>
public class SceneryController : MonoBehaviour
{
    public Color shipWaveColor = Color.white;
    public float shipAngularSpeed = 1f;
    public float shipMaxAngle = 5f;
    public float shipVerticalMovement = 0.1f;

    public WavesController wavesController;

    public void _Update(float relativeAngle)
    {
        wavesController._Update(relativeAngle);
    }

    /// <summary>
    /// Used while the ship travels between monsters.
    /// </summary>
    public void _UpdateTransition(float relativeAngle)
    {
        wavesController._UpdateTransition(relativeAngle);
    }
}
