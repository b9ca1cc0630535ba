// Stand-in for Android.Content, Android.Content.PM, Android.Preferences, AndroidX.Preference and
// Android.Provider (Mono.Android / Xamarin.AndroidX.Preference): the context and its folders inside
// the device folder, the manifest's package data, shared preferences kept in
// <device>/shared_prefs/<package>_preferences.xml (Android's own format), and the Android id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Android.Content.PM;
using Android.Runtime;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string ActivityService = "activity";
        public const string AlarmService = "alarm";
        public const string ConnectivityService = "connectivity";

        public string PackageName => DeviceHost.PackageName;
        public PackageManager PackageManager { get; } = new PackageManager();
        public ContentResolver ContentResolver { get; } = new ContentResolver();
        public Java.IO.File CacheDir => new Java.IO.File(DeviceHost.Dir("cache"));

        /// <summary>
        /// Only these three service names give a manager; any other name gives null here, including
        /// ones Android does serve.
        /// </summary>
        public Java.IO.File GetExternalFilesDir(string type) =>
            new Java.IO.File(DeviceHost.Dir(Path.Combine("sdcard/Android/data", DeviceHost.PackageName, "files", type ?? "")));

        public Java.Lang.Object GetSystemService(string name) => name switch
        {
            ActivityService => new App.ActivityManager(),
            AlarmService => new App.AlarmManager(),
            ConnectivityService => new Net.ConnectivityManager(),
            _ => null,
        };

        // Only the sticky battery broadcast is answered; the level comes from a real battery, if any.
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            if (filter.Action != Intent.ActionBatteryChanged) return null;
            var intent = new Intent();
            var battery = Directory.Exists("/sys/class/power_supply") ? Directory.GetDirectories("/sys/class/power_supply")
                .Select(d => Path.Combine(d, "capacity")).FirstOrDefault(File.Exists) : null;
            if (battery != null && int.TryParse(File.ReadAllText(battery).Trim(), out int level))
                intent.Extras[OS.BatteryManager.ExtraLevel] = level;
            return intent;
        }

        public void StartActivity(Type type) => DeviceHost.StartActivity(type);
        public void StartActivity(Intent intent) => DeviceHost.StartActivity(intent);
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionBatteryChanged = "android.intent.action.BATTERY_CHANGED";
        internal Type Component;
        internal bool IsLaunch;
        internal readonly Dictionary<string, object> Extras = new Dictionary<string, object>();

        /// <summary>
        /// An extra of another type throws InvalidCastException here, where Android's getIntExtra
        /// returns the default.
        /// </summary>
        public int GetIntExtra(string name, int defaultValue) => Extras.TryGetValue(name, out var v) ? (int)v : defaultValue;
    }

    public class IntentFilter : Java.Lang.Object
    {
        internal readonly string Action;
        public IntentFilter(string action) { Action = action; }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object { }

    public class ContentResolver : Java.Lang.Object { }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        int GetInt(string key, int defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutInt(string key, int value);
        void Apply();
    }

    // One store per device folder: values live in memory (reads see an edit at once) and the whole
    // map is written to the file on each Apply. A wrong-typed read throws, as on Android.
    sealed class SharedPreferences : ISharedPreferences
    {
        readonly string file;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal SharedPreferences(string file)
        {
            this.file = file;
            if (File.Exists(file))
                foreach (var e in XDocument.Load(file, LoadOptions.PreserveWhitespace).Root.Elements())
                    values[(string)e.Attribute("name")] = e.Name.LocalName == "int" ? (int)e.Attribute("value") : (object)e.Value;
        }

        public string GetString(string key, string defValue) { lock (values) return values.TryGetValue(key, out var v) ? (string)v : defValue; }
        public int GetInt(string key, int defValue) { lock (values) return values.TryGetValue(key, out var v) ? (int)v : defValue; }
        public ISharedPreferencesEditor Edit() => new Editor(this);

        void Save(Dictionary<string, object> changes)
        {
            lock (values)
            {
                foreach (var c in changes)
                    if (c.Value == null) values.Remove(c.Key); else values[c.Key] = c.Value;
                var map = new XElement("map", values.Select(v => v.Value is int i
                    ? new XElement("int", new XAttribute("name", v.Key), new XAttribute("value", i))
                    : new XElement("string", new XAttribute("name", v.Key), v.Value)));
                var tmp = file + ".tmp";
                using (var w = XmlWriter.Create(tmp, new XmlWriterSettings { Indent = true, NewLineHandling = NewLineHandling.Entitize, Encoding = new System.Text.UTF8Encoding(false) }))
                    new XDocument(map).Save(w);
                File.Move(tmp, file, true);
            }
        }

        sealed class Editor : ISharedPreferencesEditor
        {
            readonly SharedPreferences prefs;
            readonly Dictionary<string, object> changes = new Dictionary<string, object>();
            public Editor(SharedPreferences prefs) { this.prefs = prefs; }
            public ISharedPreferencesEditor PutString(string key, string value) { changes[key] = value; return this; }
            public ISharedPreferencesEditor PutInt(string key, int value) { changes[key] = value; return this; }
            /// <summary>
            /// The file is written before this returns, where Android's apply writes in the
            /// background; the editor also keeps its changes, so a second Apply writes them again,
            /// where Android clears them after the first.
            /// </summary>
            public void Apply() => prefs.Save(changes);
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

    public enum Permission { Denied = -1, Granted = 0 }

    public class ApplicationInfo : Java.Lang.Object { }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>
        /// The flags are ignored, and an unknown package throws InvalidOperationException rather
        /// than PackageManager.NameNotFoundException.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, int flags) =>
            packageName == DeviceHost.PackageName ? new PackageInfo { VersionName = DeviceHost.VersionName }
            : throw new InvalidOperationException("NameNotFoundException: " + packageName);

        public Intent GetLaunchIntentForPackage(string packageName) => DeviceHost.LaunchIntent(packageName);
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static Content.ISharedPreferences GetDefaultSharedPreferences(Content.Context context) => DeviceHost.Preferences;
    }
}

namespace AndroidX.Preference
{
    public static class PreferenceManager
    {
        public static Android.Content.ISharedPreferences GetDefaultSharedPreferences(Android.Content.Context context) => DeviceHost.Preferences;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            // One random 64-bit id per device folder, kept in <device>/android_id.
            public static string GetString(Content.ContentResolver resolver, string name)
            {
                if (name != AndroidId) return null;
                var file = Path.Combine(DeviceHost.DeviceFolder, "android_id");
                if (!File.Exists(file))
                    File.WriteAllText(file, Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(8)).ToLowerInvariant());
                return File.ReadAllText(file).Trim();
            }
        }
    }
}
