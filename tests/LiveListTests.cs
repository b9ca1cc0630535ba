/*
 * Checks the live list of today's check-ins. A check-in made on the server must reach the mode's
 * list within a few seconds. The panel's title, texts, connection label and bar colour must follow
 * the server's meal period. Each check-in's photo must be fetched once, saved as a 140x170 JPEG
 * and bound in its row. Start sets tiempoRequest to "1", so the three- and four-second waits allow
 * a few polls. The helpers at the end read items, layouts, labels and the bar colour from the
 * panel's private fields.
 */
using System.Collections;
using FFImageLoading.Forms;
using SistemaComedor.Class;
using SistemaComedor.Class.Interfaces;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;

namespace SistemaComedor.Tests
{
    public class LiveListTests
    {
        /// <summary>
        /// Identification sent to Marcar. The server's data holds an employee with this
        /// identification, whose photo the last tests reuse.
        /// </summary>
        const string Ana = "0102030405";
        /// <summary>
        /// The panel's lists in the order of modes "0", "1" and "2". They are used to check that
        /// the lists of the other modes stay empty.
        /// </summary>
        static readonly string[] Lists = { "listAsistenciaEmpl", "listConsumoCatering", "listCalificacionConsum" };

        [Fact]
        public void TodaysCheckInFillsTheListWithinThePollingIntervalUnderTheMealPeriodsTitleColourAndTexts()
        {
            using var kiosk = Kiosk.Start("0");
            kiosk.Marcar(Ana);
            var list = kiosk.El<ListView>(kiosk.Panel, "listAsistenciaEmpl");
            // Three seconds cover about three polls at the one-second interval Start sets.
            Assert.True(kiosk.WaitFor(() => Items(list).Count == 1, 3), "the check-in did not reach the list within the polling interval");

            Assert.Equal(Ana, kiosk.Ui(() => Items(list)[0].identificacion));
            // Once a row exists, the list layout must be shown and the idle icon hidden.
            Assert.True(kiosk.Ui(() => list.IsVisible && Shown(kiosk, "ListaConsumo")));
            Assert.False(kiosk.Ui(() => Shown(kiosk, "InicioIcon")));
            // The title and the two dishes come from the server's data for the period that Start's
            // clock (12:30 today) falls in.
            Assert.Equal("ALMUERZO", Text(kiosk, "subtitle"));
            Assert.Equal("Seco de pollo", Text(kiosk, "lbltexto1"));
            Assert.Equal("Menestra con carne", Text(kiosk, "lbltexto2"));
            Assert.Equal("Conectado", Text(kiosk, "statusBD"));
            // The navigation bar takes the period's colour.
            Assert.Equal(Color.FromHex("#d7e3bd"), BarColour(kiosk));
        }

        /// <summary>
        /// Modes "1" and "2" (mode "0" is the first test) poll their own list method and bind only
        /// their own list; each row template shows the diner. Mode "2" lists only delivered meals,
        /// so the check-in is delivered first.
        /// </summary>
        [Theory]
        [InlineData("1", "listConsumoCatering")]
        [InlineData("2", "listCalificacionConsum")]
        public void EachModeBindsItsOwnListAndItsRowShowsTheDiner(string mode, string listName)
        {
            using var kiosk = Kiosk.Start(mode);
            // Marcar returns the check-in's sequence number, parsed from the server's reply.
            var secuencial = kiosk.Marcar(Ana);
            // A reply body of "1" counts as an accepted delivery.
            if (mode == "2")
                Assert.Equal("1", kiosk.Server.Invoke("ActualizaEstadoConsumo", new Dictionary<string, string>
                    { { "empresa", "EMPRESA1" }, { "idemp", "101" }, { "secuencial_tran", secuencial.ToString() } }).Body);

            var list = kiosk.El<ListView>(kiosk.Panel, listName);
            Assert.True(kiosk.WaitFor(() => Items(list).Count == 1 && list.IsVisible, 3), "the mode's list did not fill");
            // Each other mode's list is read on the looper and must have no items.
            foreach (var other in Lists.Where(l => l != listName))
                Assert.Empty(kiosk.Ui(() => Items(Kiosk.Field<ListView>(kiosk.Panel, other))));

            // Row builds the cell from the list's template with the item bound, so the labels'
            // texts come from the bindings.
            var row = kiosk.Row(list, 0);
            Assert.Contains("Ana Pérez", kiosk.Ui(() => Kiosk.Descendants<Label>(row).Select(l => l.Text).ToList()));
        }

        /// <summary>
        /// When the lunch period ends, the screen takes the new period's title and colour (or out of
        /// hours), lunch's check-ins leave the list and the idle icon comes back.
        /// </summary>
        [Theory]
        [InlineData(16, "MERIENDA", "#c0accf")]
        [InlineData(23, "FUERA DE HORARIO", "#e4e4e5")]
        public void WhenTheMealPeriodChangesTheScreenTakesItsTitleAndColourAndTheListEmpties(int hour, string title, string colour)
        {
            using var kiosk = Kiosk.Start("0");
            kiosk.Marcar(Ana);
            var list = kiosk.El<ListView>(kiosk.Panel, "listAsistenciaEmpl");
            Assert.True(kiosk.WaitFor(() => Items(list).Count == 1 && Shown(kiosk, "ListaConsumo"), 3));

            // Only the server's clock moves; the kiosk can learn of the new period only through
            // its next poll. With the cases above, 16:00 gives MERIENDA and 23:00 gives out of
            // hours.
            kiosk.Server.Clock = () => DateTime.Today.AddHours(hour);
            Assert.True(kiosk.WaitFor(() => Kiosk.Field<Label>(kiosk.Panel, "subtitle").Text == title, 3), "subtitle: " + Text(kiosk, "subtitle"));
            // Lunch's check-in belongs to the period that ended, so the list must empty and the
            // idle icon return.
            Assert.True(kiosk.WaitFor(() => Items(list).Count == 0 && Shown(kiosk, "InicioIcon") && !Shown(kiosk, "ListaConsumo"), 3), "the list did not empty");
            Assert.Equal(Color.FromHex(colour), BarColour(kiosk));
            // The connection label stays "Conectado", so a poll that finds a new period still
            // counts as connected.
            Assert.Equal("Conectado", Text(kiosk, "statusBD"));
        }

