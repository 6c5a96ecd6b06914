/*
 * Runs the rewards popup scene. The opener fills the static model before the scene loads. Start
 * takes the model and sets up the HP bar, the message, the reward rows and the monster-level
 * labels, keeping input off until the intro animation ends. The intro callback then turns input on
 * and starts the reward counters. Each exit button plays a click and runs ClosePopupCoroutine,
 * which waits for the outro, invokes the matching callback and unloads the scene.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class RewardsPopupController : MonoBehaviour
{
    /// <summary>
    /// Each row starts at totalReward minus newReward for its currency and counts up to the
    /// totalReward amount.
    /// </summary>
    public class RewardsPopupPopupModel
    {
        public RewardDefinition totalReward;
        public RewardDefinition newReward;
        public Action onReturnHomeCb;
        public Action onContinueCb;
        public Action onIncreaseLevelCb;
        public AudioManager audioManager;
        public int maxMonsterLevel;
        public int nextMonsterLevel;
        public int harderMonsterLevel;
        public int maxShipHp;
        public int currentShipHp;

    }

    // Inspector
    public Button continueButton;
    public Button increaseButton;
    public CurrencyBarController currencyBar;
    public Text nextMonsterLabel;
    public Text harderMonsterLabel;
    public Button nextMonsterButton;
    public StaticHpBarController hpBar;
    public RewardItemController firstRewardItem;
    public RewardItemController secondRewardItem;
    public AnimatorListener animatorListener;
    public Animator myAnimator;

    EventSystem eventSystem;

    bool didFinishOutro;
    int firstRewardFinalValue;
    int secondRewardFinalValue;

    public static RewardsPopupPopupModel model;
    RewardsPopupPopupModel dm;

    public Text descriptionLabel;
    
    void Start()
    {
        // Copying and then clearing the static field means each opening needs a freshly set model.
        dm = model;
        model = null;

        // Levels are kept within 0..maxMonsterLevel, so the equality checks against
        // maxMonsterLevel below can detect the last level.
        dm.nextMonsterLevel = Mathf.Clamp(dm.nextMonsterLevel, 0, dm.maxMonsterLevel);
        dm.harderMonsterLevel = Mathf.Clamp(dm.harderMonsterLevel, 0, dm.maxMonsterLevel);

        hpBar.Configure(dm.maxShipHp, dm.currentShipHp);

        dm.audioManager.Play(AudioManager.AudioID.Fanfarria_Victoria);

        LocalizationManager.instance.SetFont(descriptionLabel);
        // The message depends on remaining ship HP: 1 gives rewards_message_3, 2 gives
        // rewards_message_2, and any other value gives rewards_message_1.
        if( dm.currentShipHp == 1 ) {
            descriptionLabel.text = LocalizationManager.instance.GetString("rewards_message_3");
        }
        else if ( dm.currentShipHp == 2 ) {
            descriptionLabel.text = LocalizationManager.instance.GetString("rewards_message_2");
        }
        else {
            descriptionLabel.text = LocalizationManager.instance.GetString("rewards_message_1");
        }

        CurrencyType firstRewardCurrencyType = CurrencyType.NULL;
        int firstRewardQuantity = 0;
        // The first row takes the first positive currency in the order gold, pearls, embers.
        if( dm.totalReward.gold > 0 ) {
            firstRewardCurrencyType = CurrencyType.Gold;
            firstRewardQuantity = dm.totalReward.gold - dm.newReward.gold;
            firstRewardFinalValue = dm.totalReward.gold;
        }
        else if( dm.totalReward.pearls > 0 ) {
            firstRewardCurrencyType = CurrencyType.Pearls;
            firstRewardQuantity = dm.totalReward.pearls - dm.newReward.pearls;
            firstRewardFinalValue = dm.totalReward.pearls;
        }
        else if( dm.totalReward.embers > 0 ) {
            firstRewardCurrencyType = CurrencyType.Embers;
            firstRewardQuantity = dm.totalReward.embers - dm.newReward.embers;
            firstRewardFinalValue = dm.totalReward.embers;
        }

        CurrencyType secondRewardCurrencyType = CurrencyType.NULL;
        int secondRewardQuantity = 0;
        // The second row takes pearls or else embers, skipping whichever the first row took. With
        // gold 0, pearls 20 and embers 5, the rows show pearls then embers. With all three
        // positive, embers get no row.
        if( dm.totalReward.pearls > 0 && firstRewardCurrencyType != CurrencyType.Pearls ) {
            secondRewardCurrencyType = CurrencyType.Pearls;
            secondRewardQuantity = dm.totalReward.pearls - dm.newReward.pearls;
            secondRewardFinalValue = dm.totalReward.pearls;
        }
        else if( dm.totalReward.embers > 0 && firstRewardCurrencyType != CurrencyType.Embers ) {
            secondRewardCurrencyType = CurrencyType.Embers;
            secondRewardQuantity = dm.totalReward.embers - dm.newReward.embers;
            secondRewardFinalValue = dm.totalReward.embers;
        }

        // A row is shown only when its final total is positive, and a final value stays 0 when its
        // branch was never taken.
        if( firstRewardFinalValue > 0 ) {
            firstRewardItem.gameObject.SetActive(true);
            firstRewardItem.Configure(firstRewardQuantity, firstRewardCurrencyType);
        }
        else {
            firstRewardItem.gameObject.SetActive(false);
        }

        if( secondRewardFinalValue > 0 ) {
            secondRewardItem.gameObject.SetActive(true);
            secondRewardItem.Configure(secondRewardQuantity, secondRewardCurrencyType);
        }
        else {
            secondRewardItem.gameObject.SetActive(false);
            // With a single row, that row is moved to anchored x 0 and keeps its y.
            var rectTransform = firstRewardItem.GetComponent<RectTransform>();
            rectTransform.anchoredPosition = new Vector2(0, rectTransform.anchoredPosition.y);
        }

        LocalizationManager.instance.SetFont(harderMonsterLabel);
        if( dm.harderMonsterLevel == dm.maxMonsterLevel ) {
            harderMonsterLabel.text = LocalizationManager.instance.GetString("rewards_final_monster");
        }
        else {
            // The label's own authored text is the format string, so it must hold a {0}
            // placeholder for the level.
            harderMonsterLabel.text = string.Format(harderMonsterLabel.text, dm.harderMonsterLevel);
        }

        if( dm.nextMonsterLevel == dm.maxMonsterLevel ) {
            nextMonsterButton.gameObject.SetActive(false);
        }
        else {
            LocalizationManager.instance.SetFont(nextMonsterLabel);
            nextMonsterLabel.text = string.Format(nextMonsterLabel.text, dm.nextMonsterLevel);
        }

        animatorListener.Configure(OnTransitionInFinished, OnTransitionOutFinished);
        eventSystem = EventSystem.current;
        // The shared EventSystem stays off until OnTransitionInFinished, so no button or Escape
        // press acts during the intro.
        eventSystem.enabled = false;
    }

    void Update()
    {
        if( Input.GetKeyDown(KeyCode.Escape) ) {
            // Escape counts as return-home only while input is enabled, which rules out presses
            // during either transition.
            if( eventSystem.enabled ) {
                OnBackToTownButton();
            }
        }
    }

    /// <summary>
    /// Called through the animator listener when the intro ends. Rows count from their starting
    /// quantity to the final totals, with no blessing part.
    /// </summary>
    public void OnTransitionInFinished()
    {
        eventSystem.enabled = true;
        currencyBar.SetUpdateEnabled(false);

        if( firstRewardFinalValue > 0 ) {
            firstRewardItem.ChangeValue(firstRewardFinalValue, 0);
        }

        if( secondRewardFinalValue > 0 ) {
            secondRewardItem.ChangeValue(secondRewardFinalValue, 0);
        }
    }

    public void OnTransitionOutFinished()
    {
        didFinishOutro = true;
    }

    IEnumerator ClosePopupCoroutine(Action cb)
    {
        myAnimator.SetTrigger("quit");
        // Input goes off at once, so a second button press cannot start another close while the
        // outro plays.
        eventSystem.enabled = false;

        // didFinishOutro is set by OnTransitionOutFinished when the quit animation ends.
        while( didFinishOutro == false ) {
            yield return null;
        }

        // The shared EventSystem is re-enabled before unloading, so input works in the scene left
        // underneath.
        eventSystem.enabled = true;
        
        if( cb != null ) {
            cb();
        }

        SceneManager.UnloadSceneAsync("RewardsPopupScene");
    }

    public void OnBackToTownButton()
    {
        if( dm.audioManager != null )
        {
            dm.audioManager.Play(AudioManager.AudioID.SFX_system);
        }
        
        // The reward is handed to PersistenceManager only on this path. The continue and
        // increase-level exits close without calling ReceiveReward.
        PersistenceManager.instance.ReceiveReward(dm.totalReward);
        StartCoroutine(ClosePopupCoroutine(dm.onReturnHomeCb));
    }

    public void OnKeepHuntingButton()
    {
        if( dm.audioManager != null )
        {
            dm.audioManager.Play(AudioManager.AudioID.SFX_system);
        }

        StartCoroutine(ClosePopupCoroutine(dm.onContinueCb));
    }

    public void OnIncreaseLevelButton()
    {
        if( dm.audioManager != null )
        {
            dm.audioManager.Play(AudioManager.AudioID.SFX_system);
        }

        StartCoroutine(ClosePopupCoroutine(dm.onIncreaseLevelCb));
    }
}
