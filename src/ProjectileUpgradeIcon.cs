/*
 * Represents one upgrade level on the blacksmith screen. Configure sets its type, level, click
 * callback and sprite set from the player's level, and clicks are reported back with the icon
 * itself. Select and Deselect swap between sprites of the chosen set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ProjectileUpgradeIcon : MonoBehaviour
{
    [Serializable]
    public class IconConfig
    {
        public Sprite baseSprite;
        public Sprite highlightedSprite;
        public Sprite pressedSprite;
        public Sprite disabledSprite;
    }

    /// <summary>
    /// Not serialized, so these come only from Configure, not from the inspector.
    /// </summary>
    [NonSerialized]
    public ProjectileType projectileType;
    [NonSerialized]
    public int level;

    private Action<ProjectileType, int, ProjectileUpgradeIcon> onClick;

    public GameObject notificationIcon;

    public IconConfig purchasedtIconConfig;
    public IconConfig notPurchasedIconConfig;

    private Button button;
    private Image image;

    private IconConfig iconConfig;

    private void Awake()
    {
        button = GetComponent<Button>();
        image = GetComponent<Image>();

        var buttonComponent = transform.GetComponent<Button>();
        buttonComponent.onClick.AddListener(OnButtonClick);
    }

    public void Configure(ProjectileType _projectileType, int _level, int playerLevel, ProjectileUpgrade projectileUpgrade, Action<ProjectileType, int, ProjectileUpgradeIcon> _onClick)
    {
        this.projectileType = _projectileType;
        this.level = _level;
        onClick = _onClick;
        // Example with playerLevel 2: levels 1 and 2 use the purchased sprites, level 3 is
        // interactable but not purchased, and level 4 is disabled.
        iconConfig = (playerLevel >= this.level) ? purchasedtIconConfig : notPurchasedIconConfig;

        SpriteState spriteState = new SpriteState();
        image.sprite = iconConfig.baseSprite;
        spriteState.disabledSprite = iconConfig.disabledSprite;
        spriteState.pressedSprite = iconConfig.pressedSprite;
        button.spriteState = spriteState;

        button.interactable = (playerLevel + 1 >= this.level);

        // The notification shows only on the next level to buy, and only when it is affordable.
        if(playerLevel + 1 == level && Singleton<PersistenceManager>.instance.CanBuy(projectileUpgrade.costDefinition))
        {
            notificationIcon.SetActive(true);
        }
        else
        {
            notificationIcon.SetActive(false);
        }
    }

    /// <summary>
    /// Select and Deselect read iconConfig, so Configure must run first.
    /// </summary>
    public void Deselect()
    {
        image.sprite = iconConfig.baseSprite;
    }

    public void Select()
    {
        image.sprite = iconConfig.highlightedSprite;
    }

    public void OnButtonClick()
    {
        if (onClick != null)
        {
            onClick(projectileType, level, this);
        }
    }
}
