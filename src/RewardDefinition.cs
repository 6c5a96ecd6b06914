/*
 * Serializable bundle of gold, pearls and embers that can be added to another reward, scaled by a
 * factor or printed.
 */
using System;
using UnityEngine;

[Serializable]
public class RewardDefinition
{
    public int gold;
    public int pearls;
    public int embers;

    public void AddReward(RewardDefinition otherReward)
    {
        this.gold += otherReward.gold;
        this.pearls += otherReward.pearls;
        this.embers += otherReward.embers;
    }

    /// <summary>
    /// Each field is multiplied and rounded up, so 5 gold at 0.5 becomes 3, while zero stays zero.
    /// </summary>
    public void ScaleReward(float percentage)
    {
        this.gold = Mathf.CeilToInt((float)this.gold * percentage);
        this.pearls = Mathf.CeilToInt((float)this.pearls * percentage);
        this.embers = Mathf.CeilToInt((float)this.embers * percentage);
    }

    public override string ToString()
    {
        return string.Format("RewardDefinition: [{0} gold, {1} pearls, {2} embers]", this.gold, this.pearls, this.embers);
    }
}
