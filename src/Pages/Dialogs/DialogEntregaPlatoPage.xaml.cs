/*
 * Shows a popup for one employee's meal consumption record that closes itself after a countdown
 * unless the user confirms, cancels or closes it first. The constructor reads the timeout and the
 * device id from the platform service, binds the record to the view and starts a one-shot timer
 * whose callback, TiempoEspera, counts down one second per tick and closes the popup at zero.
 * Confirming stops the countdown and calls actualizarEstadoConsumo, which posts the record's
 * identifiers and the current local time as a form to the server. On success the popup closes;
 * otherwise the buttons come back and the countdown resumes. Every path that closes the popup
 * first calls the caller's callback with true.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using SistemaComedor.Class;
using SistemaComedor.Class.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SistemaComedor.Pages.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DialogEntregaPlatoPage : PopupPage
    {
        /// <summary>
        /// Callback supplied by the caller. Every closing path (X icon, cancel, successful confirm,
        /// countdown at zero) invokes it with true before popping the popup, and the failure paths
        /// of confirm never invoke it, so false is never passed.
        /// </summary>
        readonly Action<bool> setResultAction;
        /// <summary>
        /// Created anew for each update request and disposed in that request's finally block.
        /// </summary>
        private HttpClient clienteAceptaConsumo;
        /// <summary>
        /// Device id read once in the constructor from the platform service and sent as the idMovil
        /// form field.
        /// </summary>
        private string AndroidId = null;
        /// <summary>
        /// Consumption record being delivered. It is also the BindingContext, and its id_emp and
        /// secuencial_transaccion become the idemp and secuencial_tran fields of the update
        /// request.
        /// </summary>
        public ConsumoObjectClass actualEmpleado;
        /// <summary>
        /// Seconds left before the popup closes itself. TiempoEspera decrements this backing field
        /// directly, and the property only wraps it with a plain get and set.
        /// </summary>
        private int _SecondsRemaining;
        /// <summary>
        /// Current one-shot countdown timer. It is replaced on each tick and after a failed
        /// confirm, so each handler disposes whichever instance the field holds at that moment.
        /// </summary>
        System.Threading.Timer timerEspera;
        public int SecondsRemaining
        {
            get { return _SecondsRemaining; }
            set { _SecondsRemaining = value; }
        }

        public DialogEntregaPlatoPage(ConsumoObjectClass actualEmp, Action<bool> setAction)
        {
            InitializeComponent();
            AndroidId = DependencyService.Get<IOpenAppService>().GetAndroidId();
            actualEmpleado = actualEmp;
            BindingContext = actualEmp;
            setResultAction = setAction;
            // Tapping outside does not close the popup, so the only exits are the three tapped
            // handlers and the countdown, each of which invokes setResultAction.
            CloseWhenBackgroundIsClicked = false;

            System.Console.WriteLine("Dialog Current: "+actualEmp.ToString());
            System.Console.WriteLine("Dialog Current Cédula: " + actualEmp.identificacion);

            PanelConsumoPage.ImprimirLogs("Inicio cuadro de diálogo Entrega opción Menú");

            PanelConsumoPage.ImprimirLogs("- Inicio cuenta regresiva Entrega opción Menú");
            // int.Parse throws FormatException on a non-numeric timeout string, and the
            // constructor then fails before any timer exists. Example: a value of 10 shows 10,
            // then 9 after one second, and so on down to 0 after ten seconds. The eleventh tick
            // finds zero and closes, so the popup lives about eleven seconds. Zero or a negative
            // value closes it on the first tick, one second after opening.
            int tiempoCierre = int.Parse(DependencyService.Get<IOpenAppService>().GetTimeoutOptions());
            time.Text = "Tiempo de espera: " + tiempoCierre + " seg.";
            SecondsRemaining = tiempoCierre;
            // Due in 1000 ms with Timeout.Infinite as its period, so it fires once, and
            // TiempoEspera schedules each following tick itself. The callback runs on a
            // thread-pool thread, not the UI thread.
            timerEspera = new System.Threading.Timer((_) =>
            {
                TiempoEspera();
            }, null, 1000, Timeout.Infinite);
            //Eventos tapped
            clicCloseDialog.Tapped += async (sender, e) =>
            {
                // The close icon and cancel handlers differ only in their log text. Both stop the
                // countdown, report true and pop the popup without sending anything to the server.
                if (timerEspera != null)
                {
                    timerEspera.Dispose();
                }
                PanelConsumoPage.ImprimirLogs("- Fin cuenta regresiva Entrega opción Menú (icono X)");
                PanelConsumoPage.ImprimirLogs("Fin cuadro de diálogo  Entrega opción Menú");
                setResultAction?.Invoke(true);
                await Navigation.PopPopupAsync().ConfigureAwait(true);
            };
            clicCancelDialog.Tapped += async (sender, e) =>
            {
                if (timerEspera != null)
                {
                    timerEspera.Dispose();
                }
                PanelConsumoPage.ImprimirLogs("- Fin cuenta regresiva Entrega opción Menú (cancel)");
                PanelConsumoPage.ImprimirLogs("Fin cuadro de diálogo  Entrega opción Menú");
                setResultAction?.Invoke(true);
                await Navigation.PopPopupAsync().ConfigureAwait(true);
            };
            clicConfirmar.Tapped += async (sender, e) =>
            {
                PanelConsumoPage.ImprimirLogs("- Inicio envía opción entregada");
                // The loading state disables all three buttons so that close, cancel or a second
                // confirm cannot run during the request, and the countdown stops so that it cannot
                // close the popup mid-request. A failure starts it again where it was.
                timerEspera?.Dispose();
                loadingConfirmar.IsVisible = true;
                btnConfirmarConsumo.IsEnabled = false;
                btnCerrar.IsEnabled = false;
                btnCancelar.IsEnabled = false;
                lblconfirmar.IsVisible = false;
                Iconconfirmar.IsVisible = false;
                // The fade is awaited, so the request starts only after the spinner is fully
                // shown, 250 ms later.
                await loadingConfirmar.FadeTo(1, 250);
                try
                {
                    // actualizarEstadoConsumo catches exceptions raised in its body and returns
                    // false, so the catch below mainly covers failures in the UI and animation
                    // calls around it.
                    bool status = await actualizarEstadoConsumo();
                    if (status)
                    {
                        // On success the countdown stays stopped. On failure it goes on and will
                        // close the dialog when it reaches zero.
                        if (timerEspera != null)
                        {
                            timerEspera.Dispose();
                        }
                        loadingConfirmar.IsVisible = false;
                        lblconfirmar.IsVisible = true;
                        Iconconfirmar.IsVisible = true;
                        await loadingConfirmar.FadeTo(0, 250);
                        PanelConsumoPage.ImprimirLogs("- Fin envía opción entregada");
                        PanelConsumoPage.ImprimirLogs("- Fin cuenta regresiva Entrega opción Menú (Botón confirmar)");
                        PanelConsumoPage.ImprimirLogs("Fin cuadro de diálogo Entrega opción Menú");
                        DependencyService.Get<IOpenAppService>().ToastMessage("Consumo entregado exitosamente.");
                        setResultAction?.Invoke(true);
                        await Navigation.PopPopupAsync().ConfigureAwait(true);
                    }
                    else
                    {
                        // The popup stays open and setResultAction is not invoked on this path.
                        // The re-enabled buttons let the user retry, cancel or close.
                        timerEspera = new System.Threading.Timer((_) => TiempoEspera(), null, 1000, Timeout.Infinite);
                        loadingConfirmar.IsVisible = false;
                        btnConfirmarConsumo.IsEnabled = true;
                        btnCerrar.IsEnabled = true;
                        btnCancelar.IsEnabled = true;
                        lblconfirmar.IsVisible = true;
                        Iconconfirmar.IsVisible = true;
                        await loadingConfirmar.FadeTo(0, 250);
                        DependencyService.Get<IOpenAppService>().ToastMessage("No se realizó la actualización del consumo, intente nuevamente.");
                        PanelConsumoPage.ImprimirLogs("- Fin envía opción entregada --E-- No se realizó el registro de consumo, intente nuevamente.");
                    }
                }
                catch (Exception ex)
                {
                    // Same recovery as a false result, with the exception text added to the log.
                    // The return ends the handler with the popup still open.
                    timerEspera = new System.Threading.Timer((_) => TiempoEspera(), null, 1000, Timeout.Infinite);
                    loadingConfirmar.IsVisible = false;
                    btnConfirmarConsumo.IsEnabled = true;
                    btnCerrar.IsEnabled = true;
                    btnCancelar.IsEnabled = true;
                    lblconfirmar.IsVisible = true;
                    Iconconfirmar.IsVisible = true;
                    await loadingConfirmar.FadeTo(0, 250);
                    PanelConsumoPage.ImprimirLogs("- Fin envía opción entregada --E-- No se realizó la actualización del consumo. " + Utility.FlattenException(ex));
                    DependencyService.Get<IOpenAppService>().ToastMessage("No se realizó la actualización del consumo.");
                    return;
                }
            };
        }

        /// <summary>
        /// Called by each timer tick. While seconds remain, it decrements the count, refreshes the
        /// label and schedules the next tick. At zero it stops the timer, reports true and closes
        /// the popup.
        /// </summary>
        private async void TiempoEspera()
        {
            if (SecondsRemaining > 0)
            {
                Console.WriteLine("Tiempo: " + SecondsRemaining);
                _SecondsRemaining--;
                // Label changes must run on the main thread, so the update is posted there. The
                // lambda reads SecondsRemaining after the decrement, so a count of 5 shows 4.
                Device.BeginInvokeOnMainThread(() =>
                {
                    time.Text = "Tiempo de espera: " + SecondsRemaining + " seg.";
                });
                // Each tick replaces the one-shot timer with a new one due in 1000 ms with no
                // period, so the countdown advances one second per tick and stops as soon as no new
                // timer is created.
                timerEspera.Dispose();
                timerEspera = new System.Threading.Timer((_) =>
                {
                    TiempoEspera();
                }, null, 1000, Timeout.Infinite);
            }
            else
            {
                // No new timer is created in this branch, so the countdown ends with this tick.
                if (timerEspera != null)
                {
                    timerEspera.Dispose();
                }
                PanelConsumoPage.ImprimirLogs("- Fin cuenta regresiva Entrega opción Menú (cierra en tiempo 0)");
                PanelConsumoPage.ImprimirLogs("Fin cuadro de diálogo Entrega opción Menú");
                timerEspera.Dispose();
                setResultAction?.Invoke(true);
                await Navigation.PopPopupAsync().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Returns true only when the device reports a network, urlServer passes validUrl, the POST
        /// returns a success status and the body is anything but the exact string -1. Every other
        /// outcome, including an exception in the body, is logged and yields false.
        /// </summary>
        private async Task<bool> actualizarEstadoConsumo()
        {
            bool isOk = true;
            try
            {
                PanelConsumoPage.ImprimirLogs("-- Inicio actualizando estado consumo ws");
                // The time is formatted with HH, the 24-hour clock, so only a request that crosses
                // midnight yields a negative elapsed time in the log.
                TimeSpan start_time = TimeSpan.Parse(DateTime.Now.ToString(@"HH\:mm\:ss\.fff"));
                bool isNetworkActive = DependencyService.Get<IOpenAppService>().IsNetworkActive();
                // With no network, no request is made and false is returned, so the dialog stays
                // open for a retry.
                if (isNetworkActive)
                {
                    // Only the base server address is checked. The API path and the endpoint name
                    // are appended afterwards without further checks.
                    var urlOk = validUrl(PanelConsumoPage.urlServer);
                    if (urlOk)
                    {
                        Uri url = new Uri(String.Format(PanelConsumoPage.urlServer + PanelConsumoPage.URLAPI + "ActualizaEstadoConsumo", string.Empty));
                        // Builds the local time as yyyy-MM-dd HH:mm:ss with zero padding, for
                        // example 2024-03-05 07:04:09. The clock is read once, so all parts are of
                        // the same instant.
                        DateTime ahora = DateTime.Now;
                        string current = ahora.Year.ToString() + "-" + ahora.Month.ToString().PadLeft(2, '0') + "-" + ahora.Day.ToString().PadLeft(2, '0') + " " + ahora.Hour.ToString().PadLeft(2, '0') + ":" + ahora.Minute.ToString().PadLeft(2, '0') + ":" + ahora.Second.ToString().PadLeft(2, '0');

                        clienteAceptaConsumo = new HttpClient();
                        // A request that takes longer than 30 seconds is cancelled and surfaces as
                        // TaskCanceledException, caught below, so the method returns false.
                        clienteAceptaConsumo.Timeout = TimeSpan.FromSeconds(30);
                        // The five keys are distinct literals, so Dictionary.Add cannot throw on a
                        // duplicate key here.
                        Dictionary<string, string> paramMap = new Dictionary<string, string>();
                        paramMap.Add("empresa", PanelConsumoPage.empresa);
                        paramMap.Add("fecha", current);
                        paramMap.Add("idMovil", AndroidId);
                        paramMap.Add("idemp", actualEmpleado.id_emp);
                        paramMap.Add("secuencial_tran", actualEmpleado.secuencial_transaccion.ToString());

                        // Logs the pairs as key: value joined by commas, to trace what was sent.
                        var parameters = paramMap.Select(kvp => kvp.Key + ": " + kvp.Value.ToString());
                        Console.WriteLine("SistemaComedor {0}", "Parametros ->" + String.Join(",", parameters.ToArray()));
                        MultipartFormDataContent multiPartContent = new MultipartFormDataContent();
                        // FormUrlEncodedContent sends the five pairs as an
                        // application/x-www-form-urlencoded body.
                        HttpContent content = new FormUrlEncodedContent(paramMap);
                        multiPartContent.Add(content);

                        //getresponse
                        var response = await clienteAceptaConsumo.PostAsync(url, content);
                        // A success status alone is not enough, because the server's body is
                        // checked next.
                        if (response.IsSuccessStatusCode)
                        {
                            string dataString = await response.Content.ReadAsStringAsync();
                            // Equals is an exact ordinal comparison, so only a body of exactly -1
                            // counts as a rejection, and any other text counts as success.
                            if (!dataString.Equals("-1"))
                            {
                                PanelConsumoPage.ImprimirLogs("-- Respuesta ActualizaEstadoConsumo -> " + dataString);
                                TimeSpan end_time = TimeSpan.Parse(DateTime.Now.ToString(@"HH\:mm\:ss\.fff"));
                                // Subtracts time-of-day values. For example, 10:15:02.250 minus
                                // 10:15:01.900 logs 00:00:00.350.
                                var tiempoProceso = end_time - start_time;
                                PanelConsumoPage.ImprimirLogs("-- Fin actualizando estado consumo ws demora: " + tiempoProceso.ToString(@"hh\:mm\:ss\.fff"));
                            }
                            else
                            {
                                PanelConsumoPage.ImprimirLogs("-- Error ActualizaEstadoConsumo -> " + response.RequestMessage.ToString());
                                TimeSpan end_time = TimeSpan.Parse(DateTime.Now.ToString(@"HH\:mm\:ss\.fff"));
                                var tiempoProceso = end_time - start_time;
                                PanelConsumoPage.ImprimirLogs("-- Fin actualizando estado consumo ws demora: " + tiempoProceso.ToString(@"hh\:mm\:ss\.fff"));
                                isOk = false;
                            }

                        }
                        else
                        {
                            // A non-success status logs the request message, not the response
                            // body, next to the elapsed time.
                            TimeSpan end_time = TimeSpan.Parse(DateTime.Now.ToString(@"HH\:mm\:ss\.fff"));
                            var tiempoProceso = end_time - start_time;
                            PanelConsumoPage.ImprimirLogs("-- Fin actualizando estado consumo ws demora: " + tiempoProceso.ToString(@"hh\:mm\:ss\.fff") + " --E-- " + response.RequestMessage.ToString());
                            isOk = false;
                        }
                    }
                    else
                    {
                        isOk = false;
                        PanelConsumoPage.ImprimirLogs("-- Fin actualizando estado consumo ws --E-- Url inválida");
                    }
                }
                else
                {
                    isOk = false;
                    PanelConsumoPage.ImprimirLogs("-- Fin actualizando estado consumo ws --E-- Sin internet");
                }
            }
            catch (TaskCanceledException ex)
            {
                // HttpClient reports its 30-second timeout as TaskCanceledException. It is logged
                // and handled the same way as any other exception.
                PanelConsumoPage.ImprimirLogs("-- Fin actualizando estado consumo ws --E-- " + Utility.FlattenException(ex));
                isOk = false;
            }
            catch (Exception ex)
            {
                PanelConsumoPage.ImprimirLogs("-- Fin actualizando estado consumo ws --E-- " + Utility.FlattenException(ex));
                isOk = false;
            }
            finally
            {
                // When this call returns before creating a client, the field still holds the
                // already disposed client of an earlier call. A repeated Dispose on HttpClient has
                // no effect.
                if (clienteAceptaConsumo != null)
                {
                    clienteAceptaConsumo.Dispose();
                }
            }

            return isOk;
        }

        /// <summary>
        /// Accepts only an absolute URI whose scheme is http or https. A relative path, another
        /// scheme or null yields false, because Uri.TryCreate reports these cases through its
        /// return value instead of throwing.
        /// </summary>
        public bool validUrl(string url)
        {
            try
            {
                Uri uriResult;

                return Uri.TryCreate(url, UriKind.Absolute, out uriResult)
                    && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
            }
            catch (Exception ex)
            {
                PanelConsumoPage.ImprimirLogs(Utility.FlattenException(ex));
                return false;
            }

        }
    }
}
