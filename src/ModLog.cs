/*
 * Routes plugin messages to the BepInEx log source passed to Init. Info, Warn and Diag print only
 * while the EnableLogs setting exists and is on, Error always prints, and any call made before
 * Init does nothing.
 */
using BepInEx.Logging;

namespace CorpseHarvest;

internal static class ModLog
{
    private static ManualLogSource _log;

    public static void Init(ManualLogSource log)
    {
        _log = log;
    }

    private static bool Verbose =>
        ModConfig.EnableLogs != null && ModConfig.EnableLogs.Value;

    public static void Info(string msg)
    {
        if (Verbose)
        {
            _log?.LogInfo(msg);
        }
    }

    public static void Warn(string msg)
    {
        if (Verbose)
        {
            _log?.LogWarning(msg);
        }
    }

    public static void Error(string msg)
    {
        _log?.LogError(msg);
    }

    public static void Diag(string msg)
    {
        if (Verbose)
        {
            _log?.LogInfo("[diag] " + msg);
        }
    }
}
