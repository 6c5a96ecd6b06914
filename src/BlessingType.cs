/// <summary>
/// "Blessing used" flags are saved under the member name. EMBER is the hunt without a blessing,
/// which HomeController.FadeToBlack sends straight to the minigame.
/// </summary>
public enum BlessingType
{
    None,
    SlowMonster,
    Storm,
    CriticalHit,
    EMBER = None
}
