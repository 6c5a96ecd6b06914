/*
 * Builds GameObjects and their components in code, with the setup a scene file would otherwise
 * carry. Node makes, parents and places an object, and Add attaches one component to it. The UI
 * creators start from Image or Text and add further components to that same object. Clip and
 * Animator together give an object animation clips that carry timed function events.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Small helpers the code-built views use in place of the editor's scene files.
/// </summary>
public static class ViewKit
{
	/// <summary>
	/// Found by name among non-public instance fields; Label writes the localization key through
	/// it.
	/// </summary>
	static readonly FieldInfo localizatorKey = typeof(Localizator).GetField("key", BindingFlags.NonPublic | BindingFlags.Instance);

	public static GameObject Node(string name, Transform parent = null, float x = 0, float y = 0)
	{
		GameObject go = new GameObject(name);
		// With worldPositionStays false, the parent's transform does not shift the child, so the x
		// and y set next are in the parent's space, or in world space when there is no parent.
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	public static T Add<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component
	{
		return Node(name, parent, x, y).AddComponent<T>();
	}

	public static Image Image(string name, Transform parent)
	{
		Image image = Add<Image>(name, parent);
		image.gameObject.AddComponent<RectTransform>();
		return image;
	}

	/// <summary>An image stretched over its canvas, as the full-screen tap blockers are.</summary>
	public static Image FullScreen(string name, Transform parent)
	{
		Image image = Image(name, parent);
		RectTransform rect = (RectTransform)image.transform;
		rect.anchorMin = Vector2.zero;
		// Anchors (0,0) to (1,1) stretch the rect over its parent; the engine host's Covered test
		// treats an enabled raycast-target graphic of this shape, drawn after a button, as
		// blocking clicks on that button.
		rect.anchorMax = Vector2.one;
		return image;
	}

	public static Text Text(string name, Transform parent)
	{
		Text label = Add<Text>(name, parent);
		label.gameObject.AddComponent<RectTransform>();
		return label;
	}

	/// <summary>A text whose Localizator fills it from the key, as the editor sets the private field.</summary>
	public static Text Label(string name, Transform parent, string key)
	{
		Text text = Text(name, parent);
		localizatorKey.SetValue(text.gameObject.AddComponent<Localizator>(), key);
		return text;
	}

	public static Button Button(string name, Transform parent, UnityAction onClick = null)
	{
		Image image = Image(name, parent);
		Button button = image.gameObject.AddComponent<Button>();
		if (onClick != null) button.onClick.AddListener(onClick);
		return button;
	}

	public static Toggle Toggle(string name, Transform parent, UnityAction<bool> onValueChanged)
	{
		Toggle toggle = Image(name, parent).gameObject.AddComponent<Toggle>();
		// Set on before the listener is added, so the callback does not fire for this starting
		// state.
		toggle.isOn = true;
		toggle.onValueChanged.AddListener(onValueChanged);
		return toggle;
	}

	public static EventSystem EventSystem()
	{
		return Add<EventSystem>("EventSystem");
	}

	public static AudioManager Audio(Transform parent = null)
	{
		AudioManager audio = Add<AudioManager>("AudioManager", parent);
		audio.audioConfig = Resources.Load<AudioConfig>("AudioConfig");
		return audio;
	}

	/// <summary>A MusicController with its AudioSource and a blank clip per MusicType, named clipPrefix + type.</summary>
	public static MusicController Music(string name, Transform parent, string clipPrefix)
	{
		MusicController music = Add<MusicController>(name, parent);
		music.gameObject.AddComponent<AudioSource>();
		music.musicList = new List<MusicController.MusicGroup>();
		// One group per MusicType value, each with a new empty clip named by the prefix followed
		// by the enum name; any earlier list is replaced.
		foreach (MusicController.MusicType type in Enum.GetValues(typeof(MusicController.MusicType)))
		{
			MusicController.MusicGroup group = new MusicController.MusicGroup();
			group.audioClip = new AudioClip();
			group.audioClip.name = clipPrefix + type;
			group.musicType = type;
			music.musicList.Add(group);
		}
		return music;
	}

	public static AnimationClip Clip(string name, float length, params object[] timesAndFunctions)
	{
		AnimationClip clip = new AnimationClip();
		clip.name = name;
		clip.length = length;
		// Arguments pair a time with a function name, and integer division drops an unpaired last
		// argument: (0.5f, "Hit", 1, "End", 2) gives events at 0.5 and 1 seconds and ignores the
		// 2.
		AnimationEvent[] events = new AnimationEvent[timesAndFunctions.Length / 2];
		for (int i = 0; i < events.Length; i++)
		{
			events[i] = new AnimationEvent();
			events[i].time = Convert.ToSingle(timesAndFunctions[i * 2]);
			// A name that is not a string throws InvalidCastException here.
			events[i].functionName = (string)timesAndFunctions[i * 2 + 1];
		}
		clip.events = events;
		return clip;
	}

	public static Animator Animator(GameObject go, params AnimationClip[] clips)
	{
		Animator animator = go.AddComponent<Animator>();
		RuntimeAnimatorController controller = new RuntimeAnimatorController();
		controller.animationClips = clips;
		animator.runtimeAnimatorController = controller;
		return animator;
	}
}
