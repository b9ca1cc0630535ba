/*
 * Drives the kiosk's settings screens end to end through the Kiosk harness. Each test starts a
 * fresh kiosk and opens the settings tabs as an admin does: gear label, password popup, confirm.
 * It then picks a tab and works its named controls by tapping, setting text, and answering alerts
 * and action sheets. Assertions check both what the UI shows and what lands in preferences, mainly
 * configApp, which holds the reader ids, log flag, server URL and company separated by '|'.
 * Controls are read and written inside kiosk.Ui calls, and WaitFor polls a condition until it
 * holds or its timeout passes.
 */
using Rg.Plugins.Popup.Services;
using SistemaComedor.Class;
using SistemaComedor.Pages;
using SistemaComedor.Pages.Dialogs;
using Switch;
using Xamarin.Forms;
using Xunit;

namespace SistemaComedor.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Action sheet text shown before a successful save restarts the app; shared by every test
        /// that saves connection settings.
        /// </summary>
        const string Restart = "Para guardar su configuración, la aplicación se reiniciará";

        [Fact]
        public void ConnectionTabAddsAndRemovesReadersThenSavesAndRestarts()
        {
            // A fresh kiosk starts with configApp "1,2|False|<server url>|EMPRESA1", which the
            // expected values below build on.
            using var kiosk = Kiosk.Start();
            var page = Tab<ConfiguracionPage>(kiosk, OpenSettings(kiosk), 0);
            Assert.Equal(new[] { "1", "2" }, Chips(kiosk, page));

            AddReader(kiosk, page, "7");
            Assert.Equal(new[] { "1", "2", "7" }, Chips(kiosk, page));
            // A successful add clears the id entry.
            Assert.Equal("", kiosk.Ui(() => Kiosk.Field<Entry>(page, "txtNumDispo").Text));

            kiosk.Ui(() => CloseButton(page, "1").SendClicked());
            Assert.Equal("Seguro desea remover el id: 1 ?", kiosk.AnswerAlert(true));
            // The chip goes only after the removal alert is accepted, so the list is polled rather
            // than read once.
            Assert.True(kiosk.WaitFor(() => Chips(page).SequenceEqual(new[] { "2", "7" })));

            kiosk.Tap(kiosk.El<TapGestureRecognizer>(page, "clicGuardar"));
            Assert.Equal(Restart, kiosk.AnswerActionSheet("Ok"));
            Assert.True(kiosk.WaitFor(() => kiosk.KilledWithRestart == true), "the app did not restart");
            // Removing 1 from "1,2" and adding 7 gives "2,7"; the log flag, server URL and company
            // are unchanged.
            Assert.Equal("2,7|False|" + kiosk.Server.Url + "|EMPRESA1", kiosk.Pref("configApp"));
        }

        [Fact]
        public void ApplicationTabSavesIntervalTimeoutAndLocalResourcesWhichKioskAndPopupsUse()
        {
            using var kiosk = Kiosk.Start();
            var tabs = OpenSettings(kiosk);
            var page = Tab<ConfigFuncionalPage>(kiosk, tabs, 1);
            kiosk.Ui(() =>
            {
                // The sliders are set directly and checked right after the toggle, with no save,
                // so these values are stored as soon as they change.
                Kiosk.Field<Slider>(page, "sliderIntervalo").Value = 3;
                Kiosk.Field<Slider>(page, "sliderTime").Value = 12;
            });
            Toggle(kiosk, kiosk.El<CustomSwitch>(page, "switchRscBtn"));
            Assert.Equal(("3", "12", "true"), (kiosk.Pref("tiempoRequest"), kiosk.Pref("tiempoOption"), kiosk.Pref("useLocalResources")));

            kiosk.Tap(kiosk.El<TapGestureRecognizer>(tabs, "returnBtn"));
            Assert.True(kiosk.WaitFor(() => kiosk.CurrentPage is PanelConsumoPage));
            // Output is the captured app log; after returning, the panel logs "Datos: <interval> |
            // <flag>", so 3 and True show it took the new values.
            Assert.True(kiosk.WaitFor(() => kiosk.Output.Contains("Datos: 3 | True")), "the kiosk did not take the new interval");

            // Marcar makes an attendance mark for that id. The row is then looked up by
            // identificacion instead of assuming its position.
            kiosk.Marcar("0102030405");
            var list = kiosk.El<ListView>(kiosk.Panel, "listAsistenciaEmpl");
            int row = -1;
            // row is assigned inside the condition, so the index from the successful poll is kept;
            // a null ItemsSource counts as not found (-1).
            Assert.True(kiosk.WaitFor(() => (row = (list.ItemsSource as IEnumerable<ConsumoObjectClass>)?.ToList().FindIndex(c => c.identificacion == "0102030405") ?? -1) >= 0));
            var cell = kiosk.Row(list, row);
            // The first button in the row opens the menu popup.
            var choose = kiosk.Ui(() => Kiosk.Descendants<Button>(cell).First());
            kiosk.Ui(() => choose.SendClicked());
            var menu = kiosk.WaitPopup<ListaMenu>();
            // The 12 set on the timeout slider appears here in seconds. The log line shows the
            // menus were taken from local resources.
            Assert.Equal("Tiempo de espera: 12 seg.", kiosk.Ui(() => Kiosk.Field<Label>(menu, "time").Text));
            Assert.Contains("Recursos locales menús vacios consulta ws", kiosk.Output);
        }

        [Fact]
        public void DatabaseTabStoresTheConnectionEncryptedAndShowsItAgain()
        {
            using var kiosk = Kiosk.Start();
            var page = Tab<SettingsPage>(kiosk, OpenSettings(kiosk), 2);
            // A port after a comma, and a comma in the password, come back as typed.
            FillDatabase(kiosk, page, "10.0.0.5,1433", "sa", "Secreta,99", "Comedor");
            kiosk.Tap(kiosk.El<Frame>(page, "guardarBtn"));

            // The stored value is non-empty but contains neither the password nor the host, so the
            // connection is not kept as plain text.
            Assert.True(kiosk.Toasted("Cadena de conexión guardada exitosamente!"));
            var stored = kiosk.Pref("sqlconnection");
            Assert.NotEqual("", stored);
            Assert.DoesNotContain("Secreta", stored);
            Assert.DoesNotContain("10.0.0.5", stored);
            // A new page fills its fields from the stored preference, so all four values, commas
            // included, must survive the round trip.
            var again = kiosk.Ui(() => new SettingsPage());
            Assert.Equal(new[] { "10.0.0.5,1433", "sa", "Secreta,99", "Comedor" }, DatabaseFields(kiosk, again));
        }

        [Fact]
        public void DatabaseTabRefusesABlankField()
        {
            using var kiosk = Kiosk.Start();
            var page = kiosk.Ui(() => new SettingsPage());
            // A password of only spaces counts as blank.
            FillDatabase(kiosk, page, "10.0.0.5", "sa", "  ", "Comedor");
            kiosk.Tap(kiosk.El<Frame>(page, "guardarBtn"));

            Assert.True(kiosk.Toasted("Todos los campos son obligatorios"));
            // Nothing was written to sqlconnection.
            Assert.Equal("", kiosk.Pref("sqlconnection"));
            Assert.DoesNotContain("guardada exitosamente", kiosk.Output);
        }

        [Fact]
        public void ReaderIdsThatAreEmptyHoldACommaOrExceedFourAreRefused()
        {
            using var kiosk = Kiosk.Start();
            var page = Tab<ConfiguracionPage>(kiosk, OpenSettings(kiosk), 0);

            AddReader(kiosk, page, "  ");
            Assert.Equal("Complete el campo Ids Biométrico", kiosk.AnswerAlert(true));
            // Ids are joined by commas in configApp, so an id holding a comma is refused, and the
            // text stays in the entry.
            AddReader(kiosk, page, "3,4");
            Assert.Equal("No incluir comas en el id del biométrico", kiosk.AnswerAlert(true));
            Assert.Equal("3,4", kiosk.Ui(() => Kiosk.Field<Entry>(page, "txtNumDispo").Text));

            // With 1 and 2 already present, 3 and 4 bring the count to four, so 5 is refused and
            // the list stays at four.
            AddReader(kiosk, page, "3");
            AddReader(kiosk, page, "4");
            AddReader(kiosk, page, "5");
            Assert.Equal("Solo se pueden añadir hasta 4 biométricos", kiosk.AnswerAlert(true));
            Assert.Equal(new[] { "1", "2", "3", "4" }, Chips(kiosk, page));
        }

        /// <summary>
        /// The log flag is written into configApp as soon as the switch moves, either way; the
        /// page opens showing the stored flag, and a save keeps it (the "True" branch of the save
        /// handler).
        /// </summary>
        [Fact]
        public void LogSwitchIsStoredAtOnceShownAndKeptBySave()
        {
            using var kiosk = Kiosk.Start();
            var url = kiosk.Server.Url;
            // Seeds the log flag as on before opening settings, so the switch and labels must
            // reflect the stored value.
            kiosk.Pref("configApp", "1,2|True|" + url + "|EMPRESA1");
            var page = Tab<ConfiguracionPage>(kiosk, OpenSettings(kiosk), 0);
            Assert.True(kiosk.Ui(() => Kiosk.Field<CustomSwitch>(page, "switchLogBtn").IsToggled));
            // The pair is (Si visible, No visible); exactly one is shown and it follows the
            // switch.
            Assert.Equal((true, false), LogLabels(kiosk, page));

            Toggle(kiosk, kiosk.El<CustomSwitch>(page, "switchLogBtn"));
            // Each toggle rewrites the log field of configApp at once, with no save.
            Assert.Equal("1,2|False|" + url + "|EMPRESA1", kiosk.Pref("configApp"));
            Assert.Equal((false, true), LogLabels(kiosk, page));
            Toggle(kiosk, kiosk.El<CustomSwitch>(page, "switchLogBtn"));
            Assert.Equal("1,2|True|" + url + "|EMPRESA1", kiosk.Pref("configApp"));
            Assert.Equal((true, false), LogLabels(kiosk, page));

            kiosk.Tap(kiosk.El<TapGestureRecognizer>(page, "clicGuardar"));
            Assert.Equal(Restart, kiosk.AnswerActionSheet("Ok"));
            Assert.True(kiosk.WaitFor(() => kiosk.KilledWithRestart == true));
            Assert.Equal("1,2|True|" + url + "|EMPRESA1", kiosk.Pref("configApp"));
        }

        [Fact]
        public void ModePopupStoresTheModeAtOnceAndWarnsOnlyWhenItChanged()
        {
            using var kiosk = Kiosk.Start();
            var page = Tab<ConfiguracionPage>(kiosk, OpenSettings(kiosk), 0);

            var modes = OpenModes(kiosk, page);
            // Picking row 2 and confirming stores "2" in modeDevice before any save.
            kiosk.TapRow(kiosk.El<ListView>(modes, "listViewModos"), 2);
            kiosk.Tap(kiosk.El<TapGestureRecognizer>(modes, "clicConfirmar"));
            Assert.Equal("Para validar el cambio, debe 'Guardar Configuración'", kiosk.AnswerAlert(true));
            Assert.Equal("2", kiosk.Pref("modeDevice"));
            // The mode change counts as unsaved, so leaving would ask to save.
            Assert.True(kiosk.Ui(() => page.existChanges()));

            modes = OpenModes(kiosk, page);
            kiosk.TapRow(kiosk.El<ListView>(modes, "listViewModos"), 2);
            kiosk.Tap(kiosk.El<TapGestureRecognizer>(modes, "clicConfirmar"));
            // Picking the mode already stored closes the popup; the one-second wait confirms no
            // alert follows.
            Assert.True(kiosk.WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 0));
            Assert.False(kiosk.WaitFor(() => !Forms.PendingAlerts.IsEmpty, 1), "the same mode again should not warn");
            Assert.Equal("2", kiosk.Pref("modeDevice"));
        }

        /// <summary>
        /// Cases cover a blank company, a URL with no scheme, a non-http scheme, and a trailing
        /// slash with the log flag off and on; "{url}" becomes the test server URL.
        /// </summary>
        [Theory]
        [InlineData("{url}", " ", false, "LLenar todos los campos")]
        [InlineData("www.servidor.com", "EMPRESA1", false, "URL de servidor invalida")]
        [InlineData("ftp://127.0.0.1", "EMPRESA1", true, "URL de servidor invalida")]
        [InlineData("{url}/", "EMPRESA1", false, "URL no debe terminar con un '/'")]
        [InlineData("{url}/", "EMPRESA1", true, "URL no debe terminar con un '/'")]
        public void SaveRefusesMissingFieldsAndBadServerUrls(string server, string empresa, bool log, string alert)
        {
            using var kiosk = Kiosk.Start();
            var page = Tab<ConfiguracionPage>(kiosk, OpenSettings(kiosk), 0);
            if (log)
                Toggle(kiosk, kiosk.El<CustomSwitch>(page, "switchLogBtn"));
            // Read after the toggle because the switch writes configApp by itself, so only the
            // refused save must leave it unchanged.
            var before = kiosk.Pref("configApp");
            kiosk.Ui(() =>
            {
                Kiosk.Field<Entry>(page, "txtServer").Text = server.Replace("{url}", kiosk.Server.Url);
                Kiosk.Field<Entry>(page, "txtEmpresa").Text = empresa;
            });

            kiosk.Tap(kiosk.El<TapGestureRecognizer>(page, "clicGuardar"));
            Assert.Equal(alert, kiosk.AnswerAlert(true));
            Assert.Equal(before, kiosk.Pref("configApp"));
            Assert.True(Forms.PendingActionSheets.IsEmpty);
            // Null rather than false means the app was never killed at all.
            Assert.Null(kiosk.KilledWithRestart);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void LeavingSettingsAsksOnlyAfterConnectionChanges(bool save)
        {
            using var kiosk = Kiosk.Start();
            var tabs = OpenSettings(kiosk);
            var page = Tab<ConfiguracionPage>(kiosk, tabs, 0);
            // Changing only the company is enough for leaving to prompt.
            kiosk.Ui(() => Kiosk.Field<Entry>(page, "txtEmpresa").Text = "EMPRESA2");

            kiosk.Tap(kiosk.El<TapGestureRecognizer>(tabs, "returnBtn"));
            // AnswerAlert picks yes or no according to save and returns the alert's text.
            Assert.Equal("Realizó cambios en la configuración. ¿Desea guardarlos?", kiosk.AnswerAlert(save));
            if (save)
            {
                Assert.Equal(Restart, kiosk.AnswerActionSheet("Ok"));
                Assert.True(kiosk.WaitFor(() => kiosk.KilledWithRestart == true));
                Assert.Equal("1,2|False|" + kiosk.Server.Url + "|EMPRESA2", kiosk.Pref("configApp"));
            }
            else
            {
                Assert.True(kiosk.WaitFor(() => kiosk.CurrentPage is PanelConsumoPage), "settings did not close");
                Assert.True(Forms.PendingAlerts.IsEmpty);
                Assert.Equal("1,2|False|" + kiosk.Server.Url + "|EMPRESA1", kiosk.Pref("configApp"));
            }
        }

        /// <summary>
        /// Gear, password, and the settings tabs, as the admin opens them.
        /// </summary>
        static ConfiguracionTabs OpenSettings(Kiosk kiosk)
        {
            // The gear is the label named config on the panel.
            kiosk.Tap(kiosk.El<Label>(kiosk.Panel, "config"));
            var dialog = kiosk.WaitPopup<DialogConfigPage>();
            kiosk.Ui(() => Kiosk.Field<Entry>(dialog, "entryPass").Text = "CONFIG_PASSWORD_PLACEHOLDER");
            kiosk.Tap(kiosk.El<TapGestureRecognizer>(dialog, "clicConfirmar"));
            // Both conditions are needed: the tabs page must be current and the password popup
            // must have closed.
            Assert.True(kiosk.WaitFor(() => kiosk.CurrentPage is ConfiguracionTabs && PopupNavigation.Instance.PopupStack.Count == 0), "settings did not open");
            return (ConfiguracionTabs)kiosk.CurrentPage;
        }

        /// <summary>
        /// Selects the tab (as tapping its header does) and gives its page.
        /// </summary>
        static T Tab<T>(Kiosk kiosk, ConfiguracionTabs tabs, int index) where T : Page => kiosk.Ui(() =>
        {
            // Each tab is a NavigationPage whose root is the tab's page; tabs 0, 1 and 2 hold
            // ConfiguracionPage, ConfigFuncionalPage and SettingsPage, and a wrong T makes the
            // cast throw.
            tabs.CurrentPage = tabs.Children[index];
            return (T)((NavigationPage)tabs.Children[index]).RootPage;
        });

        /// <summary>
        /// Tapping the switch, as a user would, runs its toggled handling, which the preference
        /// checks depend on.
        /// </summary>
        static void Toggle(Kiosk kiosk, CustomSwitch sw) => kiosk.Tap(sw);

        static void AddReader(Kiosk kiosk, ConfiguracionPage page, string id)
        {
            kiosk.Ui(() => Kiosk.Field<Entry>(page, "txtNumDispo").Text = id);
            kiosk.Tap(kiosk.El<TapGestureRecognizer>(page, "clicAddNumDisp"));
        }

        static DialogModesPage OpenModes(Kiosk kiosk, ConfiguracionPage page)
        {
            kiosk.Tap(kiosk.El<TapGestureRecognizer>(page, "clicSaveModeDispositivo"));
            return kiosk.WaitPopup<DialogModesPage>();
        }

        static IEnumerable<ImageButton> CloseButtons(ConfiguracionPage page) =>
            Kiosk.Descendants<ImageButton>(Kiosk.Field<StackLayout>(page, "stklaChips")).Distinct();

        static string ChipText(ImageButton close) => ((StackLayout)close.Parent).Children.OfType<Label>().First().Text;

        static ImageButton CloseButton(ConfiguracionPage page, string id) => CloseButtons(page).First(b => ChipText(b) == id);

        static string[] Chips(ConfiguracionPage page) => CloseButtons(page).Select(ChipText).ToArray();

        static string[] Chips(Kiosk kiosk, ConfiguracionPage page) => kiosk.Ui(() => Chips(page));

        static (bool Si, bool No) LogLabels(Kiosk kiosk, ConfiguracionPage page) => kiosk.Ui(() =>
            (Kiosk.Field<Label>(page, "switchTextSi").IsVisible, Kiosk.Field<Label>(page, "switchTextNo").IsVisible));

        /// <summary>
        /// Same order as the values given to FillDatabase and returned by DatabaseFields.
        /// </summary>
        static readonly string[] DatabaseEntries = { "txtdirecc", "txtuser", "txtpass", "txtbbdd" };

        static void FillDatabase(Kiosk kiosk, SettingsPage page, params string[] values) => kiosk.Ui(() =>
        {
            // Exactly four values are expected; fewer would throw.
            for (int i = 0; i < 4; i++)
                Kiosk.Field<Entry>(page, DatabaseEntries[i]).Text = values[i];
        });

        static string[] DatabaseFields(Kiosk kiosk, SettingsPage page) =>
            kiosk.Ui(() => DatabaseEntries.Select(n => Kiosk.Field<Entry>(page, n).Text).ToArray());
    }
}
