// Stands in for BepInEx's bound settings (BepInEx.Configuration): a typed value with its default,
// description and clamping, and its text form in the .cfg file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace BepInEx.Configuration
{
    public abstract class ConfigEntryBase
    {
        public ConfigFile ConfigFile { get; }
        public ConfigDefinition Definition { get; }
        public ConfigDescription Description { get; }
        public Type SettingType { get; }
        public object DefaultValue { get; }
        public abstract object BoxedValue { get; set; }

        protected internal ConfigEntryBase(ConfigFile configFile, ConfigDefinition definition, Type settingType,
            object defaultValue, ConfigDescription configDescription)
        {
            ConfigFile = configFile;
            Definition = definition;
            SettingType = settingType;
            Description = configDescription ?? new ConfigDescription("");
            if (Description.AcceptableValues != null && !settingType.IsAssignableFrom(Description.AcceptableValues.ValueType))
                throw new ArgumentException("AcceptableValues has a different type than the setting");
            DefaultValue = ClampValue(defaultValue);
        }

        public string GetSerializedValue() => ConfigValueText.ToText(BoxedValue, SettingType);

        /// <summary>Parses the text form and sets the value; text that does not parse leaves the value as it is.</summary>
        public void SetSerializedValue(string value)
        {
            object parsed;
            try
            {
                parsed = ConfigValueText.FromText(value, SettingType);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException || e is InvalidCastException)
            {
                Logging.Logger.CreateLogSource("BepInEx").LogWarning(
                    $"Config value of setting \"{Definition}\" could not be parsed and will be ignored. Reason: {e.Message}; Value: {value}");
                return;
            }
            BoxedValue = parsed;
        }

        protected T ClampValue<T>(T value)
        {
            var range = Description.AcceptableValues;
            return range == null ? value : (T)range.Clamp(value);
        }

        protected void OnSettingChanged(object sender) => ConfigFile.OnSettingChanged(this);

        /// <summary>Writes this setting's comment lines and "Key = value" line.</summary>
        internal void WriteDescription(StringBuilder sb)
        {
            if (!string.IsNullOrEmpty(Description.Description))
                foreach (var line in Description.Description.Replace("\r", "").Split('\n'))
                    sb.Append("## ").Append(line).Append('\n');
            sb.Append("# Setting type: ").Append(SettingType.Name).Append('\n');
            sb.Append("# Default value: ").Append(ConfigValueText.ToText(DefaultValue, SettingType)).Append('\n');
            // Flags enums get no extra line here; BepInEx follows their acceptable values with a
            // note that several values can be set at once, separated by commas.
            if (Description.AcceptableValues != null)
                sb.Append(Description.AcceptableValues.ToDescriptionString()).Append('\n');
            else if (SettingType.IsEnum)
                sb.Append("# Acceptable values: ").Append(string.Join(", ", Enum.GetNames(SettingType))).Append('\n');
        }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T _value;

        internal ConfigEntry(ConfigFile configFile, ConfigDefinition definition, T defaultValue, ConfigDescription configDescription)
            : base(configFile, definition, typeof(T), defaultValue, configDescription)
        {
            _value = (T)DefaultValue;
        }

        /// <summary>The value, clamped to the acceptable values; a change saves the file.</summary>
        public T Value
        {
            get => _value;
            set
            {
                value = ClampValue(value);
                if (EqualityComparer<T>.Default.Equals(_value, value)) return;
                _value = value;
                OnSettingChanged(this);
            }
        }

        public override object BoxedValue
        {
            get => Value;
            set => Value = (T)value;
        }
    }

    /// <summary>Text form of setting values in the .cfg file, independent of the machine's culture; strings as they are.</summary>
    internal static class ConfigValueText
    {
        public static string ToText(object value, Type type)
        {
            if (value == null) return "";
            // Strings are written unescaped here; BepInEx escapes backslashes, quotes and control
            // characters such as line breaks when writing, and unescapes them when reading.
            if (type == typeof(string)) return (string)value;
            if (type == typeof(bool)) return (bool)value ? "true" : "false";
            if (type.IsEnum) return value.ToString();
            if (value is IFormattable f) return f.ToString(null, CultureInfo.InvariantCulture);
            return value.ToString();
        }

        /// <summary>
        /// Accepts fewer types than BepInEx, whose converter also handles Unity's Color, Vector2,
        /// Vector3, Vector4 and Quaternion; Bind throws for those in this stub.
        /// </summary>
        public static bool CanConvert(Type type) =>
            type == typeof(string) || type.IsEnum || (type.IsPrimitive && type != typeof(IntPtr) && type != typeof(UIntPtr))
            || type == typeof(decimal);

        public static object FromText(string text, Type type)
        {
            text ??= "";
            if (type == typeof(string)) return text;
            if (type == typeof(bool)) return bool.Parse(text.Trim());
            if (type.IsEnum) return Enum.Parse(type, text.Trim(), true);
            return Convert.ChangeType(text.Trim(), type, CultureInfo.InvariantCulture);
        }
    }
}
