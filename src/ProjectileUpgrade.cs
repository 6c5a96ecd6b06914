using System;

/// <summary>
/// One level of a projectile: what the blacksmith charges for it and the damage it then deals.
/// </summary>
[Serializable]
public class ProjectileUpgrade
{
    public CostDefinition costDefinition;
    public float damage;
}
