/*
 * Plain data bag describing one minigame run: monsters, area, ship, max HP, scenery and blessing.
 */
using System.Collections.Generic;
using UnityEngine;

public class MinigameParams
{
    public Dictionary<int, MonsterDefinition> monsterDefinitions;

    public int areaId;

    public ShipController shipPrefab;
    public int maxHp;

    public SceneryController sceneryPrefab;
    public BlessingType blessingType;
}
