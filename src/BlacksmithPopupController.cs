/*
 * Drives the blacksmith popup, where the player views and buys upgrades for each projectile type.
 * The opener fills the static model before the scene's Start, which moves it into dm. The four
 * icon lists are configured from persisted progression. A click on an icon comes back through
 * OnUpgradeSelected, which fills the detail panel. OnBuyUpgradeButton spends currency, stores the
 * new level, reports achievements, then re-runs RefreshIcons and OnUpgradeSelected so the screen
 * shows the purchase. Input is gated by disabling the current EventSystem during the animator's in
 * and out transitions, and the scene unloads itself once the out transition ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using DG.Tweening;

public class BlacksmithPopupController : MonoBehaviour
{
    /// <summary>
    /// Callbacks and audio handed from the opening code to the popup. Both callbacks are
    /// null-checked before use, but audioManager is called without a check, so it must be set.
    /// </summary>
    public class BlacksmithPopupModel
    {
        public Action onCloseCb;
        public Action onTransitionOutStarted;
        public AudioManager audioManager;

        public BlacksmithPopupModel(Action _onCloseCb, Action _onTransitionOutStarted, AudioManager _audioManager)
        {
            this.onCloseCb = _onCloseCb;
            this.onTransitionOutStarted = _onTransitionOutStarted;
            this.audioManager = _audioManager;
        }
    }

    /// <summary>
    /// Set by the opener before this scene's Start runs. Start copies it into dm and clears it, so
    /// a later popup cannot pick up a stale model.
    /// </summary>
    public static BlacksmithPopupModel model;
    public BlacksmithPopupModel dm;

    public List<ProjectileUpgradeIcon> baseProjectileIcons;
    public List<ProjectileUpgradeIcon> arrowProjectileIcons;
    public List<ProjectileUpgradeIcon> hammerProjectileIcons;
    public List<ProjectileUpgradeIcon> spearProjectileIcons;

    private ProjectileUpgradeIcon selectedUpgradeIcon;

    public Button upgradeButton;
    public Text upgradeTitle;
    public Text upgradeDescription;
    public GameObject upgradeContainer;
    public GameObject noUpgradeContainer;

    public Text goldCost;
    public Text pearlsCost;
    public Text embersCost;
    public GameObject purchasedContainer;
    public GameObject notPurchasedContainer;
    public Text upgradeLabel;
    public GameObject bigDescriptionBG;

    /// <summary>
    /// Label color as authored, captured in Start so OnUpgradeSelected can restore it after tinting
    /// the label for an unaffordable upgrade.
    /// </summary>
    private Color upgradeLabelColor;
    public Color cannotUpgradeLabelColor;

    public Color regularPriceColor;
    public Color notEnoughCurrencyColor;

    /// Tracks player levels for each projectile type - refreshed on start.
    private Dictionary<ProjectileType, int> playerUpgradeLevels;

    public AnimatorListener animatorListener;
    public Animator myAnimator;

    private EventSystem eventSystem;

    public void Start()
    {
        dm = model;
        model = null;

        upgradeContainer.SetActive(false);
        noUpgradeContainer.SetActive(true);

        upgradeLabelColor = upgradeLabel.color;

        // UpdateUpgradeLevels refreshes only these four keys, and every lookup in this class uses
        // one of them. The zeros are replaced at once by the RefreshIcons call below.
        playerUpgradeLevels = new Dictionary<ProjectileType, int>()
        {
            {ProjectileType.Base, 0},
            {ProjectileType.Arrow, 0},
            {ProjectileType.Hammer, 0},
            {ProjectileType.Spear, 0}
        };

        RefreshIcons();

        animatorListener.Configure(
            () =>
            {
                OnTransitionInFinished();
            },
            () =>
            {
                OnTransitionOutFinished();
            }
        );

        eventSystem = EventSystem.current;
        // Input stays off until OnTransitionInFinished, so clicks and Escape are ignored while the
        // popup animates in.
        eventSystem.enabled = false;
    }

    public void OnTransitionInFinished()
    {
        eventSystem.enabled = true;
    }

    public void OnTransitionOutFinished()
    {
        // Re-enabled before the callback and unload, because OnExitButton left it disabled.
        eventSystem.enabled = true;

        if (dm.onCloseCb != null)
        {
            dm.onCloseCb();
        }

        // Unloads by scene name, so this string has to match the scene's name.
        SceneManager.UnloadSceneAsync("BlacksmithPopupScene");
    }

    /// <summary>
    /// Escape counts only while the event system is enabled, that is, after the intro and before an
    /// exit has begun. Because OnExitButton disables it, holding or repeating Escape cannot
    /// retrigger the quit animation.
    /// </summary>
    private void Update()
    {
        // Hande input
        if(Input.GetKeyDown(KeyCode.Escape) && eventSystem.enabled)
        {
            OnExitButton();
        }
    }

    /// <summary>
    /// Icon i of each list stands for upgrade level i+1 and is given upgrades[i+1]. Index 0 of each
    /// upgrade list is therefore the unupgraded state, and each list must hold at least one more
    /// entry than its icon list. Example: the third arrow icon (i = 2) is level 3 and shows
    /// upgrades[3]. Every icon reports clicks to OnUpgradeSelected.
    /// </summary>
    private void RefreshIcons()
    {
        // Update level progression
        UpdateUpgradeLevels();

        // Configure base icons
        List<ProjectileUpgrade> upgrades = Singleton<PersistenceManager>.instance.projectileProgression.GetUpgrades(ProjectileType.Base);
        for (int i = 0; i < baseProjectileIcons.Count; i++)
        {
            ProjectileUpgradeIcon icon = baseProjectileIcons[i];
            icon.Configure(ProjectileType.Base, i+1, playerUpgradeLevels[ProjectileType.Base], upgrades[i+1], OnUpgradeSelected);
        }

        // Configure arrow icons
        upgrades = Singleton<PersistenceManager>.instance.projectileProgression.GetUpgrades(ProjectileType.Arrow);
        for (int i = 0; i < arrowProjectileIcons.Count; i++)
        {
            ProjectileUpgradeIcon icon = arrowProjectileIcons[i];
            icon.Configure(ProjectileType.Arrow, i+1, playerUpgradeLevels[ProjectileType.Arrow], upgrades[i+1], OnUpgradeSelected);
        }

        // Configure hammer icons
        upgrades = Singleton<PersistenceManager>.instance.projectileProgression.GetUpgrades(ProjectileType.Hammer);
        for (int i = 0; i < hammerProjectileIcons.Count; i++)
        {
            ProjectileUpgradeIcon icon = hammerProjectileIcons[i];
            icon.Configure(ProjectileType.Hammer, i+1, playerUpgradeLevels[ProjectileType.Hammer], upgrades[i+1], OnUpgradeSelected);
        }

        // Configure spear icons
        upgrades = Singleton<PersistenceManager>.instance.projectileProgression.GetUpgrades(ProjectileType.Spear);
        for (int i = 0; i < spearProjectileIcons.Count; i++)
        {
            ProjectileUpgradeIcon icon = spearProjectileIcons[i];
            icon.Configure(ProjectileType.Spear, i+1, playerUpgradeLevels[ProjectileType.Spear], upgrades[i+1], OnUpgradeSelected);
        }
    }

    /// void OnUpgradeSelected(ProjectileType projectileType, int level, ProjectileUpgradeIcon upgradeIcon)
    /// Description: Callback for when a projectile icon is selected
    /// Input: [ProjectileType projectileType] - the relevant projectile type
    ///        [int level] - the relevant upgrade level
    ///        [ProjectileUpgradeIcon upgradeIcon] - the selected upgrade icon
    /// Output: n/a
    private void OnUpgradeSelected(ProjectileType projectileType, int level, ProjectileUpgradeIcon upgradeIcon)
    {
        dm.audioManager.Play(AudioManager.AudioID.SFX_system);

        // Deselect current selected upgrade icon
        if(selectedUpgradeIcon != null)
        {
            selectedUpgradeIcon.Deselect();
        }

        // Update state
        selectedUpgradeIcon = upgradeIcon;
        // The previous icon was reset to its base sprite above, so only the newly chosen icon
        // shows its highlighted sprite.
        selectedUpgradeIcon.Select();

        int playerLevel = playerUpgradeLevels[projectileType];

        // Refresh text
        Singleton<LocalizationManager>.instance.SetFont(upgradeTitle);
        // Keys are built from the lowercased enum name and the level; for example, Hammer level 2
        // gives projectile_title_hammer_2. OnProjectileParentClick uses level 0 for a type's
        // general text.
        upgradeTitle.text = Singleton<LocalizationManager>.instance.GetString(string.Format("projectile_title_{0}_{1}", projectileType.ToString().ToLower(), level));
        Singleton<LocalizationManager>.instance.SetFont(upgradeDescription);
        upgradeDescription.text = Singleton<LocalizationManager>.instance.GetString(string.Format("projectile_description_{0}_{1}", projectileType.ToString().ToLower(), level));

        // Levels up to and including the stored player level count as owned. Example: with
        // playerLevel 2, levels 1 and 2 show the purchased state, while level 3 and above show
        // costs.
        if(playerLevel >= level)
        {
            // Set purchased state
            notPurchasedContainer.SetActive(false);
            purchasedContainer.SetActive(true);
            bigDescriptionBG.SetActive(true);
        }
        else
        {
            // Set not purchased state
            notPurchasedContainer.SetActive(true);
            purchasedContainer.SetActive(false);

            // Update cost related things
            List<ProjectileUpgrade> upgrades = Singleton<PersistenceManager>.instance.projectileProgression.GetUpgrades(projectileType);

            // Indexed directly by level, matching RefreshIcons, where icon level i+1 uses
            // upgrades[i+1].
            ProjectileUpgrade upgrade = upgrades[level];

            goldCost.text = upgrade.costDefinition.goldCost.ToString();
            // Each currency is tinted on its own, by comparing the player's balance with that
            // currency's cost.
            goldCost.color = Singleton<PersistenceManager>.instance.playerGold >= upgrade.costDefinition.goldCost ? regularPriceColor : notEnoughCurrencyColor;
            pearlsCost.text = upgrade.costDefinition.pearlCost.ToString();
            pearlsCost.color = Singleton<PersistenceManager>.instance.playerPearls >= upgrade.costDefinition.pearlCost ? regularPriceColor : notEnoughCurrencyColor;
            embersCost.text = upgrade.costDefinition.emberCost.ToString();
            embersCost.color = Singleton<PersistenceManager>.instance.playerEmbers >= upgrade.costDefinition.emberCost ? regularPriceColor : notEnoughCurrencyColor;
            bool canBuy = Singleton<PersistenceManager>.instance.CanBuy(upgrade.costDefinition);
            // The button follows CanBuy on the whole cost definition, not the three per-currency
            // colors above.
            upgradeButton.interactable = canBuy;
            upgradeLabel.color = canBuy ? upgradeLabelColor : cannotUpgradeLabelColor;
            bigDescriptionBG.SetActive(false);
        }

        upgradeContainer.SetActive(true);
        noUpgradeContainer.SetActive(false);
    }

    public void OnExitButton()
    {
        // Fired as soon as exit begins, well before onCloseCb, which waits for the out transition
        // to finish.
        if (dm.onTransitionOutStarted != null)
        {
            dm.onTransitionOutStarted();
        }

        dm.audioManager.Play(AudioManager.AudioID.SFX_system);
        myAnimator.SetTrigger("quit");
        // Disabling input blocks further clicks and Escape while the quit animation plays.
        // OnTransitionOutFinished turns it back on.
        eventSystem.enabled = false;
    }

    private void UpdateUpgradeLevels()
    {
        // Keys are copied first, so the loop writes values without enumerating the dictionary it
        // is changing.
        List<ProjectileType> keys = new List<ProjectileType>(playerUpgradeLevels.Keys);
        foreach (ProjectileType key in keys)
        {
            playerUpgradeLevels[key] = Singleton<PersistenceManager>.instance.GetProjectileLevel(key);
        }
    }

    public void OnBuyUpgradeButton()
    {
        dm.audioManager.Play(AudioManager.AudioID.SFX_system);

        // Null before any icon is picked, and after a parent click, since OnProjectileParentClick
        // clears the selection.
        if(selectedUpgradeIcon == null)
        {
            Log.Error("selectedUpgradeIcon not found");
            return;
        }

        // Get level we are trying to upgrade
        List<ProjectileUpgrade> upgrades = Singleton<PersistenceManager>.instance.projectileProgression.GetUpgrades(selectedUpgradeIcon.projectileType);
        ProjectileUpgrade upgrade = upgrades[selectedUpgradeIcon.level];

        // Confirm can buy
        if (!Singleton<PersistenceManager>.instance.CanBuy(upgrade.costDefinition))
        {
            Log.Error("Cannot Buy");
            return;
        }

        // Currency is spent before the level is stored. The icon's level is stored as it is rather
        // than incremented; ProjectileUpgradeIcon makes only levels up to one above the player's
        // interactable.
        dm.audioManager.Play(AudioManager.AudioID.SFX_purchase);

        // Take currency
        Singleton<PersistenceManager>.instance.Spend(upgrade.costDefinition);

        // Set player progression
        Singleton<PersistenceManager>.instance.SetProjectileLevel(selectedUpgradeIcon.projectileType, selectedUpgradeIcon.level);

        // report achievements
        if(selectedUpgradeIcon.level == Singleton<PersistenceManager>.instance.projectileProgression.GetMaxLevel(selectedUpgradeIcon.projectileType))
        {
            // A type's achievement is reported only when the level just bought equals that type's
            // max level. Any other enum value falls to the error log.
            switch (selectedUpgradeIcon.projectileType)
            {
                case ProjectileType.Arrow:
                    Singleton<SocialManager>.instance.ReportAchievement(SocialManager.AchievementType.Master_Fletcher);
                    break;
                case ProjectileType.Base:
                    Singleton<SocialManager>.instance.ReportAchievement(SocialManager.AchievementType.Berserker);
                    break;
                case ProjectileType.Hammer:
                    Singleton<SocialManager>.instance.ReportAchievement(SocialManager.AchievementType.Hammer_Time);
                    break;
                case ProjectileType.Spear:
                    Singleton<SocialManager>.instance.ReportAchievement(SocialManager.AchievementType.Razor_Sharp);
                    break;
                default:
                    Log.Error("Missing achievement");
                    break;
            }
        }
        // The levels are read after SetProjectileLevel, so the purchase just made counts toward
        // all four types being at max.
        if (Singleton<PersistenceManager>.instance.GetProjectileLevel(ProjectileType.Arrow) == Singleton<PersistenceManager>.instance.projectileProgression.GetMaxLevel(ProjectileType.Arrow)
            && Singleton<PersistenceManager>.instance.GetProjectileLevel(ProjectileType.Base) == Singleton<PersistenceManager>.instance.projectileProgression.GetMaxLevel(ProjectileType.Base)
            && Singleton<PersistenceManager>.instance.GetProjectileLevel(ProjectileType.Hammer) == Singleton<PersistenceManager>.instance.projectileProgression.GetMaxLevel(ProjectileType.Hammer)
            && Singleton<PersistenceManager>.instance.GetProjectileLevel(ProjectileType.Spear) == Singleton<PersistenceManager>.instance.projectileProgression.GetMaxLevel(ProjectileType.Spear))
        {
            Singleton<SocialManager>.instance.ReportAchievement(SocialManager.AchievementType.Industrious);
        }

        // Refresh icons and update buy button state
        RefreshIcons();
        // RefreshIcons must run first. Configure resets every icon to its base sprite and may
        // switch it to the purchased sprite set. This call then re-highlights the same icon and
        // redraws the panel, now in the purchased state, playing the system sound once more.
        OnUpgradeSelected(selectedUpgradeIcon.projectileType, selectedUpgradeIcon.level, selectedUpgradeIcon);
    }

    /// <summary>
    /// Each parent button shows the general, level-0 text for its projectile type.
    /// </summary>
    public void OnBaseParentClick()
    {
        OnProjectileParentClick(ProjectileType.Base);
    }

    public void OnArrowParentClick()
    {
        OnProjectileParentClick(ProjectileType.Arrow);
    }

    public void OnSpearParentClick()
    {
        OnProjectileParentClick(ProjectileType.Spear);
    }

    public void OnHammerParentClick()
    {
        OnProjectileParentClick(ProjectileType.Hammer);
    }

    private void OnProjectileParentClick(ProjectileType projectileType)
    {
        dm.audioManager.Play(AudioManager.AudioID.SFX_system);

        // Deselect current selected upgrade icon
        if (selectedUpgradeIcon != null)
        {
            selectedUpgradeIcon.Deselect();
        }
        // Cleared so OnBuyUpgradeButton refuses to buy while the general view is shown.
        selectedUpgradeIcon = null;

        // Refresh text
        Singleton<LocalizationManager>.instance.SetFont(upgradeTitle);
        upgradeTitle.text = Singleton<LocalizationManager>.instance.GetString(string.Format("projectile_title_{0}_{1}", projectileType.ToString().ToLower(), 0));
        Singleton<LocalizationManager>.instance.SetFont(upgradeDescription);
        upgradeDescription.text = Singleton<LocalizationManager>.instance.GetString(string.Format("projectile_description_{0}_{1}", projectileType.ToString().ToLower(), 0));


        // Both purchase containers are hidden, leaving only the level-0 title and description over
        // the large background.
        notPurchasedContainer.SetActive(false);
        purchasedContainer.SetActive(false);

        upgradeContainer.SetActive(true);
        noUpgradeContainer.SetActive(false);
        bigDescriptionBG.SetActive(true);

    }
}
