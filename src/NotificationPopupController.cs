/*
 * Shows a generic dialog with a description and up to two buttons, whose texts and callbacks come
 * from a static model set before the scene loads. A null or empty button text hides that button
 * and moves the other to x = 0. Any press blocks further input and plays the quit animation. When
 * that animation ends, the callback for the chosen action runs and the scene unloads.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class NotificationPopupController : MonoBehaviour
{
    public static NotificationPopupModel model;
    private NotificationPopupModel dm;

    public Animator myAnimator;
    public AnimatorListener animatorListener;

    /// <summary>
    /// Starts false, so buttons already respond during the intro. Any press sets it to true.
    /// </summary>
    private bool isBlocked = false;
    private bool okButtonPressed = false;
    private bool exitButtonPressed = false;

    public Text descriptionLabel;
    public Button okButton;
    public Text okLabel;
    public Button cancelButton;
    public Text cancelLabel;

    void Start()
    {
        dm = model;
        model = null;
        animatorListener.Configure(OnTransitionInFinished, OnTransitionOutFinished);
        // Hiding OK moves Cancel to x = 0 and keeps its vertical position.
        if (string.IsNullOrEmpty(dm.okButtonText))
        {
            okButton.gameObject.SetActive(false);
            var cancelButtonRectt = cancelButton.GetComponent<RectTransform>();
            cancelButtonRectt.anchoredPosition = new Vector2(0, cancelButtonRectt.anchoredPosition.y);
        }
        else
        {
            Singleton<LocalizationManager>.instance.SetFont(okLabel);
            okLabel.text = dm.okButtonText;
        }
        if (string.IsNullOrEmpty(dm.cancelButtonText))
        {
            cancelButton.gameObject.SetActive(false);
            var okButtonRectt = okButton.GetComponent<RectTransform>();
            okButtonRectt.anchoredPosition = new Vector2(0, okButtonRectt.anchoredPosition.y);
        }
        else
        {
            Singleton<LocalizationManager>.instance.SetFont(cancelLabel);
            cancelLabel.text = dm.cancelButtonText;
        }

        Singleton<LocalizationManager>.instance.SetFont(descriptionLabel);
        descriptionLabel.text = dm.descriptionText;
    }

    void Update()
    {
        // Escape is a separate exit action, not Cancel, and leads to onExitCb.
        if (Input.GetKeyDown(KeyCode.Escape) && !isBlocked)
        {
            OnExitButton();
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
        okButtonPressed = true;
        myAnimator.SetTrigger("quit");
    }

    public void OnCancelButton()
    {
        if (isBlocked) return;
        if (dm.audioManager != null)
        {
            dm.audioManager.Play(AudioManager.AudioID.SFX_system);
        }
        isBlocked = true;
        okButtonPressed = false;
        myAnimator.SetTrigger("quit");
    }

    public void OnExitButton()
    {
        if (isBlocked) return;
        if (dm.audioManager != null)
        {
            dm.audioManager.Play(AudioManager.AudioID.SFX_system);
        }
        isBlocked = true;
        exitButtonPressed = true;
        myAnimator.SetTrigger("quit");
    }

    public void OnTransitionInFinished()
    {
        isBlocked = false;
    }

    public void OnTransitionOutFinished()
    {
        // The exit flag is checked before the OK flag. If neither is set, the press came from
        // Cancel.
        if (exitButtonPressed)
        {
            if (dm.onExitCb != null) dm.onExitCb();
        }
        else if (okButtonPressed)
        {
            if (dm.onOkCb != null) dm.onOkCb();
        }
        else
        {
            if (dm.onCancelCb != null) dm.onCancelCb();
        }

        SceneManager.UnloadSceneAsync("NotificationPopupScene");
    }

    public class NotificationPopupModel
    {
        public string descriptionText;
        public string okButtonText;
        public Action onOkCb;

        public string cancelButtonText;
        public Action onCancelCb;

        public Action onExitCb;

        public AudioManager audioManager;
    }
}
