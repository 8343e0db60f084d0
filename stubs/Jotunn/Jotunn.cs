// Stands in for Jotunn's small pieces the plug-in names: its GUID, the network-compatibility
// attribute, the config binding helper and the config manager's attributes class.
using System;
using BepInEx.Configuration;

namespace Jotunn
{
    public static class Main { public const string ModGuid = "com.jotunn.jotunn"; }
}

namespace Jotunn.Utils
{
    public enum CompatibilityLevel { NotEnforced, VersionCheckOnly, EveryoneMustHaveMod, ClientMustHaveMod, ServerMustHaveMod }

    public enum VersionStrictness { None, Major, Minor, Patch }

    /// <summary>Declares which peers must run the plug-in and how closely versions must match.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class NetworkCompatibilityAttribute : Attribute
    {
        public NetworkCompatibilityAttribute(CompatibilityLevel enforceMod, VersionStrictness enforceVersion) { }
    }
}

namespace Jotunn.Extensions
{
    public static class ConfigFileExtensions
    {
        /// <summary>Binds a setting tagged with its own ConfigurationManagerAttributes object.</summary>
        public static ConfigEntry<T> BindConfig<T>(this ConfigFile config, string section, string key, T defaultValue,
            string description, bool synced = true, int? order = null, AcceptableValueBase acceptableValues = null,
            Action<ConfigEntryBase> customDrawer = null, ConfigurationManagerAttributes configAttributes = null)
        {
            var attrs = configAttributes ?? new ConfigurationManagerAttributes();
            return config.Bind(section, key, defaultValue, new ConfigDescription(description, acceptableValues, attrs));
        }
    }
}

/// <summary>
/// What the in-game config manager reads from a setting's tags: a null field means "use the
/// default" (the key as display name, the section as category).
/// </summary>
public sealed class ConfigurationManagerAttributes
{
    public string DispName;
    public string Category;
}
