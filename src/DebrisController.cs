/*
 * Moves a piece of debris horizontally relative to the ship. When the two touch, it is held just
 * beside the ship and slows it. The owner calls Configure, then _Update every frame. OnAppearDone
 * switches the state from Appear to Active, and only Active debris slows the ship. Once the debris
 * drifts beyond either ocean edge by more than maxShipDistance, onEndTrajectory receives it and
 * its prefab.
 */
using UnityEngine;

public class DebrisController : MonoBehaviour
{
	public DebrisColliderListener debrisColliderListener;

	public float driftAwaySpeed = 0.4f;
	public float driftAwayAccel = 4;
	public float minShipDistance = 0.31f;
	public float maxShipDistance = 0.35f;
	public float shipSpeedFactor = 0.6f;

	private System.Action<DebrisController, DebrisController> onEndTrajectory;
	private DebrisController debrisPrefab;
	private Transform myTransform;

	private enum DebrisState
	{
		Appear,
		Active
	}

	private DebrisState state;

	[System.NonSerialized]
	public bool isLeftFromShip;

	private float currentSpeed = 0;

	private float oceanWidth;

	public void Configure (DebrisController _debrisPrefab, System.Action<DebrisController, DebrisController> _onEndTrajectory)
	{
		debrisPrefab = _debrisPrefab;
		onEndTrajectory = _onEndTrajectory;

		myTransform = transform;
		state = DebrisState.Appear;

		oceanWidth = DisposableSingleton<LogicReferences>.instance.minigameController.oceanWidth;

		ShipController ship = DisposableSingleton<SceneReferences>.instance.ship;
		// The side is set at spawn and recomputed every frame in _Update.
		isLeftFromShip = ship.position.x > myTransform.position.x;
	}

	public void OnAppearDone ()
	{
		state = DebrisState.Active;
	}

	public void _Update ()
	{
		ShipController ship = DisposableSingleton<SceneReferences>.instance.ship;
		isLeftFromShip = ship.position.x > myTransform.position.x;

		// Only horizontal distance counts, and the ship's y position is ignored.
		bool closeToShip = Mathf.Abs (ship.position.x - myTransform.position.x) <= maxShipDistance;

		// Applies when the debris is left of the ship and the ship is not moving right faster than
		// the debris. The debris takes the ship's push, moving left at driftAwaySpeed.
		if (closeToShip && isLeftFromShip && ship.currentSpeed <= currentSpeed) {
			currentSpeed = -driftAwaySpeed;
			// Holds the debris in a band beside the ship. With the ship at x 1.0, posX is clamped
			// to [0.65, 0.69].
			float posX = Mathf.Clamp (myTransform.position.x, ship.position.x - maxShipDistance, ship.position.x - minShipDistance);
			myTransform.position = new Vector3 (posX, myTransform.position.y, myTransform.position.z);
			if (state == DebrisState.Active) {
				// Passes true when the debris is on the ship's left and false when it is on the
				// right.
				ship.SetSpeedFactor (shipSpeedFactor, true);
			}
		} else if (closeToShip && !isLeftFromShip && ship.currentSpeed >= currentSpeed) {
			currentSpeed = driftAwaySpeed;
			float posX = Mathf.Clamp (myTransform.position.x, ship.position.x + minShipDistance, ship.position.x + maxShipDistance);
			myTransform.position = new Vector3 (posX, myTransform.position.y, myTransform.position.z);
			if (state == DebrisState.Active) {
				ship.SetSpeedFactor (shipSpeedFactor, false);
			}
		} else {
			// When not in contact, the debris accelerates away from the ship's side. At 0.02 s per
			// frame, speed changes by 0.08 per frame and is capped at ±driftAwaySpeed.
			currentSpeed += driftAwayAccel * Time.deltaTime * (isLeftFromShip ? -1 : 1);
			currentSpeed = Mathf.Clamp (currentSpeed, -driftAwaySpeed, driftAwaySpeed);
			float offset = currentSpeed * Time.deltaTime;
			float posX = myTransform.position.x + offset;
			myTransform.position = new Vector3 (posX, myTransform.position.y, myTransform.position.z);
		}

		// For example, with oceanWidth 3 the debris ends beyond x ±1.85.
		if (myTransform.position.x < -0.5f * oceanWidth - maxShipDistance || myTransform.position.x > 0.5f * oceanWidth + maxShipDistance) {
			onEndTrajectory (this, debrisPrefab);
		}
	}
}
