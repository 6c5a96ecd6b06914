/*
 * Shows the end-of-run rewards and lets the player continue or watch a rewarded video to double
 * the loot. Start chooses the values shown and hides or disables the double button.
 * OnTransitionInFinished enables input and, for a lost ship, animates the counters toward the real
 * reward. Closing waits for the outro through didFinishOutro, then runs the close callback and
 * unloads the scene; a beaten game hands off to the end-game popup instead.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using DG.Tweening;
using System.Collections;

public class RecapPopupController : MonoBehaviour
{
    public static RecapPopupPopupModel model;
    private RecapPopupPopupModel dm;

	public RewardItemController goldRewardItem;
	public RewardItemController pearlsRewardItem;
	public RewardItemController embersRewardItem;

    public GameObject shipLostLabel;
    public GameObject returnHomeLabel;

	public Button doubleLootButton;
	public Text doubleLootLabel;
	public Color doubleLootLabelDisabledColor = Color.gray;
    private Color doubleLootLabelColor;
	public Button continueButton;

	public AnimatorListener animatorListener;
	public Animator myAnimator;

	private EventSystem eventSystem;
    private bool didFinishOutro = false;

	void Start()
	{
		dm = model;
		model = null;

        // Until tutorial part 2 is done, the double button is hidden and Continue is moved to x =
        // 0.
        if (!Singleton<PersistenceManager>.instance.IsTutorialPart2Done())
        {
            doubleLootButton.gameObject.SetActive(false);
            var continueButtonRectT = continueButton.GetComponent<RectTransform>();
            continueButtonRectT.anchoredPosition = new Vector2(0, continueButtonRectT.anchoredPosition.y);
        }
        else
        {
            // The button stays disabled and greyed until the rewarded video reports loaded. The
            // label's own color is saved here for that callback to restore.
            doubleLootButton.interactable = false;
            doubleLootLabelColor = doubleLootLabel.color;
            doubleLootLabel.color = doubleLootLabelDisabledColor;
            Singleton<MangoAdsManager>.instance.LoadRewardedVideoWithTag(() =>
            {
                doubleLootButton.interactable = true;
                doubleLootLabel.color = doubleLootLabelColor;
            });
        }

        // A destroyed ship first shows originalReward, and OnTransitionInFinished then animates
        // the counters to realReward. Otherwise realReward is shown from the start.
        if (dm.wasShipDestroyed)
		{
			goldRewardItem.Configure(dm.originalReward.gold);
			pearlsRewardItem.Configure(dm.originalReward.pearls);
			embersRewardItem.Configure(dm.originalReward.embers);
        }
        else
        {
            goldRewardItem.Configure(dm.realReward.gold);
            pearlsRewardItem.Configure(dm.realReward.pearls);
            embersRewardItem.Configure(dm.realReward.embers);
        }

        shipLostLabel.SetActive(dm.wasShipDestroyed);
        returnHomeLabel.SetActive(!dm.wasShipDestroyed);

        animatorListener.Configure(OnTransitionInFinished, OnTransitionOutFinished);
        eventSystem = EventSystem.current;
        // Input stays off until the intro animation ends.
        eventSystem.enabled = false;
	}

    void Update()
    {
        // Escape acts as Continue, and only while the EventSystem is enabled.
        if (Input.GetKeyDown(KeyCode.Escape) && eventSystem.enabled)
        {
            OnContinueButton();
        }
    }

	public void OnTransitionInFinished()
	{
        eventSystem.enabled = true;
        if (dm.onTransitionInCb != null)
        {
            dm.onTransitionInCb();
        }
        if (dm.wasShipDestroyed)
        {
            goldRewardItem.ChangeValue(dm.realReward.gold, 0);
            pearlsRewardItem.ChangeValue(dm.realReward.pearls, 0);
            embersRewardItem.ChangeValue(dm.realReward.embers, 0);
        }
	}

    public void OnTransitionOutFinished()
    {
        didFinishOutro = true;
    }

    IEnumerator ClosePopupCoroutine(Action cb)
    {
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
        SceneManager.UnloadSceneAsync("RecapPopupScene");
    }

	public void OnContinueButton()
	{
		if (dm.audioManager != null)
		{
            dm.audioManager.Play(AudioManager.AudioID.SFX_system);
        }
        // Beaten game: after the outro, the end-game popup loads additively and receives
        // onCloseCb, instead of it being called here.
        if (dm.wasGameBeat)
        {
            myAnimator.SetTrigger("outroRight");
            StartCoroutine(ClosePopupCoroutine(() =>
            {
                EndGamePopupController.model = new EndGamePopupController.EndGamePopupPopupModel();
                EndGamePopupController.model.onCloseCb = dm.onCloseCb;
                EndGamePopupController.model.audioManager = dm.audioManager;
                SceneManager.LoadScene("EndGamePopupScene", LoadSceneMode.Additive);
            }));
        }
        else
        {
            myAnimator.SetTrigger("quit");
            StartCoroutine(ClosePopupCoroutine(dm.onCloseCb));
        }
	}

    public void OnDoubleLootButton()
    {
        if (dm.audioManager != null)
        {
            dm.audioManager.Play(AudioManager.AudioID.SFX_system);
        }
        if (dm.onDoubleLoot != null)
        {
            dm.onDoubleLoot();
        }

        // Input, music and sound are turned down for the video, and the reward callback restores
        // music and sound settings.
        eventSystem.enabled = false;
        dm.musicController.FadeOut(0.3f, null);
        dm.audioManager.RefreshSoundEnabled(false);
        Singleton<MangoAdsManager>.instance.ShowRewardVideo((reward) =>
        {
            if (dm.onDoubleLootFinished != null)
            {
                dm.onDoubleLootFinished();
            }
            StartCoroutine(LootDoubledCoroutine());
            dm.musicController.FadeToMainVolume(0.3f);
            dm.audioManager.OnSoundSettingsChanged();
        });
    }

    /// <summary>
    /// Credits realReward through persistence after a half-second pause. It then drives each
    /// counter with realReward and twice that amount, for example 120 and 240 gold, and closes one
    /// second later.
    /// </summary>
    IEnumerator LootDoubledCoroutine()
    {
        yield return new WaitForSeconds(0.5f);
        Singleton<PersistenceManager>.instance.ReceiveReward(dm.realReward);
        goldRewardItem.ChangeValue(dm.realReward.gold * 2, dm.realReward.gold);
        pearlsRewardItem.ChangeValue(dm.realReward.pearls * 2, dm.realReward.pearls);
        embersRewardItem.ChangeValue(dm.realReward.embers * 2, dm.realReward.embers);
        yield return new WaitForSeconds(1f);
        myAnimator.SetTrigger("quit");
		StartCoroutine(ClosePopupCoroutine(dm.onCloseCb));
	}

    /// <summary>
    /// Filled by the opener before loading. Each Action field is checked for null before it is
    /// invoked.
    /// </summary>
    public class RecapPopupPopupModel
    {
        public RewardDefinition originalReward;
        public RewardDefinition realReward;
        public bool wasShipDestroyed;
        public Action onCloseCb;
		public Action onTransitionInCb;
        public AudioManager audioManager;
        public MusicController musicController;
        public bool wasGameBeat;
        public Action onDoubleLoot;
        public Action onDoubleLootFinished;
	}
}
