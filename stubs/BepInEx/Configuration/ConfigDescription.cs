// Stands in for BepInEx's setting metadata (BepInEx.Configuration): a setting's section/key, its
// description with tags, and the acceptable-value limits that clamp it.
using System;

namespace BepInEx.Configuration
{
    public sealed class ConfigDefinition : IEquatable<ConfigDefinition>
    {
        public string Section { get; }
        public string Key { get; }

        /// <summary>
        /// Only null is refused here; BepInEx also throws ArgumentException when the section or key
        /// holds characters such as =, line breaks, tabs, quotes, backslashes or square brackets,
        /// or starts or ends with whitespace.
        /// </summary>
        public ConfigDefinition(string section, string key)
        {
            Section = section ?? throw new ArgumentNullException(nameof(section));
            Key = key ?? throw new ArgumentNullException(nameof(key));
        }

        public bool Equals(ConfigDefinition other) =>
            other is not null && Section == other.Section && Key == other.Key;

        public override int GetHashCode() => HashCode.Combine(Section, Key);
        public override string ToString() => Section + "." + Key;
    }

    public class ConfigDescription
    {
        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }
        public object[] Tags { get; }

        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null, params object[] tags)
        {
            Description = description ?? throw new ArgumentNullException(nameof(description));
            AcceptableValues = acceptableValues;
            Tags = tags ?? new object[0];
        }
    }

    public abstract class AcceptableValueBase
    {
        public Type ValueType { get; }

        protected AcceptableValueBase(Type valueType) => ValueType = valueType;

        /// <summary>Returns the nearest acceptable value.</summary>
        public abstract object Clamp(object value);
        /// <summary>The comment line written above the setting in the .cfg file.</summary>
        public abstract string ToDescriptionString();
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        public T MinValue { get; }
        public T MaxValue { get; }

        public AcceptableValueRange(T minValue, T maxValue) : base(typeof(T))
        {
            if (maxValue.CompareTo(minValue) < 0)
                throw new ArgumentException($"{nameof(minValue)} has to be lower than {nameof(maxValue)}");
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public override object Clamp(object value)
        {
            if (MinValue.CompareTo(value) > 0) return MinValue;
            if (MaxValue.CompareTo(value) < 0) return MaxValue;
            return value;
        }

        public override string ToDescriptionString() =>
            $"# Acceptable value range: From {ConfigValueText.ToText(MinValue, typeof(T))} to {ConfigValueText.ToText(MaxValue, typeof(T))}";
    }
}
