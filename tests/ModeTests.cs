/*
 * Exercises the three kiosk modes against the in-process server. Mode 0 picks a menu option, mode
 * 1 marks a meal delivered, and mode 2 rates a delivered meal and, for some ratings, asks a
 * reason. Each test checks in a diner, builds the first row from the mode's list template, clicks
 * its button and follows the popups that open. It then asserts what the server recorded for that
 * check-in's sequence number. Refusals come from making the same server call first, after which a
 * toast must appear, the popup or button must stay usable and a second tap must send the same
 * choice again. SlowAnswer delays one server method to test a dialog whose countdown is shorter
 * than that call.
 */
using System.Collections;
using SistemaComedor.Class;
using System.Text;
using Rg.Plugins.Popup.Services;
using SistemaComedor.Pages;
using SistemaComedor.Pages.Dialogs;
using SistemaComedor.Server;
using Xamarin.Forms;
using Xunit;

namespace SistemaComedor.Tests
{
    /// <summary>
    /// The three kiosk modes, driven from a realised row of the mode's list: its button carries
    /// the row's check-in as CommandParameter, exactly as in the list.
    /// </summary>
    public class ModeTests
    {
        /// <summary>
        /// Identification sent to Marcar; the helper calls below use employee "101" for the same
        /// diner.
        /// </summary>
        const string Ana = "0102030405";

        /// <summary>
        /// Panel list field for each mode, used by RowButton.
        /// </summary>
        static readonly Dictionary<string, string> ListOf = new()
        {
            ["0"] = "listAsistenciaEmpl", ["1"] = "listConsumoCatering", ["2"] = "listCalificacionConsum"
        };

        /// <summary>Waits for the mode's list to show a check-in and gives the button of its first row.</summary>
        static Button RowButton(Kiosk kiosk, string mode)
        {
            var list = kiosk.El<ListView>(kiosk.Panel, ListOf[mode]);
            // Waits until the mode's list has at least one row.
            Assert.True(kiosk.WaitFor(() => list.ItemsSource is IList rows && rows.Count > 0), "no row in " + ListOf[mode]);
            var row = kiosk.Row(list, 0);
            // Single requires exactly one button in the row template; it carries the row's
            // check-in.
            return kiosk.Ui(() => Kiosk.Descendants<Button>(row).Single());
        }

        /// <summary>
        /// SendClicked runs on the looper, so the button's command runs there with its
        /// CommandParameter.
        /// </summary>
        static void Click(Kiosk kiosk, Button button) => kiosk.Ui(() => button.SendClicked());

        static string[] Texts<T>(Kiosk kiosk, ListView list, Func<T, string> text) =>
            kiosk.Ui(() => ((IEnumerable)list.ItemsSource).Cast<T>().Select(text).ToArray());

        /// <summary>
        /// Single fails the test if the sequence is missing or recorded twice on the server.
        /// </summary>
        static CheckIn Of(Kiosk kiosk, int secuencial) => kiosk.Server.CheckIns.Single(c => c.Secuencial == secuencial);

        /// <summary>
        /// The full console line the refusal toast leaves in Kiosk.Output. A refused rating and a
        /// refused reason give the same text.
        /// </summary>
        const string RatingRefused = "Toast: No se realizó el registro de su calificación, intente nuevamente.";

        /// <summary>Rated elsewhere in the meantime: the server then refuses the kiosk's rating.</summary>
        static void RateElsewhere(Kiosk kiosk, int secuencial) =>
            Assert.Equal("1", kiosk.Server.Invoke("RegistroOpcionCalificacion", new Dictionary<string, string>
                { ["empresa"] = "EMPRESA1", ["usuario"] = "101", ["opcion"] = "1", ["secuencial_tran"] = secuencial.ToString(), ["motivo"] = "0" }).Body);

        /// <summary>
        /// Marks the check-in delivered on the server, where "1" means accepted. Mode 2 lists only
        /// delivered meals, and a kiosk delivery made afterwards is refused.
        /// </summary>
        static void Deliver(Kiosk kiosk, int secuencial) =>
            Assert.Equal("1", kiosk.Server.Invoke("ActualizaEstadoConsumo", new Dictionary<string, string>
                { ["empresa"] = "EMPRESA1", ["idemp"] = "101", ["secuencial_tran"] = secuencial.ToString() }).Body);

