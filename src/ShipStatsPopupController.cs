/*
 * Runs the pre-hunt popup, where the player buys extra ship HP with gold and may pick one blessing
 * before continuing. The caller hands over settings through the static model, which Start moves
 * into dm and clears, so model must be set before this scene's Start runs. Start disables the
 * caller's EventSystem until the intro animation finishes. Either close path fires the quit
 * animation, waits for the outro callback, re-enables input, runs a callback and unloads the
 * scene. Continue is the only path that spends the gold, records blessing use and achievements,
 * and passes MinigameParams to onPlayCb.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class ShipStatsPopupController : MonoBehaviour {

	/// <summary>
	/// Data and callbacks supplied by the scene that opens the popup.
	/// </summary>
	public class ShipStatsPopupModel {
		public Dictionary<int, MonsterDefinition> monsterDefinitions;
		public ShipController shipPrefab;
		public int areaId;
		public System.Action<MinigameParams> onPlayCb;
		public SceneryController sceneryPrefab;
		public System.Action onCloseCb;
		public System.Action onBeforeCloseCb;
		public EventSystem currentEventSystem;
		public AudioManager audioManager;
		public ShipStatsPopupModel (Dictionary<int, MonsterDefinition> _monsterDefinitions, int _areaId, ShipController _shipPrefab, System.Action<MinigameParams> _onPlayCb, SceneryController _sceneryPrefab, System.Action _onCloseCb, System.Action _onBeforeCloseCb, EventSystem _currentEventSystem, AudioManager _audioManager) {
			monsterDefinitions = _monsterDefinitions;
			areaId = _areaId;
			shipPrefab = _shipPrefab;
			onPlayCb = _onPlayCb;
			sceneryPrefab = _sceneryPrefab;
			onCloseCb = _onCloseCb;
			onBeforeCloseCb = _onBeforeCloseCb;
			currentEventSystem = _currentEventSystem;
			audioManager = _audioManager;
		}
	}

	/// <summary>
	/// One-shot handoff: Start copies it into dm and sets it back to null.
	/// </summary>
	public static ShipStatsPopupModel model;
	public ShipStatsPopupModel dm;

	/// <summary>
	/// Extra HP bought, kept within 0..maxAdditionalHp; the i-th extra point costs
	/// additionalHpGoldCost[i].
	/// </summary>
	private int additionalHp;
	/// <summary>
	/// Equal to the length of the cost list, so summing the first additionalHp entries never leaves
	/// its range.
	/// </summary>
	private int maxAdditionalHp;

	public HpBarController hpBar;
	public UnityEngine.UI.Text hpLabel;
	public UnityEngine.UI.Text costLabel;
	public ShipHpProgression shipHpProgression;
	public UnityEngine.Color regularTextColor;
	public UnityEngine.Color notEnoughCurrencyColor;
	public UnityEngine.UI.Text huntLabel;
	public UnityEngine.UI.Text blessingHuntLabel;
	/// <summary>
	/// The label's starting color, captured in Start and restored whenever the player can afford
	/// the current cost.
	/// </summary>
	private UnityEngine.Color huntLabelColor;
	public UnityEngine.Color cannotHuntLabelColor;

	public Button plusButton;
	public Button minusButton;
	public Button continueButton;
	public Button continueButtonBlessing;

	public AnimatorListener animatorListener;
	public UnityEngine.Animator myAnimator;

	/// <summary>
	/// The EventSystem from the model, disabled while transitions play to block all input and
	/// re-enabled afterwards.
	/// </summary>
	private EventSystem eventSystem;

	/// <summary>
	/// Set by the animator callback; ClosePopupCoroutine waits on it before running the close
	/// callback.
	/// </summary>
	private bool didFinishOutro;

	/// <summary>
	/// Compared against BlessingType.None to mean that no blessing is chosen.
	/// </summary>
	private BlessingType selectedBlessing;
	/// <summary>
	/// Maps each blessing type to its button so the previous choice can be deselected and the new
	/// one selected.
	/// </summary>
	Dictionary<BlessingType, BlessingButtonController> blessingButtons;

	public BlessingButtonController stormBlessing;
	public BlessingButtonController slowMonsterBlessing;
	public BlessingButtonController criticalHitBlessing;

	public UnityEngine.UI.Text blessingDescription;
	public UnityEngine.UI.Text blessingName;
	public UnityEngine.UI.Text blessingNotSelectedDescription;
	public UnityEngine.UI.Text blessingNotSelectedTitle;

	 //---

	void Start () {

		dm = model;
		model = null;

		huntLabelColor = huntLabel.color;

		// With no blessing chosen, only the plain continue button is shown.
		continueButtonBlessing.gameObject.SetActive(false);
		continueButton.gameObject.SetActive(true);

		additionalHp = 0;
		maxAdditionalHp = shipHpProgression.additionalHpGoldCost.Count;

		// Shows base HP, zero cost and the affordability colors for the starting state.
		UpdateHp ();
		RefreshHpButtons ();

		blessingButtons = new Dictionary<BlessingType, BlessingButtonController> ();
		blessingButtons.Add (BlessingType.SlowMonster, slowMonsterBlessing);
		slowMonsterBlessing.Configure (OnBlessingClicked, BlessingType.SlowMonster);

		blessingButtons.Add (BlessingType.Storm, stormBlessing);
		stormBlessing.Configure (OnBlessingClicked, BlessingType.Storm);

		blessingButtons.Add (BlessingType.CriticalHit, criticalHitBlessing);
		criticalHitBlessing.Configure (OnBlessingClicked, BlessingType.CriticalHit);


		animatorListener.Configure (OnTransitionInFinished, OnTransitionOutFinished);

		eventSystem = dm.currentEventSystem;
		// Input stays off until OnTransitionInFinished re-enables it.
		eventSystem.enabled = false;


		blessingDescription.gameObject.SetActive(false);
		blessingName.gameObject.SetActive(false);
		blessingNotSelectedDescription.gameObject.SetActive(true);
		blessingNotSelectedTitle.gameObject.SetActive(true);



	}

	private void Update() {
		//for desktop tests
		if (Input.GetKeyDown (KeyCode.Escape) && eventSystem.enabled) {
			// Escape counts only while input is enabled, so it cannot start a second close during
			// a transition.
			OnExitButton ();
		}
	}

	public void OnTransitionInFinished() {
		eventSystem.enabled = true;
	}

	public void OnTransitionOutFinished() {
		didFinishOutro = true;
	}

	/// <summary>
	/// The close callback runs only after the outro animation has reported completion, and the
	/// scene is unloaded after it.
	/// </summary>
	IEnumerator ClosePopupCoroutine(System.Action cb) {
		myAnimator.SetTrigger ("quit");
		eventSystem.enabled = false;

		//block any input until the transition animation finishes

		while (!didFinishOutro) {
			yield return null;
		}
			
		// The EventSystem is the caller's, so it is turned back on before the callback and before
		// this scene unloads.
		eventSystem.enabled = true;

		if (cb != null) {
			cb ();
		}

		SceneManager.UnloadSceneAsync("ShipStatsPopupScene");

	}

	/// <summary>
	/// Spending, achievements and onPlayCb are deferred into onChoseShip, which runs only after the
	/// outro animation finishes.
	/// </summary>
	public void OnContinueButton() {

		System.Action onChoseShip = () => {
			//deduct the Gold cost of the Additional HP
			CostDefinition cost = new CostDefinition ();

			// Example: costs [10, 20, 30] with additionalHp 2 charge 10 + 20 = 30 gold.
			for (int i = 0; i < additionalHp; i++) {
				cost.goldCost += shipHpProgression.additionalHpGoldCost [i];
			}
			Singleton<PersistenceManager>.instance.Spend (cost);

			// Buying three or more extra HP reports this achievement.
			if (additionalHp >= 3) {
				Singleton<SocialManager>.instance.ReportAchievement (SocialManager.AchievementType.Juggernaut);
			}

			//compute the total number of HP
			int maxHp = shipHpProgression.baseHp + additionalHp;

			//prepare the minigame params
			MinigameParams minigameParams = new MinigameParams ();
			minigameParams.monsterDefinitions = dm.monsterDefinitions;
			minigameParams.areaId = dm.areaId;
			minigameParams.shipPrefab = dm.shipPrefab;
			minigameParams.maxHp = maxHp;
			minigameParams.sceneryPrefab = dm.sceneryPrefab;
			minigameParams.blessingType = selectedBlessing;
		
			// Blessing use and its achievements are recorded only when a blessing is selected.
			if (selectedBlessing != BlessingType.None) {
				Singleton<PersistenceManager> .instance.SetBlessingUsed (selectedBlessing);

				//report the achievement: chosen one
				Singleton<SocialManager>.instance.IncrementAchievement (SocialManager. AchievementType.Chosen_One, 1);
				// SetBlessingUsed has already run, so the blessing picked now counts toward having
				// used all three.
				if (Singleton<PersistenceManager> .instance.WasBlessingUsed (BlessingType.CriticalHit)
					&& Singleton<PersistenceManager> .instance.WasBlessingUsed (BlessingType.SlowMonster)
					&& Singleton<PersistenceManager> .instance.WasBlessingUsed (BlessingType.Storm)
				) { 
					Singleton<SocialManager>.instance.ReportAchievement (SocialManager. AchievementType.Blessed);
				}

				Singleton<MangoAdsManager>.instance.LoadRewardedVideoWithTag(() => {});
			} 


            dm.onPlayCb(minigameParams);
        };

		// Runs at once, before the quit animation starts.
		if (dm.onBeforeCloseCb != null) {
			dm.onBeforeCloseCb ();
		}

		if (dm.audioManager != null) {
			dm.audioManager.Play (AudioManager.AudioID.SFX_crew03);
		}

		StartCoroutine (ClosePopupCoroutine (onChoseShip));
	}


	public void OnExitButton() {
		if (dm.onBeforeCloseCb != null) {
			dm.onBeforeCloseCb ();
		}
		if (dm.audioManager != null) {
			dm.audioManager.Play (AudioManager.AudioID.SFX_system);
		}
		// The exit path charges nothing and passes onCloseCb, which may be null because the
		// coroutine checks it.
		StartCoroutine (ClosePopupCoroutine (dm.onCloseCb));
	}

	public void RefreshHpButtons() {
		minusButton.interactable = additionalHp > 0;
		plusButton.interactable = additionalHp < maxAdditionalHp;
	}

	public void OnPlusHpButton() {
		additionalHp++;

		// The clamp keeps the count inside 0..maxAdditionalHp even if the handler runs past a
		// limit.
		additionalHp = Mathf.Clamp (additionalHp, 0, maxAdditionalHp);
		UpdateHp ();
		RefreshHpButtons ();
	
		if (dm.audioManager != null) {
			dm.audioManager.Play (AudioManager.AudioID.SFX_system);
		}
	}

	public void OnMinusHpButton() {
		additionalHp--;

		additionalHp = Mathf.Clamp (additionalHp, 0, maxAdditionalHp);
		UpdateHp ();
		RefreshHpButtons ();

		if (dm.audioManager != null) {
			dm.audioManager.Play (AudioManager.AudioID.SFX_system);
		}
	}

	/// <summary>
	/// Recomputes the cost from scratch. Example: baseHp 3 with 2 extra HP fills the bar to 5 of 5,
	/// and both continue buttons are disabled when gold is below the cost.
	/// </summary>
	private void UpdateHp() {
		int totalCost = 0;
		for (int i = 0; i < additionalHp; i++) {
			totalCost += shipHpProgression.additionalHpGoldCost [i];
		}

		int maxHp = additionalHp + shipHpProgression.baseHp;
		hpBar.Configure (maxHp, maxHp);
		costLabel.text = totalCost.ToString ();

		costLabel.color = Singleton<PersistenceManager>.instance.playerGold >= totalCost ? regularTextColor : notEnoughCurrencyColor;
		hpLabel.text = string.Format ("+{0} HP", additionalHp.ToString ());

		bool enoughGold = Singleton<PersistenceManager>.instance.playerGold >= totalCost;
		continueButton.interactable = enoughGold;
		continueButtonBlessing.interactable = enoughGold;

		huntLabel.color = enoughGold ? huntLabelColor : cannotHuntLabelColor;
		blessingHuntLabel.color = enoughGold ? huntLabelColor : cannotHuntLabelColor;
	}

	/// <summary>
	/// Clicking the selected blessing again clears the choice; clicking another one moves the
	/// selection to it.
	/// </summary>
	private void OnBlessingClicked(BlessingType blessingType) {

		if (dm.audioManager != null) {
			dm.audioManager.Play (AudioManager.AudioID.SFX_system);
		}
		// The previous button is deselected first in both branches.
		if (selectedBlessing != BlessingType.None) {
			blessingButtons [selectedBlessing].Deselect ();
		}

		if (selectedBlessing == blessingType) {
			blessingDescription.gameObject.SetActive(false);
			blessingName.gameObject.SetActive(false);
			blessingNotSelectedDescription.gameObject.SetActive(true);
			blessingNotSelectedTitle.gameObject.SetActive(true);

			selectedBlessing = BlessingType.None;
			continueButtonBlessing.gameObject.SetActive(false);
			continueButton.gameObject.SetActive(true);
		} else {
			continueButtonBlessing.gameObject.SetActive(true);
			continueButton.gameObject.SetActive(false);

			selectedBlessing = blessingType;

			blessingDescription.gameObject.SetActive(true);
			Singleton<LocalizationManager>.instance.SetFont(blessingDescription);
			// The key comes from the lowercased enum name, e.g. SlowMonster gives
			// "ship_stats_slowmonster_description".
			blessingDescription.text = Singleton<LocalizationManager> .instance.GetString (
				string.Format ("ship_stats_{0}_description", selectedBlessing).ToLower ());

			blessingName.gameObject.SetActive(true);
			Singleton<LocalizationManager>.instance.SetFont(blessingName);
			blessingName.text = Singleton<LocalizationManager> .instance.GetString (
				string.Format ("ship_stats_{0}_name", selectedBlessing).ToLower ());

			blessingNotSelectedDescription.gameObject.SetActive(false);
			blessingNotSelectedTitle.gameObject.SetActive(false);


			blessingButtons [selectedBlessing].Select ();
		}
	}

}
