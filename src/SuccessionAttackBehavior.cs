/*
 * Fires tentacles one after another, in pairs, around the ship. _Update needs two idle tentacles,
 * caps the count at maxNumberOfTentacles, marks itself busy and starts ExecuteCoroutine. The
 * coroutine picks melee or ranged for the whole run. Each even-indexed tentacle strikes the ship's
 * current zone and chooses a random zone one or two away for its odd partner. After each pair, the
 * quarter-zone offset switches sides. The coroutine waits inBetweenTentacleDelay after each
 * tentacle and stops, clearing isBusy, if either side died. OnMonsterDead stops it from outside.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SuccessionAttackBehavior : MonsterAttackBehavior
{
	private const int ZONES_NUMBER = 6;

	protected override Rangefloat timeBetweenAttacks {
		get {
			return attackConfig.successionAttackConfiguration.timeBetweenAttacks;
		}
	}

	protected override RangeInt numberOfAttacks {
		get {
			return attackConfig.successionAttackConfiguration.numberOfAttacks;
		}
	}

	public override AttackPatternType attackPatternType { get { return AttackPatternType.Succession; } }

	private Coroutine currentCoroutine;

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

		int available = 0;
		foreach (TentacleController t in monster.tentacles) {
			if (!t.isBusy)
				available++;
		}
		if (available < 2)
			//not enough arms
			return;

		int collectedArms = Mathf.Clamp (available, 0, attackConfig.successionAttackConfiguration.maxNumberOfTentacles);

		ResetAttackTimer ();
		// isBusy keeps HasFinished false until the coroutine clears it, even after the last attack
		// is used up.
		isBusy = true;
		remainingAttacks--;
		currentCoroutine = StartCoroutine (ExecuteCoroutine (collectedArms));
	}

	public override void OnMonsterDead ()
	{
		if (currentCoroutine != null)
			StopCoroutine (currentCoroutine);
		currentCoroutine = null;
		isBusy = false;
	}

	public IEnumerator ExecuteCoroutine (int quantity)
	{
		List<TentacleController> tentacles = GetTentacles (quantity);

		bool useMelee = Random.value < (monster.baseConfig.GetMeleeChanceOnPattern ());
		bool even = false;

		if (useMelee) {
			float pos = 0;
			for (int t = 0; t < tentacles.Count; ++t) {
				if ((t % 2) == 0) {
					// The partner's target is chosen now but struck one delay later, after the
					// ship may have moved.
					pos = GetAlternateAttackPosition (even);
					// The ship's zone is read again for each pair, so the first strike follows the
					// ship's current position.
					int shipZone = GetZoneNumber (ship.position.x);
					tentacles [t].PlayAttackSequence (false, attackConfig.successionAttackConfiguration.meleeBubbleTime, GetZonePositionX (shipZone, even));
				} else {
					tentacles [t].PlayAttackSequence (false, attackConfig.successionAttackConfiguration.meleeBubbleTime, pos);
					// The flip happens only after an odd tentacle, so both tentacles of a pair
					// share one offset. The next pair uses the opposite quarter.
					even = !even;
				}
				// The wait comes after every tentacle, including the last, so the coroutine ends
				// one delay after the final strike.
				yield return StartCoroutine (Singleton<TimeManager>.instance.WaitForSeconds (attackConfig.successionAttackConfiguration.inBetweenTentacleDelay));

				// On an early exit, the coroutine clears its own state, because the normal reset
				// at the end is skipped.
				if (monster.isDead || ship.isDead) {
					currentCoroutine = null;
					isBusy = false;
					yield break;
				}
			}
		} else {
			float pos = 0;
			for (int t = 0; t < tentacles.Count; ++t) {
				if ((t % 2) == 0) {
					pos = GetAlternateAttackPosition (even);
					int shipZone = GetZoneNumber (ship.position.x);
					// Same pairing as the melee branch, using ranged attacks.
					tentacles [t].PlayRangeAttackSequence (false, GetZonePositionX (shipZone, even), false);
				} else {
					tentacles [t].PlayRangeAttackSequence (false, pos, false);
					even = !even;
				}
				yield return StartCoroutine (Singleton<TimeManager>.instance.WaitForSeconds (attackConfig.successionAttackConfiguration.inBetweenTentacleDelay));

				if (monster.isDead || ship.isDead) {
					currentCoroutine = null;
					isBusy = false;
					yield break;
				}
			}
		}

		isBusy = false;
		currentCoroutine = null;
	}

	private float GetAlternateAttackPosition (bool even)
	{
		List<int> availableZones = new List<int> ();
		for (int z = 0; z < ZONES_NUMBER; ++z) {
			availableZones.Add (z);
		}
		int shipZone = GetZoneNumber (ship.position.x);
		// A fresh list is built on every call, so zones picked for earlier pairs can be picked
		// again.
		availableZones.Remove (shipZone);

		// Random.Range(1, 3) gives 1 or 2.
		int distance = UnityEngine.Random.Range (1, 3); //closer attacks are more likely
		return GetRandomZoneAtDistance (shipZone, distance, even, availableZones);
	}

	private int GetZoneNumber (float posX)
	{
		posX += oceanWidth * 0.5f;
		float val = posX / oceanWidth;
		int zone = (int)(val * ZONES_NUMBER);
		return Mathf.Clamp (zone, 0, ZONES_NUMBER - 1);
	}

	private float GetZonePositionX (int zone, bool even)
	{
		float zoneWidth = oceanWidth / ZONES_NUMBER;
		float overZone = even ? -1 : 1;
		// With oceanWidth 6, zone 2 is centred at -0.5, giving -0.75 when even and -0.25
		// otherwise.
		return zone * zoneWidth - oceanWidth * 0.5f + zoneWidth * 0.5f + zoneWidth * overZone * 0.25f;
	}

	private float GetRandomZoneAtDistance (int shipZone, int distance, bool even, List<int> availableZones)
	{
		bool use0 = availableZones.Contains (shipZone - distance);
		bool use1 = availableZones.Contains (shipZone + distance);

		bool before = use0;
		if (use1 && use0)
			use0 = Random.value < 0.5f;

		// With six zones and a distance of 1 or 2, at least one side is always in the fresh list
		// from GetAlternateAttackPosition, so that caller never reaches this return.
		if (!before && !use1)
			//not available at that distance
			return 0;

		// If only one side is available, use0 already names it; if both are, the coin flip above
		// decides.
		int zone = use0 ? shipZone - distance : shipZone + distance;
		availableZones.Remove (zone);
		return GetZonePositionX (zone, even);
	}
}
