using System.Collections;
using System.Reflection;
using Android.Runtime;
using AndroidX.Preference;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SistemaComedor.Droid;
using SistemaComedor.Pages;
using SistemaComedor.Server;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SistemaComedor.Tests
{
    /// <summary>
    /// Starts the app as the host does: a device folder (one per test run, emptied for each
    /// kiosk), preferences an admin would have typed, the launcher activity, and the web service
    /// stand-in in-process with its clock inside a meal period. Console output is captured, so
    /// toasts, alerts and logs can be read.
    /// </summary>
    public sealed class Kiosk : IDisposable
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "sistemacomedor-tests-" + Environment.ProcessId);
        static readonly TextWriter ConsoleOut = Console.Out;

        public CanteenServer Server { get; }
        public bool? KilledWithRestart { get; private set; }
        readonly StringWriter output = new StringWriter();
        readonly TextWriter writer;

        /// <summary>
        /// Lunch time today (the stand-in's "Almuerzo" period of EMPRESA1).
        /// </summary>
        public static DateTime Lunch => DateTime.Today.AddHours(12).AddMinutes(30);

        // The device folder goes when the test run ends.
        static Kiosk() => AppDomain.CurrentDomain.ProcessExit += (s, e) =>
        {
            try { DeleteFolder(10); } catch (IOException) { }
        };

        static void DeleteFolder(int tries)
        {
            // The previous kiosk's last poll may still be writing there.
            for (int i = 0; Directory.Exists(Folder); i++)
            {
                try { Directory.Delete(Folder, true); }
                catch (IOException) when (i < tries) { Thread.Sleep(50); }
            }
        }

        Kiosk(CanteenServer server)
        {
            Server = server;
            writer = TextWriter.Synchronized(output);
        }

        /// <summary>
        /// A kiosk of EMPRESA1's readers 1 and 2 in the given mode, polling every second. Pass
        /// configured false for a new tablet; extra preferences are written as given.
        /// </summary>
        public static Kiosk Start(string mode = "0", bool configured = true, bool splashSeen = true, bool launch = true, DateTime? clock = null, params (string Key, string Value)[] prefs)
        {
            StopPrevious();
            DeleteFolder(40);
            DeviceHost.Boot(Folder);
            // The app keeps its services, and their folders, for the whole process.
            Android.App.Application.Context.GetExternalFilesDir("");
            MainActivity.Instance = null;

            var server = CanteenServer.Start(0, Path.Combine(AppContext.BaseDirectory, "data.json"));
            server.Log = null;
            var at = clock ?? Lunch;
            server.Clock = () => at;
            var kiosk = new Kiosk(server);
            Console.SetOut(kiosk.writer);
            DeviceHost.OnKillProcess = restart => kiosk.KilledWithRestart = restart;
            current = kiosk;

            if (configured)
            {
                kiosk.Pref("configApp", "1,2|False|" + server.Url + "|EMPRESA1");
                kiosk.Pref("firstConfig", "true");
                if (mode != null)
                    kiosk.Pref("modeDevice", mode);
            }
            if (splashSeen)
                kiosk.Pref("splashfirst", "true");
            kiosk.Pref("tiempoRequest", "1");
            foreach (var (key, value) in prefs)
                kiosk.Pref(key, value);

            if (launch)
            {
                DeviceHost.StartLauncher();
                Assert.True(kiosk.WaitFor(() => kiosk.Panel != null, 15), "the kiosk page did not show");
            }
            return kiosk;
        }

        static Kiosk current;

        /// <summary>
        /// Stops the polling and the countdowns of the previous kiosk, which lives on in this
        /// process, so that they reach neither the new device nor the new popups.
        /// </summary>
        static void StopPrevious()
        {
            if (current == null)
                return;
            var panel = current.PanelOrNull();
            if (panel != null)
            {
                SetField(panel, "id_dispositivo", "0");
                (Field<object>(panel, "timerLista") as IDisposable)?.Dispose();
                (Field<object>(panel, "timerMarcaciones") as IDisposable)?.Dispose();
            }
            foreach (var popup in PopupNavigation.Instance.PopupStack.ToList())
            {
                (popup.GetType().GetField("timerEspera", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(popup) as IDisposable)?.Dispose();
                current.Ui(() => PopupNavigation.Instance.PopAsync());
            }
            Xamarin.Forms.Forms.PendingAlerts.Clear();
            Xamarin.Forms.Forms.PendingActionSheets.Clear();
            current.Server.Dispose();
            current = null;
        }

        public void Dispose()
        {
            Console.SetOut(ConsoleOut);
        }

        public string Output
        {
            get { lock (writer) return output.ToString(); }
        }

        public void Pref(string key, string value)
        {
            var editor = PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context).Edit();
            editor.PutString(key, value);
            editor.Apply();
        }

        public string Pref(string key) =>
            PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context).GetString(key, "");

        public bool WaitFor(Func<bool> condition, double seconds = 10) =>
            DeviceHost.RunUntil(condition, TimeSpan.FromSeconds(seconds));

        /// <summary>
        /// Runs on the main looper and returns what it gives.
        /// </summary>
        public T Ui<T>(Func<T> work)
        {
            T result = default;
            Exception error = null;
            bool done = false;
            DeviceHost.Post(() =>
            {
                try { result = work(); }
                catch (Exception e) { error = e; }
                done = true;
            });
            Assert.True(DeviceHost.RunUntil(() => done, TimeSpan.FromSeconds(10)), "the looper did not run the work");
            if (error != null)
                throw new Exception("on the looper", error);
            return result;
        }

        public void Ui(Action work) => Ui(() => { work(); return 0; });

        NavigationPage Navigation => Application.Current?.MainPage as NavigationPage;

        PanelConsumoPage PanelOrNull() => Navigation?.RootPage as PanelConsumoPage;

        public PanelConsumoPage Panel => MainActivity.Instance == null ? null : PanelOrNull();

        public Page CurrentPage => Navigation?.CurrentPage;

        public PopupPage TopPopup => PopupNavigation.Instance.PopupStack.LastOrDefault();

        /// <summary>
        /// Waits until a popup of type T is on top of the popup stack and gives it.
        /// </summary>
        public T WaitPopup<T>(double seconds = 10) where T : PopupPage
        {
            Assert.True(WaitFor(() => TopPopup is T, seconds), "no " + typeof(T).Name + " popup; top: " + TopPopup?.GetType().Name);
            return (T)TopPopup;
        }

        public bool Toasted(string text, double seconds = 10) =>
            WaitFor(() => Output.Contains("Toast: " + text), seconds);

        /// <summary>
        /// Answers the next alert the app shows, and gives its message.
        /// </summary>
        public string AnswerAlert(bool accept)
        {
            AlertArguments alert = null;
            Assert.True(WaitFor(() => Xamarin.Forms.Forms.PendingAlerts.TryDequeue(out alert)), "no alert was shown");
            alert.SetResult(accept);
            return alert.Message;
        }

        public string AnswerActionSheet(string button)
        {
            ActionSheetArguments sheet = null;
            Assert.True(WaitFor(() => Xamarin.Forms.Forms.PendingActionSheets.TryDequeue(out sheet)), "no action sheet was shown");
            sheet.SetResult(button);
            return sheet.Title;
        }

        /// <summary>
        /// A check-in at a reader of the stand-in, as the biometric reader sends it.
        /// </summary>
        public int Marcar(string identificacion, string lector = "1")
        {
            var reply = Server.Invoke("Marcar", new Dictionary<string, string> { { "lector", lector }, { "identificacion", identificacion } });
            return int.Parse(reply.Body);
        }

        public void Tap(TapGestureRecognizer tap, View view = null) => Ui(() => tap.SendTapped(view));

        /// <summary>
        /// Taps the first tap recognizer on the view.
        /// </summary>
        public void Tap(View view) => Tap(view.GestureRecognizers.OfType<TapGestureRecognizer>().First(), view);

        public void TapRow(ListView list, int index) => Ui(() => list.NotifyRowTapped(index, null));

        /// <summary>
        /// Builds the list's row for the item at index, as the list view would, with its item
        /// bound.
        /// </summary>
        public View Row(ListView list, int index) => Ui(() =>
        {
            var item = ((IList)list.ItemsSource)[index];
            var cell = (ViewCell)list.ItemTemplate.CreateContent();
            cell.BindingContext = item;
            return cell.View;
        });

        public static IEnumerable<T> Descendants<T>(Element root) where T : Element
        {
            foreach (var child in ((IElementController)root).LogicalChildren)
            {
                if (child is T match)
                    yield return match;
                foreach (var deeper in Descendants<T>(child))
                    yield return deeper;
            }
        }

        public static T Field<T>(object owner, string name)
        {
            for (var type = owner.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        public static void SetField(object owner, string name, object value)
        {
            for (var type = owner.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                {
                    field.SetValue(owner, value);
                    return;
                }
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        /// <summary>
        /// A private element of a page, read on the looper.
        /// </summary>
        public T El<T>(object page, string name) => Ui(() => Field<T>(page, name));

        public string DeviceFiles => Android.App.Application.Context.GetExternalFilesDir("").AbsolutePath + "/IXRIVO/d2ConsumoServer";
    }
}
