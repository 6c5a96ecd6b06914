/*
 * Asks whether to leave the running minigame. Both choices play the quit animation. When it ends,
 * OK calls onQuitCb, while Cancel calls onCancelCb and unloads the popup. Input is ignored from
 * Start until the intro ends, and again after the first choice.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class QuitMinigamePopup : MonoBehaviour
{
	public static QuitMinigamePopupModel model;
	private QuitMinigamePopupModel dm;

	public Animator myAnimator;
	public AnimatorListener animatorListener;

	private bool isBlocked = false;
	private bool goToHome = false;

	void Start()
	{
		dm = model;
		model = null;
		isBlocked = true;
		animatorListener.Configure(OnTransitionInFinished, OnTransitionOutFinished);
	}

	public void OnOkButton()
	{
		if (isBlocked) return;
		if (dm.audioManager != null)
		{
			dm.audioManager.Play(AudioManager.AudioID.SFX_system);
		}
		isBlocked = true;
		goToHome = true;
		myAnimator.SetTrigger("quit");
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && !isBlocked)
		{
			OnCancelButton();
		}
	}

	public void OnCancelButton()
	{
		if (isBlocked) return;
		if (dm.audioManager != null)
		{
			dm.audioManager.Play(AudioManager.AudioID.SFX_system);
		}
		isBlocked = true;
		goToHome = false;
		myAnimator.SetTrigger("quit");
	}

	public void OnTransitionInFinished()
	{
		isBlocked = false;
	}

	public void OnTransitionOutFinished()
	{
		// The quit path returns before the unload below, so only Cancel unloads the popup here.
		if (goToHome)
		{
            if (dm.onQuitCb != null) dm.onQuitCb();
			return;
        }
        if (dm.onCancelCb != null) dm.onCancelCb();
        SceneManager.UnloadSceneAsync("QuitMinigamePopup");
	}

	public class QuitMinigamePopupModel
	{
        public Action onCancelCb;
        public Action onQuitCb;
		public AudioManager audioManager;
    }
}