        [Fact]
        public void ANewCheckInsPhotoIsFetchedOnceSavedAs140x170JpegAndShownInItsRow()
        {
            using var kiosk = Kiosk.Start("0");
            var text = new StringWriter();
            var calls = TextWriter.Synchronized(text);
            kiosk.Server.Log = calls;
            // The server writes one log line per call. Calls counts the lines that contain the
            // method name between spaces, and it locks the synchronized writer because that
            // writer's own writes hold the same lock.
            int Calls(string method) { lock (calls) return text.ToString().Split('\n').Count(l => l.Contains(" " + method + " ")); }
            kiosk.Marcar(Ana);
            var photo = kiosk.DeviceFiles + "/Pictures/" + Ana + ".jpg";
            // SavedSize waits up to four seconds for a decodable file and returns its width and
            // height.
            Assert.Equal((140, 170), SavedSize(kiosk, photo));

            // A second check-in by the same person must not fetch the photo again.
            var second = kiosk.Marcar(Ana);
            var list = kiosk.El<ListView>(kiosk.Panel, "listAsistenciaEmpl");
            // secuencial_transaccion holds the newest sequence the panel has seen, so equality
            // with the second check-in means that poll was handled.
            Assert.True(kiosk.WaitFor(() => Items(list).Count == 2 && Kiosk.Field<int>(kiosk.Panel, "secuencial_transaccion") == second, 3));
            // The poll that saw the second check-in has ended once the next one has begun.
            var polls = Calls("VerificarMarcacionConsumo");
            Assert.True(kiosk.WaitFor(() => Calls("VerificarMarcacionConsumo") > polls, 3));
            // One photo request across both check-ins shows that the saved file is reused.
            Assert.Equal(1, Calls("ObtieneImagenPersonalConsumo"));

            var row = kiosk.Row(list, 0);
            // The row's image must be a file source that points at the saved JPEG.
            var image = kiosk.Ui(() => Kiosk.Descendants<CachedImage>(row).Single().Source);
            Assert.Equal(photo, Assert.IsType<FileImageSource>(image).File);

            // The picture is closed once written (the app saves it from a poll's thread).
            DependencyService.Get<IOpenAppService>().SaveImage("0999999999", kiosk.Server.Data.Companies[0].Employees.Single(e => e.Identificacion == Ana).Photo);
            var other = kiosk.DeviceFiles + "/Pictures/0999999999.jpg";
            // Each entry of /proc/self/fd is a link to a file the process has open. No entry may
            // resolve to the photo just written.
            Assert.True(File.Exists(other) && !Directory.GetFiles("/proc/self/fd").Any(fd => new FileInfo(fd).LinkTarget == other), "the saved photo is left open");
        }

        [Fact]
        public void AWidePhotoIsAlsoSavedAs140x170()
        {
            using var kiosk = Kiosk.Start("0");
            // A 640x480 JPEG at quality 90 replaces the employee's photo in the server's data
            // before the check-in, so the saved copy must still come out 140x170 from a 4:3
            // source.
            using (var wide = new SKBitmap(640, 480))
            using (var jpeg = wide.Encode(SKEncodedImageFormat.Jpeg, 90))
                kiosk.Server.Data.Companies[0].Employees.Single(e => e.Identificacion == Ana).Photo = Convert.ToBase64String(jpeg.ToArray());
            kiosk.Marcar(Ana);
            Assert.Equal((140, 170), SavedSize(kiosk, kiosk.DeviceFiles + "/Pictures/" + Ana + ".jpg"));
        }

        static (int, int) SavedSize(Kiosk kiosk, string photo)
        {
            (int, int) size = default;
            Assert.True(kiosk.WaitFor(() =>
            {
                // Decoding inside the condition keeps retrying while the file is missing or cannot
                // be decoded yet. SKBitmap.Decode gives null in that case, so the wait goes on.
                using var bitmap = File.Exists(photo) ? SKBitmap.Decode(photo) : null;
                size = bitmap == null ? default : (bitmap.Width, bitmap.Height);
                return bitmap != null;
            }, 4), "no JPEG was saved at " + photo);
            return size;
        }

        /// <summary>
        /// A null or non-enumerable ItemsSource counts as an empty list.
        /// </summary>
        static List<ConsumoObjectClass> Items(ListView list) =>
            (list.ItemsSource as IEnumerable)?.Cast<ConsumoObjectClass>().ToList() ?? new List<ConsumoObjectClass>();

        /// <summary>
        /// Reads IsVisible without going through Ui, so callers run it only inside WaitFor or Ui
        /// conditions.
        /// </summary>
        static bool Shown(Kiosk kiosk, string layout) => Kiosk.Field<StackLayout>(kiosk.Panel, layout).IsVisible;

        static string Text(Kiosk kiosk, string label) => kiosk.Ui(() => Kiosk.Field<Label>(kiosk.Panel, label).Text);

        static Color BarColour(Kiosk kiosk) => kiosk.Ui(() => ((NavigationPage)Application.Current.MainPage).BarBackgroundColor);
    }
}
