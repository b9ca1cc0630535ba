// Stand-in for Android.OS, Android.Net, Android.Util and Android.Widget (Mono.Android): the looper
// Handler, build data, the process, external storage inside the device folder, real free disk
// space, the machine's network as a Wi-Fi connection, Log/Base64, and Toast printed on standard output.
using System;
using System.IO;
using Android.Runtime;

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object { }

    public enum BuildVersionCodes { Lollipop = 21, P = 28, Tiramisu = 33 }

    public static class Build
    {
        static string Read(string file) => File.Exists(file) ? File.ReadAllText(file).Trim('\0', ' ', '\n') : null;
        public static string Manufacturer => Read("/sys/class/dmi/id/sys_vendor") ?? "unknown";
        public static string Model => Read("/sys/class/dmi/id/product_name") ?? Read("/proc/device-tree/model") ?? "unknown";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    public class Handler : Java.Lang.Object
    {
        // Bumped by RemoveCallbacksAndMessages: work posted before it no longer runs.
        int generation;

        public bool PostDelayed(Action action, long delayMillis)
        {
            int posted = generation;
            DeviceHost.PostDelayed(() => { if (posted == generation) action(); }, delayMillis);
            return true;
        }

        // Only a null token (everything this handler posted) is used by the app.
        public void RemoveCallbacksAndMessages(Java.Lang.Object token) => generation++;
    }

    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;

        public static void KillProcess(int pid)
        {
            // The app only ever ends its own process.
            DeviceHost.KillProcess();
        }
    }

    public static class Environment
    {
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(DeviceHost.Dir("sdcard") + "/" + type);
    }

    public class StatFs : Java.Lang.Object
    {
        readonly long available;
        public StatFs(string path) { available = new DriveInfo(path).AvailableFreeSpace; }
        public long BlockSizeLong => 4096;
        public long AvailableBlocksLong => available / BlockSizeLong;
    }

    public static class BatteryManager
    {
        public const string ExtraLevel = "level";
    }
}

namespace Android.Net
{
    public enum ConnectivityType { Mobile = 0, Wifi = 1 }

    public class ConnectivityManager : Java.Lang.Object
    {
        // This machine's network: none when no interface but loopback is up, else taken for Wi-Fi.
        public NetworkInfo ActiveNetworkInfo => System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable() ? new NetworkInfo() : null;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnectedOrConnecting => true;
        public ConnectivityType Type => ConnectivityType.Wifi;
    }
}

// OpenAppService imports these namespaces without using anything in them.
namespace Android.Net.Wifi { class Unused { } }
namespace Android.Media { class Unused { } }

namespace Android.Util
{
    public static class Log
    {
        static int Print(string level, string tag, string msg) { Console.Error.WriteLine(level + "/" + tag + ": " + msg); return 0; }
        public static int Debug(string tag, string msg) => Print("D", tag, msg);
        public static int Info(string tag, string msg) => Print("I", tag, msg);
    }

    public enum Base64Flags { Default = 0 }

    public static class Base64
    {
        public static byte[] Decode(string str, Base64Flags flags) => Convert.FromBase64String(str);
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        string text;
        public static Toast MakeText(Content.Context context, string text, ToastLength duration) => new Toast { text = text };
        public void Show() => Console.Out.WriteLine("Toast: " + text);
    }

    public class EditText : Views.View { }
}
