/*
 * Shows a popup that lists meal options for one employee's consumption, counts down a timeout, and
 * sends the chosen option to a web service. The constructor fills the list, or shows an
 * out-of-hours label when the list is empty. It then reads the timeout from the platform service
 * and arms a one-shot timer, which TiempoEspera re-arms each second until zero and then closes the
 * popup. Tapping an item runs ListView_Selected, which marks the item and calls EnviarLista, while
 * the send command runs EnviarCommandEvent; both post through setOption. Each path that closes the
 * popup invokes setResultAction with true before popping it.
 */
using Rg.Plugins.Popup.Extensions;
using SistemaComedor.Class;
using SistemaComedor.Class.Interfaces;
using SistemaComedor.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SistemaComedor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListaMenu : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Callback from the caller. Every closing path in this class passes true, so the value
        /// tells the caller that the popup ended, not whether an option was registered.
        /// </summary>
        private readonly Action<bool> setResultAction;

        /// <summary>
        /// Option being sent, or null when none is held. ListView_Selected sets it, and the failure
        /// paths of EnviarLista clear it so the same item can be tapped again.
        /// </summary>
        ItemConsumo itemselectedPlato;

        /// <summary>
        /// Employee and transaction data from the caller; setOption reads its id, UTC timestamp and
        /// transaction sequence from here.
        /// </summary>
        public ConsumoObjectClass actualEmpleado;

        /// <summary>
        /// Created anew for each request in setOption and disposed in that method's finally block.
        /// </summary>
        HttpClient clienteRegistro;
        /// <summary>
        /// Device id from the platform service, sent to the web service as idMovil.
        /// </summary>
        string AndroidId;
        /// <summary>
        /// Each read of these properties builds a new Command; they are reachable for binding
        /// because BindingContext is set to this page.
        /// </summary>
        public ICommand CloseDialog => new Command(CloseDialogEvent);
        public ICommand EnviarCommand => new Command(EnviarCommandEvent);
       
        public string concepto { get; set; }
        /// <summary>
        /// Backing field that TiempoEspera decrements directly; the property raises no change
        /// notification, so the label text is updated by hand.
        /// </summary>
        private int _SecondsRemaining;
        public int SecondsRemaining {
            get { return _SecondsRemaining; }
            set { _SecondsRemaining = value; }
        }

        /// <summary>
        /// Holds the same collection instance the caller passed in, so the Selected flags set here
        /// are set on the caller's items.
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<ItemConsumo> optionsMenuView;

        /// <summary>
        /// optionsMenu must not be null, and its first item's Tipo becomes the header. panelContext
        /// is not stored; PanelConsumoPage is used only through static members.
        /// </summary>
        public ListaMenu(PanelConsumoPage panelContext, ConsumoObjectClass actualEmp, System.Collections.ObjectModel.ObservableCollection<ItemConsumo> optionsMenu, Action<bool> setAction)
        {
            InitializeComponent();
            AndroidId = DependencyService.Get<IOpenAppService>().GetAndroidId();

            actualEmpleado = actualEmp;
            setResultAction = setAction;
            CloseWhenBackgroundIsClicked = false;

            // With an empty list the header stays unset and the FUERA DE HORARIO label is shown
            // instead. The countdown still starts, so the popup closes on its own.
            if (optionsMenu.Count > 0)
            {
                titleHeader.Text = optionsMenu[0].Tipo;
                optionsMenuView = optionsMenu;
                listViewCompuesta.ItemsSource = optionsMenuView;
                listViewCompuesta.IsVisible = true;
            }
            else
            {
                titleNoAut.Text = "FUERA DE HORARIO";
                titleNoAut.IsVisible = true;
                listViewCompuesta.IsVisible = false;
            }

            PanelConsumoPage.ImprimirLogs("Inicio cuadro de diálogo lista opciones Menú");

            PanelConsumoPage.ImprimirLogs("- Inicio cuenta regresiva lista opciones Menú");

            // int.Parse throws on a non-numeric value, so the platform must return whole seconds.
            // For example, "30" gives 30, and the label reads "Tiempo de espera: 30 seg.".
            int tiempoCierre = int.Parse(DependencyService.Get<IOpenAppService>().GetTimeoutOptions());
            time.Text = "Tiempo de espera: " + tiempoCierre.ToString() + " seg.";
            SecondsRemaining = tiempoCierre;
            // First tick after 1000 ms with a Timeout.Infinite period, so this timer fires only
            // once; TiempoEspera replaces it on each tick. The callback runs on a thread-pool
            // thread.
            timerEspera = new Timer(_ => TiempoEspera(), null, 1000, Timeout.Infinite);
            BindingContext = this;
        }

        Timer timerEspera;
        /// <summary>
        /// Called from the timer thread. While time remains, it decrements the counter, updates the
        /// label on the main thread and schedules itself one second later. With 30 seconds, the
        /// call that finds 0 comes about 31 seconds after construction and closes the popup.
        /// </summary>
        private async void TiempoEspera()
        {
            if (SecondsRemaining > 0)
            {
                System.Console.WriteLine("Tiempo: " + SecondsRemaining.ToString());
                // The decrement runs on the timer thread; only the label update below is
                // marshalled to the main thread.
                _SecondsRemaining--;
                Device.BeginInvokeOnMainThread(() =>
                {
                    time.Text = "Tiempo de espera: " + SecondsRemaining.ToString() + " seg.";
                });
                // The old timer is disposed and a new one-shot timer takes its place, so the next
                // tick is scheduled only after this one has run.
                timerEspera.Dispose();
                timerEspera = new Timer(_ => TiempoEspera(), null, 1000, Timeout.Infinite);
            }
            else
            {
                if (timerEspera != null)
                {
                    timerEspera.Dispose();
                }

                // Reached when the counter is 0 or less: log the timeout close, report to the
                // caller and pop the popup.
                PanelConsumoPage.ImprimirLogs("- Fin cuenta regresiva lista opciones Menú (cierra en tiempo 0)");

                PanelConsumoPage.ImprimirLogs("Fin cuadro de diálogo lista opciones Menú");

                timerEspera.Dispose();
                setResultAction?.Invoke(true);
                await Navigation.PopPopupAsync().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// A repeat tap on the item already held (same id) is ignored, so a pending send is not
        /// started twice. Any other item replaces the selection, is marked as the only Selected
        /// one, and is sent at once.
        /// </summary>
        private void ListView_Selected(object sender, ItemTappedEventArgs e)
        {
            PanelConsumoPage.ImprimirLogs("- Inicio escoge y envía opción Menú");

            if (e.Item == null)
            {
                return;
            }

            var item = e.Item as ItemConsumo;

            if (itemselectedPlato == null)
            {
                itemselectedPlato = item;
            }
            else
            {
                if (item.id.Equals(itemselectedPlato.id))
                {
                    return;
                }
                else
                {
                    itemselectedPlato = item;
                }
            }

            foreach (var v in optionsMenuView)
            {
                if (v != item)
                {
                    v.Selected = false;
                }
                else
                {
                    v.Selected = true;
                }
            }

            // Setting ItemsSource to null and back makes the ListView rebuild its rows, so the new
            // Selected values are shown.
            listViewCompuesta.ItemsSource = null;
            listViewCompuesta.ItemsSource = optionsMenuView;
            // Blocks further taps while the send runs; the failure paths of EnviarLista enable the
            // list again.
            listViewCompuesta.IsEnabled = false;

            // EnviarLista is async void and is not awaited, so this handler returns before the
            // request completes.
            EnviarLista();
        }

        /// <summary>
        /// Returns true only when the network is up, urlServer is an absolute http or https URL,
        /// the status is a success and the body is not "-1". Every other outcome is logged and
        /// gives false, including exceptions and the 30-second timeout; nothing is thrown to the
        /// caller.
        /// </summary>
        private async Task<bool> setOption(string option)
        {
            bool isOk = true;

            try
            {
                PanelConsumoPage.ImprimirLogs("-- Inicio Registrando Opción ws");

                // Time of day as a TimeSpan with milliseconds, used only to log how long the call
                // took. For example, 10:15:02.100 to 10:15:03.350 logs 00:00:01.250.
                TimeSpan start_time = TimeSpan.Parse(DateTime.Now.ToString(@"HH\:mm\:ss\.fff"));

                // Without a network no request is made and the send counts as failed.
                bool isNetworkActive = DependencyService.Get<IOpenAppService>().IsNetworkActive();
                if (isNetworkActive)
                {
                    // Rejects a missing or malformed server address before any request is built.
                    if (validUrl(PanelConsumoPage.urlServer))//validar url
                    {
                        // The endpoint is urlServer, URLAPI and RegistroOpcionMenu joined as plain
                        // strings, so any separating slashes must come from the two static values.
                        var url = new Uri(string.Format(PanelConsumoPage.urlServer + PanelConsumoPage.URLAPI + "RegistroOpcionMenu", string.Empty));

                        // fecha_hora_s is taken as UTC and converted to device local time, then
                        // written as year-month-day hour:minute:second with zero padding; for
                        // example, hour 9 and minute 5 become 09:05. If the value's Kind is Local,
                        // the conversion throws, and the catch below turns that into false.
                        DateTime hora_transaccion = TimeZoneInfo.ConvertTimeFromUtc(actualEmpleado.fecha_hora_s, TimeZoneInfo.Local);
                        string fechaTransaccion = hora_transaccion.Year.ToString() + "-" +
                            hora_transaccion.Month.ToString().PadLeft(2, '0') + "-" +
                            hora_transaccion.Day.ToString().PadLeft(2, '0') + " " +
                            hora_transaccion.Hour.ToString().PadLeft(2, '0') + ":" +
                            hora_transaccion.Minute.ToString().PadLeft(2, '0') + ":" +
                            hora_transaccion.Second.ToString().PadLeft(2, '0');

                        clienteRegistro = new HttpClient();
                        clienteRegistro.Timeout = TimeSpan.FromSeconds(30);
                        // Form fields the service receives; the option id arrives as the method
                        // argument and the sequence number is sent as text.
                        Dictionary<string, string> parameters = new Dictionary<string, string>
                        {
                            { "empresa", PanelConsumoPage.empresa },
                            { "fecha", fechaTransaccion },
                            { "idMovil", AndroidId },
                            { "usuario", actualEmpleado.id_emp},
                            { "opcion", option },
                            { "secuencial_transaccion", actualEmpleado.secuencial_transaccion.ToString() }
                        };

                        // Logs every field as "key: value", joined by commas, so each request can
                        // be traced in the console.
                        IEnumerable<string> parameters_list = parameters.Select(kvp => kvp.Key + ": " + kvp.Value.ToString());
                        Console.WriteLine("SistemaComedor {0}", "Parametros ->" + string.Join(",", parameters_list.ToArray()));

                        MultipartFormDataContent content = new MultipartFormDataContent();
                        HttpContent request = new FormUrlEncodedContent(parameters);
                        content.Add(request);
                        // The url-encoded form is posted, subject to the 30-second client timeout
                        // set above.
                        HttpResponseMessage response = await clienteRegistro.PostAsync(url, request);

                        if (response.IsSuccessStatusCode)
                        {
                            string data = await response.Content.ReadAsStringAsync();

                            // A success status whose body is "-1" still counts as a failed
                            // registration; in that case the log shows the reason phrase, not the
                            // body.
                            if (!data.Equals("-1"))
                            {
                                PanelConsumoPage.ImprimirLogs("-- Respuesta RegistroOpcionMenu -> " + data);

                                TimeSpan end_time = TimeSpan.Parse(DateTime.Now.ToString(@"HH\:mm\:ss\.fff"));
                                TimeSpan elapsed = end_time - start_time;

                                PanelConsumoPage.ImprimirLogs("-- Fin Registrando Opción ws demora: " + elapsed.ToString(@"hh\:mm\:ss\.fff"));
                            }
                            else
                            {
                                PanelConsumoPage.ImprimirLogs("-- Respuesta RegistroOpcionMenu -> " + response.ReasonPhrase);

                                TimeSpan end_time = TimeSpan.Parse(DateTime.Now.ToString(@"HH\:mm\:ss\.fff"));
                                TimeSpan elapsed = end_time - start_time;

                                PanelConsumoPage.ImprimirLogs("-- Fin Registrando Opción ws demora: " + elapsed.ToString(@"hh\:mm\:ss\.fff"));

                                isOk = false;
                            }
                        }
                        else
                        {
                            // Non-success status: log the elapsed time together with the request
                            // description, then report failure.
                            TimeSpan end_time = TimeSpan.Parse(DateTime.Now.ToString(@"HH\:mm\:ss\.fff"));
                            TimeSpan elapsed = end_time - start_time;

                            PanelConsumoPage.ImprimirLogs("-- Fin Registrando Opción ws demora: " + elapsed.ToString(@"hh\:mm\:ss\.fff") + " --E-- " + response.RequestMessage.ToString());

                            isOk = false;
                        }
                    }
                    else
                    {
                        isOk = false;
                        PanelConsumoPage.ImprimirLogs("-- Fin Registrando Opción ws --E-- Url inválida");
                    }
                }
                else
                {
                    isOk = false;

                    PanelConsumoPage.ImprimirLogs("-- Fin Registrando Opción ws --E-- Sin internet"); 
                }
            }
            catch (TaskCanceledException cancelled_ex_general)
            {
                PanelConsumoPage.ImprimirLogs("-- Fin Registrando Opción ws --E-- " + Utility.FlattenException(cancelled_ex_general));

                isOk = false;
            }
            catch (Exception ex)
            {
                PanelConsumoPage.ImprimirLogs("-- Fin Registrando Opción ws --E-- " + Utility.FlattenException(ex));

                isOk = false;
            }
            finally
            {
                // Runs on every path, including the early network and URL exits, where the field
                // still holds the client from an earlier call, if there was one.
                if (clienteRegistro != null)
                {
                    clienteRegistro.Dispose();
                }
            }

            return isOk;
        }

        /// <summary>
        /// Accepts only absolute URLs whose scheme is http or https; a host name without a scheme
        /// is rejected. TryCreate reports bad or null input by returning false.
        /// </summary>
        public bool validUrl(string url)
        {
            try
            {
                return Uri.TryCreate(url, UriKind.Absolute, out Uri uriResult) && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
            }
            catch (Exception ex)
            {
                PanelConsumoPage.ImprimirLogs(Utility.FlattenException(ex));
                return false;
            }
        }

        /// <summary>
        /// Close path for the X icon or cancel: stops the countdown and closes without sending,
        /// still reporting true to the caller.
        /// </summary>
        private async void CloseDialogEvent()
        {
            if (timerEspera != null)
            {
                timerEspera.Dispose();
            }

            PanelConsumoPage.ImprimirLogs("- Fin cuenta regresiva lista opciones Menú (icono X o cancel)");

            PanelConsumoPage.ImprimirLogs("Fin cuadro de diálogo lista opciones Menú");

            setResultAction?.Invoke(true);
            await Navigation.PopPopupAsync().ConfigureAwait(true);
        }

        /// <summary>
        /// Sends the tapped item with both close buttons disabled, so the popup cannot be dismissed
        /// from the screen during the request. The countdown keeps running meanwhile. On success,
        /// it stops the timer and closes the popup. On failure or an exception, it re-enables the
        /// buttons and the list and clears the held item and every Selected flag, so any option can
        /// be tapped again.
        /// </summary>
        private async void EnviarLista()
        {
            btnCerrar.IsEnabled = false;
            btnCancelar.IsEnabled = false;

            try
            {
                if (itemselectedPlato != null)
                {
                    // Awaited here, so the buttons stay disabled until setOption has finished,
                    // including its timeout.
                    var option = await setOption(itemselectedPlato.id);

                    if (option)
                    {
                        if (timerEspera != null)
                        {
                            timerEspera.Dispose();
                        }

                        PanelConsumoPage.ImprimirLogs("- Fin escoge y envía opción Menú");

                        PanelConsumoPage.ImprimirLogs("- Fin cuenta regresiva lista opciones Menú (Opción escogida)");

                        PanelConsumoPage.ImprimirLogs("Fin cuadro de diálogo lista opciones Menú");

                        setResultAction?.Invoke(true);
                        await Navigation.PopPopupAsync().ConfigureAwait(true);
                    }
                    else
                    {
                        DependencyService.Get<IOpenAppService>().ToastMessage("No se realizó el registro de consumo, intente nuevamente.");

                        PanelConsumoPage.ImprimirLogs("- Fin escoge y envía opción Menú --E-- No se realizó el registro de consumo, intente nuevamente.");

                        btnCerrar.IsEnabled = true;
                        btnCancelar.IsEnabled = true;
                        listViewCompuesta.IsEnabled = true;
                        itemselectedPlato = null;

                        foreach (var v in optionsMenuView)
                        {
                            v.Selected = false;
                        }

                        listViewCompuesta.ItemsSource = null;
                        listViewCompuesta.ItemsSource = optionsMenuView;
                    }
                }
                else
                {
                    // Reached only when no item is held; itemselectedPlato is already null, so
                    // only the controls and flags are reset.
                    PanelConsumoPage.ImprimirLogs("- Fin escoge y envía opción Menú --E-- Escoja una opción de consumo.");

                    btnCerrar.IsEnabled = true;
                    btnCancelar.IsEnabled = true;
                    listViewCompuesta.IsEnabled = true;

                    foreach (var v in optionsMenuView)
                    {
                        v.Selected = false;
                    }

                    listViewCompuesta.ItemsSource = null;
                    listViewCompuesta.ItemsSource = optionsMenuView;
                }
            }
            catch (Exception ex)
            {
                PanelConsumoPage.ImprimirLogs("- Fin escoge y envía opción Menú --E-- No se realizó el registro de consumo. " + Utility.FlattenException(ex));

                btnCerrar.IsEnabled = true;
                btnCancelar.IsEnabled = true;
                listViewCompuesta.IsEnabled = true;
                itemselectedPlato = null;

                foreach (var v in optionsMenuView)
                {
                    v.Selected = false;
                }

                listViewCompuesta.ItemsSource = null;
                listViewCompuesta.ItemsSource = optionsMenuView;
            }
        }

        /// <summary>
        /// Send-button path for the held selection. It shows the spinner, disables every button,
        /// posts through setOption and, on success, stops the countdown and closes. On failure, it
        /// restores the buttons and shows a toast. Unlike EnviarLista, it keeps itemselectedPlato
        /// and the Selected marks, so pressing send again resends the same option, and it leaves
        /// the list's enabled state untouched.
        /// </summary>
        private async void EnviarCommandEvent()
        {
            loadingEnviar.IsVisible = true;
            btnEnviarConsumo.IsEnabled = false;
            btnCerrar.IsEnabled = false;
            btnCancelar.IsEnabled = false;
            lblenviar.IsVisible = false;
            Iconenviar.IsVisible = false;

            // The spinner fade-in finishes before the request starts.
            await loadingEnviar.FadeTo(1, 250);

            try
            {
                if (itemselectedPlato != null)
                {
                    var option = await setOption(itemselectedPlato.id);

                    if (option)
                    {
                        loadingEnviar.IsVisible = false;
                        lblenviar.IsVisible = true;
                        Iconenviar.IsVisible = true;
                        await loadingEnviar.FadeTo(0, 250);

                        if (timerEspera != null)
                        {
                            timerEspera.Dispose();
                        }

                        setResultAction?.Invoke(true);
                        await Navigation.PopPopupAsync().ConfigureAwait(true);
                    }
                    else
                    {
                        loadingEnviar.IsVisible = false;
                        btnEnviarConsumo.IsEnabled = true;
                        btnCerrar.IsEnabled = true;
                        btnCancelar.IsEnabled = true;
                        lblenviar.IsVisible = true;
                        Iconenviar.IsVisible = true;
                        await loadingEnviar.FadeTo(0, 250);

                        DependencyService.Get<IOpenAppService>().ToastMessage("No se realizó el registro de consumo, intente nuevamente.");
                    }
                }
                else
                {
                    // No option held: restore the controls and ask the user, through a toast, to
                    // pick one; nothing is sent.
                    loadingEnviar.IsVisible = false;
                    btnEnviarConsumo.IsEnabled = true;
                    btnCerrar.IsEnabled = true;
                    btnCancelar.IsEnabled = true;
                    lblenviar.IsVisible = true;
                    Iconenviar.IsVisible = true;
                    await loadingEnviar.FadeTo(0, 250);

                    DependencyService.Get<IOpenAppService>().ToastMessage("Escoja una opción de consumo.");
                }
            }
            catch (Exception ex)
            {
                // Any exception from the send or the close restores the controls, so the popup
                // stays usable, then logs the error and shows a toast.
                loadingEnviar.IsVisible = false;
                btnEnviarConsumo.IsEnabled = true;
                btnCerrar.IsEnabled = true;
                btnCancelar.IsEnabled = true;
                lblenviar.IsVisible = true;
                Iconenviar.IsVisible = true;
                await loadingEnviar.FadeTo(0, 250);

                PanelConsumoPage.ImprimirLogs(Utility.FlattenException(ex));

                DependencyService.Get<IOpenAppService>().ToastMessage("No se realizó el registro de consumo.");
            }
        }
    }
}
