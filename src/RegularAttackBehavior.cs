/*
 * The simplest pattern: once due, while attacks remain and both sides live, it asks the monster
 * for one regular attack.
 */
using UnityEngine;

public class RegularAttackBehavior : MonsterAttackBehavior
{
	protected override Rangefloat timeBetweenAttacks {
		get {
			return attackConfig.regularAttackConfiguration.timeBetweenAttacks;
		}
	}

	protected override RangeInt numberOfAttacks {
		get {
			return attackConfig.regularAttackConfiguration.numberOfAttacks;
		}
	}

	public override AttackPatternType attackPatternType { get { return AttackPatternType.Regular; } }

	public override void _Update ()
	{
		if (Time.deltaTime == 0)
			return;

		if (ship.isDead || monster.isDead)
			return;

		if (remainingAttacks <= 0)
			return;

		if (DisposableSingleton<LogicReferences>.instance.timeManager.time < nextAttackTime) {
			return;
		}
		// The timer is reset before the attempt. An attack the monster refuses still waits a full
		// interval, but it does not use up an attack.
		ResetAttackTimer ();
		if (monster.DoRegularAttack (attackConfig.regularAttackConfiguration.meleeBubbleTime))
			remainingAttacks--;
	}
}
