using UnityEngine;
using System.Collections;

/// <summary>
/// Same arc as the crew throw, but also spawns the hit effect and flies away from the side of the
/// screen the shield is on.
/// </summary>
public class ShieldController : MonoBehaviour {
	public float distanceToFloor;
	public float travellingDurationTime = 1.5f; // The jump will take half of this time to reach the top.
	public float horizontalDistance = 1f; // How much we move throughout the jump.
	public float maxHeight = 0.7f;
	public float verticalDeviation = 0.2f;
	public float horizontalDeviation = 0.2f;
	public float rotationAngularSpeed = 10; // The rotation speed at which the object will spin around the Z fwd axis when jumping.
	
	private float gravity;
	private float currentYSpeed;
	private float xSpeed;
	private float initialHeight;

	private Transform myTransform;
	public void Throw() {
		myTransform = transform;

		//Dirty way to spawn the ship hit vfx
		VfxController vfx = DisposableSingleton<SceneReferences>.instance.vfxManager.GetVfx(VfxManager.VFX.ShipHit);
		Transform vfxTransform = vfx.transform;
		// The effect takes the shield's current parent before the shield is reparented below.
		vfxTransform.parent = myTransform.parent;
		vfxTransform.localPosition = Vector3.forward * -1.3f;
		vfxTransform.localScale = Vector3.one;

		// Detached from the ship so its motion no longer affects the flight.
		myTransform.parent = DisposableSingleton<SceneReferences>.instance.ship.transform.parent;

		// A shield right of centre flies left and vice versa.
		ProjectileController.Direction hitDirection = myTransform.position.x > 0 ? ProjectileController.Direction.Left : ProjectileController.Direction.Right;
		float height = maxHeight + Random.Range(-verticalDeviation, verticalDeviation);
		float distanceToMove = horizontalDistance + Random.Range(-horizontalDeviation, horizontalDeviation);
		// Square-root scaling matches free fall: lower peaks are reached sooner.
		float timeToReachMaxHeight = travellingDurationTime * Mathf.Sqrt(height / maxHeight);
		// With this gravity and start speed the peak comes at half of timeToReachMaxHeight; e.g.
		// height 0.7, time 1.5 gives about 2.49 gravity and 1.87 start speed.
		gravity = 8f * height / (timeToReachMaxHeight * timeToReachMaxHeight);
		xSpeed = distanceToMove / timeToReachMaxHeight;
		currentYSpeed = gravity * timeToReachMaxHeight / 2f;
		xSpeed = (hitDirection == ProjectileController.Direction.Left) ? -xSpeed : xSpeed;
		initialHeight = myTransform.position.y;

		StartCoroutine(ThrowCoroutine());
	}

	IEnumerator ThrowCoroutine() {
		// Ends once the shield drops distanceToFloor below where it was thrown.
		while (myTransform.position.y >= initialHeight - distanceToFloor) {
			//Change our speed according to gravity
			currentYSpeed -= gravity * Time.deltaTime;

			//Modify our position according to the speeds
			myTransform.position += new Vector3(xSpeed, currentYSpeed, 0) * Time.deltaTime;

			//Find out in which direction to spin (according to horizontal speed)
			Vector3 axis = xSpeed > 0 ? Vector3.back : Vector3.forward;

			//Spin moving
			myTransform.Rotate(axis, rotationAngularSpeed * Time.deltaTime * Mathf.Rad2Deg);

			yield return null;
		}

		DisposableSingleton<LogicReferences>.instance.audioManager.Play(AudioManager.AudioID.SFX_waterShield);

		Destroy(gameObject);
	}
}
