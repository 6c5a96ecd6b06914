/*
 * Runs the settings popup and owns the stored preferences. Static helpers read and write the
 * music, sound, motion-control and sensitivity values in PlayerPrefs, and they work without the
 * popup open. Start takes the static model, mirrors the stored values into the controls and blocks
 * input until the intro ends. The exit and tutorial buttons trigger the outro.
 * OnTransitionOutFinished then saves sensitivity and either opens the tutorial or runs the close
 * callback before unloading the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class SettingsPopupController : MonoBehaviour
{
    public static SettingsPopupModel model;

    public Animator myAnimator;
    public AnimatorListener animatorListener;

    const string MOTION_CONTROLS_KEY = "motion_controls";
    const string SOUND_KEY = "sound";
    const string MUSIC_KEY = "music";
    const string SENSITIVITY_KEY = "sensitivity";

    public Toggle musicToggle;
    public Toggle soundToggle;
    public Slider sensitivitySlider;

    public StaticCurrencyBarController currencyBar;

    /// <summary>
    /// Stays false until the end of Start, so any OnMusicToggle call made while Start sets the
    /// toggles plays no click sound.
    /// </summary>
    bool audioToggleSfxEnabled;

    public Button activateMotionControlButton;
    public Button disableMotionControlButton;

    public class SettingsPopupModel
    {
        public bool isMinigame;
        public System.Action onCloseCb;
        public System.Action onSoundEnabledCb;
        public System.Action onMusicEnabledCb;
        public AudioManager audioManager;
    }

    SettingsPopupModel dm;

    bool shouldShowTutorial;

    EventSystem eventSystem;

    void Start()
    {
        dm = model;
        // Clearing the static field means each opening needs a fresh model from the caller.
        model = null;

        musicToggle.isOn = IsMusicEnabled();
        soundToggle.isOn = IsSoundEnabled();
        sensitivitySlider.value = GetSensitivity();
        
        animatorListener.Configure(OnTransitionInFinished, OnTransitionOutFinished);

        bool enableMotionControls = AreMotionControlsEnabled();
        // Only the button that would change the current state is interactable.
        activateMotionControlButton.interactable = !enableMotionControls;
        disableMotionControlButton.interactable = enableMotionControls;
        
        // The currency bar is shown only when the model marks a minigame.
        currencyBar.gameObject.SetActive(dm.isMinigame);

        eventSystem = EventSystem.current;
        eventSystem.enabled = false;
        
        audioToggleSfxEnabled = true;
    }

    void Update()
    {
        if( Input.GetKeyDown(KeyCode.Escape) ) {
            if( eventSystem.enabled ) {
                OnExitButton();
            }
        }
    }

    public void OnMusicToggle()
    {
        if( dm.audioManager != null && audioToggleSfxEnabled )
        {
            dm.audioManager.Play(AudioManager.AudioID.SFX_system);
        }

        Log.Debug("OnMusicToggle... value: " + musicToggle.isOn);
        SetMusicEnabled(musicToggle.isOn);
        // The callback runs after the preference is saved, so it can read the new value through
        // IsMusicEnabled.
        dm.onMusicEnabledCb();
    }

    public void OnSoundToggle()
    {
        Log.Debug("OnSoundToggle... value: " + soundToggle.isOn);
        SetSoundEnabled(soundToggle.isOn);
        dm.onSoundEnabledCb();
    }

    public static bool IsSoundEnabled()
    {
        // Flags are stored as ints, 1 for on and 0 for off. Any nonzero value reads as on, and a
        // missing key reads as on for sound and music.
        int enabled = PlayerPrefs.GetInt(SOUND_KEY, 1);
        return enabled != 0;
    }

    public static void SetSoundEnabled(bool enabled)
    {
        PlayerPrefs.SetInt(SOUND_KEY, enabled ? 1 : 0);
    }

    public static bool IsMusicEnabled()
    {
        int enabled = PlayerPrefs.GetInt(MUSIC_KEY, 1);
        return enabled != 0;
    }

    public static void SetMotionControlsEnabled(bool enabled)
    {
        PlayerPrefs.SetInt(MOTION_CONTROLS_KEY, enabled ? 1 : 0);
    }

    public static bool AreMotionControlsEnabled()
    {
        // Motion controls read as off when nothing is stored.
        int enabled = PlayerPrefs.GetInt(MOTION_CONTROLS_KEY, 0);
        return enabled != 0;
    }

    public static void SetMusicEnabled(bool enabled)
    {
        PlayerPrefs.SetInt(MUSIC_KEY, enabled ? 1 : 0);
    }

    public static float GetSensitivity()
    {
        const float defaultValue = 3f / 13f;
        // The default is returned only when no sensitivity has been saved.
        return PlayerPrefs.GetFloat(SENSITIVITY_KEY, defaultValue);
    }

    public static void SetSensitivity(float sensitivity)
    {
        // Values are clamped to 0..1 before storing, so 1.4 is saved as 1.
        sensitivity = Mathf.Clamp01(sensitivity);
        PlayerPrefs.SetFloat(SENSITIVITY_KEY, sensitivity);
    }

    public void OnExitButton()
    {
        if( dm.audioManager != null )
        {
            dm.audioManager.Play(AudioManager.AudioID.SFX_system);
        }
        
        // Both exit paths disable input and play the quit animation. shouldShowTutorial decides
        // what OnTransitionOutFinished does afterwards.
        shouldShowTutorial = false;
        eventSystem.enabled = false;
        myAnimator.SetTrigger("quit");
    }

    public void OnShowTutorialButton()
    {
        if( dm.audioManager != null )
        {
            dm.audioManager.Play(AudioManager.AudioID.SFX_system);
        }

        shouldShowTutorial = true;
        eventSystem.enabled = false;
        myAnimator.SetTrigger("quit");
    }

    public void OnTransitionInFinished()
    {
        eventSystem.enabled = true;
    }

    public void OnTransitionOutFinished()
    {
        // Sensitivity is written only here, when the popup closes, not while the slider moves.
        SetSensitivity(sensitivitySlider.value);

        eventSystem.enabled = true;
        
        if( shouldShowTutorial )
        {
            // The close callback moves into the tutorial model, so it runs when the tutorial
            // closes rather than now.
            TutorialPopupController.model = new TutorialPopupController.TutorialPopupModel();
            TutorialPopupController.model.onClose = dm.onCloseCb;
            TutorialPopupController.model.audioManager = dm.audioManager;
            TutorialPopupController.model.isFirstSlide = true;
            // The tutorial loads additively before this scene unloads.
            SceneManager.LoadScene("TutorialSlide1Popup", LoadSceneMode.Additive);
            SceneManager.UnloadSceneAsync("SettingsPopup");
        }
        else
        {
            if( dm.onCloseCb != null ) {
                dm.onCloseCb();
            }

            SceneManager.UnloadSceneAsync("SettingsPopup");
        }
    }

    public void OnActivateMotionControlButton()
    {
        if( dm.audioManager != null )
        {
            dm.audioManager.Play(AudioManager.AudioID.SFX_system);
        }

        SetMotionControlsEnabled(true);

        activateMotionControlButton.interactable = false;
        disableMotionControlButton.interactable = true;
    }

    public void OnDisableMotionControlButton()
    {
        if( dm.audioManager != null )
        {
            dm.audioManager.Play(AudioManager.AudioID.SFX_system);
        }
        
        SetMotionControlsEnabled(false);

        activateMotionControlButton.interactable = true;
        disableMotionControlButton.interactable = false;
    }

    public void AddMoney()
    {
        // Adds a fixed amount of each currency: 100 gold, 10 pearls and 10 embers.
        PersistenceManager.instance.playerGold += 100;
        PersistenceManager.instance.playerPearls += 10;
        PersistenceManager.instance.playerEmbers += 10;
    }

    public void ClearData()
    {
        // DeleteAll also removes the settings keys above, so they read back as their defaults
        // afterwards.
        PlayerPrefs.DeleteAll();

        PersistenceManager.instance.playerGold = 0;
        PersistenceManager.instance.playerPearls = 0;
        PersistenceManager.instance.playerEmbers = 0;
    }
}
