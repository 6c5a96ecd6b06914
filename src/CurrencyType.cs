/// <summary>
/// Balances are saved under the lowercased name.
/// </summary>
public enum CurrencyType
{
    NULL,
    Gold,
    Pearls,
    Embers
}
