/*
 * Drives the kiosk's two password-guarded admin entry points, the "config" label and the first
 * child of "navBarView", through the DialogConfigPage popup. Answer taps an opener, waits for the
 * popup, types the password and taps confirm, then gives the dialog back so each test can check
 * what follows: the settings tabs, the app ending, or a toast with the popup kept. Each test
 * disposes its own Kiosk through using.
 */
using Rg.Plugins.Popup.Services;
using SistemaComedor.Pages;
using SistemaComedor.Pages.Dialogs;
using Xamarin.Forms;
using Xunit;

namespace SistemaComedor.Tests
{
    public class AdminTests
    {
        const string Password = "CONFIG_PASSWORD_PLACEHOLDER";

        static View Gear(Kiosk kiosk) => kiosk.El<Label>(kiosk.Panel, "config");

        static View ExitIcon(Kiosk kiosk)
        {
            var bar = kiosk.El<Grid>(kiosk.Panel, "navBarView");
            // The exit icon is whichever view sits first in the bar, so a reordered bar makes this
            // open another view. It is read through kiosk.Ui like the other UI reads here.
            return kiosk.Ui(() => bar.Children[0]);
        }

        static DialogConfigPage Answer(Kiosk kiosk, View opener, string password)
        {
            kiosk.Tap(opener);
            var dialog = kiosk.WaitPopup<DialogConfigPage>();
            // The password is set before confirm is tapped, so the confirm handler reads it.
            kiosk.Ui(() => Kiosk.Field<Entry>(dialog, "entryPass").Text = password);
            kiosk.Tap(Kiosk.Field<TapGestureRecognizer>(dialog, "clicConfirmar"));
            return dialog;
        }

        [Fact]
        public void GearWithTheRightPasswordOpensTheSettingsTabs()
        {
            using var kiosk = Kiosk.Start();
            var dialog = Answer(kiosk, Gear(kiosk), Password);

            Assert.True(kiosk.WaitFor(() => kiosk.CurrentPage is ConfiguracionTabs), "top page: " + kiosk.CurrentPage?.GetType().Name);
            // After a right password the dialog must also have left the popup stack.
            Assert.DoesNotContain(dialog, PopupNavigation.Instance.PopupStack);

            // Back from the tabs of a configured kiosk: no missing-configuration error.
            kiosk.Tap(Kiosk.Field<TapGestureRecognizer>(kiosk.CurrentPage, "returnBtn"));
            Assert.True(kiosk.WaitFor(() => kiosk.CurrentPage is PanelConsumoPage));
            // Waits up to 1.5 for any popup; none may appear in that window.
            Assert.False(kiosk.WaitFor(() => kiosk.TopPopup != null, 1.5), "popup: " + kiosk.TopPopup?.GetType().Name);
        }

        [Fact]
        public void ExitIconWithTheRightPasswordEndsTheAppWithoutRestart()
        {
            using var kiosk = Kiosk.Start();
            Answer(kiosk, ExitIcon(kiosk), Password);

            Assert.True(kiosk.WaitFor(() => kiosk.KilledWithRestart != null), "the app did not end");
            // KilledWithRestart stays null until the app ends. False means it ended without asking
            // to restart.
            Assert.False(kiosk.KilledWithRestart);
        }

        /// <summary>
        /// Behind both the gear and the exit icon, a wrong password only toasts and keeps the
        /// popup (cleared); cancelling or closing it does nothing else.
        /// </summary>
        [Theory]
        [InlineData(true, "clicCancelDialog")]
        [InlineData(false, "closeDialog")]
        public void WrongPasswordOrCancelNeitherOpensSettingsNorEndsTheApp(bool gear, string cancel)
        {
            using var kiosk = Kiosk.Start();
            var dialog = Answer(kiosk, gear ? Gear(kiosk) : ExitIcon(kiosk), "1234");

            Assert.True(kiosk.Toasted("Contraseña Incorrecta"));
            Assert.Same(dialog, kiosk.TopPopup);
            // A wrong password also empties the entry.
            Assert.Equal("", kiosk.Ui(() => Kiosk.Field<Entry>(dialog, "entryPass").Text));

            kiosk.Tap(Kiosk.Field<TapGestureRecognizer>(dialog, cancel));
            Assert.True(kiosk.WaitFor(() => kiosk.TopPopup == null), "the popup stayed");
            // For 1.5 the app must neither end nor leave PanelConsumoPage.
            Assert.False(kiosk.WaitFor(() => kiosk.KilledWithRestart != null || kiosk.CurrentPage is not PanelConsumoPage, 1.5),
                "top page: " + kiosk.CurrentPage?.GetType().Name + ", ended: " + kiosk.KilledWithRestart);
        }

        /// <summary>
        /// Unconsumed, the back button would leave the app on a device (the host does nothing with it).
        /// </summary>
        [Fact]
        public void BackButtonIsConsumedOnTheKioskPage()
        {
            using var kiosk = Kiosk.Start();

            // True means the main page handled the back press itself.
            Assert.True(kiosk.Ui(() => Application.Current.MainPage.SendBackButtonPressed()));
        }
    }
}
