/*
 * Base for the monster attack patterns. Configure caches the ship and monster, stores the ocean
 * width and config, draws the number of attacks once and schedules the first one. Subclasses
 * supply their own config ranges and pattern type and implement _Update. HasFinished is true only
 * when no attacks remain and nothing is running.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class MonsterAttackBehavior : MonoBehaviour
{
	protected float oceanWidth;

	protected ShipController ship;
	protected MonsterController monster;

	[System.NonSerialized]
	public bool isBusy;
	protected float nextAttackTime;

	protected AttackConfiguration attackConfig;

	protected int remainingAttacks;

	protected abstract Rangefloat timeBetweenAttacks { get; }

	protected abstract RangeInt numberOfAttacks { get; }

	public abstract AttackPatternType attackPatternType { get; }

	public void Configure (float _oceanWidth, AttackConfiguration _attackConfig)
	{
		ship = DisposableSingleton<SceneReferences>.instance.ship;
		monster = DisposableSingleton<SceneReferences>.instance.monster;
		oceanWidth = _oceanWidth;
		attackConfig = _attackConfig;

		remainingAttacks = numberOfAttacks.GetValue ();

		ResetAttackTimer ();
	}

	public abstract void _Update ();

	public virtual void OnMonsterDead ()
	{
	}

	public bool HasFinished ()
	{
		return remainingAttacks <= 0 && !isBusy;
	}

	public void ResetAttackTimer ()
	{
		// Absolute due time on the time manager's clock; a fresh interval is drawn on each call.
		nextAttackTime = DisposableSingleton<LogicReferences>.instance.timeManager.time + timeBetweenAttacks.GetValue ();
	}

	protected List<TentacleController> GetTentacles (int quantity)
	{
		List<TentacleController> available = new List<TentacleController> ();
		foreach (TentacleController t in monster.tentacles) {
			if (!t.isBusy)
				available.Add (t);
		}
		//shuffle
		for (int a = 0; a < available.Count; a++) {
			TentacleController temp = available [a];
			int random = UnityEngine.Random.Range (a, available.Count);
			available [a] = available [random];
			available [random] = temp;
		}
		//get enough
		if (available.Count > quantity)
			available.RemoveRange (quantity, available.Count - quantity);

		return available;
	}
}
