/*
 * Handles the consumption panel's buttons and popups: exiting the app, choosing a menu, delivering
 * a consumption and rating it, plus small setters and status updates. Each popup helper wraps a
 * Rg.Plugins.Popup page in a TaskCompletionSource, so the caller can await the user's answer from
 * the page's callback. The button handlers share the polling timers timerLista and
 * timerMarcaciones. They dispose both timers before a dialog or web-service call, disable the
 * matching list, and then create new timers and re-enable the list. Option lists come from local
 * resources when useLocalSource is set, with web-service fetches as the fallback. Delivery posts a
 * form to the ActualizaEstadoConsumo endpoint, built from urlServer and empresa, which are stored
 * through the setters at the end.
 */
namespace SistemaComedor.Pages
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
	using System.Threading.Tasks;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using SistemaComedor.Class;
    using Newtonsoft.Json;
    using System.Threading;
    using System.Net.Http;
	using System.Collections.ObjectModel;
    using SistemaComedor.Class.Interfaces;
	using System.Runtime.CompilerServices;
	using System.Linq.Expressions;
    using Rg.Plugins.Popup.Extensions;

    public partial class PanelConsumoPage : ContentPage 
    {
        /// <summary>
        /// Turns the callback-based DialogConfigPage into an awaitable bool. The popup's callback
        /// completes the task. TrySetResult ignores any later callback, so only the first answer
        /// counts. The method does not return until that callback runs.
        /// </summary>
        private async Task<bool> showDialogPass(INavigation navigation)
        {
            var completionSource = new TaskCompletionSource<bool>();
            var popupPage = new SistemaComedor.Pages.Dialogs.DialogConfigPage(didConfirm =>
            {
                completionSource.TrySetResult(didConfirm);
            });

            // The push is awaited before the result so the popup is on screen first. The second
            // await then waits for as long as the user keeps the dialog open.
            await navigation.PushPopupAsync(popupPage);

            return await completionSource.Task;
        }

        /// <summary>
        /// Works like showDialogPass, but awaits the string that DialogModesPage passes to its
        /// callback instead of a bool.
        /// </summary>
        private async Task<string> showConfigDialog(INavigation navigation)
        {
            var completionSource = new TaskCompletionSource<string>();
            var popupPage = new SistemaComedor.Pages.Dialogs.DialogModesPage(modo =>
            {
                completionSource.TrySetResult(modo);
            });

            await navigation.PushPopupAsync(popupPage);

            return await completionSource.Task;
        }

        private async void BtnSalir_Clicked(object sender, System.EventArgs e)
        {
            // The app closes only when the dialog reports true. A false answer leaves the page as
            // it was.
            if (await showDialogPass(Navigation))
            {
                DependencyService.Get<IOpenAppService>().CloseError();
            }
        }

        /// <summary>
        /// Opens the menu popup for the row whose button was pressed. The handler is async void, so
        /// nothing can await it or see its exceptions. The try/catch is therefore the only place
        /// where failures are logged and polling is restored.
        /// </summary>
        private async void BtnSinOpcion_Clicked(object sender, System.EventArgs e)
        {
            try
            {
				ImprimirLogs($"Inicio presionó botón seleccionó menú");
				// The HH format is the 24-hour clock, and the time is parsed back into a TimeSpan
				// only to measure elapsed time. For example, 10:15:02.500 minus 10:15:00.250 logs
				// 00:00:02.250.
				TimeSpan inicio = TimeSpan.Parse(DateTime.Now.ToString(@"HH\:mm\:ss\.fff"));
                // The row object comes from the button's CommandParameter. A sender that is not a
                // Button, or a parameter of another type, throws InvalidCastException, and the
                // catch block handles it.
                ConsumoObjectClass itemSelec = (ConsumoObjectClass)((Button)sender).CommandParameter;
                // Current empleado
                if (itemSelec != null)
                {
                    // A null identificacion throws here and goes to the catch. An empty one is
                    // only logged, and the timers and list are left untouched.
                    if (!itemSelec.identificacion.Equals(""))
                    {
                        // Both polling timers are stopped before the popup opens, and the list is
                        // disabled, so no refresh runs while the user is choosing.
                        await timerLista.DisposeAsync();
                        await timerMarcaciones.DisposeAsync();
                        listAsistenciaEmpl.IsEnabled = false;
                        // New timers are created and the list is re-enabled only when
                        // showListMenuDialog returns true. On false, the code creates no timers
                        // here.
                        if (await showListMenuDialog(Navigation, itemSelec)){
                            // Each new timer fires once after TiempoConsulta seconds, because a
                            // period of Timeout.Infinite means no repeat. For example, TiempoConsulta = 5 gives
                            // a single call after 5000 ms.
                            timerLista = new Timer(_ => GetListaSucesiva(), null, 1000 * TiempoConsulta, Timeout.Infinite);
                            timerMarcaciones = new Timer(_ => GetPeticionSucesiva(), null, 1000 * TiempoConsulta, Timeout.Infinite);
                            listAsistenciaEmpl.IsEnabled = true;
						}
						// The elapsed time is logged on both outcomes of the dialog.
						ImprimirLogs($"Fin presionó botón seleccionó menú");
						TimeSpan fin = TimeSpan.Parse(DateTime.Now.ToString(@"HH\:mm\:ss\.fff"));
						TimeSpan diff = fin - inicio;
						ImprimirLogs($"Demora total: {diff.ToString(@"hh\:mm\:ss\.fff")}");
                    }
                    else
                    {
						ImprimirLogs($"Fin presionó botón seleccionó menú --E-- Usuario identificación vacía");
                    }

                }
                else
                {
					ImprimirLogs($"Fin presionó botón seleccionó menú --E-- Usuario no válido");

                }

            }
            catch (Exception ex)
            {
				ImprimirLogs($"Fin presionó botón seleccionó menú --- Error selección menú: {Utility.FlattenException(ex)}");
				// Polling is restarted here because the timers may already have been disposed
				// before the exception was thrown; live ones are disposed first.
				timerLista?.Dispose();
				timerMarcaciones?.Dispose();
				timerLista = new Timer(_ => GetListaSucesiva(), null, 1000 * TiempoConsulta, Timeout.Infinite);
                timerMarcaciones = new Timer(_ => GetPeticionSucesiva(), null, 1000 * TiempoConsulta, Timeout.Infinite);
                listAsistenciaEmpl.IsEnabled = true;
            }
        }

        /// <summary>
        /// Builds the menu options and then awaits the ListaMenu popup's bool. The cached "menus"
        /// resource is used only when it holds at least one item and its first item's Tipo matches
        /// the employee's autoriza, both trimmed. For example, a cached Tipo of " A " matches an
        /// autoriza of "A". Every other case calls GetOptions.
        /// </summary>
        private async Task<bool> showListMenuDialog(INavigation navigation, ConsumoObjectClass itemSelec)
        {
            var completionSource = new TaskCompletionSource<bool>();
            ObservableCollection<ItemConsumo> options;
            if (useLocalSource)
			{
				ImprimirLogs($"- Inicio usando recursos locales menús");
				// Trim is called on the returned string directly, so a null resource would throw
				// here. This line sits outside the inner try, so that exception reaches the
				// caller's catch.
				string resource = DependencyService.Get<IOpenAppService>().GetLocalResources("menus").Trim();
				if (!resource.Equals(""))
				{
					try
					{
						ImprimirLogs($"-- Obtiene recursos locales menús");
						// If the JSON is the literal null, getLocalMenus is null and Count throws.
						// The catch then falls back to GetOptions, as it does for malformed JSON.
						ObservableCollection<ItemConsumo> getLocalMenus = JsonConvert.DeserializeObject<ObservableCollection<ItemConsumo>>(resource);
						if (getLocalMenus.Count > 0)
						{
							ImprimirLogs($"--- Obtiene recursos locales menús validación de tipos");
							// Only the first cached item's Tipo is compared, so the cache is
							// treated as belonging to a single type as a whole.
							if (getLocalMenus[0].Tipo.Trim().Equals(itemSelec.autoriza.Trim()))
							{
								ImprimirLogs($"---- Obtiene de recursos locales menús");
								// The same string is deserialized a second time, so options is a
								// separate collection from getLocalMenus, which was used only for
								// the check.
								options = JsonConvert.DeserializeObject<ObservableCollection<ItemConsumo>>(resource);
							}
							else
							{
								ImprimirLogs($"---- Recursos locales cambio de concepto");
								options = await GetOptions();
							}
						}
						else
						{
							ImprimirLogs($"--- Recursos locales cambio de concepto, no hay datos");
							options = await GetOptions();
						}

					}
					catch (Exception ex)
					{
						ImprimirLogs($"--- Obtiene recursos locales menús, error se solicita al WS --- Error selección menú: {Utility.FlattenException(ex)}");
						options = await GetOptions();
					}

				}
				else
				{
					ImprimirLogs($"-- Recursos locales menús vacios consulta ws");
					options = await GetOptions();
				}
			}
            else
			{
				ImprimirLogs($"- Sin usar recursos locales menús consulta ws");
				options = await GetOptions();
			}
            // ListaMenu gets the page itself as well as the options and the row. The bool it
            // reports becomes the result of this method.
            var popupPage = new ListaMenu(this, itemSelec, options, didConfirm =>
            {
                completionSource.TrySetResult(didConfirm);
            });

            await navigation.PushPopupAsync(popupPage);

            return await completionSource.Task;
        }

        /// <summary>
        /// Delivers the consumption for the pressed row. On success the delivery button stays
        /// hidden. It becomes visible again on a failed update, on an empty identificacion and on
        /// any exception. When the parameter is null, the button stays hidden.
        /// </summary>
        private async void BtnEntregar_Clicked(object sender, System.EventArgs e)
        {
            try
            {
				ImprimirLogs($"Inicio presionó botón entregar consumo");
				TimeSpan inicio = TimeSpan.Parse(DateTime.Now.ToString(@"HH\:mm\:ss\.fff"));
                var botonEntregar = (Button)sender;
                ConsumoObjectClass itemSelec = (ConsumoObjectClass)((Button)sender).CommandParameter;
                // The button is hidden before any await, so it cannot be pressed again while this
                // delivery is in progress.
                botonEntregar.IsVisible = false;
                if (itemSelec != null)
                {
                    // Current empleado
                    Console.WriteLine($"Current: {itemSelec}");
                    Console.WriteLine($"Current Cédula: {itemSelec.identificacion}");
                    if (!itemSelec.identificacion.Equals(""))
                    {
                        // The timers are disposed before the web-service call. Unlike the menu
                        // flow, they are recreated below whatever actualizarEstadoConsumo returns.
                        await timerLista.DisposeAsync();
                        await timerMarcaciones.DisposeAsync();
                        listConsumoCatering.IsEnabled = false;
                        // A false result covers every failure in actualizarEstadoConsumo: no
                        // network, an invalid URL, an HTTP error, a "-1" body, a timeout or any
                        // other exception.
                        if (await actualizarEstadoConsumo(itemSelec)) {
                            DependencyService.Get<IOpenAppService>().ToastMessage("Consumo entregado exitosamente.");
                        } else {
                            botonEntregar.IsVisible = true;
                            DependencyService.Get<IOpenAppService>().ToastMessage("No se realizó la actualización del consumo, intente nuevamente.");
                        }
                        timerLista = new Timer(_ => GetListaSucesiva(), null, 1000 * TiempoConsulta, Timeout.Infinite);
                        timerMarcaciones = new Timer(_ => GetPeticionSucesiva(), null, 1000 * TiempoConsulta, Timeout.Infinite);
                        listConsumoCatering.IsEnabled = true;
						ImprimirLogs($"Fin presionó botón entregar consumo");
						TimeSpan fin = TimeSpan.Parse(DateTime.Now.ToString(@"HH\:mm\:ss\.fff"));
						TimeSpan diff = fin - inicio;
						ImprimirLogs($"Demora total: {diff.ToString(@"hh\:mm\:ss\.fff")}");

                    }
                    else
                    {
						ImprimirLogs($"Fin presionó botón entregar consumo --E-- Usuario identificación vacía");
                        botonEntregar.IsVisible = true;
                    }

                }
                else
                {
					ImprimirLogs($"Fin presionó botón entregar consumo --E-- Usuario no válido");

                }

            }
            catch (Exception ex)
            {
				ImprimirLogs($"Fin presionó botón entregar consumo --E-- Error entregando consumo: {Utility.FlattenException(ex)}");
				ImprimirLogs($"Error entregando plato: {Utility.FlattenException(ex)}");
				((Button)sender).IsVisible = true;
				timerLista?.Dispose();
				timerMarcaciones?.Dispose();
				timerLista = new Timer(_ => GetListaSucesiva(), null, 1000 * TiempoConsulta, Timeout.Infinite);
                timerMarcaciones = new Timer(_ => GetPeticionSucesiva(), null, 1000 * TiempoConsulta, Timeout.Infinite);
                listConsumoCatering.IsEnabled = true;
            }
        }
        /// <summary>
        /// Actualiza el estado del consumo
        /// </summary>
        private async Task<bool> actualizarEstadoConsumo (ConsumoObjectClass actualEmpleado)
        {
            bool isOk = true;
            try
            {
				ImprimirLogs($"-- Inicio actualizando estado consumo ws");
				TimeSpan inicio = TimeSpan.Parse(DateTime.Now.ToString(@"HH\:mm\:ss\.fff"));
                // A missing network or an invalid urlServer fails at once, with no request sent.
                if (DependencyService.Get<IOpenAppService>().IsNetworkActive())
                {
                    if (validUrl(urlServer))
                    {
						// The endpoint is urlServer, then URLAPI, then "ActualizaEstadoConsumo",
						// joined with no separator. The base values must therefore carry their own
						// slashes.
						var uri = new Uri(string.Format(String.Concat(urlServer, URLAPI, "ActualizaEstadoConsumo"), string.Empty));
                        DateTime ahora = DateTime.Now;
                        // Builds a local timestamp in the form year-MM-dd HH:mm:ss, with each part
                        // after the year padded to two digits. For example, hour 9, minute 5 and
                        // second 7 give "09:05:07".
                        string fechaRequest = ahora.Year.ToString()
                            + "-"
                            + ahora.Month.ToString().PadLeft(2, '0')
                            + "-"
                            + ahora.Day.ToString().PadLeft(2, '0')
                            + " "
                            + ahora.Hour.ToString().PadLeft(2, '0')
                            + ":"
                            + ahora.Minute.ToString().PadLeft(2, '0')
                            + ":"
                            + ahora.Second.ToString().PadLeft(2, '0');
                        // These five form fields are what the endpoint receives. The employee is
                        // identified by id_emp and the transaction sequence, and the device by
                        // AndroidId.
                        var valGetAcepta = new Dictionary<string, string>
                            {
                                {"empresa", empresa},
                                {"fecha", fechaRequest},
                                {"idMovil", AndroidId},
                                {"idemp", actualEmpleado.id_emp},
                                {"secuencial_tran", actualEmpleado.secuencial_transaccion.ToString()}
                            };

                        // A new HttpClient is created on each call and stored in the field
                        // clienteAceptaConsumo, so the finally block can dispose it.
                        clienteAceptaConsumo = new HttpClient();
                        // When the 30-second timeout elapses, PostAsync throws
                        // TaskCanceledException, which the first catch handles.
                        clienteAceptaConsumo.Timeout = TimeSpan.FromSeconds(30);
                        // The parameters are written to the console as "key: value" pairs joined
                        // by commas, for tracing only.
                        var parametrosAcepta = valGetAcepta.Select(kvp => kvp.Key + ": " + kvp.Value);
                        System.Console.WriteLine($"SistemaComedor {String.Format("Parametros ->" + String.Join(",", parametrosAcepta.ToArray()))}");
                        MultipartFormDataContent form = new MultipartFormDataContent();
                        var values = new FormUrlEncodedContent(valGetAcepta);
                        form.Add(values);

                        // Only the url-encoded content is posted, so the request body is
                        // application/x-www-form-urlencoded.
                        var data = await clienteAceptaConsumo.PostAsync(uri, values);

                        if (data.IsSuccessStatusCode)
                        {
                            string datos = await data.Content.ReadAsStringAsync();
                            // A successful HTTP status is not enough on its own. A body that is
                            // exactly "-1" is also treated as a rejection.
                            if (!datos.Equals("-1"))
                            {
								ImprimirLogs($"-- Respuesta ActualizaEstadoConsumo -> {datos}");
								TimeSpan fin = TimeSpan.Parse(DateTime.Now.ToString(@"HH\:mm\:ss\.fff"));
								TimeSpan diff = fin - inicio;
								ImprimirLogs($"-- Fin actualizando estado consumo ws demora: {diff.ToString(@"hh\:mm\:ss\.fff")}");
							}
                            else
                            {
								// The failure log shows the request message, not the response
								// body.
								ImprimirLogs($"-- Error ActualizaEstadoConsumo -> {data.RequestMessage}");
								TimeSpan fin = TimeSpan.Parse(DateTime.Now.ToString(@"HH\:mm\:ss\.fff"));
								TimeSpan diff = fin - inicio;
								ImprimirLogs($"-- Fin actualizando estado consumo ws demora: {diff.ToString(@"hh\:mm\:ss\.fff")}");
								isOk = false;
                            }
                        }

                        else
                        {
							TimeSpan fin = TimeSpan.Parse(DateTime.Now.ToString(@"HH\:mm\:ss\.fff"));
							TimeSpan diff = fin - inicio;
							ImprimirLogs($"-- Fin actualizando estado consumo ws demora: {diff.ToString(@"hh\:mm\:ss\.fff")} --E-- {data.RequestMessage}");
							isOk = false;
                        }

                    }
                    else
                    {
                        isOk = false;
						ImprimirLogs($"-- Fin actualizando estado consumo ws --E-- Url inválida");
                    }
                }
                else
                {
                    isOk = false;
					ImprimirLogs($"-- Fin actualizando estado consumo ws --E-- Sin internet");
				}

            }
            catch (System.Threading.Tasks.TaskCanceledException ex)
            {
				ImprimirLogs($"-- Fin actualizando estado consumo ws --E-- {Utility.FlattenException(ex)}");
				isOk = false;
            }
            catch (Exception ex)
            {
				ImprimirLogs($"-- Fin actualizando estado consumo ws --E-- {Utility.FlattenException(ex)}");
				isOk = false;
            }
            finally
            {
                // Disposal runs on every path, including an early network or URL failure, as long as
                // a client was assigned.
                if (clienteAceptaConsumo != null)
                {
                    clienteAceptaConsumo.Dispose();
                }
            }
            // Notifica de actualización
            return isOk;
        }

        /// <summary>
        /// Awaits the bool from DialogEntregaPlatoPage for the given row, using the same
        /// callback-to-task pattern as the other dialogs.
        /// </summary>
        private async Task<bool> showActualizaEstadoDialog(INavigation navigation, ConsumoObjectClass itemSelec)
        {
            var completionSource = new TaskCompletionSource<bool>();
            var popupPage = new SistemaComedor.Pages.Dialogs.DialogEntregaPlatoPage(itemSelec, didConfirm =>
            {
                completionSource.TrySetResult(didConfirm);
            });

            await navigation.PushPopupAsync(popupPage);

            return await completionSource.Task;
        }
        
        /// <summary>
        /// Runs the rating flow. The user picks a rating in CalificacionPage. A rating whose Opcion
        /// is "1" then leads to a second popup that asks for a reason.
        /// </summary>
        private async void BtnCalificar_Clicked(object sender, System.EventArgs e)
        {
            try
            {
				ImprimirLogs($"Inicio presionó botón calificar consumo");
				TimeSpan inicio = TimeSpan.Parse(DateTime.Now.ToString(@"HH\:mm\:ss\.fff"));
				ConsumoObjectClass itemSelec = (ConsumoObjectClass)((Button)sender).CommandParameter;
                // Current empleado
                if (itemSelec != null)
                {
                    // As in the other handlers, an empty identificacion logs and returns without
                    // touching the timers. A null one throws and ends in the catch.
                    if (!itemSelec.identificacion.Equals(""))
                    {
                        await timerLista.DisposeAsync();
                        await timerMarcaciones.DisposeAsync();
                        listCalificacionConsum.IsEnabled = false;
                        // A null result from the rating popup counts as an invalid rating. It is
                        // logged, and polling is restored.
                        ItemCalificacion calificacionObject = await showCalificarDialog(Navigation, itemSelec);
                        if (calificacionObject != null)
                        {
                            // A null Opcion would throw here, and the catch block would restore
                            // polling.
                            if (calificacionObject.Opcion.Equals("1"))
                            {
                                // After the reason popup, timers and the list come back only on
                                // true. Ratings other than "1" restore them at once.
                                if (await showMotivoDialog(Navigation, calificacionObject, itemSelec)){
                                    timerLista = new Timer(_ => GetListaSucesiva(), null, 1000 * TiempoConsulta, Timeout.Infinite);
                                    timerMarcaciones = new Timer(_ => GetPeticionSucesiva(), null, 1000 * TiempoConsulta, Timeout.Infinite);
                                    listCalificacionConsum.IsEnabled = true;
                                }
								ImprimirLogs($"Fin presionó botón calificar consumo y motivo");
								TimeSpan fin = TimeSpan.Parse(DateTime.Now.ToString(@"HH\:mm\:ss\.fff"));
								TimeSpan diff = fin - inicio;
								ImprimirLogs($"Demora total: {diff.ToString(@"hh\:mm\:ss\.fff")}");
                            }
                            else
                            {
                                timerLista = new Timer(_ => GetListaSucesiva(), null, 1000 * TiempoConsulta, Timeout.Infinite);
                                timerMarcaciones = new Timer(_ => GetPeticionSucesiva(), null, 1000 * TiempoConsulta, Timeout.Infinite);
                                listCalificacionConsum.IsEnabled = true;
								ImprimirLogs($"Fin presionó botón calificar consumo");
								TimeSpan fin = TimeSpan.Parse(DateTime.Now.ToString(@"HH\:mm\:ss\.fff"));
								TimeSpan diff = fin - inicio;
								ImprimirLogs($"Demora total: {diff.ToString(@"hh\:mm\:ss\.fff")}");
							}
						}
                        else
                        {
                            timerLista = new Timer(_ => GetListaSucesiva(), null, 1000 * TiempoConsulta, Timeout.Infinite);
                            timerMarcaciones = new Timer(_ => GetPeticionSucesiva(), null, 1000 * TiempoConsulta, Timeout.Infinite);
                            listCalificacionConsum.IsEnabled = true;
							ImprimirLogs($"Fin presionó botón calificar consumo --E-- Calificación no válida");
							TimeSpan fin = TimeSpan.Parse(DateTime.Now.ToString(@"HH\:mm\:ss\.fff"));
							TimeSpan diff = fin - inicio;
							ImprimirLogs($"Demora total: {diff.ToString(@"hh\:mm\:ss\.fff")}");
						}

                    }
                    else
                    {
						ImprimirLogs($"Fin presionó botón calificar consumo --E-- Usuario identificación vacía");
                    }

                }
                else
                {
					ImprimirLogs($"Fin presionó botón calificar consumo --E-- Usuario no válido");

                }

            }
            catch (Exception ex)
            {
				ImprimirLogs($"Fin presionó botón calificar consumo --E-- Error calificando consumo: {Utility.FlattenException(ex)}");
				timerLista?.Dispose();
				timerMarcaciones?.Dispose();
				timerLista = new Timer(_ => GetListaSucesiva(), null, 1000 * TiempoConsulta, Timeout.Infinite);
                timerMarcaciones = new Timer(_ => GetPeticionSucesiva(), null, 1000 * TiempoConsulta, Timeout.Infinite);
                listCalificacionConsum.IsEnabled = true;
            }
        }

        /// <summary>
        /// Loads the reasons and awaits MotivoPage's bool. The cached "motivo" resource is used
        /// whenever it is non-empty, with no type check like the one for menus. Deserialization
        /// errors are not caught here, so they reach BtnCalificar_Clicked's catch.
        /// </summary>
        private async Task<bool> showMotivoDialog(INavigation navigation, ItemCalificacion itemCalificacionSelected, ConsumoObjectClass actualEmpleado)
        {
            var completionSource = new TaskCompletionSource<bool>();
            ObservableCollection<MotivoConsumoClass> motivos;
            if (useLocalSource)
			{

				ImprimirLogs($"- Inicio usando recursos locales motivos");
				string resource = DependencyService.Get<IOpenAppService>().GetLocalResources("motivo").Trim();
				if (!resource.Equals(""))
				{
					ImprimirLogs($"-- Obtiene de recursos locales motivos");
					motivos = JsonConvert.DeserializeObject<ObservableCollection<MotivoConsumoClass>>(resource);
				}
				else
				{
					ImprimirLogs($"-- Recursos locales motivos vacios consulta ws");
					motivos = await GetMotivos();
				}
			}
            else
			{
				ImprimirLogs($"- Sin usar recursos locales motivos consulta ws");
				motivos = await GetMotivos();
			}
            var popupPage = new MotivoPage(itemCalificacionSelected, motivos, actualEmpleado, didConfirm =>
            {
                completionSource.TrySetResult(didConfirm);
            });

            await navigation.PushPopupAsync(popupPage);

            return await completionSource.Task;
        }
        /// <summary>
        /// Loads the rating options, from the "calificacion" resource or from GetCalificaciones,
        /// and awaits the ItemCalificacion the popup returns. The popup also receives
        /// id_dispositivo. Its callback may return null, and BtnCalificar_Clicked handles that
        /// case.
        /// </summary>
        private async Task<ItemCalificacion> showCalificarDialog(INavigation navigation, ConsumoObjectClass itemSelec)
        {
            var completionSource = new TaskCompletionSource<ItemCalificacion>();
			ObservableCollection<ItemCalificacion> calificaciones;
			if (useLocalSource)
			{
				ImprimirLogs($"- Inicio usando recursos locales calificación");
				string resource = DependencyService.Get<IOpenAppService>().GetLocalResources("calificacion").Trim();
				if (!resource.Equals(""))
				{
					ImprimirLogs($"-- Obtiene de recursos locales calificación");
					calificaciones = JsonConvert.DeserializeObject<ObservableCollection<ItemCalificacion>>(resource);
				}
				else
				{
					ImprimirLogs($"-- Recursos locales calificaciones vacias consulta ws");
					calificaciones = await GetCalificaciones();
				}
			}
			else
			{
				ImprimirLogs($"- Sin usar recursos locales calificación consulta ws");
				calificaciones = await GetCalificaciones();
			}
            var popupPage = new CalificacionPage(itemSelec, calificaciones, id_dispositivo, calificacion =>
            {
                completionSource.TrySetResult(calificacion);
            });

            await navigation.PushPopupAsync(popupPage);

            return await completionSource.Task;
        }

        /// <summary>
        /// Stores the device id that showCalificarDialog passes to CalificacionPage.
        /// </summary>
        private void SetIdDispositivo(string id)
        {
            id_dispositivo = id;
        }

        /// <summary>
        /// Queues the label and icon update onto the UI thread, so the method returns before
        /// anything on screen changes. Errors in the update are only logged.
        /// </summary>
        private void SetImgEstadoDb (bool estado){
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (estado)
                    {
                        statusBD.Text = "Conectado";
                        dbIcon.Source = ImageSource.FromFile("iconconectado.png");
                    }
                    else
                    {
                        statusBD.Text = "No Conectado";
                        dbIcon.Source = ImageSource.FromFile("icondesconectado.png");
                    }
                }
                catch (Exception e)
                {
                    ImprimirLogs($"Status Base de datos---{Utility.FlattenException(e)}");
                }

            });
        }

        /// <summary>
        /// modeConfigDevice decides which list to hide while the error is shown: "0" for
        /// attendance, "1" for catering and "2" for rating. Any other value leaves the lists
        /// untouched, but ListaConsumo and InicioIcon are still switched.
        /// </summary>
        private void SetErrorDb (bool visible){
            Device.BeginInvokeOnMainThread(() =>
            {
                switch (modeConfigDevice)
                {
                    case "0":
                        listAsistenciaEmpl.IsVisible = !visible;
                        break;
                    case "1":
                        listConsumoCatering.IsVisible = !visible;
                        break;
                    case "2":
                        listCalificacionConsum.IsVisible = !visible;
                        break;
                }
                // Both branches do the same thing. A visible error hides ListaConsumo and shows
                // InicioIcon, and clearing the error does the reverse.
                if (visible)
                {
                    ListaConsumo.IsVisible = !visible;
                    InicioIcon.IsVisible = visible;
                }
                else
                {
                    ListaConsumo.IsVisible = !visible;
                    InicioIcon.IsVisible = visible;
                }
            });
        }
        /// <summary>
        /// Shows a message popup. Because the method is async void, callers continue at once and
        /// cannot wait for the user to close it.
        /// </summary>
        private async void showDialogError(INavigation navigation, string msg)
        {
            var completionSource = new TaskCompletionSource<bool>();
            var popupPage = new SistemaComedor.Pages.Dialogs.DialogMensajesPage(msg, didConfirm =>
            {
                completionSource.TrySetResult(didConfirm);
            });

            await navigation.PushPopupAsync(popupPage);

            await completionSource.Task;
        }
        /// <summary>
        /// Sets the empresa value that actualizarEstadoConsumo sends in its form.
        /// </summary>
        private void SetEmpresa(string empresaIn)
        {
            empresa = empresaIn;
        }
        /// <summary>
        /// Sets the base address that actualizarEstadoConsumo checks with validUrl and joins with
        /// URLAPI.
        /// </summary>
        private void SetUrlServer(string urlIn)
        {
            urlServer = urlIn;
        }
    }
}
