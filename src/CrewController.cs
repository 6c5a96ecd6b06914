using UnityEngine;
using System.Collections;

/// <summary>
/// Flings a crew member off the ship in a randomised arc, spinning it until it has fallen
/// distanceToFloor below its start, then plays a splash and destroys it.
/// </summary>
public class CrewController : MonoBehaviour {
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

		// Reparented to the ship's parent first so the ship's sway and sinking no longer carry it
		// along mid-flight.
		myTransform.parent = DisposableSingleton<SceneReferences>.instance.ship.transform.parent;

		float height = maxHeight + Random.Range(-verticalDeviation, verticalDeviation);
		float distanceToMove = horizontalDistance + Random.Range(-horizontalDeviation, horizontalDeviation);
		// Scales the rise time by the square root of the height ratio so lower jumps rise faster,
		// as in free fall; a maxHeight of zero makes this divide by zero.
		float timeToReachMaxHeight = travellingDurationTime * Mathf.Sqrt(height / maxHeight);
		// Chosen so that with the start speed below the peak is reached after half of
		// timeToReachMaxHeight, e.g. height 0.7, time 1.5 gives gravity about 2.49 and start speed
		// about 1.87.
		gravity = 8f * height / (timeToReachMaxHeight * timeToReachMaxHeight);
		xSpeed = distanceToMove / timeToReachMaxHeight;
		currentYSpeed = gravity * timeToReachMaxHeight / 2f;
		// Random side, so crew scatter both ways.
		xSpeed = Random.value < .5f ? xSpeed : -xSpeed;
		initialHeight = myTransform.position.y;

		StartCoroutine(ThrowCoroutine());
	}

	IEnumerator ThrowCoroutine() {
		// Loops until the object falls below its launch height minus distanceToFloor; a negative
		// distanceToFloor ends the loop during the climb.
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

	public void PlayIdle() {
		Animator a = GetComponent<Animator>();
		a.SetTrigger("idle");
	}
}
