/*
 * Polls the server for the day's marks, recolours the navigation bar and background from the first
 * record's bandera, and binds the remaining records to one of three lists chosen by
 * modeConfigDevice. Each poll ends by arming a one-shot timer for the next, so polls never
 * overlap. Polls are counted: the 995th also sends device resource figures, and every poll from
 * the 1000th on saves a raised retry count and closes the app. The other requests fetch menu
 * options, ratings, reasons and a person's photo. Each posts url-encoded fields through a fresh
 * HttpClient kept in a page field, disposes it in a finally, and returns an empty collection or ""
 * when the request is skipped or fails. Two handlers open the configuration tabs behind a password
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SistemaComedor.Class;
using SistemaComedor.Class.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SistemaComedor.Pages
{
    public partial class PanelConsumoPage : ContentPage
    {
        /// <summary>
        /// Runs one poll and schedules the next. It is async void so a timer callback can start it,
        /// and it catches every exception itself. Its finally arms a one-shot timer, so the next
        /// poll starts TiempoConsulta seconds after this one ends; a value of 5 gives 5000 ms. If
        /// id_dispositivo is "0" or urlServer fails validUrl, no timer is armed and polling stops
        /// until something calls this method again.
        /// </summary>
        private async void GetListaSucesiva()
        {
            // A terminal id of "0" skips the whole poll and leaves only a log line.
            if (id_dispositivo != "0")
            {
                // When validUrl rejects urlServer, the only effect is a log line; the status icon
                // and the lists keep their state.
                if (validUrl(urlServer))
                {
                    Console.WriteLine("SistemaComedor {0}", "Consulta a ListadoMarcacion");
                    try
                    {
                        // repeticion rises once for each poll that passes both checks. It drives
                        // the resource report at 995 and the restart from 1000, both checked near
                        // the end of the try.
                        repeticion = repeticion + 1;
                        // The network is checked before any request. Without one, the database
                        // status icon is set to offline and the loop is re-armed without calling
                        // the server.
                        bool EsActivo = DependencyService.Get<IOpenAppService>().IsNetworkActive();
                        if (EsActivo)
                        {
                            try
                            {
                                ImprimirLogs("Config ListadoMarcacion");
                                Uri uri = null;
                                // The mode picks the endpoint: "0", "1" and "2" select
                                // ListadoMarcacionMenu, ListadoMarcacionConsumo and
                                // ListadoMarcacionCalificacion, and any other value leaves uri
                                // null. The format string has no placeholder, so each URL is just
                                // the three parts joined.
                                switch (modeConfigDevice)
                                {
                                    case "0":
                                        uri = new Uri(string.Format(urlServer + URLAPI + "ListadoMarcacionMenu", string.Empty));
                                        break;

                                    case "1":
                                        uri = new Uri(string.Format(urlServer + URLAPI + "ListadoMarcacionConsumo", string.Empty));
                                        break;

                                    case "2":
                                        uri = new Uri(string.Format(urlServer + URLAPI + "ListadoMarcacionCalificacion", string.Empty));
                                        break;

                                    default:
                                        break;
                                }
                                // Builds the date as year-MM-dd by hand, padding month and day to
                                // two digits; month 3 and day 5 become 03 and 05.
                                string FechaActual = DateTime.Now.Year + "-" + DateTime.Now.Month.ToString().PadLeft(2, '0') + "-" + DateTime.Now.Day.ToString().PadLeft(2, '0');
                                // With the 10-second timeout, a hung request ends in
                                // TaskCanceledException. The inner catch (Exception) takes it like
                                // any other failure, marking the database offline and in error.
                                clientLista = new System.Net.Http.HttpClient();
                                clientLista.Timeout = TimeSpan.FromSeconds(10);
                                Dictionary<string, string> data = new Dictionary<string, string>();
                                data.Add("empresa", empresa);
                                data.Add("fecha", FechaActual);
                                data.Add("terminal", id_dispositivo);
                                data.Add("idMovil", AndroidId);
                                System.Net.Http.MultipartFormDataContent form = new System.Net.Http.MultipartFormDataContent();
                                System.Net.Http.HttpContent DictionaryItems = new System.Net.Http.FormUrlEncodedContent(data);
                                form.Add(DictionaryItems);
                                ImprimirLogs("Inicio ListadoMarcacion ");
                                // Only the url-encoded fields are posted. The multipart form is never
                                // sent; adding the fields to it gives them a form-data disposition.
                                System.Net.Http.HttpResponseMessage result = await clientLista.PostAsync(uri, DictionaryItems);
                                // A non-success status is only logged. The status icon, colours
                                // and lists keep whatever the previous poll showed.
                                if (result.IsSuccessStatusCode)
                                {
                                    SetImgEstadoDb(EsActivo);
                                    string Json = await result.Content.ReadAsStringAsync();
                                    Console.WriteLine("JSON-> " + Json);
                                    ImprimirLogs("ListadoMarcacion Response: " + Json);
                                    // An empty body skips parsing and goes to the else branch,
                                    // which hides ListaConsumo and shows InicioIcon.
                                    if (Json != "")
                                    {
                                        // A body of "null" parses to null, which skips both colour
                                        // branches and leaves the current colours. A body that is
                                        // not a JSON array throws and ends the poll in the inner
                                        // catch.
                                        ObservableCollection<ConsumoObjectClass> ListForColor = JsonConvert.DeserializeObject<ObservableCollection<ConsumoObjectClass>>(Json);
                                        if (ListForColor != null)
                                        {
                                            if (ListForColor.Count > 0)
                                            {
                                                // Only the first record's bandera sets the colours
                                                // and texts. It is read here on the timer thread,
                                                // and the captured string is used inside the
                                                // main-thread callback.
                                                string bandera_ = ListForColor[0].bandera;
                                                // The poll runs on a timer thread, so every view
                                                // change is posted with BeginInvokeOnMainThread
                                                // instead of touching the controls directly.
                                                Device.BeginInvokeOnMainThread(() =>
                                                {
                                                    // A bandera containing a carriage return holds a
                                                    // status and a message. For "X\r\nA/B", valuetext is
                                                    // "X" and "\nA/B". "X" sets the bar colour,
                                                    // background and subtitle; the message splits on "/"
                                                    // into "\nA" and "B", which become "A" and "B" after
                                                    // the newline is removed and both are trimmed.
                                                    if (bandera_.Contains("\r"))
                                                    {
                                                        string[] valuetext = bandera_.Split('\r');
                                                        ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = getColorNavBar(valuetext[0]);
                                                        contentPageView.Background = getColorBackground(valuetext[0]);
                                                        if (valuetext[1].Contains("/"))
                                                        {
                                                            string[] lineasTexto = valuetext[1].Split("/");
                                                            lbltexto1.Text = lineasTexto[0].Replace("\n", "").Trim();
                                                            // Only the first two parts are shown, so any text
                                                            // after a second "/" is dropped.
                                                            lbltexto2.Text = lineasTexto[1].Trim();
                                                        }
                                                        else
                                                        {
                                                            lbltexto1.Text = valuetext[1].Replace("\n", "").Trim();
                                                            lbltexto2.Text = "";
                                                        }
                                                        subtitle.Text = valuetext[0];
                                                    }
                                                    else
                                                    {
                                                        ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = getColorNavBar(bandera_);
                                                        // Without a carriage return, the whole bandera is
                                                        // the status, and both text lines are cleared.
                                                        contentPageView.Background = getColorBackground(bandera_);
                                                        subtitle.Text = bandera_;
                                                        lbltexto1.Text = "";
                                                        lbltexto2.Text = "";
                                                    }
                                                });
                                            }
                                            else
                                            {
                                                // An empty array gets the fixed FUERA DE HORARIO
                                                // status and colours, while lbltexto1 and lbltexto2
                                                // keep their previous text.
                                                Device.BeginInvokeOnMainThread(() =>
                                                {
                                                    ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = getColorNavBar("FUERA DE HORARIO");
                                                    contentPageView.Background = getColorBackground("FUERA DE HORARIO");
                                                    subtitle.Text = "FUERA DE HORARIO";
                                                });
                                            }
                                        }
                                        ListForColor?.Clear();
                                        // The JSON is parsed a second time, so the colour list
                                        // above can be cleared without touching the displayed
                                        // list. Records with an empty identificacion carry only
                                        // the period header and are left out of the list. A body
                                        // of "null" lists nothing.
                                        IEnumerable<ConsumoObjectClass> itemListQueried =
                                        from w in JsonConvert.DeserializeObject<ObservableCollection<ConsumoObjectClass>>(Json) ?? new ObservableCollection<ConsumoObjectClass>()
                                        where !w.identificacion.Equals("")
                                        select w;
                                        ObservableCollection<ConsumoObjectClass> _listaEmpleados = new ObservableCollection<ConsumoObjectClass>();
                                        // Enumerating the query here runs the filter once. A
                                        // record whose identificacion is null makes Equals throw
                                        // at this point, which ends the poll in the inner catch.
                                        foreach (var item in itemListQueried)
                                        {
                                            _listaEmpleados.Add(item);
                                        }
                                        // The field gets a new collection instead of being filled
                                        // in place, so a view keeps the old collection until its
                                        // ItemsSource is set again below.
                                        ListaPanelConsumoEmpleados = _listaEmpleados;
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            // A non-empty list is bound only to the view of the
                                            // current mode. The other modes' views keep their
                                            // ItemsSource and visibility.
                                            if (ListaPanelConsumoEmpleados.Count != 0 && ListaPanelConsumoEmpleados != null)
                                            {
                                                switch (modeConfigDevice)
                                                {
                                                    case "0":
                                                        listAsistenciaEmpl.ItemsSource = ListaPanelConsumoEmpleados;
                                                        listAsistenciaEmpl.IsVisible = true;
                                                        break;

                                                    case "1":
                                                        listConsumoCatering.ItemsSource = ListaPanelConsumoEmpleados;
                                                        listConsumoCatering.IsVisible = true;
                                                        break;

                                                    case "2":
                                                        listCalificacionConsum.ItemsSource = ListaPanelConsumoEmpleados;
                                                        listCalificacionConsum.IsVisible = true;
                                                        break;

                                                    default:
                                                        break;
                                                }
                                                ListaConsumo.IsVisible = true;
                                                InicioIcon.IsVisible = false;
                                            }
                                            else
                                            {
                                                // When the list is empty, only the current mode's
                                                // view is cleared, and the shared ListaConsumo
                                                // container is hidden behind InicioIcon.
                                                switch (modeConfigDevice)
                                                {
                                                    case "0":
                                                        listAsistenciaEmpl.ItemsSource = new ObservableCollection<ConsumoObjectClass>();
                                                        break;

                                                    case "1":
                                                        listConsumoCatering.ItemsSource = new ObservableCollection<ConsumoObjectClass>();
                                                        break;

                                                    case "2":
                                                        listCalificacionConsum.ItemsSource = new ObservableCollection<ConsumoObjectClass>();
                                                        break;

                                                    default:
                                                        break;
                                                }
                                                ListaConsumo.IsVisible = false;
                                                InicioIcon.IsVisible = true;
                                            }
                                        });
                                    }
                                    else
                                    {
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            ListaConsumo.IsVisible = false;
                                            InicioIcon.IsVisible = true;
                                        });
                                    }
                                }
                                else
                                {
                                    // ReasonPhrase is the status text the server sent with the
                                    // failing code.
                                    ImprimirLogs("Problema con WS -- " + result.ReasonPhrase);
                                }
                                ImprimirLogs("Fin ListadoMarcacion ");
                                result.Dispose();
                                DictionaryItems.Dispose();
                                form.Dispose();
                            }
                            catch (Exception e)
                            {
                                ImprimirLogs("Exception 1 ListadoMarcacion: " + Utility.FlattenException(e));
                                // A request that fails or times out means no answer from the
                                // service: the screen shows it as not connected.
                                SetImgEstadoDb(false);
                                SetErrorDb(true);
                                // The timer armed here is soon replaced: the finally below
                                // disposes it and creates another with the same delay.
                                timerLista.Dispose();
                                timerLista = new Timer(_ => {
                                    GetListaSucesiva();
                                }, null, 1000 * TiempoConsulta, System.Threading.Timeout.Infinite);
                            }
                        }
                        else
                        {
                            SetImgEstadoDb(EsActivo);
                            SetImgEstadoDb(false);
                            SetErrorDb(true);
                            timerLista.Dispose();
                            timerLista = new Timer(_ => {
                                GetListaSucesiva();
                            }, null, 1000 * TiempoConsulta, System.Threading.Timeout.Infinite);
                        }
                        // From the 1000th poll on, each run raises reintentos, saves it and asks
                        // the platform service to close the app; for example, 999 passes and 1000
                        // triggers. The check for 995 comes after this one, so it matches only on
                        // the 995th poll, five polls earlier.
                        if (repeticion >= 1000)
                        {
                            ImprimirLogs("Reinicio");
                            reintentos = reintentos + 1;
                            // SaveReintentos runs before CloseApp so the raised count outlives the
                            // app. SendResources later reads it back through GetReintentos.
                            DependencyService.Get<IOpenAppService>().SaveReintentos(reintentos);
                            DependencyService.Get<IOpenAppService>().CloseApp();
                        }
                        if (repeticion == 995)
                        {
                            // SendResources is awaited, so the next poll's timer is armed only
                            // after the report finishes or fails. SendResources catches and logs
                            // its own errors.
                            await SendResources();
                        }


                    }
                    catch (TaskCanceledException e)
                    {
                        // The inner catch already takes TaskCanceledException from the request, so
                        // this one covers cancellations raised elsewhere in the outer try. Unlike
                        // the catch below, it leaves the status icon and the error flag alone.
                        ImprimirLogs("TaskCanceledException 1 ListadoMarcacion: " + Utility.FlattenException(e));
                        timerLista.Dispose();
                        timerLista = new Timer(_ => {
                            GetListaSucesiva();
                        }, null, 1000 * TiempoConsulta, System.Threading.Timeout.Infinite);
                    }
                    catch (Exception ex)
                    {
                        ImprimirLogs("Exception 2 ListadoMarcacion: " + Utility.FlattenException(ex));
                        SetImgEstadoDb(false);
                        SetErrorDb(true);
                        timerLista.Dispose();
                        timerLista = new Timer(_ => {
                            GetListaSucesiva();
                        }, null, 1000 * TiempoConsulta, System.Threading.Timeout.Infinite);
                    }
                    finally
                    {
                        // Runs on every path after any catch, so a timer armed in a catch is
                        // disposed and this one takes its place. The next poll therefore always
                        // starts one TiempoConsulta after this run. When this run created no
                        // client, clientLista still holds the previous poll's client, and that one
                        // is disposed again.
                        ImprimirLogs("finally ListadoMarcacion ");
                        if (clientLista != null)
                            clientLista.Dispose();
                        timerLista.Dispose();
                        timerLista = new Timer(_ => {
                            GetListaSucesiva();
                        }, null, 1000 * TiempoConsulta, System.Threading.Timeout.Infinite);
                    }
                }
                else
                {
                    ImprimirLogs("Url no válida ListadoMarcacion ");
                }
            }
            else
            {
                ImprimirLogs("id_dispositivo no es diferente de 0 ListadoMarcacion ");
            }
        }

        /// <summary>
        /// Posts device figures to EnviaRecursos: a timestamp, the fixed descripcion "Comedor", and
        /// the cpu, memory, disk, battery and saved retry values from the platform service, each
        /// turned into text with ToString. The reply body is only logged. Every failure is caught
        /// and logged, so the poll awaiting this method carries on.
        /// </summary>
        private async Task SendResources()
        {
            try
            {
                if (id_dispositivo != "0")
                {
                    try
                    {
                        ImprimirLogs("Envio de Recursos");
                        // Offline or with a rejected urlServer, no request is sent, and only the
                        // first log line is written.
                        bool EsActivo = DependencyService.Get<IOpenAppService>().IsNetworkActive();
                        if (EsActivo && validUrl(urlServer))
                        {
                            Uri uri = new Uri(string.Format(urlServer + URLAPI + "EnviaRecursos", string.Empty));
                            DateTime ahora = DateTime.Now;
                            // The timestamp reads year-MM-dd HH:mm:ss with every part padded; 7 h
                            // 4 min 9 s becomes 07:04:09.
                            string FechaHora = ahora.Year + "-" + ahora.Month.ToString().PadLeft(2, '0') + "-" + ahora.Day.ToString().PadLeft(2, '0') + " " + ahora.Hour.ToString().PadLeft(2, '0') + ":" + ahora.Minute.ToString().PadLeft(2, '0') + ":" + ahora.Second.ToString().PadLeft(2, '0');
                            // No Timeout is set, so HttpClient's default of 100 seconds applies,
                            // and the awaiting poll can wait that long before it arms its next
                            // timer.
                            clientRecursos = new System.Net.Http.HttpClient();
                            Dictionary<string, string> data = new Dictionary<string, string>();
                            data.Add("empresa", empresa);
                            data.Add("fechaHora", FechaHora);
                            data.Add("idMovil", AndroidId);
                            data.Add("descripcion", "Comedor");
                            data.Add("cpu", DependencyService.Get<IOpenAppService>().CpuStatus().ToString());
                            data.Add("memoria", DependencyService.Get<IOpenAppService>().MemoryStatus().ToString());
                            data.Add("disco", DependencyService.Get<IOpenAppService>().DiscStatus().ToString());
                            data.Add("bateria", DependencyService.Get<IOpenAppService>().BatteryStatus().ToString());
                            data.Add("reintentos", DependencyService.Get<IOpenAppService>().GetReintentos().ToString());
                            System.Net.Http.MultipartFormDataContent form = new System.Net.Http.MultipartFormDataContent();
                            System.Net.Http.HttpContent DictionaryItems = new System.Net.Http.FormUrlEncodedContent(data);
                            form.Add(DictionaryItems);
                            System.Net.Http.HttpResponseMessage result = await clientRecursos.PostAsync(uri, DictionaryItems);
                            if (result.IsSuccessStatusCode)
                            {
                                string Json = await result.Content.ReadAsStringAsync();
                                ImprimirLogs(Json);
                            }
                        }
                    }
                    catch (TaskCanceledException e)
                    {
                        ImprimirLogs(Utility.FlattenException(e));
                    }
                    catch (Exception ex)
                    {
                        ImprimirLogs(Utility.FlattenException(ex));
                    }
                }
            }
            catch (TaskCanceledException e)
            {
                ImprimirLogs(Utility.FlattenException(e));
            }
            catch (Exception ex)
            {
                ImprimirLogs(Utility.FlattenException(ex));
            }
            finally
            {
                // Also reached when the network or URL check failed. In that case it disposes
                // whatever client an earlier call left in the field.
                if (clientRecursos != null)
                {
                    clientRecursos.Dispose();
                }
            }
        }

        /// <summary>
        /// Fetches the day's options from OpcionMenuConsumo. On success, it returns the parsed list
        /// and saves the raw JSON under "menus" with SaveLocalResources. It returns the empty
        /// collection made first when offline, when the URL is rejected, when id_dispositivo is
        /// "0", on a failed status, or when parsing throws. A body of "null" returns null.
        /// </summary>
        private async Task<ObservableCollection<ItemConsumo>> GetOptions()
        {
            ObservableCollection<ItemConsumo> options = new ObservableCollection<ItemConsumo>();
            try
            {
                if (id_dispositivo != "0")
                {
                    try
                    {
                        ImprimirLogs("-- Inicio Obteniendo Opciones ws");
                        // Start and end times are the time of day parsed back into TimeSpans, and
                        // the logged delay is their difference; 10:15:30.250 to 10:15:31.100 logs
                        // 00:00:00.850.
                        TimeSpan inicio = TimeSpan.Parse(DateTime.Now.ToString("HH\\:mm\\:ss\\.fff"));
                        bool EsActivo = DependencyService.Get<IOpenAppService>().IsNetworkActive();
                        if (EsActivo && validUrl(urlServer))
                        {
                            Uri uri = new Uri(string.Format(urlServer + URLAPI + "OpcionMenuConsumo", string.Empty));
                            string FechaActual = DateTime.Now.Year + "-" + DateTime.Now.Month.ToString().PadLeft(2, '0') + "-" + DateTime.Now.Day.ToString().PadLeft(2, '0');
                            // clientOpciones is shared with GetCalificaciones, and each method's
                            // finally disposes whatever client the field holds. The two calls must
                            // not overlap, or one would dispose the client the other is still
                            // using.
                            clientOpciones = new System.Net.Http.HttpClient();
                            Dictionary<string, string> data = new Dictionary<string, string>();
                            data.Add("empresa", empresa);
                            data.Add("fecha", FechaActual);
                            data.Add("idMovil", AndroidId);
                            data.Add("terminal", id_dispositivo);
                            System.Net.Http.MultipartFormDataContent form = new System.Net.Http.MultipartFormDataContent();
                            System.Net.Http.HttpContent DictionaryItems = new System.Net.Http.FormUrlEncodedContent(data);
                            form.Add(DictionaryItems);
                            System.Net.Http.HttpResponseMessage result = await clientOpciones.PostAsync(uri, DictionaryItems);
                            if (result.IsSuccessStatusCode)
                            {
                                string Json = await result.Content.ReadAsStringAsync();
                                // The JSON is saved only after it parses, so a body that throws
                                // here leaves the stored "menus" copy as it was.
                                options = JsonConvert.DeserializeObject<ObservableCollection<ItemConsumo>>(Json);
                                DependencyService.Get<IOpenAppService>().SaveLocalResources("menus", Json);
                                ImprimirLogs("-- Respuesta Obteniendo Opciones  ->" + Json);
                                TimeSpan final = TimeSpan.Parse(DateTime.Now.ToString("HH\\:mm\\:ss\\.fff"));
                                TimeSpan demora = final.Subtract(inicio);
                                ImprimirLogs("-- Fin Obteniendo Opciones ws demora: " + demora.ToString("hh\\:mm\\:ss\\.fff"));
                            }
                            else
                            {
                                TimeSpan final = TimeSpan.Parse(DateTime.Now.ToString("HH\\:mm\\:ss\\.fff"));
                                TimeSpan demora = final.Subtract(inicio);
                                ImprimirLogs("--Fin Obteniendo Opciones ws demora: " + demora.ToString("hh\\:mm\\:ss\\.fff") + " --E-- " + result.ReasonPhrase);
                            }
                        }
                    }
                    catch (TaskCanceledException e)
                    {
                        ImprimirLogs("--Fin Obteniendo Opciones ws --E-- " + Utility.FlattenException(e));
                    }
                    catch (Exception e)
                    {
                        ImprimirLogs("--Fin Obteniendo Opciones ws --E-- " + Utility.FlattenException(e));
                    }
                }
            }
            catch (TaskCanceledException e)
            {
                ImprimirLogs("--Fin Obteniendo Opciones ws --E-- " + Utility.FlattenException(e));
            }
            catch (Exception e)
            {
                ImprimirLogs("--Fin Obteniendo Opciones ws --E-- " + Utility.FlattenException(e));
            }
            finally
            {
                if (clientOpciones != null)
                {
                    clientOpciones.Dispose();
                }
            }
            return options;
        }

        /// <summary>
        /// Follows GetOptions against OpcionCalificacionConsumo and saves the raw JSON under
        /// "calificacion". Failures are logged without timing, and the empty collection is
        /// returned. It shares clientOpciones with GetOptions, so the two calls must run one after
        /// the other.
        /// </summary>
        private async Task<ObservableCollection<ItemCalificacion>> GetCalificaciones()
        {
            ObservableCollection<ItemCalificacion> options = new ObservableCollection<ItemCalificacion>();
            try
            {
                if (id_dispositivo != "0")
                {
                    try
                    {
                        ImprimirLogs("Obteniendo Calificaciones");
                        bool EsActivo = DependencyService.Get<IOpenAppService>().IsNetworkActive();
                        if (EsActivo && validUrl(urlServer))
                        {
                            Uri uri = new Uri(string.Format(urlServer + URLAPI + "OpcionCalificacionConsumo", string.Empty));
                            string FechaActual = DateTime.Now.Year + "-" + DateTime.Now.Month.ToString().PadLeft(2, '0') + "-" + DateTime.Now.Day.ToString().PadLeft(2, '0');
                            clientOpciones = new System.Net.Http.HttpClient();
                            Dictionary<string, string> data = new Dictionary<string, string>();
                            data.Add("empresa", empresa);
                            data.Add("fecha", FechaActual);
                            data.Add("idMovil", AndroidId);
                            data.Add("terminal", id_dispositivo);
                            System.Net.Http.MultipartFormDataContent form = new System.Net.Http.MultipartFormDataContent();
                            System.Net.Http.HttpContent DictionaryItems = new System.Net.Http.FormUrlEncodedContent(data);
                            form.Add(DictionaryItems);
                            System.Net.Http.HttpResponseMessage result = await clientOpciones.PostAsync(uri, DictionaryItems);
                            if (result.IsSuccessStatusCode)
                            {
                                string Json = await result.Content.ReadAsStringAsync();
                                options = JsonConvert.DeserializeObject<ObservableCollection<ItemCalificacion>>(Json);
                                DependencyService.Get<IOpenAppService>().SaveLocalResources("calificacion", Json);
                                ImprimirLogs(Json);
                            }
                        }
                    }
                    catch (TaskCanceledException e)
                    {
                        ImprimirLogs(Utility.FlattenException(e));
                    }
                    catch (Exception e)
                    {
                        ImprimirLogs(Utility.FlattenException(e));
                    }
                }
            }
            catch (TaskCanceledException e)
            {
                ImprimirLogs(Utility.FlattenException(e));
            }
            catch (Exception e)
            {
                ImprimirLogs(Utility.FlattenException(e));
            }
            finally
            {
                if (clientOpciones != null)
                {
                    clientOpciones.Dispose();
                }
            }
            return options;
        }

        /// <summary>
        /// Loads reasons from MotivoCalificacionConsumo and saves the raw JSON under "motivo".
        /// Unlike GetOptions and GetCalificaciones, it does not check id_dispositivo, so it also
        /// posts when the terminal is "0". Any failure returns the empty collection, or null for a
        /// body of "null".
        /// </summary>
        private async Task<ObservableCollection<MotivoConsumoClass>> GetMotivos()
        {
            ObservableCollection<MotivoConsumoClass> motivos = new ObservableCollection<MotivoConsumoClass>();
            try
            {
                ImprimirLogs("Obteniendo Motivos");
                bool EsActivo = DependencyService.Get<IOpenAppService>().IsNetworkActive();
                if (EsActivo && validUrl(urlServer))
                {
                    Uri uri = new Uri(string.Format(urlServer + URLAPI + "MotivoCalificacionConsumo", string.Empty));
                    string FechaActual = DateTime.Now.Year + "-" + DateTime.Now.Month.ToString().PadLeft(2, '0') + "-" + DateTime.Now.Day.ToString().PadLeft(2, '0');
                    clientMotivos = new System.Net.Http.HttpClient();
                    Dictionary<string, string> data = new Dictionary<string, string>();
                    data.Add("empresa", empresa);
                    data.Add("fecha", FechaActual);
                    data.Add("idMovil", AndroidId);
                    data.Add("terminal", id_dispositivo);
                    System.Net.Http.MultipartFormDataContent form = new System.Net.Http.MultipartFormDataContent();
                    System.Net.Http.HttpContent DictionaryItems = new System.Net.Http.FormUrlEncodedContent(data);
                    form.Add(DictionaryItems);
                    System.Net.Http.HttpResponseMessage result = await clientMotivos.PostAsync(uri, DictionaryItems);
                    if (result.IsSuccessStatusCode)
                    {
                        string Json = await result.Content.ReadAsStringAsync();
                        motivos = JsonConvert.DeserializeObject<ObservableCollection<MotivoConsumoClass>>(Json);
                        DependencyService.Get<IOpenAppService>().SaveLocalResources("motivo", Json);
                        ImprimirLogs(Json);
                    }
                }
            }
            catch (TaskCanceledException e)
            {
                ImprimirLogs(Utility.FlattenException(e));
            }
            catch (Exception e)
            {
                ImprimirLogs(Utility.FlattenException(e));
            }
            finally
            {
                if (clientMotivos != null)
                {
                    clientMotivos.Dispose();
                }
            }
            return motivos;
        }

        /// <summary>
        /// Fetches a person's photo from ObtieneImagenPersonalConsumo without checking the network
        /// or urlServer first. On success, it saves the extracted value and returns the whole
        /// response body. A failed status or any exception returns "".
        /// </summary>
        public async Task<string> GetImageAsync(string identificacion)
        {
            ImprimirLogs("Obtener Imagen persona");
            try
            {
                Uri uri = new Uri(string.Format(urlServer + URLAPI + "ObtieneImagenPersonalConsumo", string.Empty));
                clientImg = new System.Net.Http.HttpClient();
                Dictionary<string, string> data = new Dictionary<string, string>();
                data.Add("identificacion", identificacion);
                data.Add("empresa", empresa);
                data.Add("idMovil", AndroidId);
                System.Net.Http.MultipartFormDataContent form = new System.Net.Http.MultipartFormDataContent();
                System.Net.Http.HttpContent DictionaryItems = new System.Net.Http.FormUrlEncodedContent(data);
                form.Add(DictionaryItems);
                System.Net.Http.HttpResponseMessage result = await clientImg.PostAsync(uri, DictionaryItems);
                if (result.IsSuccessStatusCode)
                {
                    string Json = await result.Content.ReadAsStringAsync();
                    // The body wraps the data in an XML string element. Splitting on the opening
                    // tag puts the data in key[1], and removing the closing tag leaves the value
                    // stored by SaveImage under identificacion. A body without the opening tag
                    // splits into one element, so key[1] throws and the catch returns "".
                    string[] key = Json.Split("<string xmlns=\"http://tempuri.org/\">");
                    string value = key[1].Replace("</string>", "");
                    if (Json.Length > 0)
                    {
                        DependencyService.Get<IOpenAppService>().SaveImage(identificacion, value);
                        ImprimirLogs("Image: " + Json.Length);
                        // The caller gets the full body, tags included, not the extracted value
                        // passed to SaveImage.
                        return Json;
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return "";
                }

            }
            catch (Exception ex)
            {
                // Every failure, including a missing tag, a timeout or a bad URL, is logged and
                // reported as "". The finally still disposes the client and writes the closing log
                // line.
                ImprimirLogs(Utility.FlattenException(ex));
                return "";
            }
            finally
            {
                // clientImg is created at the start of the try; a failure before that point leaves
                // it as it was, null before the first photo.
                clientImg?.Dispose();
                ImprimirLogs("Terminar obtener Imagen persona");
            }
        }

        /// <summary>
        /// Shows the password dialog and, only when it returns true, sets isConfigpage before
        /// pushing ConfiguracionTabs. A false result changes nothing.
        /// </summary>
        private async void OnShowConfig()
        {
            bool passValid = await showDialogPass(Navigation);
            if (passValid)
            {
                isConfigpage = true;
                await Navigation.PushAsync(new ConfiguracionTabs());
            }
        }

        /// <summary>
        /// Same flow as OnShowConfig, except that isConfigpage is left unchanged.
        /// </summary>
        private async void BtnConfig_Clicked(object sender, EventArgs e)
        {
            bool passValid = await showDialogPass(Navigation);
            if (passValid)
            {
                await Navigation.PushAsync(new ConfiguracionTabs());
            }
        }


    }
}
