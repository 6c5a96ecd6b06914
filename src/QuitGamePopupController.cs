/*
 * Confirm-quit dialog: OK closes the application, while Cancel or Escape plays the quit animation
 * and, once it ends, runs the cancel callback and unloads the scene. Input stays blocked from
 * Start until the intro animation ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class QuitGamePopupController : MonoBehaviour
{
    public static QuitGamePopupModel model;
    private QuitGamePopupModel dm;

    private bool isBlocked = false;

    public Animator myAnimator;
    public AnimatorListener animatorListener;

    void Start()
    {
        dm = model;
        model = null;
        isBlocked = true;
        animatorListener.Configure(OnTransitionInFinished, OnTransitionOutFinished);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !isBlocked)
        {
            OnCancelButton();
        }
    }

    public void OnOkButton()
    {
        if (isBlocked) return;
        if (dm.audioManager != null)
        {
            dm.audioManager.Play(AudioManager.AudioID.SFX_system);
        }
        isBlocked = true;
        Log.Debug("QuitGame");
        // Application.Quit does nothing in the editor. Because isBlocked is already true, the
        // dialog then ignores further input there.
        Application.Quit();
    }

    public void OnCancelButton()
    {
        if (isBlocked) return;
        if (dm.audioManager != null)
        {
            dm.audioManager.Play(AudioManager.AudioID.SFX_system);
        }
        isBlocked = true;
        myAnimator.SetTrigger("quit");
    }

    public void OnTransitionInFinished()
    {
        isBlocked = false;
    }

    public void OnTransitionOutFinished()
    {
        dm.onCancelCb();
        SceneManager.UnloadSceneAsync("QuitGamePopup");
    }

    public class QuitGamePopupModel
    {
        public Action onCancelCb;
        public AudioManager audioManager;
    }
}
