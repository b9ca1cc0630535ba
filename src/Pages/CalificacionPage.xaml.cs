/*
 * Shows a popup that asks an employee to rate a meal consumption and reports the outcome to the
 * caller through a callback. The constructor keeps one option per Tipo, binds the options to the
 * list, and starts a countdown that ticks once per second; at zero the popup closes and the
 * callback receives null. Tapping an option (ListView_Selected) or running the rate command either
 * posts the option through setCalificacion or, when its Opcion is "1", closes at once and hands
 * the item back without posting. On a successful post the popup closes and the callback gets the
 * item; on failure the controls are re-enabled so the user can try again. The close command stops
 * the countdown and passes null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Rg.Plugins.Popup.Extensions;
using SistemaComedor.Class;
using SistemaComedor.Class.Interfaces;
using Xamarin.Forms;

namespace SistemaComedor.Pages
{
    /// <summary>
    ///     Esta Página se muestra después de hacer un cosumo exitoso o fallido
    ///     donde se obtiene la información del consumo exitoso
    /// </summary>

    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("C:\\Users\\devuser\\Documents\\StylesConsumo\\SistemaComedor\\SistemaComedor\\SistemaComedor\\Pages\\CalificacionPage.xaml")]
    public partial class CalificacionPage : global::Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Receives the outcome: the chosen item, or null when the popup closes by countdown or by
        /// the close command.
        /// </summary>
        readonly System.Action<ItemCalificacion> setResultAction;
        /// <summary>
        /// Currently chosen option; null means nothing is chosen yet, and it is reset to null after
        /// a failed post from a tap.
        /// </summary>
        ItemCalificacion itemCalificacionSelected = null;
        public ConsumoObjectClass actualEmpleado;
        /// <summary>
        /// Created for each post in setCalificacion and disposed in that method's finally block.
        /// </summary>
        HttpClient clienteRegistroCalificacion = null;
        /// <summary>
        /// Device identifier read once in the constructor from the platform service and sent as the
        /// idMovil form field.
        /// </summary>
        string AndroidId = null;
        /// <summary>
        /// Backing value of the countdown; it is decremented on a timer thread and shown in the
        /// label on the main thread.
        /// </summary>
        private int _SecondsRemaining = 0;
        /// <summary>
        /// Each read builds a new Command; the XAML reaches these commands because the page is its
        /// own BindingContext.
        /// </summary>
        public ICommand CloseDialog => new Command(CloseDialogEvent);
        public ICommand CalificarCommand => new Command(CalificarCommandEvent);
        public string concepto { get; set; }
        public string id_dispositivo;
        /// <summary>
        /// The options after removing duplicate Tipo values, in the order the list view shows them.
        /// </summary>
        public ObservableCollection<ItemCalificacion> ListCalification = new ObservableCollection<ItemCalificacion>();
        public int SecondsRemaining
        {
            get => _SecondsRemaining;
            set { _SecondsRemaining = value; }
        }
        /// <summary>
        /// The pending one-shot timer; each tick replaces it, and every path that closes the popup
        /// disposes it first.
        /// </summary>
        System.Threading.Timer timerEspera;

        /// <summary>
        /// Callers pass the consumption being rated, the raw options and the callback that receives
        /// the result.
        /// </summary>
        public CalificacionPage(ConsumoObjectClass actualEmp, ObservableCollection<ItemCalificacion> optionsCalificacion, string iddispo, System.Action<ItemCalificacion> setAction)
        {
            InitializeComponent();
            // Read before any post so that setCalificacion can send it.
            AndroidId = DependencyService.Get<IOpenAppService>().GetAndroidId();
            actualEmpleado = actualEmp;
            setResultAction = setAction;
            id_dispositivo = iddispo;
            // Tapping outside the popup does not close it, so it closes only by countdown, the
            // close command or a rating.
            this.CloseWhenBackgroundIsClicked = false;
            // Groups by Tipo and keeps the first item of each group, in order of first appearance,
            // since ordering by the same key is stable. Example: A(Tipo 1), B(Tipo 1), C(Tipo 2)
            // gives A, C.
            IEnumerable<ItemCalificacion> distinctElements = optionsCalificacion
                  .GroupBy(x => x.Tipo)
                  .Select(g => g.OrderBy(
                      e => e.Tipo)
                      .First()
                  );
            foreach (ItemCalificacion item in distinctElements)
            {
                ListCalification.Add(item);
            }
            // The list starts bound to the deduplicated collection; later code rebinds the same
            // collection to refresh the cells.
            listViewCalificacionesText.ItemsSource = ListCalification;
            listViewCalificacionesText.IsVisible = true;
            PanelConsumoPage.ImprimirLogs("Inicio cuadro de diálogo Calificación consumo");
            PanelConsumoPage.ImprimirLogs("- Inicio cuenta regresiva Calificación consumo");
            // int.Parse throws if the platform value is not a whole number. With "15" the label
            // reads "Tiempo de espera: 15 seg." and the countdown starts at 15.
            int timeOut = int.Parse(DependencyService.Get<IOpenAppService>().GetTimeoutOptions());//TIMEOUT
            this.timeCalif.Text = "Tiempo de espera: " + timeOut.ToString() + " seg.";
            SecondsRemaining = timeOut;
            // One-shot timer: the due time is 1000 ms and Timeout.Infinite means no repeat. Each tick
            // creates the next timer, so the countdown advances once per second. The callback runs
            // on a thread-pool thread, not the UI thread.
            timerEspera = new System.Threading.Timer((_) =>
            {
                TiempoEspera();
            }, null, 1000, System.Threading.Timeout.Infinite);
            // Binding the page to itself exposes CloseDialog, CalificarCommand and the public
            // fields to the XAML.
            this.BindingContext = this;
        }

        /// <summary>
        /// One countdown step. Trace for a start of 3: ticks at 1 s, 2 s and 3 s show 2, 1 and 0,
        /// and the tick at 4 s takes the else branch, so the popup closes about one second after
        /// the label shows 0.
        /// </summary>
        private async void TiempoEspera()
        {
            if (SecondsRemaining > 0)
            {
                Console.WriteLine("Tiempo: " + SecondsRemaining);
                SecondsRemaining--;
                // The timer callback runs off the UI thread, so the label update is posted to the
                // main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.timeCalif.Text = "Tiempo de espera: " + SecondsRemaining.ToString() + " seg.";
                });
                // The running timer is disposed and a new one-shot timer is scheduled 1000 ms
                // ahead for the next step.
                timerEspera.Dispose();
                timerEspera = new System.Threading.Timer((_) =>
                {
                    TiempoEspera();
                }, null, 1000, System.Threading.Timeout.Infinite);
            }
            else
            {
                if(timerEspera != null)
                    timerEspera.Dispose();
                // Logs the timeout end of both the countdown and the dialog.
                PanelConsumoPage.ImprimirLogs("- Fin cuenta regresiva Calificación consumo (cierra en tiempo 0)");
                PanelConsumoPage.ImprimirLogs("Fin cuadro de diálogo Calificación consumo");
                timerEspera.Dispose();
                // A null result tells the caller that no rating was chosen.
                setResultAction?.Invoke(null);
                await Navigation.PopPopupAsync().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Returning true consumes the hardware back button, so it does not close the popup.
        /// </summary>
        protected override bool OnBackButtonPressed() => true;

        //evento binding para opción seleccionada.
        private void ListView_Selected(object sender, ItemTappedEventArgs e)
        {
            PanelConsumoPage.ImprimirLogs("- Inicio escoge y envia calificación");
            // The log line above is already written even when there is no item.
            if (e.Item == null)
                return;  //nada que hacer

            // A tapped item of any other type becomes null here.
            ItemCalificacion Selected = e.Item as ItemCalificacion;
            // The first choice also enables the rate button.
            if (itemCalificacionSelected == null)
            {
                itemCalificacionSelected = Selected;
                this.btnCalificarConsumo.IsEnabled = true;
            }
            else
            {
                // Tapping the option that is already chosen (same ID) does nothing and sends
                // nothing again.
                if (Selected.ID.Equals(itemCalificacionSelected.ID))
                    return;
                else
                    itemCalificacionSelected = Selected;
            }
            // Only the tapped item ends with Selected true; every other item is cleared.
            foreach (ItemCalificacion item in ListCalification)
            {
                if (item != Selected)
                {
                    item.Selected = false;
                }
                else
                {
                    item.Selected = true;
                }
            }
            // Setting ItemsSource to null and back rebinds the list so that the cells show the new
            // Selected values.
            listViewCalificacionesText.ItemsSource = null;
            listViewCalificacionesText.ItemsSource = ListCalification;
            // The list stays disabled while the rating is handled; the failure paths of
            // EnviarCalificacion enable it again.
            listViewCalificacionesText.IsEnabled = false;
            // EnviarCalificacion is async void, so this handler returns before the post finishes.
            EnviarCalificacion();
        }

        /// <summary>
        /// Posts the chosen option and returns true only when the server accepts it. No network, an
        /// invalid server URL, a non-success status, a "-1" body, a timeout or any exception all
        /// return false. Nothing is thrown to the caller.
        /// </summary>
        private async Task<bool> setCalificacion(string option)
        {
            // Starts as true; each failure branch below sets it to false.
            bool isOk = true;
            try
            {
                PanelConsumoPage.ImprimirLogs("-- Inicio Registrando Calificaciones ws");
                // Start time of day, used only for the duration written to the log.
                TimeSpan start = TimeSpan.Parse(DateTime.Now.ToString(@"HH\:mm\:ss\.fff"));
                bool isNetworkActive = DependencyService.Get<IOpenAppService>().IsNetworkActive();
                if (isNetworkActive)
                {
                    // Only an absolute http or https server URL goes on to the request.
                    if (validUrl(PanelConsumoPage.urlServer))
                    {
                        // The endpoint is the server URL, then the API path, then
                        // "RegistroOpcionCalificacion".
                        Uri uriRegistroOpcionCalificacion = new Uri(string.Format(PanelConsumoPage.urlServer + PanelConsumoPage.URLAPI + "RegistroOpcionCalificacion", string.Empty));
                        DateTime ahora = DateTime.Now;
                        // Local time as year-month-day hour:minute:second with two-digit fields;
                        // for example, month 3 and hour 9 become "03" and "09".
                        var piFechaPedido = ahora.Year + "-" + ahora.Month.ToString().PadLeft(2, '0') + "-" + ahora.Day.ToString().PadLeft(2, '0') +
                            " " + ahora.Hour.ToString().PadLeft(2, '0') + ":" + ahora.Minute.ToString().PadLeft(2, '0') +
                            ":" + ahora.Second.ToString().PadLeft(2, '0');
                        clienteRegistroCalificacion = new HttpClient();
                        // A request that runs past 30 seconds ends as a TaskCanceledException,
                        // which the first catch block handles.
                        clienteRegistroCalificacion.Timeout = TimeSpan.FromSeconds(30);
                        // Form fields for the server; motivo is sent as "0", and both callers
                        // reach this method only for options whose Opcion is not "1".
                        var values = new Dictionary<string, string>
                        {
                            { "empresa", PanelConsumoPage.empresa },
                            { "fecha", piFechaPedido },
                            { "idMovil", AndroidId },
                            { "usuario", actualEmpleado.id_emp },
                            { "opcion", option },
                            { "secuencial_tran", actualEmpleado.secuencial_transaccion.ToString() },
                            { "motivo", "0" }
                        };
                        // Writes the parameters to the console as "key: value" pairs joined by
                        // commas.
                        var items = values.Select(kvp => kvp.Key + ": " + kvp.Value.ToString());
                        Console.WriteLine(string.Format("SistemaComedor {0}", "Parametros ->" + string.Join(",", items.ToArray())));
                        var formDataCalificacion = new MultipartFormDataContent();
                        var request = new FormUrlEncodedContent(values);
                        formDataCalificacion.Add(request);
                        // The fields are posted as a URL-encoded form body.
                        HttpResponseMessage response = await clienteRegistroCalificacion.PostAsync(uriRegistroOpcionCalificacion, request);
                        if (response.IsSuccessStatusCode)
                        {
                            var respuesta = await response.Content.ReadAsStringAsync();
                            // A body of exactly "-1" counts as rejection even when the HTTP status
                            // is a success.
                            if (!respuesta.Equals("-1"))
                            {
                                PanelConsumoPage.ImprimirLogs("-- Respuesta RegistroOpcionCalificacion ->" + respuesta);
                                TimeSpan end = TimeSpan.Parse(DateTime.Now.ToString(@"HH\:mm\:ss\.fff"));
                                TimeSpan duration = end - start;
                                PanelConsumoPage.ImprimirLogs("-- Fin Registrando Calificaciones ws demora: " + duration.ToString(@"hh\:mm\:ss\.fff"));
                            }
                            else
                            {
                                // Rejected requests log the request message for diagnosis, then
                                // the elapsed time.
                                PanelConsumoPage.ImprimirLogs("-- Error RegistroOpcionCalificacion ->" + response.RequestMessage.ToString());
                                TimeSpan end = TimeSpan.Parse(DateTime.Now.ToString(@"HH\:mm\:ss\.fff"));
                                TimeSpan duration = end - start;
                                PanelConsumoPage.ImprimirLogs("-- Fin Registrando Calificaciones ws demora: " + duration.ToString(@"hh\:mm\:ss\.fff"));
                                isOk = false;
                            }
                        }
                        else
                        {
                            PanelConsumoPage.ImprimirLogs("-- Error RegistroOpcionCalificacion ->" + response.RequestMessage.ToString());
                            TimeSpan end = TimeSpan.Parse(DateTime.Now.ToString(@"HH\:mm\:ss\.fff"));
                            TimeSpan duration = end - start;
                            PanelConsumoPage.ImprimirLogs("-- Fin Registrando Calificaciones ws demora: " + duration.ToString(@"hh\:mm\:ss\.fff"));
                            isOk = false;
                        }
                    }
                    else
                    {
                        // Invalid URL: no request is sent.
                        isOk = false;
                        PanelConsumoPage.ImprimirLogs("-- Fin Registrando Calificaciones ws --E-- Url inválida");
                    }
                }
                else
                {
                    // No network: no request is sent.
                    isOk = false;
                    PanelConsumoPage.ImprimirLogs("-- Fin Registrando Calificaciones ws --E-- Sin internet");
                }
            }
            catch (TaskCanceledException e)
            {
                PanelConsumoPage.ImprimirLogs("-- Fin Registrando Calificaciones ws --E-- " + Utility.FlattenException(e));
                isOk = false;
            }
            catch (Exception e)
            {
                PanelConsumoPage.ImprimirLogs("-- Fin Registrando Calificaciones ws --E-- " + Utility.FlattenException(e));
                isOk = false;
            }
            finally
            {
                // Runs on every path, including exceptions, so the client created for this post is
                // released.
                if(clienteRegistroCalificacion != null)
                    clienteRegistroCalificacion.Dispose();
            }
            // True only when the success branch above left isOk unchanged.
            return isOk;
        }

        /// <summary>
        /// Método que valida que la url sea de tipo link
        ///  <param name="url"></param>
        /// </summary>
        public bool validUrl(string url)
        {
            try
            {
                Uri uri;

                return Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
            }
            catch (Exception e)
            {
                PanelConsumoPage.ImprimirLogs(Utility.FlattenException(e));
                return false;
            }
        }

        /// <summary>
        /// Manual close: the countdown stops first so its tick cannot close the popup a second
        /// time.
        /// </summary>
        async void CloseDialogEvent()
        {
            if (timerEspera != null)
                timerEspera.Dispose();
            PanelConsumoPage.ImprimirLogs("- Fin cuenta regresiva Calificación consumo (icono X o cancelar)");
            PanelConsumoPage.ImprimirLogs("Fin cuadro de diálogo Calificación consumo");
            // A null result, the same as on timeout.
            setResultAction?.Invoke(null);
            await Navigation.PopPopupAsync().ConfigureAwait(true);
        }
        /// <summary>
        /// Sends the rating chosen by a tap; the close and cancel buttons stay disabled until it
        /// ends in failure or closes the popup.
        /// </summary>
        async void EnviarCalificacion()
        {
            btnCerrar.IsEnabled = false;
            btnCancelar.IsEnabled = false;
            // Options with Opcion "1" are not posted here: the popup closes and the caller
            // receives the item.
            if (itemCalificacionSelected.Opcion.Equals("1"))   //Si escogió motivos de calificación
            {
                if (timerEspera != null)
                    timerEspera.Dispose();
                PanelConsumoPage.ImprimirLogs("- Fin escoge y envia calificación");
                PanelConsumoPage.ImprimirLogs("- Fin cuenta regresiva Calificación consumo (Escogió calificación con motivo)");
                PanelConsumoPage.ImprimirLogs("Fin cuadro de diálogo Calificación consumo");
                // The popup is removed before the callback runs.
                await Navigation.PopPopupAsync().ConfigureAwait(true);
                setResultAction?.Invoke(itemCalificacionSelected);
            }
            else
            {
                try
                {
                    if (itemCalificacionSelected != null)
                    {
                        // The countdown keeps running while this post is pending; it is disposed
                        // only after the post succeeds.
                        bool registrado = await setCalificacion(itemCalificacionSelected.ID);
                        if (registrado)
                        {
                            if (timerEspera != null)
                                timerEspera.Dispose();
                            PanelConsumoPage.ImprimirLogs("- Fin escoge y envia calificación");
                            PanelConsumoPage.ImprimirLogs("- Fin cuenta regresiva Calificación consumo (Calificación escogida)");
                            PanelConsumoPage.ImprimirLogs("Fin cuadro de diálogo Calificación consumo");
                            await Navigation.PopPopupAsync().ConfigureAwait(true);
                            // The callback receives the item only after the server has accepted
                            // it.
                            setResultAction?.Invoke(itemCalificacionSelected);
                        }
                        else
                        {
                            PanelConsumoPage.ImprimirLogs("- Fin escoge y envia calificación --E-- No se realizó el registro de calificación, intente nuevamente.");
                            // The user is asked to try again, and the controls below are restored
                            // for another tap.
                            DependencyService.Get<IOpenAppService>().ToastMessage("No se realizó el registro de su calificación, intente nuevamente.");
                            btnCerrar.IsEnabled = true;
                            btnCancelar.IsEnabled = true;
                            listViewCalificacionesText.IsEnabled = true;
                            // With the choice cleared, the next tap takes the first-choice branch
                            // in ListView_Selected, so even the same option is sent again.
                            itemCalificacionSelected = null;
                            foreach (ItemCalificacion item in ListCalification)
                            {
                                item.Selected = false;
                            }
                            listViewCalificacionesText.ItemsSource = null;
                            listViewCalificacionesText.ItemsSource = ListCalification;
                        }
                    }
                    else
                    {
                        // Restores the controls and asks the user to pick an option.
                        PanelConsumoPage.ImprimirLogs("- Fin escoge y envia calificación --E-- Escoja una opción de consumo.");
                        DependencyService.Get<IOpenAppService>().ToastMessage("Escoja una opción de consumo.");
                        btnCerrar.IsEnabled = true;
                        btnCancelar.IsEnabled = true;
                        listViewCalificacionesText.IsEnabled = true;
                        foreach (ItemCalificacion item in ListCalification)
                        {
                            item.Selected = false;
                        }
                        listViewCalificacionesText.ItemsSource = null;
                        listViewCalificacionesText.ItemsSource = ListCalification;
                    }
                }
                catch(Exception ex)
                {
                    // Any exception during the post or the close ends here with the same reset as
                    // a failed post.
                    PanelConsumoPage.ImprimirLogs("- Fin escoge y envia calificación --E-- No se realizó el registro de su calificación." + Utility.FlattenException(ex));
                    DependencyService.Get<IOpenAppService>().ToastMessage("No se realizó el registro de su calificación.");
                    btnCerrar.IsEnabled = true;
                    btnCancelar.IsEnabled = true;
                    listViewCalificacionesText.IsEnabled = true;
                    itemCalificacionSelected = null;
                    foreach (ItemCalificacion item in ListCalification)
                    {
                        item.Selected = false;
                    }
                    listViewCalificacionesText.ItemsSource = null;
                    listViewCalificacionesText.ItemsSource = ListCalification;
                }
            }
        }
        
        /// <summary>
        /// Runs from the rate button: it shows a loading indicator, sends the chosen option, and
        /// closes on success.
        /// </summary>
        async void CalificarCommandEvent()
        {
            PanelConsumoPage.ImprimirLogs("- Inicio envía calificación");
            // Hides the label and icon and locks every button while the loading indicator is
            // visible.
            loadingCalificar.IsVisible = true;
            btnCalificarConsumo.IsEnabled = false;
            btnCerrar.IsEnabled = false;
            btnCancelar.IsEnabled = false;
            lblcalificar.IsVisible = false;
            Iconcalificar.IsVisible = false;
            // Fades the indicator in over 250 ms before the work starts.
            await loadingCalificar.FadeTo(1, 250);
            // The same rule as in EnviarCalificacion: Opcion "1" closes without posting and
            // returns the item.
            if (itemCalificacionSelected.Opcion.Equals("1"))   //Si escogió motivos de calificación
            {
                if (timerEspera != null)
                    timerEspera.Dispose();
                loadingCalificar.IsVisible = false;
                lblcalificar.IsVisible = true;
                Iconcalificar.IsVisible = true;
                await loadingCalificar.FadeTo(0, 250);
                PanelConsumoPage.ImprimirLogs("- Fin envía calificación");
                PanelConsumoPage.ImprimirLogs("- Fin cuenta regresiva Calificación consumo (Escogió calificación con motivo)");
                PanelConsumoPage.ImprimirLogs("Fin cuadro de diálogo Calificación consumo");
                // Pops first, then runs the callback, in the same order as the tap path.
                await Navigation.PopPopupAsync().ConfigureAwait(true);
                setResultAction?.Invoke(itemCalificacionSelected);
            }
            else
            {
                try
                {
                    if (itemCalificacionSelected != null)
                    {
                        // The countdown is not stopped during this await and is disposed only on
                        // success.
                        bool registrado = await setCalificacion(itemCalificacionSelected.ID);
                        if (registrado)
                        {
                            if (timerEspera != null)
                                timerEspera.Dispose();
                            loadingCalificar.IsVisible = false;
                            lblcalificar.IsVisible = true;
                            Iconcalificar.IsVisible = true;
                            await loadingCalificar.FadeTo(0, 250);
                            PanelConsumoPage.ImprimirLogs("- Fin envía calificación");
                            PanelConsumoPage.ImprimirLogs("- Fin cuenta regresiva Calificación consumo (Calificación escogida)");
                            PanelConsumoPage.ImprimirLogs("Fin cuadro de diálogo Calificación consumo");
                            await Navigation.PopPopupAsync().ConfigureAwait(true);
                            setResultAction?.Invoke(itemCalificacionSelected);
                        }
                        else
                        {
                            // Unlike the tap path, failure keeps the chosen item, so pressing the
                            // button again retries the same option.
                            loadingCalificar.IsVisible = false;
                            btnCalificarConsumo.IsEnabled = true;
                            btnCerrar.IsEnabled = true;
                            btnCancelar.IsEnabled = true;
                            lblcalificar.IsVisible = true;
                            Iconcalificar.IsVisible = true;
                            await loadingCalificar.FadeTo(0, 250);
                            PanelConsumoPage.ImprimirLogs("- Fin envía calificación --E-- No se realizó el registro de calificación, intente nuevamente.");
                            DependencyService.Get<IOpenAppService>().ToastMessage("No se realizó el registro de su calificación, intente nuevamente.");
                        }
                    }
                    else
                    {
                        // Restores the button, the label and the icon, then asks the user to pick
                        // an option.
                        loadingCalificar.IsVisible = false;
                        btnCalificarConsumo.IsEnabled = true;
                        btnCerrar.IsEnabled = true;
                        btnCancelar.IsEnabled = true;
                        lblcalificar.IsVisible = true;
                        Iconcalificar.IsVisible = true;
                        await loadingCalificar.FadeTo(0, 250);
                        PanelConsumoPage.ImprimirLogs("- Fin envía calificación --E-- Escoja una opción de consumo.");
                        DependencyService.Get<IOpenAppService>().ToastMessage("Escoja una opción de consumo.");
                    }
                }
                catch (Exception ex)
                {
                    // Any exception during the post or the close resets the indicator and the
                    // buttons so the user can retry.
                    loadingCalificar.IsVisible = false;
                    btnCalificarConsumo.IsEnabled = true;
                    btnCerrar.IsEnabled = true;
                    btnCancelar.IsEnabled = true;
                    lblcalificar.IsVisible = true;
                    Iconcalificar.IsVisible = true;
                    await loadingCalificar.FadeTo(0, 250);
                    PanelConsumoPage.ImprimirLogs("- Fin envía calificación --E-- No se realizó el registro de su calificación." + Utility.FlattenException(ex));
                    DependencyService.Get<IOpenAppService>().ToastMessage("No se realizó el registro de su calificación.");
                }
            }
        }
    }
}
