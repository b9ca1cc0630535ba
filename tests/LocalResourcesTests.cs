/*
 * Checks how the app keeps menu, rating and reason data in the preferences when useLocalResources
 * is set. Start opens a mode-0 kiosk with one check-in and counts OpcionMenuConsumo calls in the
 * server's log. OpenMenu opens the menu popup from the first row's button, reads its options and
 * closes it. The tests tell a cache hit from a refetch by the call count, the menusData preference
 * and its timetoliveRsc stamp. The last test calls IOpenAppService directly to check each
 * resource's key and expiry.
 */
using System.Collections;
using System.Globalization;
using SistemaComedor.Class;
using SistemaComedor.Class.Interfaces;
using SistemaComedor.Pages;
using Xamarin.Forms;
using Xunit;

namespace SistemaComedor.Tests
{
    /// <summary>
    /// With "useLocalResources" the menu options the web service gave are kept in the preferences
    /// and reused, for the same Tipo, for 23 hours.
    /// </summary>
    public class LocalResourcesTests
    {
        /// <summary>
        /// Format the tests expect for the timetoliveRsc stamps, written and parsed with the
        /// invariant culture.
        /// </summary>
        const string Stamp = @"yyyy-MM-dd HH\:mm\:ss\.fff";
        /// <summary>
        /// The lunch options in the order the server returns them.
        /// </summary>
        static readonly string[] Lunch = { "Seco de pollo", "Menestra con carne asada", "Ensalada vegetariana" };

        /// <summary>Starts a mode-0 kiosk with a check-in, counting the server's OpcionMenuConsumo calls.</summary>
        static Kiosk Start(out Func<int> optionCalls, params (string, string)[] prefs)
        {
            // The flag is appended after the caller's preferences, and Start writes preferences in
            // order, so the flag wins over a caller's own value.
            var kiosk = Kiosk.Start("0", prefs: prefs.Append(("useLocalResources", "true")).ToArray());
            var log = new StringWriter();
            kiosk.Server.Log = TextWriter.Synchronized(log);
            optionCalls = () => log.ToString().Split('\n').Count(line => line.Contains(" OpcionMenuConsumo "));
            kiosk.Marcar("0102030405");
            return kiosk;
        }

        /// <summary>Opens the menu popup from the first row, reads its options and cancels it.</summary>
        static string[] OpenMenu(Kiosk kiosk)
        {
            var list = kiosk.El<ListView>(kiosk.Panel, "listAsistenciaEmpl");
            // IsEnabled is awaited too, because the panel list is disabled while a popup is open.
            // A second OpenMenu therefore waits for the first popup to release it.
            Assert.True(kiosk.WaitFor(() => list.IsEnabled && list.ItemsSource is IList rows && rows.Count > 0), "no row to open");
            var row = kiosk.Row(list, 0);
            // Clicking the row's single button opens the menu, as in the list.
            kiosk.Ui(() => Kiosk.Descendants<Button>(row).Single().SendClicked());
            var menu = kiosk.WaitPopup<ListaMenu>();
            var options = kiosk.Ui(() => ((IEnumerable<ItemConsumo>)Kiosk.Field<ListView>(menu, "listViewCompuesta").ItemsSource).Select(o => o.Opcion).ToArray());
            kiosk.Tap(kiosk.El<Label>(menu, "btnCerrar"));
            Assert.True(kiosk.WaitFor(() => kiosk.TopPopup == null), "the menu popup does not close");
            return options;
        }

        [Fact]
        public void TheSecondMenuPopupReusesTheOptionsTheFirstGotFromTheServer()
        {
            using var kiosk = Start(out var optionCalls);
            Assert.Equal(Lunch, OpenMenu(kiosk));
            Assert.Equal(1, optionCalls());
            // The server's options are now stored as JSON under menusData.
            Assert.Contains("Seco de pollo", kiosk.Pref("menusData"));

            Assert.Equal(Lunch, OpenMenu(kiosk));
            // The call count stays at 1, so the second popup was served from the preferences.
            Assert.Equal(1, optionCalls());
        }

