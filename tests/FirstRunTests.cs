/*
 * Drives a first start of the kiosk through the Kiosk helper. With no saved mode, the kiosk must
 * ask for one in a popup, save it and show it. Without a configuration, it must open the settings
 * tabs. With a configuration that lacks a part, it must show an error popup. Each test starts its
 * own kiosk, taps controls read by reflection from private fields, and then waits for preferences,
 * popups and labels to change, because the app reacts asynchronously.
 */
using Rg.Plugins.Popup.Services;
using SistemaComedor.Class;
using SistemaComedor.Pages;
using SistemaComedor.Pages.Dialogs;
using Xamarin.Forms;
using Xunit;

namespace SistemaComedor.Tests
{
    public class FirstRunTests
    {
        [Fact]
        public void FirstRunWithoutModeAsksForItThenSavesAndShowsTheChosenMode()
        {
            // mode null leaves modeDevice unwritten, while Start still writes configApp and
            // firstConfig, so the mode chooser is what the panel must open.
            using var kiosk = Kiosk.Start(mode: null);
            var modes = kiosk.WaitPopup<DialogModesPage>();

            // Row 1 is expected to stand for mode "1". That mode is labelled "Entrega de consumo"
            // and shows the catering list.
            kiosk.TapRow(kiosk.El<ListView>(modes, "listViewModos"), 1);
            kiosk.Tap(Kiosk.Field<TapGestureRecognizer>(modes, "clicAceptar"));

            // WaitFor retries the condition until it holds or ten seconds pass, so the confirm
            // handler's asynchronous close has time to finish.
            Assert.True(kiosk.WaitFor(() => !PopupNavigation.Instance.PopupStack.Contains(modes)), "the modes popup stayed");
            Assert.True(kiosk.WaitFor(() => kiosk.Pref("modeDevice") == "1"), "the mode was not saved");
            var text = kiosk.El<Label>(kiosk.Panel, "mododispositivoTextImg");
            Assert.True(kiosk.WaitFor(() => text.Text == "Entrega de consumo"), "shown mode: " + kiosk.Ui(() => text.Text));
            var catering = kiosk.El<ListView>(kiosk.Panel, "listConsumoCatering");
            var menu = kiosk.El<ListView>(kiosk.Panel, "listAsistenciaEmpl");
            // Mode 1 must show the catering list and hide the mode-0 list. IsVisible is read
            // inside Ui, on the looper.
            Assert.True(kiosk.Ui(() => catering.IsVisible && !menu.IsVisible));
        }

        /// <summary>
        /// Confirming before choosing must neither close the popup nor save a mode; of several
        /// rows tapped, the last one is the mode, and it alone is highlighted.
        /// </summary>
        [Fact]
        public void ModesPopupRefusesAnEmptyChoiceAndKeepsTheLastTappedRow()
        {
            using var kiosk = Kiosk.Start(mode: null);
            var modes = kiosk.WaitPopup<DialogModesPage>();
            var confirm = Kiosk.Field<TapGestureRecognizer>(modes, "clicAceptar");

            // Pref(key) falls back to "" for a missing key, so the empty string here means no mode
            // was ever written.
            kiosk.Tap(confirm);
            Assert.True(kiosk.Toasted("Escoja un modo de configuración."));
            Assert.Same(modes, kiosk.TopPopup);
            Assert.Equal("", kiosk.Pref("modeDevice"));

            var list = kiosk.El<ListView>(modes, "listViewModos");
            kiosk.TapRow(list, 0);
            // Tapping row 0 and then row 2 must move the highlight, not add to it.
            kiosk.TapRow(list, 2);
            // Only the third item's Selected flag may be set, which makes mode "2" the choice.
            Assert.Equal(new[] { false, false, true }, kiosk.Ui(() => ((IEnumerable<ModesClass>)list.ItemsSource).Select(m => m.Selected).ToArray()));
            kiosk.Tap(confirm);

            Assert.True(kiosk.WaitFor(() => kiosk.Pref("modeDevice") == "2"), "saved mode: " + kiosk.Pref("modeDevice"));
            var text = kiosk.El<Label>(kiosk.Panel, "mododispositivoTextImg");
            Assert.True(kiosk.WaitFor(() => text.Text == "Calificación de consumo"));
            // No popup may remain after the confirmation, not even the error dialog.
            Assert.Empty(PopupNavigation.Instance.PopupStack);
        }

