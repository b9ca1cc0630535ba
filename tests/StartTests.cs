/*
 * Checks a first launch: with the splash not yet seen and no automatic launch, starting the
 * launcher must show the splash for about three seconds. After that it must bring up the kiosk
 * panel with a ticking clock, a log file and the default configApp.
 */
using Android.Runtime;
using SistemaComedor.Droid;
using SistemaComedor.Pages;
using Xamarin.Forms;
using Xunit;

namespace SistemaComedor.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstLaunchShowsTheSplashForThreeSecondsThenTheKioskWithItsClockLogAndConfig()
        {
            using var kiosk = Kiosk.Start(splashSeen: false, launch: false);
            var started = DateTime.Now;
            DeviceHost.StartLauncher();

            Assert.True(kiosk.WaitFor(() => kiosk.Panel != null, 15));
            // At least 2.9 seconds for the three-second splash; the upper bound allows a slow
            // start.
            Assert.InRange((DateTime.Now - started).TotalSeconds, 2.9, 10);
            Assert.Equal("true", kiosk.Pref("splashfirst"));

            var clock = kiosk.El<Label>(kiosk.Panel, "horaSistemaIcon");
            Assert.True(kiosk.WaitFor(() => !string.IsNullOrEmpty(clock.Text)));
            var first = kiosk.Ui(() => clock.Text);
            Assert.True(kiosk.WaitFor(() => clock.Text != first, 3), "the clock does not tick");

            Assert.Contains("Archivo de Log", File.ReadAllText(kiosk.DeviceFiles + "/d2ComedorLog.txt"));
            Assert.StartsWith("1,2|False|", kiosk.Pref("configApp"));
        }
    }
}
