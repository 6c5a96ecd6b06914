/*
 * Holds one upgrade list for each projectile type and picks the list for a type. The level count
 * and the top level are both derived from the chosen list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Upgrade lists indexed by level; level 0 is the projectile the player starts with.
/// </summary>
[CreateAssetMenu(fileName = "ProjectileProgression", menuName = "ProjectileProgression", order = 1)]
public class ProjectileProgression : ScriptableObject
{
    public List<ProjectileUpgrade> baseUpgrades;
    public List<ProjectileUpgrade> arrowUpgrades;
    public List<ProjectileUpgrade> hammerUpgrades;
    public List<ProjectileUpgrade> spearUpgrades;

    public List<ProjectileUpgrade> GetUpgrades(ProjectileType projectileType)
    {
        // Base and any value outside the named members both fall through to baseUpgrades.
        switch (projectileType)
        {
            case ProjectileType.Arrow:
                return arrowUpgrades;
            case ProjectileType.Hammer:
                return hammerUpgrades;
            case ProjectileType.Spear:
                return spearUpgrades;
            default:
                return baseUpgrades;
        }
    }

    public int GetMaxLevel(ProjectileType projectileType)
    {
        // The top level is the last index: a list of 4 entries gives 3, and an empty list gives
        // -1.
        return GetUpgrades(projectileType).Count - 1;
    }
}
