/*
 * Serializable settings for the monster's attack patterns. The two range helpers draw random whole
 * or fractional values. The ScriptableObject asset holds one settings block each for the regular,
 * simultaneous, succession and figure patterns. MonsterAttackBehavior draws numberOfAttacks once
 * when it is configured, and draws timeBetweenAttacks again each time it schedules the next
 * attack.
 */
using UnityEngine;

[System.Serializable]
public class RangeInt
{
	public int min = 1;
	public int max = 2;

	public int GetValue ()
	{
		// The int overload of Random.Range excludes its upper bound, so max + 1 makes max
		// reachable: min 1 and max 2 give 1 or 2.
		return UnityEngine.Random.Range (min, max + 1);
	}
}

[System.Serializable]
public class Rangefloat
{
	public float min = 1;
	public float max = 2;

	public float GetValue ()
	{
		// The float overload includes both ends, so max is used as is.
		return UnityEngine.Random.Range (min, max);
	}
}

[CreateAssetMenu (fileName = "AttackConfig", menuName = "AttackConfiguration", order = 1)]
public class AttackConfiguration : ScriptableObject
{
	[System.Serializable]
	public class SequenceStep
	{
		/// <summary>
		/// Zone indices 0 to 5 across the ocean width. A step waits until as many tentacles are
		/// free as it has positions.
		/// </summary>
		public int[] positions;
	}

	[System.Serializable]
	public class FigureAttackConfiguration
	{
		public bool isEnabled = true;
		public RangeInt numberOfAttacks;
		public Rangefloat timeBetweenAttacks;
		public FigureAttackBehavior.AttackType attackType;
		public float meleeBubbleTime = 1.0f;
		/// <summary>
		/// Seconds waited after each sequence step is launched, before the next one starts.
		/// </summary>
		public float inBetweenTentacleDelay = 0.8f;
		public SequenceStep[] sequenceSteps;
		/// <summary>
		/// Idle tentacles required before a figure attack can start; it is also the size of the
		/// group that hides and replays the steps.
		/// </summary>
		public int neededArms = 6;
	}

	[System.Serializable]
	public class RegularAttackConfiguration
	{
		public bool isEnabled = true;
		public RangeInt numberOfAttacks;
		public Rangefloat timeBetweenAttacks;
		public float meleeBubbleTime = 1.0f;
	}

	[System.Serializable]
	public class SimultaneusAttackConfiguration
	{
		public bool isEnabled;
		public RangeInt numberOfAttacks;
		public Rangefloat timeBetweenAttacks;
		public float meleeBubbleTime = 1.0f;
		public int maxNumberOfTentacles = 4;
	}

	[System.Serializable]
	public class SuccessionAttackConfiguration
	{
		public bool isEnabled;
		public RangeInt numberOfAttacks;
		public Rangefloat timeBetweenAttacks;
		public float meleeBubbleTime = 1.0f;
		public int maxNumberOfTentacles = 5;
		public float inBetweenTentacleDelay = 0.5f;
	}

	[Header ("Regular Attack Settings")]
	public RegularAttackConfiguration regularAttackConfiguration;

	[Header ("Simultaneus Attack Settings")]
	public SimultaneusAttackConfiguration simultaneusAttackConfiguration;

	[Header ("Succession Attack Settings")]
	public SuccessionAttackConfiguration successionAttackConfiguration;

	[Header ("Figure Attack Settings")]
	public FigureAttackConfiguration figureAttackConfiguration;
}
