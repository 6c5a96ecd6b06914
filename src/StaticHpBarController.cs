/*
 * Shows ship HP as shields. Configure shows only the shield group whose shield count equals maxHp,
 * then turns the first currentHp shields of that group on and the rest off.
 */
using System.Collections.Generic;
using UnityEngine;

public class StaticHpBarController : MonoBehaviour
{
    public List<ShieldGroupController> groups;

    private ShieldGroupController selectedGroup;

    public void Configure(int maxHp, int currentHp)
    {
        foreach( var group in groups )
        {
            group.Configure();
            int groupHp = group.shields.Length;

            // If several groups match, each is shown, but the last one becomes selectedGroup.
            if( groupHp == maxHp )
            {
                selectedGroup = group;
                group.gameObject.SetActive(true);
            } else
            {
                group.gameObject.SetActive(false);
                continue;
            }

            foreach( var shield in group.shields )
            {
                shield.gameObject.SetActive(true);
            }
        }

        foreach( var shield in selectedGroup.shields )
        {
            shield.Configure();
        }

        for( int i = 0; i < maxHp; i++ )
        {
            var uiShield = selectedGroup.shields[i];
            // With maxHp 3 and currentHp 2, shields 0 and 1 are on and shield 2 is off. A
            // currentHp of 0 turns all shields off.
            if( i >= currentHp )
            {
                uiShield.SetOff();
            }
            else
            {
                uiShield.SetOn();
            }
        }
    }
}
