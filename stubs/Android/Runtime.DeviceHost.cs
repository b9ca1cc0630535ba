// Stand-in for the Android device itself (the OS side that Mono.Android's Android.Runtime talks to):
// a device folder given by the host, the app's AndroidManifest.xml, the main looper thread, the
// activity list and the end of the process. Everything else in this assembly works inside it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Activity = Android.App.Activity;
using Application = Android.App.Application;
using Android.Content;

namespace Android.Runtime
{
    // Resource.designer.cs calls this from its static constructors; the ids are already final here.
    public static class ResourceIdManager
    {
        /// <summary>
        /// Empty here; in Mono.Android it finds the app's Resource class and calls its
        /// UpdateIdValues.
        /// </summary>
        public static void UpdateIdValues() { }
    }

    public static class DeviceHost
    {
        static readonly XNamespace A = "http://schemas.android.com/apk/res/android";
        static readonly List<Activity> activities = new List<Activity>();
        static Looper looper;
        static bool anyActivity, launchRequested;

        public static string DeviceFolder { get; private set; }
        public static string PackageName { get; private set; } = "";
        public static string VersionName { get; private set; }
        public static Type LauncherType { get; private set; }
        public static IReadOnlyList<string> DeclaredPermissions { get; private set; } = Array.Empty<string>();
        // Set by tests: KillProcess then calls it with "restart requested" and stops the looper
        // instead of ending the process. Boot leaves it as it is.
        public static Action<bool> OnKillProcess;
        public static bool IsLooperThread => looper != null && Thread.CurrentThread == looper.Thread;

        internal static Application App { get; private set; }
        internal static SharedPreferences Preferences { get; private set; }

