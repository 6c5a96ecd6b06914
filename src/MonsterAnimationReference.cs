/*
 * Forwards named events to scene-wide objects. A fade-out goes to the minigame controller and a
 * water sound to the audio manager. Tentacle, appear, debris-done and debris-trigger notices go to
 * the scene's monster. No method holds state.
 */
using UnityEngine;

public class MonsterAnimationReference : MonoBehaviour
{
    // ROOT
    private void TriggerFadeOut()
    {
        DisposableSingleton<LogicReferences>.instance.minigameController.TriggerFadeOut();
    }

    // APPEAR
    private void TriggerWaterOutSfx()
    {
        DisposableSingleton<LogicReferences>.instance.audioManager.Play(AudioManager.AudioID.SFX_monsterWaterReaction);
    }

    // COMMON
    private void ShowTentacles()
    {
        DisposableSingleton<SceneReferences>.instance.monster.MakeTentaclesVisible();
    }
    private void OnAppearDone()
    {
        DisposableSingleton<SceneReferences>.instance.monster.OnAppearDone();
    }
    private void OnCreateDebrisDone()
    {
        DisposableSingleton<SceneReferences>.instance.monster.OnCreateDebrisDone();
    }

    private void OnDebrisTrigger()
    {
        DisposableSingleton<SceneReferences>.instance.monster.OnDebrisTrigger();
    }
}
