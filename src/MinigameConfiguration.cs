/*
 * Settings set in the inspector for one minigame: monster level and progression data, ship and
 * scenery prefabs, ship hit points, blessing type and a tutorial flag.
 */
using UnityEngine;
using DG.Tweening;

public class MinigameConfiguration : MonoBehaviour
{
	public int monsterLevel;
	public TextAsset monsterProgression;

	public ShipController shipPrefab;
	public SceneryController sceneryPrefab;

	public int shipHp = 3;

	public BlessingType blessingType;

	public bool isTutorial;
}
