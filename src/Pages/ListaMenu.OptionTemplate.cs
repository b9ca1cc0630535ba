/*
 * Builds the row template for a list whose items expose "Opcion" and "Selected" properties. Each
 * row is a rounded container holding a horizontal row with the centered option text and a trailing
 * icon glyph. The row's background follows the item's Selected value through a converter. Styles
 * and the converter are looked up by key with FindResource, which checks page resources before
 * application resources.
 */
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using SistemaComedor.Pages.CustomViews;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace SistemaComedor.Pages
{
    public partial class ListaMenu : PopupPage
    {
        private DataTemplate CreateOpcionTemplate()
        {
            // The factory runs each time the list builds a cell, so every row gets its own view
            // tree.
            return new DataTemplate(() =>
            {
                var cell = new ViewCell();

                var contenedor = new RoundedCornerView
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.Fill,
                    Margin = new Thickness(0, 5),
                    Style = (Style)FindResource("RoundedList")
                };

                var fila = new StackLayout
                {
                    Padding = new Thickness(15, 0),
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Fill
                };
                // The converter turns the item's Selected value into the row's background, so
                // changing Selected restyles the row.
                fila.SetBinding(VisualElement.BackgroundProperty,
                    new Binding("Selected", converter: (IValueConverter)FindResource("selectedToColorConverter")));

                var lblOpcion = new Label
                {
                    FontFamily = "montserratregular",
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Style = (Style)FindResource("LabelList"),
                    HorizontalTextAlignment = TextAlignment.Center
                };
                lblOpcion.SetBinding(Label.TextProperty, "Opcion");
                fila.Children.Add(lblOpcion);

                // A fixed glyph from the icon font, styled like the option text and pushed to the
                // row's end.
                var lblIcono = new Label
                {
                    Text = "\uEB8A",
                    FontFamily = "iconmoon",
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Style = (Style)FindResource("LabelList")
                };
                fila.Children.Add(lblIcono);

                contenedor.Children.Add(fila);
                cell.View = contenedor;
                return cell;
            });
        }

        private object FindResource(string key)
        {
            object value;
            // Page resources are checked first, so a page-level key overrides an application-level
            // key with the same name.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            // A missing key yields null, and the casts at the call sites pass null through without
            // throwing.
            return null;
        }
	}
}
