/*
 * Holds tunable numbers for the blessings in an asset: factors that slow the monster, the chance
 * and damage multiplier of critical hits, and a storm period.
 */
using UnityEngine;
using DG.Tweening;

[CreateAssetMenu(fileName = "BlessingsConfig", menuName = "BlessingsConfig", order = 2)]
public class BlessingsConfig : ScriptableObject
{
	[Header("Slow Monster")]
	[Range(0.0f, 1.0f)]
	public float maxSpeedFactor;
	[Range(0.0f, 1.0f)]
	public float accelFactor;

	[Header("Critical Hits")]
	[Range(0.0f, 1.0f)]
	public float criticalHitRate;
	[Range(1.0f, 3.0f)]
	public float criticalHitDamageFactor = 1.5f;

	[Header("Storm")]
	[Range(0.0f, 10.0f)]
	public float stormHitPeriod = 5f;
}