        public static void Boot(string deviceFolder)
        {
            looper?.Quit();
            DeviceFolder = Path.GetFullPath(deviceFolder);
            Directory.CreateDirectory(DeviceFolder);
            // The app's private files folder: SpecialFolder.Personal resolves under HOME.
            Environment.SetEnvironmentVariable("HOME", Dir("files"));
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify));
            Dir("cache");
            ReadManifest();
            lock (activities) { activities.Clear(); anyActivity = launchRequested = false; }
            Preferences = new SharedPreferences(Path.Combine(Dir("shared_prefs"), PackageName + "_preferences.xml"));
            App = new Application();
            looper = new Looper();
        }

        public static void StartLauncher() =>
            StartActivity(LauncherType ?? throw new InvalidOperationException("AndroidManifest.xml names no MAIN/LAUNCHER activity that resolves to a loaded type"));

        public static void Post(Action action) => PostDelayed(action, 0);

        // Checks the condition on the looper thread until it holds (true) or the timeout passes (false).
        public static bool RunUntil(Func<bool> condition, TimeSpan timeout)
        {
            if (IsLooperThread) throw new InvalidOperationException("RunUntil waits for the looper: call it from another thread");
            var clock = Stopwatch.StartNew();
            do
            {
                if (OnLooper(condition, timeout - clock.Elapsed)) return true;
                Thread.Sleep(10);
            } while (clock.Elapsed < timeout);
            return false;
        }

        // Runs the check on the looper, waiting for it at most `wait`; once the app has ended, here.
        static bool OnLooper(Func<bool> check, TimeSpan wait)
        {
            var l = looper;
            if (l == null || l.Exited.IsSet) return check();
            var result = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            l.Post(() => { try { result.SetResult(check()); } catch (Exception e) { result.SetException(e); } }, 0);
            var handles = new[] { ((IAsyncResult)result.Task).AsyncWaitHandle, l.Exited.WaitHandle };
            return WaitHandle.WaitAny(handles, wait > TimeSpan.Zero ? wait : TimeSpan.Zero) switch
            {
                0 => result.Task.GetAwaiter().GetResult(),
                1 => check(),
                _ => false,
            };
        }

        // Blocks until the app ends: KillProcess, or every activity finished.
        public static void WaitForExit() => looper?.Exited.Wait();

        internal static string Dir(string sub)
        {
            var dir = Path.Combine(DeviceFolder ?? throw new InvalidOperationException("DeviceHost.Boot has not been called"), sub);
            Directory.CreateDirectory(dir);
            return dir;
        }

        internal static void PostDelayed(Action action, long delayMillis) =>
            (looper ?? throw new InvalidOperationException("DeviceHost.Boot has not been called")).Post(action, delayMillis);

        internal static void StartActivity(Type type)
        {
            var activity = (Activity)Activator.CreateInstance(type);
            lock (activities) { activities.Add(activity); anyActivity = true; }
            Post(activity.PerformCreate);
        }

        internal static void StartActivity(Intent intent)
        {
            if (intent.IsLaunch) launchRequested = true;
            // An intent with no component starts nothing and raises nothing here. Android would
            // resolve it implicitly or throw ActivityNotFoundException.
            if (intent.Component != null) StartActivity(intent.Component);
        }

        internal static Intent LaunchIntent(string package) =>
            package == PackageName && LauncherType != null ? new Intent { Component = LauncherType, IsLaunch = true } : null;

        internal static void Finish(Activity activity) { lock (activities) activities.Remove(activity); }
        internal static void FinishAll() { lock (activities) activities.Clear(); }
        static bool AllFinished { get { lock (activities) return anyActivity && activities.Count == 0; } }

        /// <summary>
        /// Android's killProcess only ends the process. Here, once a launch intent has been
        /// started, a new copy of the program is started before exiting.
        /// </summary>
        internal static void KillProcess()
        {
            bool restart = launchRequested;
            if (OnKillProcess != null) { OnKillProcess(restart); looper?.Quit(); return; }
            if (restart)
            {
                // Under `dotnet host.dll` the first argument is the program itself; under an apphost it is not.
                var start = new ProcessStartInfo(Environment.ProcessPath) { UseShellExecute = false };
                var args = Environment.GetCommandLineArgs();
                foreach (var a in Path.GetFileNameWithoutExtension(Environment.ProcessPath) == "dotnet" ? args : args.Skip(1))
                    start.ArgumentList.Add(a);
                Process.Start(start);
            }
            Environment.Exit(0);
        }

        static void ReadManifest()
        {
            PackageName = ""; VersionName = null; LauncherType = null; DeclaredPermissions = Array.Empty<string>();
            var file = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
            if (!File.Exists(file)) { Console.Error.WriteLine("DeviceHost: no AndroidManifest.xml in " + AppContext.BaseDirectory); return; }
            var manifest = XDocument.Load(file).Root;
            string Name(XElement e) => (string)e.Attribute(A + "name");
            PackageName = (string)manifest.Attribute("package") ?? "";
            VersionName = (string)manifest.Attribute(A + "versionName");
            DeclaredPermissions = manifest.Elements("uses-permission").Select(Name).ToArray();
            var launcher = manifest.Descendants("activity").FirstOrDefault(a =>
                a.Descendants("action").Any(x => Name(x) == "android.intent.action.MAIN") &&
                a.Descendants("category").Any(x => Name(x) == "android.intent.category.LAUNCHER"));
            if (launcher != null) LauncherType = FindType(Name(launcher));
        }

        // The manifest names activities by their full .NET type name.
        static Type FindType(string name) =>
            Type.GetType(name) ?? AppDomain.CurrentDomain.GetAssemblies()
                .Concat(Directory.GetFiles(AppContext.BaseDirectory, "*.dll").Select(TryLoad))
                .Select(a => a?.GetType(name)).FirstOrDefault(t => t != null);

        static Assembly TryLoad(string file)
        {
            try { return AssemblyLoadContext.Default.LoadFromAssemblyName(AssemblyName.GetAssemblyName(file)); }
            catch (Exception) { return null; }
        }

        // The main thread: runs posted work in due order, one piece at a time, and is the
        // SynchronizationContext of what runs on it (so awaits come back to it, as on Android).
        sealed class Looper
        {
            readonly List<(long due, long seq, Action action)> queue = new List<(long, long, Action)>();
            readonly Stopwatch clock = Stopwatch.StartNew();
            long seq;
            bool quit;
            public readonly Thread Thread;
            public readonly ManualResetEventSlim Exited = new ManualResetEventSlim();

            public Looper()
            {
                Thread = new Thread(Run) { IsBackground = true, Name = "main looper" };
                Thread.Start();
            }

            public void Post(Action action, long delayMillis)
            {
                lock (queue)
                {
                    if (quit) return;
                    queue.Add((clock.ElapsedMilliseconds + Math.Max(0, delayMillis), seq++, action));
                    Monitor.Pulse(queue);
                }
            }

            public void Quit()
            {
                lock (queue) { quit = true; queue.Clear(); Monitor.Pulse(queue); }
            }

            void Run()
            {
                SynchronizationContext.SetSynchronizationContext(new LooperContext(this));
                while (true)
                {
                    Action next = null;
                    lock (queue)
                    {
                        while (!quit && next == null)
                        {
                            if (queue.Count == 0) { Monitor.Wait(queue); continue; }
                            var first = queue.MinBy(q => (q.due, q.seq));
                            long wait = first.due - clock.ElapsedMilliseconds;
                            if (wait > 0) { Monitor.Wait(queue, (int)Math.Min(wait, int.MaxValue)); continue; }
                            queue.Remove(first);
                            next = first.action;
                        }
                        if (next == null) break;
                    }
                    // An exception is printed and the loop goes on, where an uncaught exception on
                    // Android's main thread ends the app.
                    try { next(); }
                    catch (Exception e) { Console.Error.WriteLine("Exception on the main looper: " + e); }
                    // The looper stops once every started activity has finished, where an Android
                    // process lives on after its last activity.
                    if (AllFinished) Quit();
                }
                Exited.Set();
            }

            sealed class LooperContext : SynchronizationContext
            {
                readonly Looper looper;
                public LooperContext(Looper looper) { this.looper = looper; }
                public override void Post(SendOrPostCallback d, object state) => looper.Post(() => d(state), 0);
                public override SynchronizationContext CreateCopy() => this;
            }
        }
    }
}
