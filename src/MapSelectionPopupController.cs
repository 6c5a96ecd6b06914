/*
 * Drives the additive map-selection popup. Start takes its model from a static slot, locks maps
 * whose required kill level is not reached, and restores the last selected map from PlayerPrefs.
 * SelectMap then shows that map's localized title and description. Input is blocked through the
 * shared EventSystem until the intro animation ends. Continue opens the ship-stats popup with the
 * chosen map's monsters and scenery, while Exit runs the close callbacks; both wait for the outro,
 * then unload this scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class MapSelectionPopupController : MonoBehaviour
{
    /// <summary>
    /// Static hand-off slot: the opener fills it before loading the scene, and Start moves it into
    /// dm and clears it, so each popup reads it once.
    /// </summary>
    public static MapSelectionPopupModel model;
    public MapSelectionPopupModel dm;

    public const string LAST_MAP_ID_KEY = "lastMapId";
    public List<MapButton> mapButtons;

    public AnimatorListener animatorListener;
    public Animator myAnimator;

    public Text generalDescriptionLabel;
    public Text stageDescriptionLabel;
    public Text stageTitleLabel;
    /// <summary>
    /// The lock on button 1 depends on the saved max killed level in area 0, and the lock on button
    /// 2 on area 1; index 0 is never locked. For example, with map1ReqLevel 10 and a saved max of
    /// 7, button 1 shows locked and its text is formatted with 10.
    /// </summary>
    public int map1ReqLevel;
    public int map2ReqLevel;

    public GameObject LockMap1;
    public GameObject LockMap2;
    private bool map1Locked = false;
    private bool map2Locked = false;

    public Text huntLabel;
    private Color huntLabelColor;
    public Color cannotHuntLabelColor;
    public Button continueButton;


    /// <summary>
    /// -1 means nothing has been selected yet, so SelectMap skips the deselect step.
    /// </summary>
    private int selectedIndex = -1;
    private EventSystem eventSystem;
    private bool didFinishOutro = false;

    void Start()
    {
		dm = model;
		model = null;
        huntLabelColor = huntLabel.color;
        animatorListener.Configure(OnTransitionInFinished, OnTransitionOutFinished);
        eventSystem = EventSystem.current;
        // Disabled so no taps register during the intro; OnTransitionInFinished turns it back on.
        eventSystem.enabled = false;

		stageDescriptionLabel.gameObject.SetActive(true);

        int map1PrevKilled = Singleton<PersistenceManager>.instance.GetMaxMonsterKilledLevel(0);
        int map2PrevKilled = Singleton<PersistenceManager>.instance.GetMaxMonsterKilledLevel(1);
        map1Locked = map1PrevKilled < map1ReqLevel;
        map2Locked = map2PrevKilled < map2ReqLevel;

        LockMap1.SetActive(map1Locked);
        LockMap2.SetActive(map2Locked);


        // Restores the last chosen map, defaulting to index 0.
        InitialSelectMap(PlayerPrefs.GetInt(LAST_MAP_ID_KEY, 0));
    }

    void Update()
    {
        // Escape counts only while the EventSystem is enabled, which means after the intro and not
        // during a closing outro.
        if (Input.GetKeyDown(KeyCode.Escape) && eventSystem.enabled)
        {
            OnExitButton();
        }
    }

    public void OnTransitionInFinished()
    {
        eventSystem.enabled = true;

    }

    public void OnTransitionOutFinished()
    {
        didFinishOutro = true;
    }

    /// <summary>
    /// Blocks input until the animator reports the end of the outro. It then re-enables the
    /// EventSystem before the callback and unload, because the same instance is handed to the next
    /// popup.
    /// </summary>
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
        SceneManager.UnloadSceneAsync("MapSelectionPopupScene");
    }

    private void InitialSelectMap(int index)
    {
        selectedIndex = index;
        // Each button receives its index and SelectMap as its click handler, and the saved map
        // starts highlighted.
        for (int i = 0; i < mapButtons.Count; i++)
        {
            mapButtons[i].Configure(i, SelectMap, selectedIndex == i);
        }
        SelectMap(index);
    }

    /// <summary>
    /// Click path: plays the UI sound, then selects by the button's own index.
    /// </summary>
    private void SelectMap(MapButton mapButton)
    {
        if (dm.audioManager != null)
        {
            dm.audioManager.Play(AudioManager.AudioID.SFX_system);
        }
        SelectMap(mapButton.index);
    }

    public void SelectMap(int index)
    {
        if (selectedIndex >= 0)
        {
            mapButtons[selectedIndex].Deselect();
        }

        bool isLocked = false;
        int reqLevel = 0;

        if (index == 1 && map1Locked) { isLocked = true; reqLevel = map1ReqLevel; }
        if (index == 2 && map2Locked) { isLocked = true; reqLevel = map2ReqLevel; }

        Log.Debug("SelectMap: index '{0}'", index);
        selectedIndex = index;
        // Saved on every selection, locked maps included, so the next opening restores it.
        PlayerPrefs.SetInt(LAST_MAP_ID_KEY, index);
        mapButtons[selectedIndex].Select();

        generalDescriptionLabel.gameObject.SetActive(false);
        stageDescriptionLabel.gameObject.SetActive(true);

        Singleton<LocalizationManager>.instance.SetFont(stageTitleLabel);
        stageTitleLabel.text = Singleton<LocalizationManager>.instance.GetString(string.Format("stage_title_{0}", selectedIndex));
        if (!isLocked)
        {
            Singleton<LocalizationManager>.instance.SetFont(stageDescriptionLabel);
            stageDescriptionLabel.text = Singleton<LocalizationManager>.instance.GetString(string.Format("stage_description_{0}", selectedIndex));
        }
        else
        {
            Singleton<LocalizationManager>.instance.SetFont(stageDescriptionLabel);
            // The locked text receives the required level as its format argument.
            stageDescriptionLabel.text = Singleton<LocalizationManager>.instance.GetString(string.Format("stage_description_{0}_locked", selectedIndex), reqLevel);
        }

        // A locked map disables Continue and tints the hunt label; an open map restores the
        // original label color captured in Start.
        continueButton.interactable = !isLocked;
        if (isLocked) huntLabel.color = cannotHuntLabelColor;
        else huntLabel.color = huntLabelColor;
    }

    public void OnContinueButton()
    {
        if (dm.audioManager != null)
        {
            dm.audioManager.Play(AudioManager.AudioID.SFX_crew01);
        }
        // The monster table comes from the selected button's own progression asset, so each map
        // has its own monsters.
        Dictionary<int, MonsterDefinition> monsterDefinitions = MonsterDefinition.GetMonsterDefinitions(mapButtons[selectedIndex].monsterProgression.text);
        var shipPrefab = dm.shipPrefab;
        // The ship-stats popup receives this popup's callbacks and EventSystem and loads
        // additively, before this popup plays its outro and unloads.
        ShipStatsPopupController.model = new ShipStatsPopupController.ShipStatsPopupModel(monsterDefinitions, selectedIndex, shipPrefab, dm.onPlayCb, mapButtons[selectedIndex].sceneryPrefab, dm.onCloseCb, dm.onBeforeCloseCb, eventSystem, dm.audioManager);
        SceneManager.LoadSceneAsync("ShipStatsPopupScene", LoadSceneMode.Additive);
        myAnimator.SetTrigger("outroRight");
        StartCoroutine(ClosePopupCoroutine(null));
    }

    public void OnExitButton()
    {
        // onBeforeCloseCb runs at once, before the outro, while onCloseCb runs only after the
        // outro ends.
        if (dm.onBeforeCloseCb != null) dm.onBeforeCloseCb();
        if (dm.audioManager != null)
        {
            dm.audioManager.Play(AudioManager.AudioID.SFX_system);
        }
        myAnimator.SetTrigger("quit");
        StartCoroutine(ClosePopupCoroutine(dm.onCloseCb));
    }

    /// <summary>
    /// Data the opener supplies through the static model field.
    /// </summary>
    public class MapSelectionPopupModel
    {
        public System.Action onBeforeCloseCb;
        public System.Action onCloseCb;
        public ShipController shipPrefab;
        public System.Action<MinigameParams> onPlayCb;
        public AudioManager audioManager;

        public MapSelectionPopupModel(ShipController _shipPrefab, System.Action<MinigameParams> _onPlayCb, System.Action _onCloseCb, System.Action _onBeforeCloseCb, AudioManager _audioManager)
        {
            shipPrefab = _shipPrefab;
            onPlayCb = _onPlayCb;
            onCloseCb = _onCloseCb;
            onBeforeCloseCb = _onBeforeCloseCb;
            audioManager = _audioManager;
        }
    }
}
