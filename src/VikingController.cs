/*
 * Wraps a viking's Animator so callers can switch between idle and walk triggers.
 */
using UnityEngine;

public class VikingController : MonoBehaviour
{
	public Animator animator;
	private void Awake ()
	{
		animator = GetComponent<Animator> ();
	}

	public void PlayIdle()
	{
		animator.SetTrigger ("idle");
	}

	public void PlayWalk()
	{
		animator.SetTrigger ("walk");
	}
}
