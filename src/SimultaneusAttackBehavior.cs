/*
 * Launches several tentacles at once at different zones around the ship. _Update needs at least
 * two idle tentacles, caps the count at maxNumberOfTentacles and uses up one attack. It picks
 * melee or ranged for the whole volley from the monster's melee chance. It never sets isBusy, so
 * HasFinished depends only on the attack count.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimultaneusAttackBehavior : MonsterAttackBehavior
{
	private const int ZONES_NUMBER = 6;

	protected override Rangefloat timeBetweenAttacks {
		get {
			return attackConfig.simultaneusAttackConfiguration.timeBetweenAttacks;
		}
	}

	protected override RangeInt numberOfAttacks {
		get {
			return attackConfig.simultaneusAttackConfiguration.numberOfAttacks;
		}
	}

	public override AttackPatternType attackPatternType { get { return AttackPatternType.Simultaneous; } }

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
		// At least two idle tentacles are required.
		if (available < 2)
			//not enough arms
			return;

		// For example, 5 idle tentacles with the default cap of 4 gives 4.
		int collectedArms = Mathf.Clamp (available, 0, attackConfig.simultaneusAttackConfiguration.maxNumberOfTentacles);

		ResetAttackTimer ();
		remainingAttacks--;

		List<TentacleController> tentacles = GetTentacles (collectedArms);

		bool inMelee = Random.value < (monster.baseConfig.GetMeleeChanceOnPattern ());

		List<float> positionsX = GetAttackPositions (tentacles.Count);
		// Fewer positions than tentacles can come back, and at most four are ever produced;
		// tentacles without a position are not used.
		int min = Mathf.Min (positionsX.Count, tentacles.Count);

		if (inMelee) {
			for (int t = 0; t < min; ++t) {
				tentacles [t].PlayAttackSequence (false, attackConfig.simultaneusAttackConfiguration.meleeBubbleTime, positionsX [t]);
			}
		} else {
			for (int t = 0; t < min; t++) {
				tentacles [t].PlayRangeAttackSequence (false, positionsX [t], false);
			}
		}
	}

	private List<float> GetAttackPositions (int quantity)
	{
		List<float> posX = new List<float> ();
		List<int> availableZones = new List<int> ();
		for (int z = 0; z < ZONES_NUMBER; ++z) {
			availableZones.Add (z);
		}

		// The ship's own x is the first target, and its zone is taken out of the candidates.
		int shipZone = GetZoneNumber (ship.position.x);
		if (quantity > 0) {
			availableZones.Remove (shipZone);
			posX.Add (ship.position.x);
		}

		// Random.Range(1, 3) gives 1 or 2. The call that follows passes no position list, so it
		// only removes a zone at that distance from the candidates.
		int distance = Random.Range (1, 3); //closer attacks are more likely
		GetRandomZoneAtDistance (shipZone, distance, availableZones, null);

		// Trace with the ship in zone 0: if distance 2 was drawn, this adds zone 1, then zone 3,
		// then 4 or 5. If distance 1 was drawn, zone 1 is already gone, so this adds nothing.
		if (quantity > 1) {
			GetRandomZoneAtDistance (shipZone, 1, availableZones, posX);
		}

		if (quantity > 2)
			GetRandomZoneAtDistance (shipZone, 3, availableZones, posX);

		if (quantity > 3) {
			// At most four zones have been removed from six, so the list is never empty here.
			int random = Random.Range (0, availableZones.Count);
			int zone = availableZones [random];
			availableZones.Remove (zone);
			posX.Add (GetZonePositionX (zone));
		}

		return posX;
	}

	private int GetZoneNumber (float posX)
	{
		posX += oceanWidth * 0.5f;
		float val = posX / oceanWidth;
		// For example, with oceanWidth 6, x 1.2 shifts to 4.2, which is 0.7 of the width, giving
		// zone 4. Positions off either edge are clamped to 0 or 5.
		int zone = (int)(val * ZONES_NUMBER);
		return Mathf.Clamp (zone, 0, ZONES_NUMBER - 1);
	}

	private float GetZonePositionX (int zone)
	{
		float zoneWidth = oceanWidth / ZONES_NUMBER;
		return zone * zoneWidth - oceanWidth * 0.5f + zoneWidth * 0.5f;
	}

	private void GetRandomZoneAtDistance (int shipZone, int distance, List<int> availableZones, List<float> positions)
	{
		// A side counts only if it is still a candidate; this also excludes indices below 0 or
		// above 5.
		bool use0 = availableZones.Contains (shipZone - distance);
		bool use1 = availableZones.Contains (shipZone + distance);

		// Records whether the left side was available before the coin flip.
		bool before = use0;
		if (use1 && use0)
			use0 = Random.value < 0.5f;

		if (!before && !use1)
			return;

		// If only the right side is available, use0 is false and the right zone is taken; if both
		// are, each has a 50% chance.
		int zone = use0 ? shipZone - distance : shipZone + distance;
		if (positions != null)
			positions.Add (GetZonePositionX (zone));
		availableZones.Remove (zone);
	}
}
