/*
 * Represents one blessing choice. Clicks report the configured blessing to the callback, and
 * Select and Deselect swap the icon between selectedSprite and the sprite it had when Configure
 * ran.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BlessingButtonController : MonoBehaviour
{
    BlessingType blessingType;
    Action<BlessingType> onClick;

    public Image icon;
    public Sprite selectedSprite;
    Sprite baseSprite;

    public void Configure(Action<BlessingType> _onClick, BlessingType _blessingType)
    {
        onClick = _onClick;
        blessingType = _blessingType;
        // Deselect restores the sprite captured here, so Configure must run before any Select.
        baseSprite = icon.sprite;
    }

    public void OnButtonClick()
    {
        if( onClick != null ) {
            onClick(blessingType);
        }
    }

    public void Select()
    {
        icon.sprite = selectedSprite;
    }

    public void Deselect()
    {
        icon.sprite = baseSprite;
    }
}
