/*
 * Map-selection button that reports clicks through the callback given to Configure and swaps its
 * image between the base and highlighted sprites when selected. Configure must run after Awake,
 * because it uses the Button and Image cached there.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

[System.Serializable]
public class MapButton : MonoBehaviour
{
    public TextAsset monsterProgression;
    public SceneryController sceneryPrefab;
    public ProjectileUpgradeIcon.IconConfig iconConfig;

    /// <summary>
    /// Stays null until Configure runs, so clicks before then are ignored.
    /// </summary>
    private Action<MapButton> onClick;

    [NonSerialized]
    public int index;

    private Button button;
    private Image image;

    void Awake()
    {
        button = GetComponent<Button>();
        image = GetComponent<Image>();
        button.GetComponent<Button>().onClick.AddListener(OnButtonClick);
    }

    public void Configure(int _index, Action<MapButton> _onClick, bool isSelected)
    {
        index = _index;
        onClick = _onClick;
        SpriteState state = new SpriteState();
        image.sprite = isSelected ? iconConfig.highlightedSprite : iconConfig.baseSprite;
        state.disabledSprite = iconConfig.disabledSprite;
        state.pressedSprite = iconConfig.pressedSprite;
        button.spriteState = state;
    }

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
            onClick(this);
        }
    }
}
