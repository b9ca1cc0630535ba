/*
 * Shows a popup in which the user picks a reason for a rating chosen earlier, and posts that
 * reason to the server. The constructor keeps only the reasons whose Tipo matches the rating and
 * starts a countdown whose length comes from the platform service. The popup closes in one of
 * three ways: the countdown reaches zero, the close command runs, or a send succeeds through a
 * list tap or the button command. Each of these calls setResultAction with true. The timer, the
 * selected reason and the page's reason collection are shared by the timer callback, the tap
 * handler and both send paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using SistemaComedor.Class;
using System.Net.Http;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using SistemaComedor.Class.Interfaces;
using Xamarin.Forms.Xaml;

namespace SistemaComedor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MotivoPage : PopupPage
    {
        /// <summary>
        /// Callback from the opener. Every closing path in this page calls it with true; failed
        /// sends leave the popup open and do not call it.
        /// </summary>
        private readonly Action<bool> setResultAction;
        /// <summary>
        /// Read once in the constructor and sent as the idMovil form field.
        /// </summary>
        private string AndroidId;
        /// <summary>
        /// Supplies the usuario (id_emp) and secuencial_tran fields of the request.
        /// </summary>
        private ConsumoObjectClass actualEmpleado;
        /// <summary>
        /// Both command properties build a new Command each time they are read; they reach the XAML
        /// through BindingContext = this, which is set at the end of the constructor.
        /// </summary>
        public ICommand CloseDialog => new Command(CloseDialogEvent);
        public ICommand CalificarCommand => new Command(CalificarCommandEvent);
        /// <summary>
        /// The rating chosen before this popup opened. Its Tipo filters the reasons, and its ID is
        /// sent as opcion.
        /// </summary>
        private ItemCalificacion itemCalificacionSelected;
        /// <summary>
        /// Null until a reason is tapped. A failed tap-send resets it to null, because
        /// ListView_Selected ignores a tap on the reason that is already selected.
        /// </summary>
        private MotivoConsumoClass itemMotivoSelected;
        /// <summary>
        /// Holds only the reasons that match the rating's type. The Selected flags are set on these
        /// items.
        /// </summary>
        private ObservableCollection<MotivoConsumoClass> motivosPage = new ObservableCollection<MotivoConsumoClass>();
        /// <summary>
        /// A new client is created for each request in setCalificacion and disposed in its finally
        /// block.
        /// </summary>
        private HttpClient clienteRegistroCalificacion;
        /// <summary>
        /// SecondsRemaining raises no change notification, so the countdown label is written by
        /// hand on each tick.
        /// </summary>
        private int _SecondsRemaining;
        public int SecondsRemaining
        {
            get { return _SecondsRemaining; }
            set { _SecondsRemaining = value; }
        }
        /// <summary>
        /// Replaced on every tick. Disposing it is how the send and close paths stop the countdown.
        /// </summary>
        private Timer timerEspera;
        public MotivoPage(ItemCalificacion itemCalificacionSelected, ObservableCollection<MotivoConsumoClass> motivos, ConsumoObjectClass actualEmp, Action<bool> setAction)
        {
            InitializeComponent();
            AndroidId = DependencyService.Get<IOpenAppService>().GetAndroidId();

            setResultAction = setAction;
            actualEmpleado = actualEmp;
            // Background taps are ignored and OnBackButtonPressed consumes the back button. The
            // popup therefore leaves only by the close command, by timeout or by a successful
            // send.
            CloseWhenBackgroundIsClicked = false;
            this.itemCalificacionSelected = itemCalificacionSelected;
            // The match ignores case because both sides are lowered, so "Positivo" matches
            // "positivo". A null Tipo on either side throws here.
            List<MotivoConsumoClass> lst = motivos.Where(x => x.Tipo.ToLower().Equals(itemCalificacionSelected.Tipo.ToLower())).ToList();
            foreach (MotivoConsumoClass m in lst)
            {
                motivosPage.Add(m);
            }
            listViewMotivoText.ItemsSource = motivosPage;

            listViewMotivoText.IsVisible = true;


            PanelConsumoPage.ImprimirLogs("Inicio cuadro de diálogo Motivo calificación");

            PanelConsumoPage.ImprimirLogs("- Inicio cuenta regresiva Motivo calificación");
            string time = DependencyService.Get<IOpenAppService>().GetTimeoutOptions();
            // int.Parse throws on a non-numeric value, and then construction fails. A value of
            // "30" gives a 30-second countdown.
            int SegundosDependenciaCalificacion = int.Parse(time);
            // The label shows the full starting value until the first tick, one second later.
            timeCalif.Text = "Tiempo de espera: " + SegundosDependenciaCalificacion.ToString() + " seg.";
            SecondsRemaining = SegundosDependenciaCalificacion;
            // A one-shot timer fires once, one second later, and never repeats. Each tick makes the
            // next one, so ticks never overlap. The countdown stops once the field is disposed.
            timerEspera = new Timer(_ =>
            {
                TiempoEspera();
            }, null, 1000, Timeout.Infinite);

            BindingContext = this;
        }
        /// <summary>
        /// Runs on a thread-pool thread, since it is a System.Threading.Timer callback. With a
        /// start of 3, the ticks at 1, 2 and 3 seconds show 2, 1 and 0, and the tick at 4 seconds
        /// finds 0 and closes. A start of 0 closes at the first tick.
        /// </summary>
        private async void TiempoEspera()
        {
            if (SecondsRemaining > 0)
            {
                Console.WriteLine("Tiempo: " + SecondsRemaining.ToString());
                SecondsRemaining -= 1;
                // Label changes must happen on the UI thread, so the update is marshalled there
                // from the timer thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    timeCalif.Text = "Tiempo de espera: " + SecondsRemaining.ToString() + " seg.";
                });
                // Disposes the timer whose callback is running now, then schedules a fresh
                // one-shot timer for the next second.
                timerEspera.Dispose();
                timerEspera = new Timer(_ =>
                {
                    TiempoEspera();
                }, null, 1000, Timeout.Infinite);
            }
            else
            {
                timerEspera?.Dispose();

                PanelConsumoPage.ImprimirLogs("- Fin cuenta regresiva Motivo calificación (cierra en tiempo 0)");
                PanelConsumoPage.ImprimirLogs("Fin cuadro de diálogo Motivo calificación");
                timerEspera.Dispose();
                // In this path the result is reported before the popup is popped. The send paths
                // pop first and report after.
                setResultAction?.Invoke(true);
                await Navigation.PopPopupAsync().ConfigureAwait(true);
            }
        }
        /// <summary>
        /// Handles a tap on a reason. It marks only the tapped reason as Selected, locks the list
        /// and starts the send. A second tap on the reason already selected returns at once, so
        /// that reason is not sent twice.
        /// </summary>
        void ListView_Selected(object sender, ItemTappedEventArgs e)
        {

            PanelConsumoPage.ImprimirLogs("- Inicio escoge y envía motivo");
            if (e.Item == null)
                return;

            MotivoConsumoClass item = e.Item as MotivoConsumoClass;
            // The first selection also enables the send button.
            if (itemMotivoSelected == null)
            {
                itemMotivoSelected = item;
                btnCalificarmot.IsEnabled = true;
            }
            else
            {
                // Reasons are compared by ID, not by reference.
                if (item.ID.Equals(itemMotivoSelected.ID))
                {
                    return;
                }
                else
                {
                    itemMotivoSelected = item;
                }
            }

            foreach (MotivoConsumoClass mot in motivosPage)
            {
                if (mot != item)
                {
                    mot.Selected = false;
                }
                else
                {
                    mot.Selected = true;
                }
            }


            // Setting ItemsSource to null and back makes the list rebuild its cells, so the new
            // Selected flags are drawn.
            listViewMotivoText.ItemsSource = null;
            listViewMotivoText.ItemsSource = motivosPage;
            // The list is disabled while the send runs, so no other reason can be tapped.
            // EnviarCalificacion enables it again on failure.
            listViewMotivoText.IsEnabled = false;
            // EnviarCalificacion is async void. This call returns as soon as it first awaits, and
            // the outcome is handled inside it.
            EnviarCalificacion();
        }
        /// <summary>
        /// Returning true consumes the hardware back button, so it never closes the popup.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
        /// <summary>
        /// Returns false when no network is active, the server URL is invalid, the status is not a success,
        /// the body is "-1", or an exception occurs. Returns true only on a success status with any
        /// other body.
        /// </summary>
        private async Task<Boolean> setCalificacion(string option, string motivo)
        {
            // Starts true, and each failure branch below sets it to false.
            Boolean isOk = true;
            try
            {
                PanelConsumoPage.ImprimirLogs("-- Inicio Registrando Motivo ws");
                // The start time is kept as a time of day so it can be subtracted from the end
                // time for the duration log.
                TimeSpan iniciows = TimeSpan.Parse(DateTime.Now.ToString("HH\\:mm\\:ss\\.fff"));

                bool isNetworkActive = DependencyService.Get<IOpenAppService>().IsNetworkActive();
                if (isNetworkActive)
                {
                    // Only the base server URL is checked, before the API path and endpoint name
                    // are appended to it.
                    if (validUrl(PanelConsumoPage.urlServer))
                    {
                        // The final address is urlServer, then URLAPI, then
                        // "RegistroOpcionCalificacion".
                        Uri uri = new Uri(string.Format(PanelConsumoPage.urlServer + PanelConsumoPage.URLAPI + "RegistroOpcionCalificacion", string.Empty));
                        DateTime ahora = DateTime.Now;
                        // Builds the timestamp as year-month-day hour:minute:second, padding each
                        // part after the year to two digits, so 7 becomes 07.
                        string fecha = ahora.Year.ToString() + "-" + ahora.Month.ToString().PadLeft(2, '0') + "-" + ahora.Day.ToString().PadLeft(2, '0')
                        + " " + ahora.Hour.ToString().PadLeft(2, '0') + ":" + ahora.Minute.ToString().PadLeft(2, '0') + ":" + ahora.Second.ToString().PadLeft(2, '0');

                        clienteRegistroCalificacion = new HttpClient();
                        // A request slower than 30 seconds ends in TaskCanceledException, which is
                        // caught below.
                        clienteRegistroCalificacion.Timeout = TimeSpan.FromSeconds(30);
                        var requestData = new Dictionary<string, string>();
                        requestData.Add("empresa", PanelConsumoPage.empresa);
                        requestData.Add("fecha", fecha);
                        requestData.Add("idMovil", AndroidId);
                        requestData.Add("usuario", actualEmpleado.id_emp);
                        requestData.Add("opcion", option);
                        requestData.Add("secuencial_tran", actualEmpleado.secuencial_transaccion.ToString());
                        requestData.Add("motivo", motivo);
                        var pairs = requestData.Select(kvp => kvp.Key + ": " + kvp.Value);
                        // Every form field and its value is written to the console.
                        Console.WriteLine("SistemaComedor {0}", "Parametros ->" + string.Join(",", pairs.ToArray()));
                        var content = new MultipartFormDataContent();
                        var request = new FormUrlEncodedContent(requestData);

                        content.Add(request);
                        // The fields are posted as an application/x-www-form-urlencoded body.
                        HttpResponseMessage response = await clienteRegistroCalificacion.PostAsync(uri, request);
                        if (response.IsSuccessStatusCode)
                        {
                            string result = await response.Content.ReadAsStringAsync();
                            // A body of exactly "-1" counts as a rejection, even though the HTTP
                            // status was a success.
                            if (!result.Equals("-1"))
                            {
                                PanelConsumoPage.ImprimirLogs("-- Respuesta RegistroOpcionCalificacion -> " + result);
                                TimeSpan finws = TimeSpan.Parse(DateTime.Now.ToString("HH\\:mm\\:ss\\.fff"));
                                TimeSpan elapsed = finws - iniciows;
                                PanelConsumoPage.ImprimirLogs("-- Fin Registrando Motivo ws demora: " + elapsed.ToString("hh\\:mm\\:ss\\.fff"));
                            }
                            else
                            {
                                PanelConsumoPage.ImprimirLogs("-- Error RegistroOpcionCalificacion -> " + response.ReasonPhrase.ToString());
                                TimeSpan finws = TimeSpan.Parse(DateTime.Now.ToString("HH\\:mm\\:ss\\.fff"));
                                TimeSpan elapsed = finws - iniciows;
                                PanelConsumoPage.ImprimirLogs("-- Fin Registrando Motivo ws demora: " + elapsed.ToString("hh\\:mm\\:ss\\.fff"));
                                isOk = false;
                            }
                        }
                        else
                        {
                            PanelConsumoPage.ImprimirLogs("-- Error RegistroOpcionCalificacion ->" + response.RequestMessage.ToString());
                            TimeSpan finws = TimeSpan.Parse(DateTime.Now.ToString("HH\\:mm\\:ss\\.fff"));
                            TimeSpan elapsed = finws - iniciows;
                            PanelConsumoPage.ImprimirLogs("-- Fin Registrando Motivo ws demora: " + elapsed.ToString("hh\\:mm\\:ss\\.fff"));
                            isOk = false;
                        }
                    }
                    else
                    {
                        isOk = false;
                        PanelConsumoPage.ImprimirLogs("-- Fin Registrando Motivo ws --E-- Url inválida");
                    }
                }
                else
                {
                    isOk = false;
                    PanelConsumoPage.ImprimirLogs("-- Fin Registrando Motivo ws --E-- Sin internet");
                }
                return isOk;
            }
            catch (System.Threading.Tasks.TaskCanceledException toe)
            {
                PanelConsumoPage.ImprimirLogs("-- Fin Registrando Motivo ws --E-- " + Utility.FlattenException(toe));
                isOk = false;
                return isOk;
            }
            catch (Exception ex)
            {
                PanelConsumoPage.ImprimirLogs("-- Fin Registrando Motivo ws --E-- " + Utility.FlattenException(ex));
                isOk = false;
                return isOk;
            }
            finally
            {
                // Runs on every path, exceptions included. The field keeps its reference to the
                // disposed client until the next call replaces it.
                if (clienteRegistroCalificacion != null)
                    clienteRegistroCalificacion.Dispose();
            }
        }
        public bool validUrl(string url)
        {
            try
            {
                Uri uri;
                return Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
            }
            catch (Exception ex)
            {
                PanelConsumoPage.ImprimirLogs(Utility.FlattenException(ex));
                return false;
            }
        }
        /// <summary>
        /// Stops the countdown first so the timer cannot also close the popup. It then reports true
        /// and pops, the same order as the timeout path.
        /// </summary>
        private async void CloseDialogEvent()
        {
            timerEspera?.Dispose();


            PanelConsumoPage.ImprimirLogs("- Fin cuenta regresiva Motivo calificación (icono X o cancelar)");
            PanelConsumoPage.ImprimirLogs("Fin cuadro de diálogo Motivo calificación");
            setResultAction?.Invoke(true);
            await Navigation.PopPopupAsync().ConfigureAwait(true);
        }
        /// <summary>
        /// The send path started by a list tap. The close and cancel buttons are disabled during
        /// the request, but the countdown keeps running. On success it stops the timer, pops the
        /// popup, then reports true. On failure it re-enables the controls, clears the selection
        /// and shows a toast.
        /// </summary>
        private async void EnviarCalificacion()
        {
            btnCerrar.IsEnabled = false;
            btnCancelar.IsEnabled = false;
            try
            {
                if (itemCalificacionSelected != null)
                {
                    // The rating's ID is sent as opcion and the reason's ID as motivo.
                    Boolean isOk = await setCalificacion(itemCalificacionSelected.ID, itemMotivoSelected.ID);
                    if (isOk)
                    {
                        timerEspera?.Dispose();
                        PanelConsumoPage.ImprimirLogs("- Fin escoge y envía motivo");
                        PanelConsumoPage.ImprimirLogs("- Fin cuenta regresiva Motivo calificación (Motivo escogida)");
                        PanelConsumoPage.ImprimirLogs("Fin cuadro de diálogo Motivo calificación");
                        await Navigation.PopPopupAsync().ConfigureAwait(true);
                        setResultAction?.Invoke(true);
                    }
                    else
                    {
                        btnCerrar.IsEnabled = true;
                        btnCancelar.IsEnabled = true;
                        listViewMotivoText.IsEnabled = true;
                        // Clearing the selection lets the user tap the same reason again to retry.
                        // Otherwise ListView_Selected would ignore that tap.
                        itemMotivoSelected = null;

                        foreach (MotivoConsumoClass mot in motivosPage)
                        {
                            mot.Selected = false;
                        }

                        // The list is rebound so the cleared Selected flags are drawn.
                        listViewMotivoText.ItemsSource = null;
                        listViewMotivoText.ItemsSource = motivosPage;

                        PanelConsumoPage.ImprimirLogs("- Fin escoge y envía motivo --E-- No se realizó el registro de su calificación, intente nuevamente.");
                        DependencyService.Get<IOpenAppService>().ToastMessage("No se realizó el registro de su calificación, intente nuevamente.");
                    }
                }
                else
                {
                    btnCerrar.IsEnabled = true;
                    btnCancelar.IsEnabled = true;
                    listViewMotivoText.IsEnabled = true;
                    foreach (MotivoConsumoClass mot in motivosPage)
                    {
                        mot.Selected = false;
                    }

                    listViewMotivoText.ItemsSource = null;
                    listViewMotivoText.ItemsSource = motivosPage;

                    PanelConsumoPage.ImprimirLogs("- Fin escoge y envía motivo --E-- Escoja una opción de consumo.");
                    DependencyService.Get<IOpenAppService>().ToastMessage("Escoja una opción de consumo.");
                }
            }
            catch (Exception ex)
            {
                // Any exception during the send gets the same reset and toast as a server failure,
                // with the exception added to the log.
                btnCerrar.IsEnabled = true;
                btnCancelar.IsEnabled = true;
                listViewMotivoText.IsEnabled = true;
                itemMotivoSelected = null;

                foreach (MotivoConsumoClass mot in motivosPage)
                {
                    mot.Selected = false;
                }

                listViewMotivoText.ItemsSource = null;
                listViewMotivoText.ItemsSource = motivosPage;

                PanelConsumoPage.ImprimirLogs("- Fin escoge y envía motivo --E-- No se realizó el registro de su calificación, intente nuevamente." + Utility.FlattenException(ex));
                DependencyService.Get<IOpenAppService>().ToastMessage("No se realizó el registro de su calificación, intente nuevamente.");
            }
        }
        /// <summary>
        /// The send path started by the button. It hides the label and icon, shows a spinner and
        /// fades it in over 250 ms before calling the server. Unlike the tap path, a failure keeps
        /// itemMotivoSelected and re-enables the button, so a retry sends the same reason.
        /// </summary>
        private async void CalificarCommandEvent()
        {
            PanelConsumoPage.ImprimirLogs("- Inicio envía motivo");
            loadingCalificarmot.IsVisible = true;
            btnCalificarmot.IsEnabled = false;
            btnCerrar.IsEnabled = false;
            btnCancelar.IsEnabled = false;
            lblcalificarmot.IsVisible = false;
            Iconcalificarmot.IsVisible = false;
            await loadingCalificarmot.FadeTo(1, 250);
            try
            {
                if (itemCalificacionSelected != null)
                {
                    Boolean isOk = await setCalificacion(itemCalificacionSelected.ID, itemMotivoSelected.ID);
                    if (isOk)
                    {
                        // Stops the countdown before the fade-out and pop, so a tick cannot close
                        // the popup a second time.
                        timerEspera?.Dispose();
                        loadingCalificarmot.IsVisible = false;
                        lblcalificarmot.IsVisible = true;
                        Iconcalificarmot.IsVisible = true;
                        // The spinner fades out before the popup is popped. After the pop, the
                        // opener is told the result.
                        await loadingCalificarmot.FadeTo(0, 250);
                        PanelConsumoPage.ImprimirLogs("- Fin envía motivo");
                        PanelConsumoPage.ImprimirLogs("- Fin cuenta regresiva Motivo calificación (Motivo escogida)");
                        PanelConsumoPage.ImprimirLogs("Fin cuadro de diálogo Motivo calificación");
                        await Navigation.PopPopupAsync().ConfigureAwait(true);
                        setResultAction?.Invoke(true);
                    }
                    else
                    {
                        // Restores the button, the close controls, the label and the icon so the
                        // user can retry. Nothing is sent again until the button is pressed.
                        loadingCalificarmot.IsVisible = false;
                        btnCalificarmot.IsEnabled = true;
                        btnCerrar.IsEnabled = true;
                        btnCancelar.IsEnabled = true;
                        lblcalificarmot.IsVisible = true;
                        Iconcalificarmot.IsVisible = true;
                        await loadingCalificarmot.FadeTo(0, 250);
                        PanelConsumoPage.ImprimirLogs("- Fin envía motivo --E-- No se realizó el registro de su calificación, intente nuevamente.");
                        DependencyService.Get<IOpenAppService>().ToastMessage("No se realizó el registro de su calificación, intente nuevamente.");
                    }
                }
                else
                {
                    // Reached only when no rating was passed in. The controls are restored, and a
                    // toast asks the user to choose a consumption option.
                    loadingCalificarmot.IsVisible = false;
                    btnCalificarmot.IsEnabled = true;
                    btnCerrar.IsEnabled = true;
                    btnCancelar.IsEnabled = true;
                    lblcalificarmot.IsVisible = true;
                    Iconcalificarmot.IsVisible = true;
                    await loadingCalificarmot.FadeTo(0, 250);
                    PanelConsumoPage.ImprimirLogs("- Fin envía motivo --E-- Escoja una opción de consumo.");
                    DependencyService.Get<IOpenAppService>().ToastMessage("Escoja una opción de consumo.");
                }
            }
            catch (Exception ex)
            {
                // Any exception restores the controls exactly as a failed send does, and the log
                // line adds the flattened exception.
                loadingCalificarmot.IsVisible = false;
                btnCalificarmot.IsEnabled = true;
                btnCerrar.IsEnabled = true;
                btnCancelar.IsEnabled = true;
                lblcalificarmot.IsVisible = true;
                Iconcalificarmot.IsVisible = true;
                await loadingCalificarmot.FadeTo(0, 250);
                PanelConsumoPage.ImprimirLogs("- Fin envía motivo --E-- No se realizó el registro de su calificación, intente nuevamente." + Utility.FlattenException(ex));
                DependencyService.Get<IOpenAppService>().ToastMessage("No se realizó el registro de su calificación, intente nuevamente.");
            }
        }
    }
}
