/*
 * Runs a settings page that loads, edits and saves the app's stored configuration: up to four
 * biometric device ids, a server URL, a company value, a device mode and a log on/off flag. The
 * constructor reads the pipe-delimited record from IOpenAppService, fills the fields and keeps
 * copies of the loaded values. The copies let existChanges detect edits. The ids list is the
 * shared state: the add button, the remove chips and the save handler all read or change it, and
 * fillIdBiometricos redraws the chips after each change. Saving writes the record back in the same
 * field order and closes the app so the new values take effect.
 */
using Rg.Plugins.Popup.Extensions;
using SistemaComedor.Pages.Dialogs;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SistemaComedor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfiguracionPage : ContentPage
    {
        /// <summary>
        /// modeConfig holds the current device mode; empresaAux and the other Aux fields keep the
        /// values as loaded so existChanges can compare them.
        /// </summary>
        string modeConfig = "", empresaAux = "";
        string idsAux = "";
        string serverAux = "", modosAux="";
        /// <summary>
        /// Ids in their display order; a chip's remove command uses its position in this list.
        /// </summary>
        List<string> biometricos = new List<string>();

        public ConfiguracionPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            try
            {
               
                // The stored record has fields in this order: ids, log flag, server URL, company,
                // which is the order BtnSaveConfiguration_Clicked writes.
                String configuracion = DependencyService.Get<Class.Interfaces.IOpenAppService> ().ReadFile();
                String[] line = configuracion.Split('|');
                if (line.Length != 0)
                {
                    String idResult=line[0].Trim();
                    // A first field of "0" means no ids are stored, so the chip area stays empty.
                    if (!idResult.Equals("0"))
                    {
                        // Ids are comma-separated inside the first field; adding an id rejects
                        // commas so this split yields one entry per id.
                        String[] idsString = line[0].Trim().Split(",");
                        if (idsString.Length != 0)
                        {
                            for (int i = 0; i < idsString.Length; i++)
                            {
                                biometricos.Add(idsString[i]);
                            }
                            fillIdBiometricos(biometricos.ToArray());
                            // Snapshot of the loaded ids, joined the same way existChanges joins
                            // the current list.
                            idsAux = string.Join(",", biometricos);
                        }
                    }
                    // Field 1, the log flag, is not read from the record here; the switch below
                    // takes its state from IsLogActive instead.
                    txtServer.Text = line[2].Trim();
                    serverAux = line[2].Trim();
                    txtEmpresa.Text = line[3].Trim();
                    empresaAux = line[3].Trim();
                }
                else
                {
                    txtNumDispo.Text = "";
                    txtEmpresa.Text = "";
                }

                // The two labels show the opposite states, so exactly one of them is visible.
                switchLogBtn.IsToggled = DependencyService.Get<Class.Interfaces.IOpenAppService>().IsLogActive();
                switchTextSi.IsVisible = DependencyService.Get<Class.Interfaces.IOpenAppService>().IsLogActive();
                switchTextNo.IsVisible = !DependencyService.Get<Class.Interfaces.IOpenAppService>().IsLogActive();

                // The mode comes from its own storage, not from the record read above.
                modeConfig = DependencyService.Get<Class.Interfaces.IOpenAppService>().GetConfigDevice();
                // Kept as the loaded value; BtnSaveModeConfig_Clicked updates modeConfig but not
                // this copy, so existChanges still reports a changed mode.
                modosAux = modeConfig;

                clicAddNumDisp.Tapped += (sender, e) =>
                {
                    BtnSaveDispositivos_Clicked(sender, e);
                };
                clicSaveModeDispositivo.Tapped += (sender, e) =>
                {
                    BtnSaveModeConfig_Clicked(sender, e);
                };
                clicGuardar.Tapped += (sender, e) => {
                    BtnSaveConfiguration_Clicked(sender, e);
                };
            }
            catch (Exception ex)
            {
                // Any failure while loading is only logged, leaving the fields as far as they were
                // filled.
                ImprimirLogs(ex.Message);
            }
        }

        /// <summary>
        /// Clears the chip area and rebuilds one chip per id, so it must be called after every
        /// change to biometricos. Chips are paired two per Grid, with even positions in column 0
        /// and odd positions in column 1. For example, three ids give one grid holding ids 0 and 1
        /// and a second grid holding id 2.
        /// </summary>
        public void fillIdBiometricos(String[] ids)
        {
            // The command parameter is the chip's list index. After a confirmed removal the chips
            // are rebuilt, so the remaining chips get renumbered indexes that match the shortened
            // list.
            var tapCommand = new Command(async (pos) => {
                var answer = await DisplayAlert("Alert", "Seguro desea remover el id: " + biometricos[Convert.ToInt32(pos)] + " ?", "Remover", "Cancelar");
                if (answer)
                {
                    biometricos.RemoveAt(Convert.ToInt32(pos));
                    fillIdBiometricos(biometricos.ToArray());
                }
            });
            int rowPointer = 0;
            Grid gridPointer = new Grid();
            stklaChips.Children.Clear();
            for (int j = 0; j < ids.Length; j++)
            {
                Frame frameInterno = new Frame
                {
                    Background = new LinearGradientBrush
                    {
                        StartPoint = new Point(0, 0),
                        EndPoint = new Point(0, 1),
                        GradientStops = new GradientStopCollection
                        {
                            new GradientStop { Color = Color.FromHex("#b3b2b1"), Offset = 0.1f },
                            new GradientStop { Color = Color.FromHex("#838181"), Offset = 0.9f }
                        }
                    },
                    CornerRadius = 10,
                    Padding = new Thickness(8, 5, 8, 5),
                    HasShadow = true,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                ImageButton img = new ImageButton
                {
                    Source = "close.png",
                    Command = tapCommand,
                    CommandParameter = j,
                    Style = Resources["imageStyle"] as Style,
                };
                StackLayout chip = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Children = {
                                    new Label
                                    {
                                        Text = ids[j],
                                        TextColor=Color.White,
                                        LineBreakMode=LineBreakMode.TailTruncation,
                                        FontFamily = "montserratlight",
                                        MaxLines=1,
                                        HorizontalOptions=LayoutOptions.FillAndExpand,
                                        HorizontalTextAlignment = TextAlignment.Center,
                                        Style = Resources["LabelText"] as Style,
                                    },
                                    img
                                    },
                };
                frameInterno.Content =
                        chip;
                // rowPointer never changes, so every chip sits in row 0 of its own grid.
                Grid.SetRow(frameInterno, rowPointer);
                if (j % 2 == 0)
                {
                    Grid.SetColumn(frameInterno, 0);
                }
                else
                {
                    Grid.SetColumn(frameInterno, 1);
                }
                // A grid that already holds two chips is full, so a new grid starts with this
                // chip.
                if (gridPointer.Children.Count == 2)
                {
                    gridPointer = new Grid();
                    gridPointer.Children.Add(frameInterno);
                }
                else
                {
                    gridPointer.Children.Add(frameInterno);
                }
                stklaChips.Children.Add(gridPointer);
            }
        }

        /// <summary>
        /// Accepts only absolute URIs whose scheme is http or https; a relative path or an ftp
        /// address returns false.
        /// </summary>
        public bool validUrl(string url)
        {
            try
            {
              return Uri.TryCreate(url, UriKind.Absolute, out var uri)
                    && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);

            }
            catch (Exception ex)
            {
                ImprimirLogs(ex.Message);
                return false;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Saves the log flag as soon as the switch changes, without waiting for the save button,
        /// and swaps which label is visible.
        /// </summary>
        void SwitchIsLogActive(object sender, ToggledEventArgs e)
        {
            if (e.Value)
            {
                DependencyService.Get<Class.Interfaces.IOpenAppService>().SaveLogConfig(true);
                switchTextSi.IsVisible = true;
                switchTextNo.IsVisible = false;
            }
            else
            {
                DependencyService.Get<Class.Interfaces.IOpenAppService>().SaveLogConfig(false);
                switchTextSi.IsVisible = false;
                switchTextNo.IsVisible = true;
            }
        }

        /// <summary>
        /// Validates the inputs, then writes the record "ids|flag|url|company" and asks for the app
        /// to close. For example, ids 12 and 34, url U and company E1 with logging off are stored
        /// as "12,34|False|U|E1". All three fields must be non-empty. The URL must be http or https
        /// and must not end with '/'.
        /// </summary>
        public async void BtnSaveConfiguration_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                string ids = biometricos != null && biometricos.Count > 0 ? string.Join(",", biometricos) : "";
                string url = txtServer.Text != null ? txtServer.Text.Trim() : "";
                string empresa = txtEmpresa.Text != null ? txtEmpresa.Text.Trim() : "";
                if (ids.Equals("") || url.Equals("") || empresa.Equals(""))
                {
                    await DisplayAlert("Alert", "LLenar todos los campos", "OK");
                }
                else if (DependencyService.Get<Class.Interfaces.IOpenAppService>().IsLogActive())
                {
                    if(!validUrl(url))
                        {
                            await DisplayAlert("Alert", "URL de servidor invalida", "OK");
                            return;
                        }
                    if(!url.EndsWith('/'))
                        {
                            if (DependencyService.Get<Class.Interfaces.IOpenAppService>().SaveNumDispo(ids + "|True|" + url + "|" + empresa))
                            {
                                // The sheet offers only "Ok"; tapping it closes the app through
                                // CloseApp, and any other dismissal leaves the app running with
                                // the record already saved.
                                switch (await DisplayActionSheet("Para guardar su configuración, la aplicación se reiniciará", null, "Ok"))
                                {
                                    case "Ok":
                                        DependencyService.Get<Class.Interfaces.IOpenAppService>().CloseApp();
                                        break;
                                    default:
                                        break;
                                }
                            }
                            else
                            {
                                await DisplayActionSheet("No se pudo guardar su configuración", null, "Ok");
                            }
                        }
                        else
                        {
                            await DisplayAlert("Alert", "URL no debe terminar con un '/'", "OK");
                            return;
                        }
                    
                }
                else
                {
                    if (validUrl(url))
                    {
                        if (!url.EndsWith('/'))
                        {
                            if (DependencyService.Get<Class.Interfaces.IOpenAppService>().SaveNumDispo(ids + "|False|" + url + "|" + empresa))
                            {
                                switch (await DisplayActionSheet("Para guardar su configuración, la aplicación se reiniciará", null, "Ok"))
                                {
                                    case "Ok":
                                        DependencyService.Get<Class.Interfaces.IOpenAppService>().CloseApp();
                                        break;
                                    default:
                                        break;
                                }
                            }
                            else
                            {
                                await DisplayActionSheet("No se pudo guardar su configuración", null, "Ok");
                            }
                        }
                        else
                        {
                            await DisplayAlert("Alert", "URL no debe terminar con un '/'", "OK");
                            return;
                        }
                    }
                    else
                    {
                        await DisplayAlert("Alert", "URL de servidor invalida", "OK");
                    }

                }
            }
            catch (Exception ex)
            {
                ImprimirLogs(ex.Message);
            }
        }
        /// <summary>
        /// Opens the mode dialog and waits for its answer. An empty result is treated as no choice.
        /// Any other result is stored at once through SaveConfigDevice, and if it differs from the
        /// previous mode the user is told to also save the configuration.
        /// </summary>
        async void BtnSaveModeConfig_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                var resultMode = await showConfigDialog(Navigation, modeConfig);
                if (!resultMode.Equals(""))
                {
                    var previousMode = modeConfig;
                    modeConfig = resultMode;
                    DependencyService.Get<Class.Interfaces.IOpenAppService>().SaveConfigDevice(resultMode);
                    if(!resultMode.Equals(previousMode))
                    {
                        await DisplayAlert("Aviso", "Para validar el cambio, debe 'Guardar Configuración'", "Ok");
                    }
                }
            }
            catch (Exception ex)
            {
                ImprimirLogs(ex.Message);
            }
        }

        /// <summary>
        /// Adds one trimmed id from the text box, refusing empty input, a fifth id, or an id
        /// containing a comma, because the ids are stored comma-joined.
        /// </summary>
        async void BtnSaveDispositivos_Clicked(object sender, System.EventArgs e)
        {
            string id = txtNumDispo.Text != null ? txtNumDispo.Text.Trim() : "";
            if (id.Equals(""))
            {
                await DisplayAlert("Alert", "Complete el campo Ids Biométrico", "OK");
            }
            else if(biometricos.Count==4)
            {
                await DisplayAlert("Alert", "Solo se pueden añadir hasta 4 biométricos", "OK");
            }
            else
            {
                if (!id.Contains(","))
                {
                    biometricos.Add(id);
                    fillIdBiometricos(biometricos.ToArray());
                    txtNumDispo.Text = "";
                }
                else
                {
                    await DisplayAlert("Alert", "No incluir comas en el id del biométrico", "OK");
                }
            }
        }

        /// <summary>
        /// Bridges the popup's callback to an awaitable result. The returned task finishes when the
        /// dialog first calls back; TrySetResult ignores any later calls. If the dialog never calls
        /// back, the await never finishes.
        /// </summary>
        private async Task<string> showConfigDialog(INavigation  navigation, string mode)
        {
            var completionSource = new TaskCompletionSource<string>();
            var dialog = new DialogModesPage((chosenMode) => completionSource.TrySetResult(chosenMode), mode);
            await navigation.PushPopupAsync(dialog, true);

            return await completionSource.Task;
        }

        /// <summary>
        /// Always writes to the console. It also saves the message through SaveLog when logging is
        /// on, and otherwise writes it to the console a second time under a shorter prefix.
        /// </summary>
        private static void ImprimirLogs(string mensaje)
        {
            Console.WriteLine("---Panel---SistemaComedor " + mensaje);
            if (DependencyService.Get<Class.Interfaces.IOpenAppService>().IsLogActive())
            {
            DependencyService.Get<Class.Interfaces.IOpenAppService>().SaveLog(mensaje);
            }
            else
            {
                 Console.WriteLine("SistemaComedor " + mensaje);
            }
        }

        /// <summary>
        /// Returns true when the mode, company, ids or server differ from the values loaded in the
        /// constructor; the text fields are compared trimmed, and the ids are compared as one
        /// comma-joined string.
        /// </summary>
        public bool existChanges()
        {
            if (!modosAux.Trim().Equals(modeConfig) ||
                !empresaAux.Trim().Equals(txtEmpresa.Text.Trim()) ||
                !idsAux.Trim().Equals(string.Join(",", biometricos)) ||
                !serverAux.Trim().Equals(txtServer.Text.Trim()))
            {
                return true;
            }
            return false;
        }

            }
}
