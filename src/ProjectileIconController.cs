/*
 * Shows the icon that matches the ship's projectile type. For non-Base types it also shows a veil
 * whose vertical scale grows from 0 to 1 between the moment SetProjectile ran and the ship's
 * timeToChangeProjectile.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ProjectileIconController : MonoBehaviour {
	public List<ProjectileIconPair> icons;
	public Transform veilContainer;


	private ProjectileType projectileType;
	private float startTime;

	public void SetProjectile(ProjectileType _projectileType) {
		foreach (var projectileIcon in this.icons)
		{
			projectileIcon.icon.gameObject.SetActive(projectileIcon.projectileType == _projectileType);
		}

		this.projectileType = _projectileType;
		this.startTime = Singleton<TimeManager>.instance.time;

		veilContainer.gameObject.SetActive(projectileType != ProjectileType.Base); //Only show veil on powerups

		_Update();
	}

	public void _Update() {
		// Skips frames where no time passes, and skips Base, whose veil is hidden.
		if (Time.deltaTime == 0) {
			return;
		}

		if (this.projectileType == ProjectileType.Base) {
			return;
		}

		float maxTime = DisposableSingleton<SceneReferences>.instance.ship.timeToChangeProjectile;
		float minTime = this.startTime;
		// Example: set at time 10 with a change time of 20, at time 15 t is 0.5; clamping keeps t
		// within 0..1.
		float t = Mathf.Clamp01((Singleton<TimeManager>.instance.time - minTime) / (maxTime - minTime));

		this.veilContainer.localScale = new Vector3(1, t, 1);
	}

	[System.Serializable]
	public class ProjectileIconPair {
		public Image icon;
		public ProjectileType projectileType;
	}
}
