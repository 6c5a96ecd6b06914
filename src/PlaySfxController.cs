/*
 * Plays the sound effect chosen in sfx through the shared audio manager.
 */
using UnityEngine;

public class PlaySfxController : MonoBehaviour
{
    public AudioManager.AudioID sfx;

    public void PlaySfx()
    {
        DisposableSingleton<LogicReferences>.instance.audioManager.Play(sfx);
    }
}
