// Stands in for Xam.Plugins.Settings 2.x (namespaces Plugin.Settings and Plugin.Settings.Abstractions),
// which no registry serves: the app's key-value settings, kept in settings.json in the app's data folder
// (setting VELNENIX_DATA). The file is read on first use and written on each change, so a saved
// sign-in token survives a restart.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        /// <summary>The value stored under key, or defaultValue when none is.</summary>
        T GetValueOrDefault<T>(string key, T defaultValue);

        /// <summary>Stores value under key; true when the stored value changed.</summary>
        bool AddOrUpdateValue<T>(string key, T value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        static readonly Lazy<ISettings> Implementation =
            new Lazy<ISettings>(() => new SettingsImplementation(Path.Combine(Headless.DataFolder.Path, "settings.json")));

        public static ISettings Current => Implementation.Value;
    }

    /// <summary>
    /// Values are kept as invariant-culture text: strings as they are, DateTime in the round-trip
    /// format ("o", which keeps its Kind), other simple types through IConvertible. A null value
    /// removes the key, so it reads back as the default.
    /// </summary>
    public class SettingsImplementation : ISettings
    {
        readonly object sync = new object();
        readonly string file;
        readonly Dictionary<string, string> values;

        public SettingsImplementation(string file)
        {
            this.file = file ?? throw new ArgumentNullException(nameof(file));
            values = File.Exists(file)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
        }

        public T GetValueOrDefault<T>(string key, T defaultValue)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            lock (sync)
            {
                if (!values.TryGetValue(key, out var text) || text == null)
                    return defaultValue;
                return (T)FromText(text, typeof(T));
            }
        }

        public bool AddOrUpdateValue<T>(string key, T value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            var text = ToText(value);
            lock (sync)
            {
                values.TryGetValue(key, out var old);
                if (old == text)
                    return false;
                if (text == null)
                    values.Remove(key);
                else
                    values[key] = text;
                Save();
                return true;
            }
        }

        void Save()
        {
            var temporary = file + ".tmp";
            File.WriteAllText(temporary, JsonConvert.SerializeObject(values, Formatting.Indented));
            if (File.Exists(file))
                File.Replace(temporary, file, null);
            else
                File.Move(temporary, file);
        }

        static string ToText(object value)
        {
            switch (value)
            {
                case null: return null;
                case string s: return s;
                case DateTime d: return d.ToString("o", CultureInfo.InvariantCulture);
                case IConvertible c: return c.ToString(CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        static object FromText(string text, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target == typeof(string)) return text;
            if (target == typeof(DateTime)) return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (target == typeof(Guid)) return Guid.Parse(text);
            return Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
        }
    }
}
