using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the icon of the hunt's blessing; no icon for None.
/// </summary>
public class BlessingIconController : MonoBehaviour
{
    public List<BlessingIconPair> icons;

    public void Configure(BlessingType blessingType)
    {
        foreach (BlessingIconPair blessingIcon in icons)
        {
            blessingIcon.icon.gameObject.SetActive(blessingIcon.blessingType == blessingType);
        }
    }

    [Serializable]
    public class BlessingIconPair
    {
        public Image icon;
        public BlessingType blessingType;
    }
}
