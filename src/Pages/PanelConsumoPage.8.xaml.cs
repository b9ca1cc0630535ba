using Xamarin.Forms.Xaml;

namespace SistemaComedor.Pages {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PanelConsumoPage : Xamarin.Forms.ContentPage {
	}
}
