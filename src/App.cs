using SistemaComedor.Pages;
using Xamarin.Forms;

namespace SistemaComedor
{
    /// <summary>
    /// The kiosk page runs inside a NavigationPage: the pages colour its bar and push the settings
    /// tabs onto it.
    /// </summary>
    public class App : Application
    {
        public App()
        {
            MainPage = new NavigationPage(new PanelConsumoPage());
        }
    }
}
