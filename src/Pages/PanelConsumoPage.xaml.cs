/*
 * Runs a kiosk page that loads a saved device configuration, shows a live clock and one of three
 * lists chosen by a device mode, and polls a web service for the latest consumption marks. The
 * constructor either requests permissions first or calls InitializeApp directly. InitializeApp
 * reads the pipe-separated config, settles the mode and arms two one-shot timers.
 * GetPeticionSucesiva posts the company, date, terminal and device id, keeps the returned records
 * and fetches the photo of a newly seen first record, then re-arms its own timer. OnAppearing
 * re-creates both timers when the page is shown again.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Collections.ObjectModel;
using Rg.Plugins.Popup.Extensions;
using System.Threading.Tasks;
using System.Threading;
using Newtonsoft.Json;
using Xamarin.Forms;
using System.Linq;
using SistemaComedor.Class.Interfaces;
using SistemaComedor.Class;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Windows.Input;

namespace SistemaComedor.Pages
{
    [XamlFilePath("C:\\Users\\Garvedex\\Documents\\StylesConsumo\\SistemaComedor\\SistemaComedor\\SistemaComedor\\Pages\\PanelConsumoPage.xaml")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PanelConsumoPage : ContentPage
    {
        /// <summary>
        /// Expression-bodied, so every read of the property builds a new Command that calls
        /// OnShowConfig.
        /// </summary>
        public ICommand ShowConfigCommand => new Command(OnShowConfig);
        /// <summary>
        /// Minutes added to horaLocal for the end time written to the startup log.
        /// </summary>
        private int tiempo = 10;

        ObservableCollection<ConsumoObjectClass> ListaEmpleados;
        ObservableCollection<ConsumoObjectClass> ListaPanelConsumoEmpleados;

        System.Threading.Timer timerMarcaciones;
        System.Threading.Timer timerLista;
        /// <summary>
        /// Sequence number of the newest record seen by the poll; 0 means none has been seen yet,
        /// or the last response was empty.
        /// </summary>
        int secuencial_transaccion = 0;
        int repeticion = 0;
        string AndroidId = "";
        private HttpClient clientMarca;
        private HttpClient clientLista;
        private HttpClient clientImg;
        private HttpClient clientRecursos;
        private HttpClient clientOpciones;
        private HttpClient clientMotivos;
        private HttpClient clienteAceptaConsumo;

        public bool isConfigpage = false;
        public bool useLocalSource = false;

        /// <summary>
        /// Service path between the server URL (saved without a trailing "/") and the method name.
        /// </summary>
        public static string URLAPI = "/ServicioComedor.asmx/";
        /// <summary>
        /// Server base URL without a trailing slash. It is static, so every instance of the page
        /// shares it, and polling stops when validUrl rejects it.
        /// </summary>
        public static string urlServer = "";
        public static string empresa = "";
        string id_dispositivo = "";
        string modeConfigDevice = "";
        int TiempoConsulta;
        bool isFromItems = false;
        /// <summary>
        /// Captured once when the page is constructed, so the begin and end times in the startup
        /// log are fixed at that moment.
        /// </summary>
        DateTime horaLocal = DateTime.Now;
        int reintentos = 0;
        /// <summary>
        /// Counts InitializeApp runs and is written into every successful poll log line.
        /// </summary>
        int iniciado = 0;

        private sealed partial class ConsumoCateringCellBuilder
        {
            /// <summary>
            /// The page whose resources and fields the loaded template reads.
            /// </summary>
            internal PanelConsumoPage root;
            /// <summary>
            /// Objects handed to the template loader, in this order: the catering list view, the
            /// consumption list, the page view and the page itself.
            /// </summary>
            internal object[] parentValues;
        }

        /// <summary>
        /// Delivery row (mode "1"): resources are looked up from the page.
        /// </summary>
        object CreateConsumoCateringCell()
        {
            // A new builder per call gives each cell its own template instance, all bound to the
            // same page.
            return new ConsumoCateringCellBuilder { root = this, parentValues = new object[] { listConsumoCatering, ListaConsumo, contentPageView, this } }.LoadDataTemplate();
        }

        public PanelConsumoPage()
        {
            InitializeComponent();

            // Only exceptions from the version check reach this catch. solicitarPermisos and
            // InitializeApp are async void, so anything they throw is raised on the
            // synchronization context, not here.
            try
            { 
                if (DependencyService.Get<IOpenAppService>().AndroidVersionNewest())
                {
                    solicitarPermisos();
                }
                else
                {
                    InitializeApp();
                }
            }
            catch (Exception e)
            {
                ImprimirLogs(Utility.FlattenException(e));
            }


            // Read after startup begins. Each poll sends it as idMovil, and the first poll runs
            // only after TiempoConsulta seconds.
            AndroidId = DependencyService.Get<IOpenAppService>().GetAndroidId();            
            BindingContext = this;
            // Both labels show the same app version, taken from Xamarin.Essentials version
            // tracking.
            txtversion.Text = "v: " + VersionTracking.CurrentVersion;
            txtversion1.Text = "v: " + VersionTracking.CurrentVersion;
        }

        /// <summary>
        /// Checks storage read and network state, and requests both if either is missing. A denial
        /// after the request shows an error and falls back to InitializeAppWithoutPermissions,
        /// which starts the clock but no polling.
        /// </summary>
        private async void solicitarPermisos()
        {
            var storageStatusRead = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
            var networkStatus = await Permissions.CheckStatusAsync<Permissions.NetworkState>();
            
            if (storageStatusRead != PermissionStatus.Granted || networkStatus != PermissionStatus.Granted)
            {
                var permisoAlmacenamientoLectura = await Permissions.RequestAsync<Permissions.StorageRead>();
                var networkStatusPermission = await Permissions.RequestAsync<Permissions.NetworkState>();

                if (permisoAlmacenamientoLectura != PermissionStatus.Granted || networkStatusPermission != PermissionStatus.Granted)
                {
                    showDialogError(Navigation, "Permiso de almacenamiento es requerido");
                    InitializeAppWithoutPermissions();
                }
                else
                {
                    InitializeApp();
                }
            }
            else
            {
                InitializeApp();
            }

        }
         
        protected override void OnAppearing()
        {
            base.OnAppearing();
            ImprimirLogs("OnAppearing Inicio");

            // int.Parse throws on an empty or non-numeric value, and nothing in this method
            // catches it.
            TiempoConsulta = int.Parse(DependencyService.Get<IOpenAppService>().GetTimeRequest());
            // Only the exact string "true" turns local resources on; any other text, including
            // "True", leaves them off.
            useLocalSource = DependencyService.Get<IOpenAppService>().getUseLocalResources().Equals("true");

            ImprimirLogs("Datos: " + TiempoConsulta.ToString() + " | " + useLocalSource.ToString());
            
            // When this flag is set, the timers are re-created; it is cleared right after, so this
            // happens once per return.
            if (isFromItems)
            {
                ImprimirLogs("Activar Hilos");

                // Both timers are one-shot: the period of Timeout.Infinite means each fires once after
                // TiempoConsulta seconds, e.g. 5 becomes 5000 ms. Each poll re-arms its own timer,
                // so returning from the items page starts the cycle again.
                timerLista = new System.Threading.Timer(_ => GetListaSucesiva(), null, 1000 * TiempoConsulta, Timeout.Infinite);
                timerMarcaciones = new System.Threading.Timer(_ => GetPeticionSucesiva(), null, 1000 * TiempoConsulta, Timeout.Infinite);
                isFromItems = false;
                // Re-enables only the list of the current mode; an unknown mode enables none.
                switch (modeConfigDevice)
                {
                    case "0":
                        listAsistenciaEmpl.IsEnabled = true;
                        break;
                    case "1":
                        listConsumoCatering.IsEnabled = true;
                        break;
                    case "2":
                        listCalificacionConsum.IsEnabled = true;
                        break;
                }
            }

                // Set just before the configuration tabs are pushed. The next appearance checks
                // that all four values are present, using the fields as they stand without
                // re-reading the file, and then clears the flag.
                if (isConfigpage)
            {
                if (id_dispositivo.Equals("") || id_dispositivo.Equals("0") || urlServer.Equals("") || empresa.Equals(""))
                {
                    showDialogError(Navigation, "Aplicativo sin configuración.");

                }
                isConfigpage = false;
            }
            ImprimirLogs("OnAppearing Fin");
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the hardware back button never
            // leaves this page.
            return true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ImprimirLogs("OnDisappearing");
        }

        /// <summary>
        /// Reads the saved config through the platform service and splits it on '|': field 0 is the
        /// device id, 2 the server URL and 3 the company, while field 1 is not used. An empty file
        /// returns false. A string with fewer than four fields throws on indexing and is logged.
        /// </summary>
        public bool GetDataConfig()
        {
            try
            {
                string backup = DependencyService.Get<IOpenAppService>().ReadFile() != "" ? DependencyService.Get<IOpenAppService>().ReadFile() : "";
                if (backup != "")
                {
                    string[] result = backup.Split('|');

                    SetIdDispositivo(result[0]);
                    SetUrlServer(result[2]);
                    SetEmpresa(result[3]);
                    ImprimirLogs("GetDataConfig: " +backup);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                ImprimirLogs(Utility.FlattenException(e)); return true;
            }
        }
        /// <summary>
        /// Order matters: the log and config files are created before the config is read, and the
        /// mode is settled before the list switch below runs.
        /// </summary>
        public async void InitializeApp()
        {
            // Returning true keeps this 1-second timer repeating. Each part is padded to two
            // digits, so hour 9, minute 5 and second 3 give "09:05:03".
            Device.StartTimer(new TimeSpan(0, 0, 1), () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var strH = DateTime.Now.Hour.ToString().PadLeft(2, '0');
                    var strM = DateTime.Now.Minute.ToString().PadLeft(2, '0');
                    var strS = DateTime.Now.Second.ToString().PadLeft(2, '0');
                    var time = strH + ":" + strM + ":" + strS;
                    if (horaSistemaIcon.IsVisible)
                    {
                        horaSistemaIcon.Text = time;
                    }
                });
                return true;
            });

            DependencyService.Get<IOpenAppService>().CreateLog();
            DependencyService.Get<IOpenAppService>().CreateConfig();

            GetDataConfig();

            modeConfigDevice = DependencyService.Get<IOpenAppService>().GetConfigDevice();
            if (modeConfigDevice.Equals(""))
            {
                // Awaited, so the rest of startup waits for the dialog. An empty answer is not
                // saved and leaves the mode empty, which shows no list.
                var responseConfig = await showConfigDialog(Navigation);
                if (! responseConfig.Equals(""))
                {
                    DependencyService.Get<IOpenAppService>().SaveConfigDevice(responseConfig);
                    modeConfigDevice = responseConfig;
                }
            }
            ImprimirLogs("Configuración de Modo: " +modeConfigDevice);

            if (DependencyService.Get<IOpenAppService>().IsLogActive())
            {
                // With horaLocal at 08:00:00 and tiempo at 10, this logs a begin of 08:00:00 and
                // an end of 08:10:00.
                DependencyService.Get<IOpenAppService>().SaveLog("Hora de inicio: " + horaLocal.ToLongTimeString() + " Hora a terminar: " + horaLocal.AddMinutes(tiempo).ToLongTimeString() + " --- Begin");
            }

            // Timers start when the device id is not "0" and both the company and the URL are set;
            // an empty id still passes this test.
            if (id_dispositivo != "0" && !empresa.Equals("") && !urlServer.Equals(""))
            {
                
                ImprimirLogs("Inicio hilos marcaciones y listas");
                // Read here too: OnAppearing comes later, and a zero interval re-arms an offline
                // poll at once, which reaches the 1000-poll restart within seconds.
                TiempoConsulta = int.Parse(DependencyService.Get<IOpenAppService>().GetTimeRequest());
                timerMarcaciones = new System.Threading.Timer(_ => GetPeticionSucesiva(), null, 1000 * TiempoConsulta, Timeout.Infinite);
                timerLista = new System.Threading.Timer(_ => GetListaSucesiva(), null, 1000 * TiempoConsulta, Timeout.Infinite);

                // Modes "0", "1" and "2" show the menu-selection, delivery and rating lists, each
                // with a matching icon and caption; any other value shows none.
                switch (modeConfigDevice)
                {
                    case "0":
                        listAsistenciaEmpl.IsVisible = true;
                        mododispositivoIconImg.Text = "\uEE52"; //icono menu
                        mododispositivoTextImg.Text = "Selección de menú";
                        break;
                    case "1":
                        listConsumoCatering.IsVisible = true;
                        mododispositivoIconImg.Text = "\uEE63"; //icon catering
                        mododispositivoTextImg.Text = "Entrega de consumo";
                        break;
                    case "2":
                        listCalificacionConsum.IsVisible = true;
                        mododispositivoIconImg.Text = "\uEDD9"; //icon calificacion
                        mododispositivoTextImg.Text = "Calificación de consumo";
                        break;
                }
                ImprimirLogs("Lista a mostrar " + modeConfigDevice);
            }

            DependencyService.Get<IMessage>().SetFontSize();
          
            ListaPanelConsumoEmpleados = new ObservableCollection<ConsumoObjectClass>();

            if (ListaPanelConsumoEmpleados.Count != 0)
            {
                ListaConsumo.IsVisible = true;
                InicioIcon.IsVisible = false;
            }
            iniciado++;

            // Exactly one outcome follows. If all four values are present, the result is only
            // logged. Otherwise, if GetFirstConfig returns an empty string, the config tabs are
            // opened; if not, an error dialog is shown.
            if (!id_dispositivo.Equals("") && !id_dispositivo.Equals("0") && !urlServer.Equals("") && !empresa.Equals(""))
            {
                if (!id_dispositivo.Equals("") && !id_dispositivo.Equals("0"))
                {
                    if (!empresa.Equals(""))
                    {
                        if (!urlServer.Equals(""))
                        {
                            Console.WriteLine("-------------------------------- Todo OK");
                            ImprimirLogs("Datos de config todo OK: " + id_dispositivo + " | " + urlServer + " | " + empresa);
                        }
                        else
                        {
                            showDialogError(Navigation, "Aplicativo sin url de servidor.");
                        }
                    }
                    else
                    {
                        showDialogError(Navigation, "Aplicativo sin nombre de empresa.");
                    }
                }
                else
                {
                    showDialogError(Navigation, "Aplicativo sin configuración.");
                }

            } else if (DependencyService.Get<IOpenAppService>().GetFirstConfig().Equals(""))
            {
                // The constructor may still be running here: the tabs are pushed once this page
                // stands in the navigation page.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    isConfigpage = true;
                    await Navigation.PushAsync(new ConfiguracionTabs());
                });
                DependencyService.Get<IOpenAppService>().ToastMessage("Realice la configuración del dispositivo.");
                ImprimirLogs("Realice la configuración del dispositivo.");

            } else
            {
                showDialogError(Navigation, "Aplicativo sin configuración.");
                ImprimirLogs("Aplicativo sin configuración.");
            }

            reintentos = DependencyService.Get<IOpenAppService>().GetReintentos();


            float cpu = DependencyService.Get<IOpenAppService>().CpuStatus();
            int battery = DependencyService.Get<IOpenAppService>().BatteryStatus();
            float memory = DependencyService.Get<IOpenAppService>().MemoryStatus();
            float disco = DependencyService.Get<IOpenAppService>().DiscStatus();
            Console.WriteLine("-------------------------------- Constructor Inicializado");
        }

        /// <summary>
        /// Fallback used after permissions are denied. modeConfigDevice is not read here, so the
        /// switch uses the field as it stands; with its initial empty value, no list is bound. No
        /// polling timer is started.
        /// </summary>
        public void InitializeAppWithoutPermissions()
        {
            GetDataConfig();
            ListaPanelConsumoEmpleados = new ObservableCollection<ConsumoObjectClass>();
            switch (modeConfigDevice)
            {
                case "0":
                    listAsistenciaEmpl.ItemsSource = ListaPanelConsumoEmpleados;
                    break;
                case "1":
                    listConsumoCatering.ItemsSource = ListaPanelConsumoEmpleados;
                    break;
                case "2":
                    listCalificacionConsum.ItemsSource = ListaPanelConsumoEmpleados;
                    break;
            }
            if (ListaPanelConsumoEmpleados.Count != 0)
            {
                ListaConsumo.IsVisible = true;
                InicioIcon.IsVisible = false;
            }
            Device.StartTimer(new TimeSpan(0, 0, 1), () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var strH = DateTime.Now.Hour.ToString().PadLeft(2, '0');
                    var strM = DateTime.Now.Minute.ToString().PadLeft(2, '0');
                    var strS = DateTime.Now.Second.ToString().PadLeft(2, '0');
                    var time = strH + ":" + strM + ":" + strS;
                    if (horaSistemaIcon.IsVisible)
                    {
                        horaSistemaIcon.Text = time;
                    }
                });

                return true;
            });
        }
        private async void GetPeticionSucesiva()
        {
            // When the device id is "0" or the URL fails validUrl, the method returns without
            // re-arming, so polling stops until OnAppearing or InitializeApp creates a new timer.
            if (id_dispositivo != "0" && validUrl(urlServer))
            {
                Console.WriteLine("SistemaComedor {0}", "Consulta a VerificarMarcacionConsumoMenu");
                try
                {
                    bool conectado = DependencyService.Get<IOpenAppService>().IsNetworkActive();

                    // With no network, the request is skipped and the timer is re-armed, so the
                    // check runs again after the next interval.
                    if (conectado)
                    {
                        try
                        {
                            ImprimirLogs("Config VerificarMarcacionConsumo ");
                            // string.Format with no placeholders leaves the text as it is: the
                            // server URL, then URLAPI, then the method name.
                            Uri myUri = new Uri(string.Format(urlServer + URLAPI + "VerificarMarcacionConsumo", string.Empty));
                            // Builds the date as year-month-day with month and day padded, so
                            // March 7 ends in "-03-07".
                            var date = DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString().PadLeft(2, '0') + "-" + DateTime.Now.Day.ToString().PadLeft(2, '0');

                            #region clientMarca config
                            var aux = new HttpClientHandler();
                            // Accepts the server certificate only when the platform reports no
                            // policy errors.
                            aux.ServerCertificateCustomValidationCallback += (sender, certificate, chain, errors) => {
                                return errors == System.Net.Security.SslPolicyErrors.None;
                            };
                            // A new client is built on each poll and disposed in the finally
                            // block.
                            clientMarca = new HttpClient(aux);
                            // After 10 seconds the request is cancelled and surfaces as
                            // TaskCanceledException, which the catch below logs before re-arming
                            // the timer.
                            clientMarca.Timeout = TimeSpan.FromSeconds(10);
                            #endregion
                            // Sent as URL-encoded form fields: company, today's date, terminal id
                            // and device id.
                            var parametros = new Dictionary<string, string>
                            {
                                { "empresa", empresa },
                                { "fecha", date },
                                { "terminal", id_dispositivo},
                                {"idMovil",AndroidId }
                            };
                            var form = new MultipartFormDataContent();
                            var DictionaryItems = new FormUrlEncodedContent(parametros);
                            form.Add(DictionaryItems);

                            ImprimirLogs("Inicio VerificarMarcacionConsumo ");
                            // Only the URL-encoded dictionary is posted. The multipart form is
                            // never sent; adding the dictionary to it gives it a form-data disposition.
                            HttpResponseMessage response = await clientMarca.PostAsync(myUri, DictionaryItems);

                            if (response.IsSuccessStatusCode)
                            {
                                var responseBody = await response.Content.ReadAsStringAsync();
                                // Records whose id_emp is "0" are dropped. A "null" body makes
                                // DeserializeObject return null, and Where then throws into the
                                // catch below.
                                var result = JsonConvert.DeserializeObject<ObservableCollection<ConsumoObjectClass>>(responseBody).Where(w => !w.id_emp.Equals("0"));
                                ObservableCollection<ConsumoObjectClass> request = new ObservableCollection<ConsumoObjectClass>();

                                foreach (var item in result)
                                {
                                    request.Add(item);
                                }

                                // Replaced only on success. A failed status leaves the previous
                                // poll's list in place for the check below.
                                ListaEmpleados = request;

                                ImprimirLogs("VerificarMarcacionConsumo INICIADO:" + iniciado + " | Response:" + responseBody);
                            }
                            else
                            {
                                ImprimirLogs("Problema con WS -- " + response.ReasonPhrase);
                            }
                            ImprimirLogs("Fin VerificarMarcacionConsumo ");

                            if (ListaEmpleados != null)
                            {
                                try
                                {
                                    if (ListaEmpleados.Count != 0)
                                    {
                                        // Only the first record is compared. Example: if the last
                                        // seen value is 41 and the server returns 42 first, 42 is
                                        // stored and its photo is downloaded if it is not cached.
                                        // A later poll that returns 42 again does nothing.
                                        if (ListaEmpleados[0].secuencial_transaccion != secuencial_transaccion)
                                        {
                                            ImprimirLogs("Nueva Marcación");
                                            secuencial_transaccion = ListaEmpleados[0].secuencial_transaccion;

                                            if (!DependencyService.Get<IOpenAppService>().ExistImage(ListaEmpleados[0].identificacion))
                                            {
                                                ImprimirLogs("Descarga Imagen");
                                                await GetImageAsync(ListaEmpleados[0].identificacion);
                                            }

                                        }
                                    }
                                    else
                                    {
                                        // An empty list resets the value to 0, so the next
                                        // non-empty response counts as new whatever its sequence.
                                        secuencial_transaccion = 0;

                                    }
                                }
                                catch (Exception e)
                                {
                                    ImprimirLogs(Utility.FlattenException(e));
                                    timerMarcaciones.Dispose();
                                    timerMarcaciones = new System.Threading.Timer(_ => GetPeticionSucesiva(), null, 1000 * TiempoConsulta, Timeout.Infinite);
                                }
                            }

                            // These disposals run only when nothing above threw.
                            response.Dispose();
                            DictionaryItems.Dispose();
                            form.Dispose();
                            ImprimirLogs("Fin Proc VerificarMarcacionConsumo ");
                        }
                        catch (Exception e)
                        {
                            ImprimirLogs("Exception 1 VerificarMarcacionConsumo: " + Utility.FlattenException(e));

                            Console.WriteLine(e);
                            timerMarcaciones.Dispose();
                            timerMarcaciones = new System.Threading.Timer(_ => GetPeticionSucesiva(), null, 1000 * TiempoConsulta, Timeout.Infinite);
                        }
                    }
                    else
                    {
                        timerMarcaciones.Dispose();
                        timerMarcaciones = new System.Threading.Timer(_ => GetPeticionSucesiva(), null, 1000 * TiempoConsulta, Timeout.Infinite);
                    }
                }
                catch (TaskCanceledException e)
                {

                    // Reached only by exceptions outside the inner try, such as one from the
                    // network check; a request timeout is already handled by the inner catch.
                    ImprimirLogs("TaskCanceledException 1 VerificarMarcacionConsumo: " + Utility.FlattenException(e));
                    timerMarcaciones.Dispose();
                    timerMarcaciones = new System.Threading.Timer(_ => GetPeticionSucesiva(), null, 1000 * TiempoConsulta, Timeout.Infinite);
                }
                catch (Exception e)
                {
                    ImprimirLogs("Exception 2 VerificarMarcacionConsumo: " + Utility.FlattenException(e));
                    timerMarcaciones.Dispose();
                    timerMarcaciones = new System.Threading.Timer(_ => GetPeticionSucesiva(), null, 1000 * TiempoConsulta, Timeout.Infinite);
                }
                finally
                {
                    // Runs on every path, so a timer armed by any catch above is disposed and
                    // replaced here, leaving one pending poll.
                    if (clientMarca != null)
                    {
                        clientMarca.Dispose();
                    }
                    timerMarcaciones.Dispose();
                    timerMarcaciones = new System.Threading.Timer(_ => GetPeticionSucesiva(), null, 1000 * TiempoConsulta, Timeout.Infinite);
                    ImprimirLogs("finally VerificarMarcacionConsumo ");
                }

            }
        }

    }
}
