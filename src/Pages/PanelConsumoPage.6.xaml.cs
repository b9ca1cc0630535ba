#pragma warning disable CS1591
#pragma warning disable CS0108
namespace SistemaComedor.Pages {
[global::Xamarin.Forms.Xaml.XamlFilePathAttribute("C:\\Users\\jdoe\\Documents\\StylesConsumo\\SistemaComedor\\SistemaComedor\\SistemaComedor\\Pages\\" +
	"PanelConsumoPage.xaml")]
[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
public partial class PanelConsumoPage : global::Xamarin.Forms.ContentPage {
}
}
