/*
 * Holds references set in the inspector to the game's logic managers, so other code can reach them
 * through the singleton instance.
 */
using UnityEngine;

public class LogicReferences : DisposableSingleton<LogicReferences>
{
	public RotationController rotationController;
	public ObjectPoolManager objectPoolManager;
	public AudioManager audioManager;
	public MusicController musicController;
	public DebugManager debugManager;
	public TimeManager timeManager;
	public MinigameController minigameController;
	public HpBarController hpBarController;
	public TintManager tintManager;
}
