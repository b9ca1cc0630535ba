// Stand-in for Xamarin.Forms.Platform.Android (the Forms Android platform): Forms.Init installs
// headless platform services that run on the DeviceHost looper, FormsAppCompatActivity shows the
// app's pages (only Appearing/Disappearing: nothing is drawn), alerts and action sheets are printed
// and wait in Forms.PendingAlerts / PendingActionSheets for an answer, and the renderer base
// classes exist so that src/Droid/Renderers compiles (no renderer is ever built).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Runtime;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        // Answer with the arguments' SetResult (true = accept / the chosen button's text).
        public static readonly ConcurrentQueue<AlertArguments> PendingAlerts = new ConcurrentQueue<AlertArguments>();
        public static readonly ConcurrentQueue<ActionSheetArguments> PendingActionSheets = new ConcurrentQueue<ActionSheetArguments>();
        static readonly object subscriber = new object();

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Device.PlatformServices = new HeadlessPlatformServices();
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Tablet);
            DependencyService.Register<ISystemResourcesProvider, HeadlessSystemResources>();
            Ticker.SetDefault(new LooperTicker());
            PendingAlerts.Clear();
            PendingActionSheets.Clear();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (_, a) =>
            {
                Console.Out.WriteLine($"Alert: {a.Title} | {a.Message} | {a.Accept}/{a.Cancel}");
                PendingAlerts.Enqueue(a);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (_, a) =>
            {
                Console.Out.WriteLine($"ActionSheet: {a.Title} | {string.Join(", ", a.Buttons ?? Enumerable.Empty<string>())} | {a.Destruction}/{a.Cancel}");
                PendingActionSheets.Enqueue(a);
            });
        }
    }

    // The platform assembly, not Core, defines it; nothing registers renderers here.
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    sealed class HeadlessPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !DeviceHost.IsLooperThread;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;
        public void BeginInvokeOnMainThread(Action action) => DeviceHost.Post(action);
        public Ticker CreateTicker() => new LooperTicker();
        // Xamarin.Forms.Xaml (the style sheet loader's home) may not be loaded yet when Forms first asks.
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies().Append(typeof(Xamarin.Forms.Xaml.Extensions).Assembly).Distinct().ToArray();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        public Color GetNamedColor(string name) => Color.Default;
        // Only a UriImageSource asks for these, and the app loads no image from a URI.
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => Console.Out.WriteLine("OpenUri: " + uri);
        public void QuitApplication() => DeviceHost.FinishAll();
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));

        // Android's sizes, in device-independent units.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
            NamedSize.Body => 16, NamedSize.Caption => 12, NamedSize.Header => 96, NamedSize.Subtitle => 16, NamedSize.Title => 24,
            _ => 14,
        };

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            long ms = (long)interval.TotalMilliseconds;
            void Tick() { if (callback()) DeviceHost.PostDelayed(Tick, ms); }
            DeviceHost.PostDelayed(Tick, ms);
        }
    }

    // Animations run in real time on the looper, one frame per 16 ms.
    sealed class LooperTicker : Ticker
    {
        int generation;

        protected override void EnableTimer()
        {
            int g = ++generation;
            void Tick() { if (g != generation) return; SendSignals(); if (g == generation) DeviceHost.PostDelayed(Tick, 16); }
            DeviceHost.PostDelayed(Tick, 16);
        }

        protected override void DisableTimer() => generation++;
    }

    // A kiosk tablet in landscape.
    sealed class HeadlessDeviceInfo : DeviceInfo
    {
        public HeadlessDeviceInfo() { CurrentOrientation = DeviceOrientation.Landscape; }
        public override Size PixelScreenSize => new Size(1280, 800);
        public override Size ScaledScreenSize => PixelScreenSize;
        public override double ScalingFactor => 1;
    }

    sealed class HeadlessSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        protected void LoadApplication(Application application) => ShownPages.Load(application);
    }

    // The pages on screen are the top modal page (or MainPage) and, inside it, each container's
    // current page. After any navigation, pages that left the screen get Disappearing (innermost
    // first) and pages now on it get Appearing (outermost first; Page.SendAppearing is idempotent).
    static class ShownPages
    {
        static Application app;
        static List<Page> shown = new List<Page>();
        static HashSet<Page> hooked = new HashSet<Page>();

        public static void Load(Application application)
        {
            Application.Current = app = application;
            shown = new List<Page>();
            hooked = new HashSet<Page>();
            application.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) Refresh(); };
            application.ModalPushed += (s, e) => Refresh();
            application.ModalPopped += (s, e) => Refresh();
            // Pages shown some other way (popups) can display alerts too.
            application.PageAppearing += (s, page) => page.IsPlatformEnabled = true;
            DeviceHost.Post(() => { application.SendStart(); Refresh(); });
        }

        static void Refresh()
        {
            var now = new List<Page>();
            for (var p = app.NavigationProxy.ModalStack.LastOrDefault() ?? app.MainPage; p != null; p = (p as IPageContainer<Page>)?.CurrentPage)
            {
                now.Add(p);
                Hook(p);
            }
            foreach (var p in Enumerable.Reverse(shown))
                if (!now.Contains(p)) p.SendDisappearing();
            shown = now;
            foreach (var p in now) { p.IsPlatformEnabled = true; p.SendAppearing(); }
        }

        static void Hook(Page page)
        {
            if (!hooked.Add(page)) return;
            if (page is NavigationPage nav)
            {
                nav.Pushed += (s, e) => Refresh();
                nav.Popped += (s, e) => Refresh();
                nav.PoppedToRoot += (s, e) => Refresh();
            }
            if (page is MultiPage<Page> multi) multi.CurrentPageChanged += (s, e) => Refresh();
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element { }

    public abstract class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup where TElement : VisualElement
    {
        protected VisualElementRenderer(global::Android.Content.Context context) { }
        public TElement Element { get; }
        protected bool AutoPackage { get; set; } = true;
        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(global::Android.Content.Context context) : base(context) { }
        public TNativeView Control { get; }
    }

    public class ViewRenderer : ViewRenderer<View, global::Android.Views.View>
    {
        public ViewRenderer() : base(null) { }
    }

    public class FormsEditText : global::Android.Widget.EditText { }

    public class EntryRenderer : ViewRenderer<Entry, FormsEditText>
    {
        public EntryRenderer(global::Android.Content.Context context) : base(context) { }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self) =>
            new global::Android.Graphics.Color((int)(255 * self.R), (int)(255 * self.G), (int)(255 * self.B), (int)(255 * self.A));
    }
}
