/*
 * StoreBundle pairs a reward with a store id and a USD price defaulting to 1; BundleConfig is an
 * asset holding a list of them.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class StoreBundle
{
    public RewardDefinition reward;
    public string storeId;
    public float usdPrice = 1;
}



[CreateAssetMenu (fileName = "BundleConfig", menuName = "BundleConfig", order = 5)]
public class BundleConfig : ScriptableObject
{
    public List<StoreBundle> bundles;
}
