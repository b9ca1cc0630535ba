/*
 * A settings page that loads the stored timeout, request interval and local-resources flag through
 * the IOpenAppService dependency service and shows them in labels, two sliders and a switch. The
 * constructor fills the controls once, and the three handlers write each change straight back
 * through the same service and update the matching label. Local-resources changes are also logged
 * through ImprimirLogs.
 */
using SistemaComedor.Class.Interfaces;

using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SistemaComedor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigFuncionalPage : ContentPage
    {
        public ConfigFuncionalPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            // Must run before the lines below, because it creates the named controls they assign
            // to.
            InitializeComponent();
            displayLabel.Text = $"{DependencyService.Get<IOpenAppService>().GetTimeoutOptions()} seg.";
            // Assigning Value raises ValueChanged, which saves the value again. A stored value
            // outside the slider's 5–60 range (1–60 for the interval) is clamped, and the clamped
            // value is then saved.
            // int.Parse throws if the stored text is not an integer.
            sliderTime.Value = int.Parse(DependencyService.Get<IOpenAppService>().GetTimeoutOptions());
            tiempoConsulta.Text = $"{DependencyService.Get<IOpenAppService>().GetTimeRequest()} seg.";
            sliderIntervalo.Value = int.Parse(DependencyService.Get<IOpenAppService>().GetTimeRequest());
            // The flag counts as on only when the stored text is exactly "true". Any other text,
            // including "True", leaves the switch off and shows the "No" label.
            switchRscBtn.IsToggled = DependencyService.Get<IOpenAppService>().getUseLocalResources().Equals("true");
            switchTextSi.IsVisible = DependencyService.Get<IOpenAppService>().getUseLocalResources().Equals("true");
            switchTextNo.IsVisible = !DependencyService.Get<IOpenAppService>().getUseLocalResources().Equals("true");
        }

        /// <summary>
        /// Always writes one logcat entry. It then either saves the message through the service
        /// when logging is active, or writes a second logcat entry under another tag.
        /// </summary>
        private static void ImprimirLogs(string mensaje)
        {
            Android.Util.Log.Debug("---Panel---SistemaComedor", mensaje);
            if (DependencyService.Get<IOpenAppService>().IsLogActive())
            {
                DependencyService.Get<IOpenAppService>().SaveLog(mensaje);
            } else
            {
                Android.Util.Log.Debug("SistemaComedor", mensaje);
            }
            
        }

        void OnSliderValueChanged(object sender, ValueChangedEventArgs args)
        {
            // The cast truncates, so a slider value of 12.7 is shown and saved as 12. This keeps
            // the stored text parseable by int.Parse.
            var time = (int)args.NewValue;
            displayLabel.Text = $"{time} seg.";
            // Saves on every value change, including each step while dragging.
            DependencyService.Get<IOpenAppService>().SaveTimeoutOptions(time.ToString());
        }

        void OnSliderValueChangedIntervalo(object sender, ValueChangedEventArgs args)
        {
            var time = (int)args.NewValue;
            tiempoConsulta.Text = $"{time} seg.";
            DependencyService.Get<IOpenAppService>().SaveTimeRequest(time.ToString());
        }

        void SwitchIsRscActive(object sender, ToggledEventArgs e)
        {
            if (e.Value)
            { 
                // Stores the same "true"/"false" text that the constructor compares against.
                DependencyService.Get<IOpenAppService>().setUseLocalResources("true");
                switchTextSi.IsVisible = true;
                switchTextNo.IsVisible = false;
                // Logs the value read back from the service after saving, not the value the switch
                // requested.
                ImprimirLogs($"Cambio recursos locales: Activado-{DependencyService.Get<IOpenAppService>().getUseLocalResources()}");
            }
            else
            {
                DependencyService.Get<IOpenAppService>().setUseLocalResources("false");
                switchTextSi.IsVisible = false;
                switchTextNo.IsVisible = true;
                ImprimirLogs($"Cambio recursos locales: Desactivado-{DependencyService.Get<IOpenAppService>().getUseLocalResources()}");
            }
        }
    }
}
