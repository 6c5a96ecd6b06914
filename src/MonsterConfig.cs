/*
 * Holds a MonsterBaseConfig as an editable component field.
 */
using UnityEngine;

public class MonsterConfig : MonoBehaviour
{
    public MonsterBaseConfig baseConfig;
}
