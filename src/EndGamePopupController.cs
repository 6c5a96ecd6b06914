/*
 * Runs the end-of-game popup. It takes its model from a static handoff, blocks input until the
 * intro animation ends, and on continue plays the outro. It waits for the animator's out callback,
 * then runs onCloseCb and unloads its own scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class EndGamePopupController : MonoBehaviour
{
    public class EndGamePopupPopupModel
    {
        public Action onCloseCb;
        public AudioManager audioManager;
    }

    public static EndGamePopupPopupModel model;
    private EndGamePopupPopupModel dm;

    public AnimatorListener animatorListener;
    public Animator myAnimator;

    private EventSystem eventSystem;
    private bool didFinishOutro;

    private void Start()
    {
        dm = model;
        model = null;

        animatorListener.Configure(
            () => { OnTransitionInFinished(); },
            () => { OnTransitionOutFinished(); }
        );

        eventSystem = EventSystem.current;
        eventSystem.enabled = false;
    }

    private void Update()
    {
        // Hande input
        if (Input.GetKeyDown(KeyCode.Escape) && eventSystem.enabled)
        {
            OnContinueButton();
        }
    }

    public void OnTransitionInFinished()
    {
        eventSystem.enabled = true;
    }

    public void OnTransitionOutFinished()
    {
        // Polled each frame by ClosePopupCoroutine, which waits on this flag.
        didFinishOutro = true;
    }

    IEnumerator ClosePopupCoroutine(Action cb)
    {
        myAnimator.SetTrigger("quit");
        // StartCoroutine runs up to the first yield at once, so input is off before a second
        // Escape or click could start another close.
        eventSystem.enabled = false;
        while (!didFinishOutro)
        {
            yield return null;
        }
        eventSystem.enabled = true;
        if (cb != null)
        {
            cb();
        }
        SceneManager.UnloadSceneAsync("EndGamePopupScene");
    }

    public void OnContinueButton()
    {
        // Only audioManager is null-checked; dm itself must have been set through the static
        // model.
        if (dm.audioManager != null) { dm.audioManager.Play(AudioManager.AudioID.SFX_system); }
        StartCoroutine(ClosePopupCoroutine(dm.onCloseCb));
    }
}
