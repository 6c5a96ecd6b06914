/*
 * Forwards 2D trigger enter and exit to optional callbacks. The collider is not passed on.
 */
using UnityEngine;

public class DebrisColliderListener : MonoBehaviour
{
	public System.Action OnTriggerEnter2DCb;
	public System.Action OnTriggerExit2DCb;

	private void OnTriggerEnter2D (Collider2D collision)
	{
		if (OnTriggerEnter2DCb != null) {
			OnTriggerEnter2DCb ();
		}
	}

	private void OnTriggerExit2D (Collider2D collision)
	{
		if (OnTriggerExit2DCb != null) {
			OnTriggerExit2DCb ();
		}
	}
}
