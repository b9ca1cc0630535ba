/*
 * Builds a tabbed settings screen from three pages, each wrapped in its own navigation page, and
 * handles a return control that checks for unsaved connection settings before leaving. Only the
 * connection page is kept in a field, because the return handler asks it for pending changes and
 * can call its save handler. Building the screen also records the first configuration through a
 * platform service.
 */
using SistemaComedor.Class.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SistemaComedor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfiguracionTabs : TabbedPage
    {
        private ConfiguracionPage configurePage;

        public ConfiguracionTabs()
        {
            InitializeComponent();
            // Swipe paging is turned off on Android, so tabs change only by tapping.
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.TabbedPage.SetIsSwipePagingEnabled(this, false);
            Xamarin.Forms.NavigationPage.SetHasBackButton(this, false);

            //se agregan las paginas de configuracion
            configurePage = new ConfiguracionPage();
            ConfigFuncionalPage generalConfig = new ConfigFuncionalPage();
            SettingsPage databaseConfig = new SettingsPage();

            NavigationPage navConexionP = new NavigationPage(configurePage)
            {
                Title = "Conexión",
            };

            NavigationPage navAppP = new NavigationPage(generalConfig)
            {
                Title = "Aplicación",
            };

            NavigationPage navBaseDatosP = new NavigationPage(databaseConfig)
            {
                Title = "Base de datos",
            };

            this.Children.Add(navConexionP);
            this.Children.Add(navAppP);
            this.Children.Add(navBaseDatosP);

            returnBtn.Tapped += async (sender, e) =>
            {
                if (configurePage.existChanges()) //Existen cambios en la configuración
                {
                    var eligioGuardar = await DisplayAlert("Advertencia", "Realizó cambios en la configuración. ¿Desea guardarlos?", "Guardar", "Cancelar");
                    // Choosing to save does not pop this screen here, so whether the screen closes
                    // after saving is left to the connection page's save handler.
                    if (eligioGuardar)
                    {
                        configurePage.BtnSaveConfiguration_Clicked(sender, e);
                    }
                    else
                    {
                        await Navigation.PopAsync();
                    }
                }
                else
                {
                    await Navigation.PopAsync();
                }
            };

            // This runs during construction, so just opening the screen records the first
            // configuration, whether or not anything is saved.
            DependencyService.Get<IOpenAppService>().SaveFirstConfig("true");
        }
    }
}
