/*
 * Connects the popup's XAML-declared controls to fields and builds the row used for each motive
 * option in a list. `__InitComponentRuntime` loads the page's XAML and then looks up each named
 * element into its field, so the fields stay null until it has run. `CreateMotivoCell` builds a
 * fresh cell whose row background follows the item's `Selected` value and whose label shows its
 * `Opcion`. Styles and the converter come from `LookupResource`, which checks the page's resources
 * before the application's.
 */
#pragma warning disable CS0108
#pragma warning disable 618
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;
using Xamarin.Forms.Internals;

namespace SistemaComedor.Pages
{
	[global::Xamarin.Forms.Xaml.XamlFilePathAttribute("C:\\Users\\devuser\\Documents\\StylesConsumo\\SistemaComedor\\SistemaComedor\\SistemaComedor\\Pages\\MotivoPage.xaml")]
	public partial class MotivoPage : global::Rg.Plugins.Popup.Pages.PopupPage
	{
		private global::Xamarin.Forms.Label btnCerrar;
		private global::Xamarin.Forms.Label stklMensaje;
		private global::Xamarin.Forms.ListView listViewMotivoText;
		private global::Xamarin.Forms.Label timeCalif;
		private global::SistemaComedor.Pages.CustomViews.RoundedCornerView btnCalificarmot;
		private global::Xamarin.Forms.Label lblcalificarmot;
		private global::Xamarin.Forms.Label Iconcalificarmot;
		private global::Xamarin.Forms.ActivityIndicator loadingCalificarmot;
		private global::SistemaComedor.Pages.CustomViews.RoundedCornerView btnCancelar;

		/// <summary>
		/// Must run before any field is read. `LoadFromXaml` has to come first, because
		/// `FindByName` can only find elements that the loaded XAML has registered; a name missing
		/// from the XAML leaves its field null.
		/// </summary>
		private void __InitComponentRuntime()
		{
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(MotivoPage));
			btnCerrar = this.FindByName<global::Xamarin.Forms.Label>("btnCerrar");
			stklMensaje = this.FindByName<global::Xamarin.Forms.Label>("stklMensaje");
			listViewMotivoText = this.FindByName<global::Xamarin.Forms.ListView>("listViewMotivoText");
			timeCalif = this.FindByName<global::Xamarin.Forms.Label>("timeCalif");
			btnCalificarmot = this.FindByName<global::SistemaComedor.Pages.CustomViews.RoundedCornerView>("btnCalificarmot");
			lblcalificarmot = this.FindByName<global::Xamarin.Forms.Label>("lblcalificarmot");
			Iconcalificarmot = this.FindByName<global::Xamarin.Forms.Label>("Iconcalificarmot");
			loadingCalificarmot = this.FindByName<global::Xamarin.Forms.ActivityIndicator>("loadingCalificarmot");
			btnCancelar = this.FindByName<global::SistemaComedor.Pages.CustomViews.RoundedCornerView>("btnCancelar");
		}

		/// <summary>
		/// Each call returns a new, unshared cell tree. Its bindings resolve against the list item,
		/// so items need `Selected` and `Opcion` properties.
		/// </summary>
		private global::Xamarin.Forms.ViewCell CreateMotivoCell()
		{
			var container = new global::SistemaComedor.Pages.CustomViews.RoundedCornerView
			{
				VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand,
				HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Fill,
				Margin = new global::Xamarin.Forms.Thickness(0d, 5d),
				Style = (global::Xamarin.Forms.Style)LookupResource("RoundedList")
			};

			var row = new global::Xamarin.Forms.StackLayout
			{
				Orientation = global::Xamarin.Forms.StackOrientation.Horizontal,
				Padding = new global::Xamarin.Forms.Thickness(15d, 0d),
				VerticalOptions = global::Xamarin.Forms.LayoutOptions.Fill
			};
			// If the converter key is not found, the binding gets a null converter and passes
			// `Selected` through unconverted.
			row.SetBinding(global::Xamarin.Forms.VisualElement.BackgroundProperty,
				new global::Xamarin.Forms.Binding("Selected",
					converter: (global::Xamarin.Forms.IValueConverter)LookupResource("selectedMotivoToColorConverter")));

			var optionLabel = new global::Xamarin.Forms.Label
			{
				FontFamily = "montserratregular",
				HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand,
				VerticalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand,
				Style = (global::Xamarin.Forms.Style)LookupResource("LabelList")
			};
			optionLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, "Opcion");
			row.Children.Add(optionLabel);

			var iconLabel = new global::Xamarin.Forms.Label
			{
				// The same glyph appears in every row; it is not bound to the item.
				Text = "\uEB8A",
				FontFamily = "iconmoon",
				HorizontalOptions = global::Xamarin.Forms.LayoutOptions.End,
				VerticalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand,
				Style = (global::Xamarin.Forms.Style)LookupResource("LabelList")
			};
			row.Children.Add(iconLabel);

			container.Children.Add(row);

			// The container becomes the cell's view so the `ListView` can host it.
			return new global::Xamarin.Forms.ViewCell { View = container };
		}

		/// <summary>
		/// A page resource wins over an application resource with the same key. The method returns
		/// null when neither dictionary has the key, or when a dictionary or `Application.Current`
		/// is null.
		/// </summary>
		private object LookupResource(string key)
		{
			object value;
			if (Resources != null && Resources.TryGetValue(key, out value))
				return value;
			if (global::Xamarin.Forms.Application.Current != null
				&& global::Xamarin.Forms.Application.Current.Resources != null
				&& global::Xamarin.Forms.Application.Current.Resources.TryGetValue(key, out value))
				return value;
			return null;
		}
	}
}
