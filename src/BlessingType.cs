/// <summary>
/// "Blessing used" flags are saved under the member name. EMBER is last so the members before it
/// keep their values.
/// </summary>
public enum BlessingType
{
    None,
    SlowMonster,
    Storm,
    CriticalHit,
    EMBER
}
