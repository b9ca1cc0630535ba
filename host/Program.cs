// Host example: does Android's part for the app on this machine. It makes the device folder,
// starts the launcher activity (SplashActivity, which hands over to MainActivity) and runs the
// looper until the app ends.
//   dotnet SistemaComedor.Host.dll [device folder] [--provision [settings file]]
// --provision seeds a new device folder's preferences from kiosk.settings (beside this program),
// so the kiosk starts configured; without it the app asks for its mode and configuration.
using System;
using System.IO;
using Android.Runtime;
using AndroidX.Preference;

namespace SistemaComedor.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string device = "device", settings = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--provision")
                    settings = i + 1 < args.Length && !args[i + 1].StartsWith("--") ? args[++i] : Path.Combine(AppContext.BaseDirectory, "kiosk.settings");
                else
                    device = args[i];
            }

            bool isNew = !Directory.Exists(Path.Combine(device, "shared_prefs"));
            DeviceHost.Boot(device);
            if (settings != null && isNew)
                Provision(settings);
            DeviceHost.StartLauncher();
            DeviceHost.WaitForExit();
            return 0;
        }

        /// <summary>
        /// Writes each key=value line of the settings file into the default shared preferences.
        /// </summary>
        static void Provision(string settings)
        {
            var editor = PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context).Edit();
            foreach (var line in File.ReadAllLines(settings))
            {
                int eq = line.IndexOf('=');
                if (eq > 0 && !line.StartsWith("#"))
                    editor.PutString(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim());
            }
            editor.Apply();
        }
    }
}