        [Fact]
        public void Mode0MenuButtonOpensThePeriodsOptionsAndATappedOptionIsRegistered()
        {
            using var kiosk = Kiosk.Start("0");
            var seq = kiosk.Marcar(Ana);
            var panelList = kiosk.El<ListView>(kiosk.Panel, "listAsistenciaEmpl");
            Click(kiosk, RowButton(kiosk, "0"));

            var menu = kiosk.WaitPopup<ListaMenu>();
            var options = kiosk.El<ListView>(menu, "listViewCompuesta");
            Assert.Equal("Menú Almuerzo", kiosk.Ui(() => Kiosk.Field<Label>(menu, "titleHeader").Text));
            Assert.Equal(new[] { "Seco de pollo", "Menestra con carne asada", "Ensalada vegetariana" }, Texts<ItemConsumo>(kiosk, options, o => o.Opcion));
            // The panel list is disabled while the menu popup is open.
            Assert.False(kiosk.Ui(() => panelList.IsEnabled));

            kiosk.TapRow(options, 1);
            Assert.True(kiosk.WaitFor(() => kiosk.TopPopup == null), "the menu popup stays open");
            // Row 1 of the three options is expected to be stored as option id "5".
            Assert.Equal("5", Of(kiosk, seq).Option?.Id);
            // The list must be enabled again and show the chosen dish in the first row.
            Assert.True(kiosk.WaitFor(() => panelList.IsEnabled && ((IEnumerable<ConsumoObjectClass>)panelList.ItemsSource).FirstOrDefault()?.menu_seleccionado == "Menestra con carne asada"),
                "the list does not resume with the choice");
        }

        [Fact]
        public void Mode0RefusedChoiceToastsAndKeepsThePopupOpenForAnotherPick()
        {
            using var kiosk = Kiosk.Start("0");
            var seq = kiosk.Marcar(Ana);
            var button = RowButton(kiosk, "0");
            // Chosen elsewhere in the meantime: the server refuses a second choice.
            Assert.Equal("1", kiosk.Server.Invoke("RegistroOpcionMenu", new Dictionary<string, string>
                { ["empresa"] = "EMPRESA1", ["usuario"] = "101", ["opcion"] = "4", ["secuencial_transaccion"] = seq.ToString() }).Body);
            // The button was taken before the server call, so the row still refers to the same
            // check-in.
            Click(kiosk, button);
            var menu = kiosk.WaitPopup<ListaMenu>();
            var options = kiosk.El<ListView>(menu, "listViewCompuesta");

            kiosk.TapRow(options, 2);
            Assert.True(kiosk.Toasted("No se realizó el registro de consumo, intente nuevamente."));
            Assert.True(kiosk.WaitFor(() => options.IsEnabled && kiosk.TopPopup == menu), "the list is not enabled again");
            // The server keeps option "4" from the earlier choice; the refused tap changed
            // nothing.
            Assert.Equal("4", Of(kiosk, seq).Option?.Id);

            // Picking the same option again is a retry: it is sent again (and refused again).
            kiosk.TapRow(options, 2);
            // Splitting on the toast text gives one more piece than there are matches, so 3 pieces
            // mean two refusals.
            Assert.True(kiosk.WaitFor(() => kiosk.Output.Split("Toast: No se realizó el registro de consumo").Length == 3, 5), "the same option is not sent again");
        }

        [Fact]
        public void Mode0OutOfHoursPopupSaysFueraDeHorarioAndItsCountdownClosesIt()
        {
            // tiempoOption "1" shortens the popup's countdown so the 5-second wait below covers
            // it.
            using var kiosk = Kiosk.Start("0", prefs: ("tiempoOption", "1"));
            var seq = kiosk.Marcar(Ana);
            var panelList = kiosk.El<ListView>(kiosk.Panel, "listAsistenciaEmpl");
            var button = RowButton(kiosk, "0");
            // The clock moves to 23:00 after the row exists, so the menu is opened out of hours.
            kiosk.Server.Clock = () => DateTime.Today.AddHours(23);
            Click(kiosk, button);

            var menu = kiosk.WaitPopup<ListaMenu>();
            // Out of hours, the title must read "FUERA DE HORARIO" and be visible while the
            // options list is hidden.
            Assert.Equal(("FUERA DE HORARIO", true, false), kiosk.Ui(() =>
                (Kiosk.Field<Label>(menu, "titleNoAut").Text, Kiosk.Field<Label>(menu, "titleNoAut").IsVisible, Kiosk.Field<ListView>(menu, "listViewCompuesta").IsVisible)));
            Assert.True(kiosk.WaitFor(() => kiosk.TopPopup == null, 5), "the countdown does not close the popup");
            Assert.True(kiosk.WaitFor(() => panelList.IsEnabled), "the list stays disabled");
            // No option may be recorded for the check-in.
            Assert.Null(Of(kiosk, seq).Option);
        }

        [Fact]
        public void Mode1EntregarRegistersTheDeliveryAndToasts()
        {
            using var kiosk = Kiosk.Start("1");
            var seq = kiosk.Marcar(Ana);
            var button = RowButton(kiosk, "1");
            Click(kiosk, button);
            Assert.True(kiosk.Toasted("Consumo entregado exitosamente."));
            Assert.True(Of(kiosk, seq).Delivered);
            // A successful delivery hides the row's button.
            Assert.False(kiosk.Ui(() => button.IsVisible));
        }

