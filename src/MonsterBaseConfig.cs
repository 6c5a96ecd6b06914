/*
 * Holds serializable tuning values for a monster's movement and attack choice, with helpers that
 * turn attack weights into probabilities.
 */
using UnityEngine;

[System.Serializable]
public class MonsterBaseConfig
{
    public float maxAccel;
    public float maxSpeed;
    public float sinkSpeed;
    [Range(0f, 1f)]
    public float movementSmoothing;
    public float monsterWidth;
    public float attackXDeviation;

    public float meleeWeight = 30f;
    public float rangeWeight = 30f;
    public float chaseWeight = 30f;
    public float tintWeight = 2f;
    public float debrisWeight = 2f;
    public float fishEnemyWeight;

    public int debrisMaxQuantity = 1;
    public float tintDuration = 5f;
    public float escapeMaxAccel = 3f;
    public float escapeMaxSpeed = 5f;

    /// <summary>
    /// Pattern chances weigh only melee against range, so the two sum to 1. With the defaults of 30
    /// and 30, each is 0.5; if both are 0, the float division gives NaN.
    /// </summary>
    public float GetMeleeChanceOnPattern()
    {
        float total = meleeWeight + rangeWeight;
        return meleeWeight / total;
    }

    public float GetRangeChanceOnPattern()
    {
        float total = meleeWeight + rangeWeight;
        return rangeWeight / total;
    }

    /// <summary>
    /// Regular chances divide by all six weights. The defaults 30, 30, 30, 2, 2 and 0 give a total
    /// of 94, so melee is 30/94, about 0.32, and debris is 2/94, about 0.02. Chase has no getter,
    /// so the five chances given here sum to less than 1.
    /// </summary>
    public float GetMeleeChanceOnRegular()
    {
        float total = meleeWeight + rangeWeight + chaseWeight + tintWeight + debrisWeight + fishEnemyWeight;
        return meleeWeight / total;
    }

    public float GetRangeChanceOnRegular()
    {
        float total = meleeWeight + rangeWeight + chaseWeight + tintWeight + debrisWeight + fishEnemyWeight;
        return rangeWeight / total;
    }

    public float GetTintChanceOnRegular()
    {
        float total = meleeWeight + rangeWeight + chaseWeight + tintWeight + debrisWeight + fishEnemyWeight;
        return tintWeight / total;
    }

    public float GetDebrisChanceOnRegular()
    {
        float total = meleeWeight + rangeWeight + chaseWeight + tintWeight + debrisWeight + fishEnemyWeight;
        return debrisWeight / total;
    }

    public float GetFishEnemyChanceOnRegular()
    {
        float total = meleeWeight + rangeWeight + chaseWeight + tintWeight + debrisWeight + fishEnemyWeight;
        return fishEnemyWeight / total;
    }
}
