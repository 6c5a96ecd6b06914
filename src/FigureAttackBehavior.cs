/*
 * Runs the scripted figure attack. When enough tentacles are idle, it hides a group and plays each
 * configured step, sending tentacles to fixed zones in melee or ranged mode, then makes the whole
 * group reappear. _Update checks busy state, pause, remaining attacks, deaths, the timer and
 * neededArms before marking itself busy and starting SequenceCoroutine. The coroutine tracks free
 * tentacles in the local availableCount, which tentacle animation callbacks increment.
 * OnMonsterDead stops the coroutine and clears isBusy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FigureAttackBehavior : MonsterAttackBehavior
{
	public enum AttackType
	{
		ALL_RANGE,
		ALL_MELEE,
		MIXED}

	;

	private const int ZONES_NUMBER = 6;

	protected override Rangefloat timeBetweenAttacks {
		get {
			return attackConfig.figureAttackConfiguration.timeBetweenAttacks;
		}
	}

	protected override RangeInt numberOfAttacks {
		get {
			return attackConfig.figureAttackConfiguration.numberOfAttacks;
		}
	}

	public override AttackPatternType attackPatternType { get { return AttackPatternType.Figure; } }

	private Coroutine currentCoroutine;

	public override void _Update ()
	{
		// Checked first so a running sequence blocks any new one until its end clears isBusy.
		if (isBusy)
			return;

		// A zero frame time means the game is paused, so no attack starts.
		if (Time.deltaTime == 0)
			return;

		if (remainingAttacks <= 0)
			return;

		if (ship.isDead || monster.isDead)
			return;

		if (DisposableSingleton<LogicReferences>.instance.timeManager.time < nextAttackTime)
			return;

		// Counts idle tentacles without reserving them; the coroutine picks the group itself.
		int available = 0;
		foreach (TentacleController t in monster.tentacles) {
			if (!t.isBusy)
				available++;
		}
		if (available < attackConfig.figureAttackConfiguration.neededArms)
			return;

		isBusy = true;
		ResetAttackTimer ();
		remainingAttacks--;
		currentCoroutine = StartCoroutine (SequenceCoroutine ());
	}

	public override void OnMonsterDead ()
	{
		if (currentCoroutine != null)
			StopCoroutine (currentCoroutine);
		currentCoroutine = null;
		isBusy = false;
	}

	private IEnumerator SequenceCoroutine ()
	{
		// A random selection of up to neededArms idle tentacles, from the base class shuffle.
		List<TentacleController> tentacles = GetTentacles (attackConfig.figureAttackConfiguration.neededArms);

		int availableCount = 0;
		foreach (TentacleController t in tentacles) {
			// Each tentacle adds one to the count when its hide finishes, so the first step waits
			// for hidden tentacles.
			t.PlayHideAndWait (() => {
				availableCount++;
			});
		}

		int s = 0;
		while (s < attackConfig.figureAttackConfiguration.sequenceSteps.Length) {
			AttackConfiguration.SequenceStep step = attackConfig.figureAttackConfiguration.sequenceSteps [s];

			//wait for enough tentacles to be available
			while (availableCount < step.positions.Length) {
				// Polls once per frame until the callbacks have freed enough tentacles.
				yield return null;
			}

			// Takes the first entries of the group whose isBusy is false, in list order, and can
			// return fewer than requested.
			List<TentacleController> stepTentacles = GetTentacles (step.positions.Length, tentacles);
			//attack
			for (int t = 0; t < stepTentacles.Count; ++t) {
				TentacleController tentacle = stepTentacles [t];
				// Each launched tentacle is counted as taken until its attack callback adds it
				// back.
				availableCount--;
				// With MIXED, steps 0, 2, 4… are melee and odd steps are ranged.
				bool isMelee = (attackConfig.figureAttackConfiguration.attackType == AttackType.ALL_MELEE) ||
				(attackConfig.figureAttackConfiguration.attackType == AttackType.MIXED && (s % 2) == 0);
				if (isMelee) {
					tentacle.PlayAttackFromWait (GetZonePositionX (step.positions [t]), attackConfig.figureAttackConfiguration.meleeBubbleTime, () => {
						availableCount++;
					});
				} else {
					tentacle.PlayRangeAttackFromWait (GetZonePositionX (step.positions [t]), () => {
						availableCount++;
					});
				}
			}

			//wait a bit between each attack
			yield return StartCoroutine (Singleton<TimeManager>.instance.WaitForSeconds (attackConfig.figureAttackConfiguration.inBetweenTentacleDelay));
			// A dead ship ends the steps early, but the tentacles are still restored and busy is
			// still cleared below.
			if (DisposableSingleton<SceneReferences>.instance.ship.isDead) {
				break;
			}

			s++;
		}

		// Waits until every tentacle of the group has finished its last attack.
		while (availableCount != tentacles.Count) {
			yield return null;
		}

		// Each count is removed and then added back when the appear animation completes, so the
		// next wait ends once all have reappeared.
		foreach (TentacleController t in tentacles) {
			availableCount--;
			t.PlayAppearFromWait (() => {
				availableCount++;
			});
		}

		while (availableCount != tentacles.Count) {
			yield return null;
		}
		isBusy = false;
		currentCoroutine = null;
	}

	private List<TentacleController> GetTentacles (int quantity, List<TentacleController> tentacles)
	{
		List<TentacleController> available = new List<TentacleController> ();
		foreach (TentacleController t in tentacles) {
			if (t.isBusy)
				continue;
			available.Add (t);
			if (available.Count == quantity)
				break;
		}
		return available;
	}

	private float GetZonePositionX (int zone)
	{
		float zoneWidth = oceanWidth / ZONES_NUMBER;
		// Returns the centre of the zone. With oceanWidth 6, each zone is 1 wide, zone 0 gives
		// -2.5 and zone 5 gives 2.5.
		return zone * zoneWidth - oceanWidth * 0.5f + zoneWidth * 0.5f;
	}
}
