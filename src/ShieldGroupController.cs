/*
 * Collects the ShieldUIController components under this object into shields when Configure runs.
 */
using UnityEngine;

public class ShieldGroupController : MonoBehaviour {
	[System.NonSerialized]
	public ShieldUIController[] shields;

	public void Configure() {
		this.shields = GetComponentsInChildren<ShieldUIController>();
	}
}
