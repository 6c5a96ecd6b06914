/*
 * Serializable amounts of gold, pearls and embers that a purchase requires.
 */
using System;
using UnityEngine;

[Serializable]
public class CostDefinition
{
    public int goldCost;
    public int pearlCost;
    public int emberCost;
}