        [Fact]
        public void FirstRunWithoutConfigurationOpensTheSettingsTabsWithAToast()
        {
            // configured false writes neither configApp nor firstConfig. modeDevice "0" is
            // supplied so the test reaches the configuration check instead of the mode chooser.
            using var kiosk = Kiosk.Start(configured: false, prefs: ("modeDevice", "0"));

            Assert.True(kiosk.WaitFor(() => kiosk.CurrentPage is ConfiguracionTabs), "top page: " + kiosk.CurrentPage?.GetType().Name);
            Assert.True(kiosk.Toasted("Realice la configuración del dispositivo."));
            // The app writes configApp itself, with the four pipe-separated fields Start uses
            // (readers, a flag, server URL, company). Here the first field is "0", the flag is
            // False and the last two are empty.
            Assert.Equal("0|False||", kiosk.Pref("configApp"));
            Assert.Equal("true", kiosk.Pref("firstConfig"));
            // WaitFor returning false after one second shows that the error popup stays away while
            // the settings tabs are open.
            Assert.False(kiosk.WaitFor(() => kiosk.TopPopup is DialogMensajesPage, 1), "the missing-configuration error shows over the settings");
        }

        /// <summary>
        /// Leaving the settings tabs without configuring must warn, since the kiosk cannot poll.
        /// </summary>
        [Fact]
        public void LeavingTheFirstRunSettingsUnconfiguredShowsTheMissingConfigurationError()
        {
            using var kiosk = Kiosk.Start(configured: false, prefs: ("modeDevice", "0"));
            Assert.True(kiosk.WaitFor(() => kiosk.CurrentPage is ConfiguracionTabs));
            var tabs = (ConfiguracionTabs)kiosk.CurrentPage;

            // returnBtn leaves the tabs while configApp still has no server or company.
            kiosk.Tap(Kiosk.Field<TapGestureRecognizer>(tabs, "returnBtn"));

            Assert.True(kiosk.WaitFor(() => kiosk.CurrentPage is PanelConsumoPage), "the tabs stayed");
            var error = kiosk.WaitPopup<DialogMensajesPage>();
            Assert.Equal("Aplicativo sin configuración.", kiosk.Ui(() => Kiosk.Field<Label>(error, "msgTxt").Text));
        }

        /// <summary>
        /// Once the first configuration was done, a configuration missing its readers, server
        /// or company (one check) must show the error popup (not the settings again) and start
        /// no polling.
        /// </summary>
        [Fact]
        public void IncompleteConfigurationAfterTheFirstOneShowsTheErrorPopup()
        {
            // Only the company field is empty; firstConfig is already "true" from Start, so this
            // run is past the first configuration.
            using var kiosk = Kiosk.Start(prefs: ("configApp", "1,2|False|http://127.0.0.1:5080|"));

            var error = kiosk.WaitPopup<DialogMensajesPage>();
            Assert.Equal("Aplicativo sin configuración.", kiosk.Ui(() => Kiosk.Field<Label>(error, "msgTxt").Text));
            Assert.IsType<PanelConsumoPage>(kiosk.CurrentPage);
            // Both timers being null shows that polling never started.
            Assert.Null(Kiosk.Field<object>(kiosk.Panel, "timerMarcaciones"));
            Assert.Null(Kiosk.Field<object>(kiosk.Panel, "timerLista"));
        }
    }
}
