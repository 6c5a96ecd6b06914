/*
 * An editor-creatable asset holding a base HP (3 by default) and a list of integer gold costs.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "ShipHpProgression", menuName = "ShipHpProgression", order = 1)]
public class ShipHpProgression : ScriptableObject {
	public int baseHp = 3;
	public List<int> additionalHpGoldCost;
}
