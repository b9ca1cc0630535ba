// Stand-in for Android.App (Mono.Android): activities started on the DeviceHost looper, the
// Application context, and the system services the app asks for (memory from /proc/meminfo).
using System;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Application : Context
    {
        public static global::Android.Content.Context Context => DeviceHost.App;
    }

    public class Activity : Context
    {
        int contentView;

        internal void PerformCreate() => OnCreate(null);
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        // Nothing is inflated: the layout id is only kept.
        public void SetContentView(int layoutResID) => contentView = layoutResID;
        protected virtual void OnDestroy() { }
        public void Finish()
        {
            DeviceHost.Finish(this);
            DeviceHost.Post(OnDestroy);
        }
        public void FinishAffinity() => DeviceHost.FinishAll();
        // Nothing asks the user here (Essentials answers from the manifest), so no answer comes back.
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }

    public class ActivityManager : Java.Lang.Object
    {
        public class MemoryInfo : Java.Lang.Object
        {
            public long AvailMem { get; set; }
        }

        public void GetMemoryInfo(MemoryInfo outInfo)
        {
            var line = File.ReadLines("/proc/meminfo").First(l => l.StartsWith("MemAvailable:"));
            outInfo.AvailMem = long.Parse(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)[1]) * 1024;
        }
    }

    public enum AlarmType { Rtc = 1 }

    [Flags]
    public enum PendingIntentFlags { CancelCurrent = 0x10000000 }

    public sealed class PendingIntent : Java.Lang.Object
    {
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent();
    }

    // CloseApp sets an alarm only below API 28; this device reports 33, so it never does.
    public class AlarmManager : Java.Lang.Object
    {
        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation) { }
    }
}
