using Xamarin.Forms.Xaml;

namespace SistemaComedor.Pages {
	public partial class PanelConsumoPage : Xamarin.Forms.ContentPage {
	}
}
