/// <summary>
/// Holds two static, process-wide boolean switches, both true by default.
/// </summary>
public class AppConfig {
	public static bool verboseErrors = true;
	public static bool showDebugErrorPopup = true;
}
