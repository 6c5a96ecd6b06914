/*
 * Spawns one walking viking under its container and relays two events: OnJump switches it to idle,
 * and OnFinished invokes the callback stored by CreateViking.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class VikingPath : MonoBehaviour
{
	public Transform container;
	public VikingController viking;
	public Action cb;

	public void CreateViking(VikingController prefab, Action _cb)
	{
		cb = _cb;
		this.viking = GameObject.Instantiate<VikingController>(prefab);
		viking.transform.parent = container;
		viking.transform.localPosition = Vector3.zero;
		viking.transform.localScale = Vector3.one;
		viking.PlayWalk ();
	}

	public void OnJump()
	{
		viking.PlayIdle ();
	}

	public void OnFinished ()
	{
		cb ();
	}
}
