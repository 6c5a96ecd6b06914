/*
 * Parses monster progression data from CSV text. GetMonsterDefinitions splits the text into lines,
 * skips the header and builds one MonsterDefinition per row, keyed by level. Each row supplies
 * numbers, reward amounts and four resource names. The prefab and attack-configuration properties
 * load those names from Resources on first read and cache the result. AttackPatternRange
 * separately parses "min+max" text.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttackPatternRange
{
    public int min;
    public int max;

    /// <summary>
    /// Returns null for null or empty text without logging, and logs before returning null for any
    /// other bad input. "2+5" gives min 2 and max 5, "5+2" fails because min exceeds max, and "3+3"
    /// is allowed.
    /// </summary>
    public static AttackPatternRange Parse(string text)
    {
        AttackPatternRange range = null;
        if (string.IsNullOrEmpty(text)) return range;

        // Exactly one '+' is required, so "1+2+3" splits into three parts and is rejected.
        string[] split = text.Split('+');
        if (split.Length != 2)
        {
            Log.Error ("AttackPatternRange: wrong format...text: '{0}'", text);
            return range;
        }

        int min;
        if (!int.TryParse(split[0], out min))
        {
            Log.Error("AttackPatternRange: Cannot Parse min value: " + split[0]);
            return range;
        }

        int max;
        if (!int.TryParse(split[1], out max))
        {
            Log.Error("AttackPatternRange: Cannot Parse max value: " + split[1]);
            return range;
        }

        if (min > max)
        {
            Log.Error("AttackPatternRange: min value is bigger than max value: " + text);
            return range;
        }

        return new AttackPatternRange() { min = min, max = max };
    }
}

public class MonsterDefinition
{
    // PUBLIC MEMBERS
    public int tier;
    public int level;
    public int eyesQuantity;
    public int limbsQuantity;
    public float totalHp;
    public RewardDefinition reward = null;
    public string attackConfigName;
    public string headAssetName;
    public string monsterConfigName;
    public string eyesConfigName;

    public int stormDamage;

    #region prefabs

    private MonsterController _monsterControllerPrefab;
    public MonsterController monsterControllerPrefab
    {
        get
        {
            // Resources.Load returns null when no asset has that name, so a missing asset is
            // looked up again on each read instead of being cached.
            if (_monsterControllerPrefab == null)
            {
                _monsterControllerPrefab = Resources.Load<MonsterController>(monsterConfigName);
            }

            return _monsterControllerPrefab;
        }
    }
    private MonsterHeadController _monsterHeadPrefab;
    public MonsterHeadController monsterHeadPrefab
    {
        get
        {
            if (_monsterHeadPrefab == null)
            {
                _monsterHeadPrefab = Resources.Load<MonsterHeadController>(headAssetName);
            }

            return _monsterHeadPrefab;
        }
    }

    private EyePositionConfig _eyePositionConfigPrefab;
    public EyePositionConfig eyePositionConfigPrefab
    {
        get
        {
            if (_eyePositionConfigPrefab == null)
            {
                _eyePositionConfigPrefab = Resources.Load<EyePositionConfig>(eyesConfigName);
            }

            return _eyePositionConfigPrefab;
        }
    }
    private AttackConfiguration _attackConfiguration;
    public AttackConfiguration attackConfiguration
    {
        get
        {
            if (_attackConfiguration == null)
            {
                _attackConfiguration = Resources.Load<AttackConfiguration>(attackConfigName);
            }

            return _attackConfiguration;
        }
    }
    #endregion

    /// <summary>
    /// Expects at least 13 comma-separated columns in this order: tier, level, eyes, limbs, HP,
    /// gold, pearls, embers, attack config, head, monster config, eyes config and storm damage.
    /// Fewer columns throw IndexOutOfRangeException. A failed number parse logs and stops, leaving
    /// later fields at their defaults.
    /// </summary>
    private MonsterDefinition(string csvText)
    {
        string[] csvLine = csvText.Split(new char[] { ',' });

        if (!int.TryParse(csvLine[0], out tier))
        {
            Log.Error("MonsterProgression: Cannot Parse tier: " + csvLine[0]);
            return;
        }

        if (!int.TryParse(csvLine[1], out level))
        {
            Log.Error("MonsterProgression: Cannot Parse level: " + csvLine[1]);
            return;
        }

        if (!int.TryParse(csvLine[2], out eyesQuantity))
        {
            Log.Error("MonsterProgression: Cannot Parse eyesQuantity: " + csvLine[2]);
            return;
        }

        if (!int.TryParse(csvLine[3], out limbsQuantity))
        {
            Log.Error("MonsterProgression: Cannot Parse limbsQuantity: " + csvLine[3]);
            return;
        }

        if (!float.TryParse(csvLine[4], out totalHp))
        {
            Log.Error("MonsterProgression: Cannot Parse totalHp: " + csvLine[4]);
            return;
        }
        // Created before the reward amounts are parsed, so a row that fails at gold, pearls or
        // embers still has a reward holding the amounts parsed so far.
        reward = new RewardDefinition();
        if (!int.TryParse(csvLine[5], out reward.gold))
        {
            Log.Error("MonsterProgression: Cannot Parse loot: " + csvLine[5]);
            return;
        }

        if (!int.TryParse(csvLine[6], out reward.pearls))
        {
            Log.Error("MonsterProgression: Cannot Parse pearls: " + csvLine[6]);
            return;
        }
        if (!int.TryParse(csvLine[7], out reward.embers))
        {
            Log.Error("MonsterProgression: Cannot Parse embers: " + csvLine[7]);
            return;
        }
        // Trimmed so spaces around a name do not break its Resources lookup.
        attackConfigName = csvLine[8].Trim();
        headAssetName = csvLine[9].Trim();
        monsterConfigName = csvLine[10].Trim();
        eyesConfigName = csvLine[11].Trim();
        if (!int.TryParse(csvLine[12], out stormDamage))
        {
            Log.Error("MonsterProgression: Cannot Parse stormDamage: " + csvLine[12]);
            return;
        }
    }

    /// <summary>
    /// Keys by level only, so a later row with the same level replaces an earlier one; tier plays
    /// no part in the key.
    /// </summary>
    public static Dictionary<int, MonsterDefinition> GetMonsterDefinitions(string csvText)
    {
        Dictionary<int, MonsterDefinition> monsterDefinitions = new Dictionary<int, MonsterDefinition>();

        string[] csvLines = csvText.Split(new char[] { '\n' });

        // the first line of csv is the header, so we start from 1.
        for (int i = 1; i < csvLines.Length; i++)
        {
            // The constructor logs instead of throwing on a bad number, so each row after the
            // header yields an entry; if level fails to parse, the entry is keyed under 0.
            MonsterDefinition definition = new MonsterDefinition(csvLines[i]);
            monsterDefinitions[definition.level] = definition;
        }

        return monsterDefinitions;
    }
}
