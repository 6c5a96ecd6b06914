/// <summary>
/// Saved levels are keyed by the lowercased name, so members must not be renamed.
/// </summary>
public enum ProjectileType
{
    Base,
    Arrow,
    Hammer,
    Spear
}