        [Fact]
        public void Mode1RefusedDeliveryShowsTheButtonAgainAndToasts()
        {
            using var kiosk = Kiosk.Start("1");
            var seq = kiosk.Marcar(Ana);
            var button = RowButton(kiosk, "1");
            // Delivering first makes the kiosk's own delivery of the same check-in be refused.
            Deliver(kiosk, seq);
            Click(kiosk, button);

            Assert.True(kiosk.Toasted("No se realizó la actualización del consumo, intente nuevamente."));
            // After the refusal, the button must be visible again so the delivery can be retried.
            Assert.True(kiosk.Ui(() => button.IsVisible));
            var list = kiosk.El<ListView>(kiosk.Panel, "listConsumoCatering");
            Assert.True(kiosk.WaitFor(() => list.IsEnabled));
        }

        /// <summary>
        /// The delivery dialog, opened on a row's check-in: its one-second countdown must not
        /// close it while the confirmation is answered later, so its caller hears once.
        /// </summary>
        [Fact]
        public void Mode1DeliveryDialogConfirmsOnceEvenWhenTheAnswerOutlastsItsCountdown()
        {
            using var kiosk = Kiosk.Start("1", prefs: ("tiempoOption", "1"));
            var seq = kiosk.Marcar(Ana);
            var list = kiosk.El<ListView>(kiosk.Panel, ListOf["1"]);
            Assert.True(kiosk.WaitFor(() => list.ItemsSource is IList rows && rows.Count > 0));
            // The dialog is opened on the list's first item directly, without the row's button.
            var item = kiosk.Ui(() => (ConsumoObjectClass)((IList)list.ItemsSource)[0]);
            // 2.5 seconds is longer than the one-second countdown that tiempoOption sets.
            kiosk.Server.Log = new SlowAnswer("ActualizaEstadoConsumo", 2500);
            int answers = 0;
            // Interlocked keeps the count exact whichever thread runs the callback.
            var dialog = kiosk.Ui(() => new DialogEntregaPlatoPage(item, _ => Interlocked.Increment(ref answers)));
            kiosk.Ui(() => PopupNavigation.Instance.PushAsync(dialog));

            kiosk.Tap(kiosk.El<TapGestureRecognizer>(dialog, "clicConfirmar"));
            Assert.True(kiosk.Toasted("Consumo entregado exitosamente.", 6));
            Assert.True(Of(kiosk, seq).Delivered);
            // WaitFor returning false means answers stayed at 1 for 1.5 seconds after the toast,
            // so the countdown did not add a second answer.
            Assert.False(kiosk.WaitFor(() => answers != 1, 1.5), "answers: " + answers);
            // The dialog must have closed once the delivery was answered.
            Assert.Null(kiosk.TopPopup);
        }

        [Fact]
        public void Mode2RatingThatAsksAReasonOpensTheRatingsReasonsAndRegistersBoth()
        {
            using var kiosk = Kiosk.Start("2");
            var seq = kiosk.Marcar(Ana);
            Deliver(kiosk, seq);
            Click(kiosk, RowButton(kiosk, "2"));

            var rating = kiosk.WaitPopup<CalificacionPage>();
            var ratings = kiosk.El<ListView>(rating, "listViewCalificacionesText");
            Assert.Equal(new[] { "Excelente", "Bueno", "Regular", "Malo" }, Texts<ItemCalificacion>(kiosk, ratings, r => r.Tipo));
            // Row 3, "Malo", is the rating that asks for a reason.
            kiosk.TapRow(ratings, 3);

            var motivo = kiosk.WaitPopup<MotivoPage>();
            var reasons = kiosk.El<ListView>(motivo, "listViewMotivoText");
            Assert.Equal(new[] { "Mal sabor", "Demora en la entrega", "Plato distinto al elegido" }, Texts<MotivoConsumoClass>(kiosk, reasons, m => m.Opcion));
            // The rating is not recorded until a reason is chosen.
            Assert.Null(Of(kiosk, seq).Rating);
            kiosk.TapRow(reasons, 1);

            Assert.True(kiosk.WaitFor(() => kiosk.TopPopup == null), "the reasons popup stays open");
            // The rating from row 3 and the reason from row 1 are both expected to be stored with
            // ID "4".
            Assert.Equal(("4", "4"), (Of(kiosk, seq).Rating?.ID, Of(kiosk, seq).Reason?.ID));
            var list = kiosk.El<ListView>(kiosk.Panel, "listCalificacionConsum");
            // Once rated, the first row's menu_seleccionado is expected to become "1" and the list
            // enabled again.
            Assert.True(kiosk.WaitFor(() => list.IsEnabled && ((IEnumerable<ConsumoObjectClass>)list.ItemsSource).FirstOrDefault()?.menu_seleccionado == "1"));
        }

