/// <summary>
/// Game log on top of the engine's Debug log. The message is only formatted when arguments are
/// given, so a plain message may contain braces.
/// </summary>
public static class Log
{
    public static void Debug(string format, params object[] args)
    {
        UnityEngine.Debug.Log(Format(format, args));
    }

    public static void Warning(string format, params object[] args)
    {
        UnityEngine.Debug.LogWarning(Format(format, args));
    }

    public static void Error(string format, params object[] args)
    {
        UnityEngine.Debug.LogError(Format(format, args));
    }

    static string Format(string format, object[] args)
    {
        return args == null || args.Length == 0 ? format : string.Format(format, args);
    }
}
