/*
 * Offers a revive or a return home after the ship is lost. Either choice plays audio cues, then
 * ClosePopupCoroutine triggers the quit animation and waits for it to end. It then unloads the
 * scene and only afterwards invokes the chosen callback. Input is blocked from Start until the
 * intro ends, and from the first choice on.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using DG.Tweening;
using System.Collections;

public class RevivePopupController : MonoBehaviour
{
    private const string REVIVE_AD_TAG = "revive";
    public static RevivePopupModel model;
    private RevivePopupModel dm;

    private bool isBlocked = false;

    public Animator myAnimator;
    public AnimatorListener animatorListener;

    /// <summary>
    /// Set by ClosePopupCoroutine and cleared by the outro callback; the coroutine checks it every
    /// frame.
    /// </summary>
    bool isWaitingTransitionOut;

    public Button reviveButton;

    void Start()
    {
        dm = model;
        model = null;

        reviveButton.interactable = false;
        isBlocked = true;
        animatorListener.Configure(OnTransitionInFinished, OnTransitionOutFinished);
        reviveButton.interactable = true;
    }

    void Update()
    {
        // Escape chooses going home, never revive.
        if (Input.GetKeyDown(KeyCode.Escape) && !isBlocked)
        {
            OnGoHomeButton();
        }
    }

    public void OnGoHomeButton()
    {
        if (isBlocked) return;
        if (dm.audioManager != null)
        {
            dm.audioManager.Play(AudioManager.AudioID.SFX_system);
            dm.audioManager.Play(AudioManager.AudioID.SFX_Loss);
        }
        StartCoroutine(ClosePopupCoroutine(dm.onReturnHomeCb));
    }

    public void OnReviveButton()
    {
        if (isBlocked) return;
        Singleton<MangoAdsManager>.instance.LoadRewardedVideoWithTag(() =>
        {
            return;
        });
        if (dm.audioManager != null)
        {
            dm.audioManager.Play(AudioManager.AudioID.SFX_system);
            dm.audioManager.Play(AudioManager.AudioID.SFX_crew02);
        }
        StartCoroutine(ClosePopupCoroutine(dm.onReviveCb));
    }

    public void OnTransitionInFinished()
    {
        isBlocked = false;
    }

    public void OnTransitionOutFinished()
    {
        isWaitingTransitionOut = false;
    }

    IEnumerator ClosePopupCoroutine(Action cb)
    {
        isBlocked = true;
        isWaitingTransitionOut = true;
        myAnimator.SetTrigger("quit");
        while (isWaitingTransitionOut)
        {
            yield return null;
        }
        // The unload is only started here, so cb runs while this scene is still being unloaded.
        SceneManager.UnloadSceneAsync("RevivePopupScene");
        if (cb != null)
        {
            cb();
        }
    }

    public class RevivePopupModel
    {
        public Action onReturnHomeCb;
        public Action onReviveCb;
        public AudioManager audioManager;
    }
}
