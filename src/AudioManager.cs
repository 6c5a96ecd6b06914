/*
 * Plays sound effects described by an AudioConfig asset, whose list maps each AudioID to a clip, a
 * loop flag and a volume. Awake adds fixed pools of AudioSource components to this object: ten for
 * one-shots, two for loops, and one kept for the ship-move sound. Play finds the first group with
 * the requested id and hands it to a round-robin pool, so a new sound in a full pool cuts off the
 * oldest one. isSoundEnabled, read from SettingsPopupController, decides whether sounds start, and
 * RefreshSoundEnabled resumes or stops the pooled sources when it changes. Awake must run before
 * any play call, since it creates the pools.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "AudioConfig", menuName = "AudioConfig", order = 1)]
public class AudioConfig : ScriptableObject
{
	public List<AudioManager.AudioGroup> sfxs;
}

public class AudioManager : MonoBehaviour
{
	public AudioConfig audioConfig;

	List<AudioSource> loopAudioSources;
	/// <summary>
	/// Index of the loop source the next PlayLoop takes; it wraps back to 0 after the last one.
	/// </summary>
	int loopIndex;

	private const int MAX_AUDIO_SOURCES_ONE_SHOT = 10;
	List<AudioSource> oneShotAudioSources;
	int oneShotIndex;
	private const int MAX_AUDIO_SOURCES_LOOP = 2;

	[System.NonSerialized]
	public bool isSoundEnabled;

	public enum AudioID
	{
		AMB_seaIdle,
		AMB_seaStorm,
		AMB_seaShip,

		SFX_woodHit,
		SFX_woodCrack,
		SFX_shieldClang,
		SFX_projectileThrow01,
		SFX_projectileThrow02,
		SFX_projectileThrow03,
		SFX_projectileHit,
		SFX_waterShield,
		SFX_waterTentacleHit,
		SFX_tentacleMove,
		SFX_tentacleWaterReaction,
		SFX_monsterWaterReaction,
		SFX_monsterGrowl,
		SFX_monsterGrowlDead,
		SFX_steps,
		SFX_villagers,
		SFX_crew01,
		SFX_crew02,
		SFX_crew03,
		SFX_system,
		SFX_none,
		Fanfarria_Victoria,

		SFX_BopInk,
		SFX_ElectricHammer,
		SFX_purchase,
		SFX_WeaponBuff,
		SFX_Loss
	}

	[System.Serializable]
	public class AudioGroup
	{
		public AudioID audioId;
		public AudioClip audioClip;
		public bool doesLoop;
		[Range(0, 1)]
		public float volume = 1;
	}

	void Awake()
	{
		loopAudioSources = new List<AudioSource>();
		oneShotAudioSources = new List<AudioSource>();

		isSoundEnabled = SettingsPopupController.IsSoundEnabled();

		for (int i = 0; i < MAX_AUDIO_SOURCES_ONE_SHOT; i++)
			oneShotAudioSources.Add(gameObject.AddComponent<AudioSource>());

		for (int i = 0; i < MAX_AUDIO_SOURCES_LOOP; i++)
			loopAudioSources.Add(gameObject.AddComponent<AudioSource>());

		shipMoveAudioSource = gameObject.AddComponent<AudioSource>();
	}

	public void Play(AudioID audioId)
	{
		if (audioId == AudioID.SFX_none)
			return;

		// The first group with a matching id wins, so a duplicate id later in the list never
		// plays.
		foreach (AudioGroup group in audioConfig.sfxs)
		{
			if (group.audioId == audioId)
			{
				if (group.doesLoop)
				{
					PlayLoop(group);
				}
				else
				{
					PlayOneShot(group);
				}
				return;
			}
		}
		Log.Warning("AudioManager.Play: missing audioId = {0}", audioId.ToString());
	}

	public void StopLoop(AudioID audioId)
	{
		AudioGroup group = null;
		foreach (AudioGroup groupAux in audioConfig.sfxs)
		{
			if (groupAux.audioId == audioId)
			{
				group = groupAux;
				break;
			}
		}
		if (group == null)
			return;

		// Loop sources are matched by clip, not by id, and only the first source holding that clip
		// is stopped.
		foreach (AudioSource source in loopAudioSources)
		{
			if (source.clip == group.audioClip)
			{
				source.Stop();
				break;
			}
		}

		// The ship-move sound plays on its own source, so stopping its id must stop that source
		// too.
		if (group == shipMoveAudioGroup)
			shipMoveAudioSource.Stop();
	}

	void PlayLoop(AudioGroup audio)
	{
		// With two loop sources, loops A, B, C land on sources 0, 1, 0, so starting C stops A.
		AudioSource source = loopAudioSources[loopIndex];
		source.Stop();
		source.loop = true;
		source.clip = audio.audioClip;
		source.volume = audio.volume;
		// With sound off the clip is still assigned, so RefreshSoundEnabled(true) can start it
		// later.
		if (isSoundEnabled)
			source.Play();

		++loopIndex;
		if (loopIndex >= MAX_AUDIO_SOURCES_LOOP)
			loopIndex = 0;
	}

	void PlayOneShot(AudioGroup audio)
	{
		// One-shots are dropped while sound is off, and the pool index does not advance.
		if (!isSoundEnabled)
			return;

		AudioSource source = oneShotAudioSources[oneShotIndex];
		source.Stop();
		source.loop = false;
		source.clip = audio.audioClip;
		source.volume = audio.volume;
		source.Play();

		++oneShotIndex;
		if (oneShotIndex >= MAX_AUDIO_SOURCES_ONE_SHOT)
			oneShotIndex = 0;
	}

	public void OnSoundSettingsChanged()
	{
		isSoundEnabled = SettingsPopupController.IsSoundEnabled();

		RefreshSoundEnabled(isSoundEnabled);

	}

	public void RefreshSoundEnabled(bool isSoundOn)
	{
		if (isSoundOn)
		{
			// Only loop and ship-move sources are resumed; they restart from the beginning, and
			// one-shots are not replayed.
			foreach (AudioSource source in loopAudioSources)
			{
				if (source.clip != null)
				{
					source.Play();
				}
			}
			if (shipMoveAudioSource.clip != null)
				shipMoveAudioSource.Play();
		}
		else
		{
			foreach (AudioSource source in loopAudioSources)
			{
				if (source.clip != null)
				{
					source.Stop();
				}
			}
			foreach (AudioSource source in oneShotAudioSources)
			{
				if (source.clip != null)
				{
					source.Stop();
				}
			}
			if (shipMoveAudioSource.clip != null)
				shipMoveAudioSource.Stop();
		}
	}

	AudioSource shipMoveAudioSource;
	AudioGroup shipMoveAudioGroup = null;
	public void PlayShipMove(AudioID audioId)
	{
		shipMoveAudioGroup = null;
		foreach (AudioGroup groupAux in audioConfig.sfxs)
		{
			if (groupAux.audioId == audioId)
			{
				shipMoveAudioGroup = groupAux;
				break;
			}
		}
		shipMoveAudioSource.Stop();
		shipMoveAudioSource.loop = true;
		// The id must be in the config: a missing one leaves shipMoveAudioGroup null and this line
		// throws.
		shipMoveAudioSource.clip = shipMoveAudioGroup.audioClip;
		// Starts silent; SetShipMoveVolume raises it afterwards.
		shipMoveAudioSource.volume = 0;
		if (isSoundEnabled)
			shipMoveAudioSource.Play();
	}

	public void SetShipMoveVolume(float percentage)
	{
		if (shipMoveAudioGroup == null)
			return;

		// The group volume is the ceiling, for example percentage 0.5 with group volume 0.8 gives
		// 0.4.
		shipMoveAudioSource.volume = percentage * shipMoveAudioGroup.volume;
	}
}
