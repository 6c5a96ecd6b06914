using System;
using UnityEngine;

/// <summary>
/// Turns the player's steering into relativeAngle (-1 full left .. 1 full right): the device tilt
/// when motion controls are on, otherwise a pointer held on the left or right half of the screen,
/// shown by the on-screen direction buttons. Scaled by the saved sensitivity.
/// </summary>
public class RotationController : MonoBehaviour
{
    public ShipDirectionButton leftButton;
    public ShipDirectionButton rightButton;

    /// <summary>
    /// The saved sensitivity (0..1) maps onto this range: the default 3/13 gives 4.
    /// </summary>
    public float minSensitivity = 1f;
    public float maxSensitivity = 14f;

    [NonSerialized]
    public float relativeAngle;

    private Camera mainCamera;
    private float sensitivity;
    private bool areMotionControlsEnabled;

    public void Configure(Camera _mainCamera)
    {
        mainCamera = _mainCamera;
        relativeAngle = 0;

        UpdateSensitivity();
        UpdateControls();
    }

    public void _Update()
    {
        float input = 0;

        if (areMotionControlsEnabled)
        {
            input = Input.acceleration.x;
        }
        else
        {
            bool isPressed = Input.GetMouseButton(0);
            // The pointer steers toward the half of the view it is held on.
            bool isLeft = isPressed && Input.mousePosition.x < mainCamera.pixelWidth * 0.5f;
            bool isRight = isPressed && !isLeft;

            leftButton.OnPressed(isLeft);
            rightButton.OnPressed(isRight);

            input = isLeft ? -1 : (isRight ? 1 : 0);
        }

        relativeAngle = Mathf.Clamp(input * sensitivity, -1f, 1f);
    }

    public void UpdateSensitivity()
    {
        sensitivity = Mathf.Lerp(minSensitivity, maxSensitivity, SettingsPopupController.GetSensitivity());
    }

    /// <summary>
    /// The on-screen buttons are only shown while they steer.
    /// </summary>
    public void UpdateControls()
    {
        areMotionControlsEnabled = SettingsPopupController.AreMotionControlsEnabled();

        leftButton.gameObject.SetActive(!areMotionControlsEnabled);
        rightButton.gameObject.SetActive(!areMotionControlsEnabled);
    }
}
