#pragma warning disable CS1591
#pragma warning disable CS0108
namespace SistemaComedor.Pages {
public partial class PanelConsumoPage : global::Xamarin.Forms.ContentPage {
}
}
