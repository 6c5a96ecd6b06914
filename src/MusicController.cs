/*
 * Plays background music on one AudioSource, picking the first clip in musicList whose MusicType
 * matches and fading its volume with DOTween. Configure must run first to fetch the source and
 * make it loop. Only one tween is kept: each new fade or play kills the previous one, so two fades
 * never fight over the volume.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MusicController : MonoBehaviour
{
	public enum MusicType
	{
		Primary,
		Secondary
	}

	[System.Serializable]
	public class MusicGroup
	{
		public AudioClip audioClip;
		public MusicType musicType;
	}
	public List<MusicGroup> musicList;

	MusicGroup currentMusic;

	Tweener currentTweener;

	[Range(0, 1)]
	public float mainVolume = 0.72f;

	[Range(0, 1)]
	public float lowVolume = 0.3f;

	AudioSource audioSource;

	public void Configure()
	{
		audioSource = GetComponent<AudioSource>();
		audioSource.loop = true;
	}

	public void Play(MusicType musicType)
	{
		// Asking for the type already playing does nothing, so the track is not restarted.
		if (currentMusic != null && currentMusic.musicType == musicType)
			return;

		if (currentTweener != null)
			currentTweener.Kill();

		audioSource.Stop();

		currentMusic = null;
		foreach (MusicGroup group in musicList)
		{
			if (group.musicType == musicType)
			{
				currentMusic = group;
				break;
			}
		}
		// The type must be in musicList: a missing one leaves currentMusic null and this line
		// throws.
		audioSource.clip = currentMusic.audioClip;
		audioSource.volume = mainVolume;
		// With music off the clip is still set, so OnMusicEnabled can start it later.
		if (SettingsPopupController.IsMusicEnabled())
			audioSource.Play();
	}

	public void OnMusicEnabled()
	{
		if (SettingsPopupController.IsMusicEnabled())
		{
			audioSource.Play();
		}
		else
		{
			audioSource.Stop();
		}
	}

	public void FadeToMainVolume(float duration)
	{
		if (currentTweener != null)
			currentTweener.Kill();

		currentTweener = audioSource.DOFade(mainVolume, duration);
	}

	public void FadeToLowVolume(float duration)
	{
		if (currentTweener != null)
			currentTweener.Kill();

		currentTweener = audioSource.DOFade(lowVolume, duration);
	}

	public void SetVolume(float val)
	{
		audioSource.volume = val;
	}

	public void FadeOut(float duration, System.Action cb)
	{
		if (currentTweener != null)
			currentTweener.Kill();

		currentTweener = audioSource.DOFade(0f, duration).OnComplete(() => 
		{
			// Faded out, nothing is heard: a later Play of the same type starts it again.
			currentMusic = null;
			cb?.Invoke();
		});
	}
}