        [Fact]
        public void Mode2RatingWithoutReasonRegistersAndClosesWithoutTheReasonsPopup()
        {
            using var kiosk = Kiosk.Start("2");
            var seq = kiosk.Marcar(Ana);
            Deliver(kiosk, seq);
            Click(kiosk, RowButton(kiosk, "2"));

            var ratings = kiosk.El<ListView>(kiosk.WaitPopup<CalificacionPage>(), "listViewCalificacionesText");
            // Row 1, "Bueno", is expected to be stored as rating ID "2" with no reason.
            kiosk.TapRow(ratings, 1);

            Assert.True(kiosk.WaitFor(() => Of(kiosk, seq).Rating != null && kiosk.TopPopup == null), "the rating is not registered and closed");
            Assert.Equal("2", Of(kiosk, seq).Rating.ID);
            Assert.Null(Of(kiosk, seq).Reason);
            var list = kiosk.El<ListView>(kiosk.Panel, "listCalificacionConsum");
            Assert.True(kiosk.WaitFor(() => list.IsEnabled));
            // No console output may mention "Motivo calificación", which the test takes to mean
            // the reasons popup never showed.
            Assert.DoesNotContain("Motivo calificación", kiosk.Output);
        }

        [Fact]
        public void Mode2RefusedRatingToastsAndLetsTheSameRatingBeSentAgain()
        {
            using var kiosk = Kiosk.Start("2");
            var seq = kiosk.Marcar(Ana);
            Deliver(kiosk, seq);
            var button = RowButton(kiosk, "2");
            // The rating is made after the row's button exists and before the click, so the
            // kiosk's own rating is refused.
            RateElsewhere(kiosk, seq);
            Click(kiosk, button);
            var rating = kiosk.WaitPopup<CalificacionPage>();
            var ratings = kiosk.El<ListView>(rating, "listViewCalificacionesText");

            kiosk.TapRow(ratings, 1);
            Assert.True(kiosk.WaitFor(() => kiosk.Output.Contains(RatingRefused) && ratings.IsEnabled && kiosk.TopPopup == rating, 5), "the refused rating does not leave the list enabled");
            // ID "1" is the rating RateElsewhere sent, so the kiosk's choice was not stored.
            Assert.Equal("1", Of(kiosk, seq).Rating.ID);

            kiosk.TapRow(ratings, 1);
            Assert.True(kiosk.WaitFor(() => kiosk.Output.Split(RatingRefused).Length == 3, 5), "the same rating is not sent again");
        }

        [Fact]
        public void Mode2RefusedReasonToastsAndLetsTheSameReasonBeSentAgain()
        {
            using var kiosk = Kiosk.Start("2");
            var seq = kiosk.Marcar(Ana);
            Deliver(kiosk, seq);
            Click(kiosk, RowButton(kiosk, "2"));
            // Row 3 asks for a reason, which opens the reasons popup.
            kiosk.TapRow(kiosk.El<ListView>(kiosk.WaitPopup<CalificacionPage>(), "listViewCalificacionesText"), 3);
            var motivo = kiosk.WaitPopup<MotivoPage>();
            var reasons = kiosk.El<ListView>(motivo, "listViewMotivoText");
            // The rating is made elsewhere after the reasons popup opens, so the kiosk's
            // rating-with-reason is refused.
            RateElsewhere(kiosk, seq);

            kiosk.TapRow(reasons, 1);
            Assert.True(kiosk.WaitFor(() => kiosk.Output.Contains(RatingRefused) && reasons.IsEnabled && kiosk.TopPopup == motivo, 5), "the refused reason does not leave the list enabled");
            kiosk.TapRow(reasons, 1);
            // Three pieces mean the refusal toast appeared twice, once for each tap.
            Assert.True(kiosk.WaitFor(() => kiosk.Output.Split(RatingRefused).Length == 3, 5), "the same reason is not sent again");
        }

        /// <summary>
        /// A server log that holds back the answer to one method: the stand-in logs each call
        /// just before it answers.
        /// </summary>
        sealed class SlowAnswer : TextWriter
        {
            readonly string method;
            readonly int millis;
            public SlowAnswer(string method, int millis) { this.method = method; this.millis = millis; }
            public override Encoding Encoding => Encoding.UTF8;
            /// <summary>
            /// Only WriteLine(string) is overridden and it keeps no text. It sleeps on the server's
            /// calling thread when the line names the held-back method.
            /// </summary>
            public override void WriteLine(string value) { if (value.Contains(" " + method + " ")) Thread.Sleep(millis); }
        }
    }
}