        /// <summary>
        /// A cached menu of another Tipo, or one whose stamp is 23 hours old, is not shown: the
        /// server is asked and its menu cached. Overwriting kept data keeps its stamp; a dropped
        /// cache starts a new one.
        /// </summary>
        [Theory]
        [InlineData("Menú Almuerzo", 22.9, true)]
        [InlineData("Menú Desayuno", 1, false)]
        [InlineData("Menú Almuerzo", 23.1, false)]
        public void ACachedMenuIsReusedOnlyForTheRowsTipoAndWithin23Hours(string tipo, double ageHours, bool reused)
        {
            // The stamp is backdated by ageHours. 22.9 hours is inside the 23-hour limit; 23.1
            // hours is past it.
            var stamp = DateTime.Now.AddHours(-ageHours).ToString(Stamp, CultureInfo.InvariantCulture);
            // One cached option in the JSON shape the app stores (id, Tipo, Opcion, Selected).
            var cached = "[{\"id\":\"4\",\"Tipo\":\"" + tipo + "\",\"Opcion\":\"Plato guardado\",\"Selected\":false}]";
            using var kiosk = Start(out var optionCalls, ("menusData", cached), ("timetoliveRscmenus", stamp));

            // Traced through the three cases. Almuerzo at 22.9 h is reused: no call, menusData
            // unchanged, stamp kept. Desayuno at 1 h has the wrong Tipo, so the server is asked
            // and menusData is overwritten, but the stamp is only 1 h old and stays. Almuerzo at
            // 23.1 h is dropped, so a new stamp within the last minute appears.
            Assert.Equal(reused ? new[] { "Plato guardado" } : Lunch, OpenMenu(kiosk));
            Assert.Equal(reused ? 0 : 1, optionCalls());
            Assert.Equal(reused, kiosk.Pref("menusData") == cached);
            var renewed = DateTime.ParseExact(kiosk.Pref("timetoliveRscmenus"), Stamp, CultureInfo.InvariantCulture) > DateTime.Now.AddMinutes(-1);
            Assert.Equal(ageHours >= 23, renewed);
        }

        [Theory]
        [InlineData("menus", "menusData")]
        [InlineData("calificacion", "calificData")]
        [InlineData("motivo", "motivoData")]
        public void EachResourceIsKeptUnderItsOwnKeyAndOnlyItIsDroppedAfter23Hours(string rsc, string key)
        {
            // The service is called directly, so useLocalResources need not be set here.
            using var kiosk = Kiosk.Start("0");
            var keys = new[] { "menusData", "calificData", "motivoData" };
            // "otro" is put under all three keys so that a write to the wrong key would show.
            foreach (var k in keys)
                kiosk.Pref(k, "otro");
            var service = DependencyService.Get<IOpenAppService>();

            // rsc selects the key; for example, "menus" must write menusData and leave calificData
            // and motivoData as "otro".
            kiosk.Ui(() => service.SaveLocalResources(rsc, "[1]"));
            Assert.Equal(keys.Select(k => k == key ? "[1]" : "otro"), keys.Select(kiosk.Pref));
            Assert.Equal("[1]", kiosk.Ui(() => service.GetLocalResources(rsc)));

            // The expiry stamp's key is "timetoliveRsc" followed by rsc.
            kiosk.Pref("timetoliveRsc" + rsc, DateTime.Now.AddHours(-23.1).ToString(Stamp, CultureInfo.InvariantCulture));
            // A read past 23 hours gives "" and blanks that resource's key, while the other two
            // keep "otro".
            Assert.Equal("", kiosk.Ui(() => service.GetLocalResources(rsc)));
            Assert.Equal(keys.Select(k => k == key ? "" : "otro"), keys.Select(kiosk.Pref));
        }
    }
}
