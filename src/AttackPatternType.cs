/// <summary>
/// Four attack pattern kinds; declaration order gives them the values 0 to 3.
/// </summary>
public enum AttackPatternType
{
    Regular,
    Simultaneous,
    Succession,
    Figure
}
