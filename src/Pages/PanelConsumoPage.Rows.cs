/*
 * Builds the list cells for a page of people, each row showing a photo and a name plus either a
 * rating button or a menu-choice button. Every visible value comes from a binding on the row's
 * item: "nombreComplete", "concepto", "identificacion" and, above all, "menu_seleccionado", which
 * several converters turn into text, colors and visibility. Styles and converters are fetched by
 * key through GetStaticResource, which checks the page's resources before the application's.
 * Button clicks go to page handlers, and each button passes along the row's own item.
 */
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using SistemaComedor.Pages.CustomViews;
using Xamarin.Forms;

namespace SistemaComedor.Pages
{
    public partial class PanelConsumoPage : ContentPage
    {
        /// <summary>
        /// Rating row: photo on the left; on the right, a name line, a thin white separator, and
        /// then the concept text with the "Calificar" button under it. The result is typed as
        /// object but is always a ViewCell.
        /// </summary>
        object CreateCalificacionConsumCell()
        {
            // Same photo element as the menu-choice row, so both kinds of row show the image the
            // same way.
            var imagen = CreateFotoFila();

            var lblIcono = new Label()
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "\uEE49",
                FontFamily = "iconmoon",
                Margin = new Thickness(0, 0, 5, 0),
                Style = (Style)GetStaticResource("LabelsListas")
            };

            var lblNombre = new Label()
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                FontFamily = "montserratregular",
                Style = (Style)GetStaticResource("LabelsListas")
            };
            // Binding paths resolve against the cell's binding context, the item the list assigns
            // to this row.
            lblNombre.SetBinding(Label.TextProperty, "nombreComplete");

            var nombreLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Start
            };
            nombreLayout.Children.Add(lblIcono);
            nombreLayout.Children.Add(lblNombre);

            var separador = new BoxView()
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                HeightRequest = 1,
                Color = Color.White
            };

            var lblConcepto = new Label()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)GetStaticResource("LabelsListas"),
                FontFamily = "montserratregular"
            };
            // The concept line is centered under the separator, across the full width of the
            // detail column.
            lblConcepto.SetBinding(Label.TextProperty, "concepto");

            var btnCalificar = new Button()
            {
                StyleId = "btnCalificar",
                Margin = new Thickness(10, 5),
                Padding = new Thickness(10, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = 10,
                VerticalOptions = LayoutOptions.Center,
                Text = "Calificar"
            };
            // "." binds the parameter to the whole binding context, so the click handler can get
            // the row's item from the button rather than from the list.
            btnCalificar.SetBinding(Button.CommandParameterProperty, ".");
            // Visibility and the row background set below both come from menu_seleccionado
            // through separate converters. The button and the color therefore change together
            // whenever that value changes.
            btnCalificar.SetBinding(VisualElement.IsVisibleProperty, new Binding("menu_seleccionado", converter: (IValueConverter)GetStaticResource("showToButtonCalificacionConverter")));
            btnCalificar.Clicked += BtnCalificar_Clicked;
            // The style is applied after the initializer and FontFamily after that. A directly set
            // FontFamily is a local value and beats any font the style sets, whatever the order.
            btnCalificar.Style = (Style)GetStaticResource("BtnsListas");
            btnCalificar.FontFamily = "montserratsemibold";

            var conceptoLayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            conceptoLayout.Children.Add(lblConcepto);
            conceptoLayout.Children.Add(btnCalificar);

            var detalleLayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0, 0, 20, 0)
            };
            // Children stack top to bottom in this order. The right padding of 20 keeps the text
            // and button away from the rounded edge.
            detalleLayout.Children.Add(nombreLayout);
            detalleLayout.Children.Add(separador);
            detalleLayout.Children.Add(conceptoLayout);

            var filaLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0, 10),
                VerticalOptions = LayoutOptions.Fill
            };
            filaLayout.SetBinding(VisualElement.BackgroundProperty, new Binding("menu_seleccionado", converter: (IValueConverter)GetStaticResource("showToCalificacionColorConverter")));
            // The photo is added first, so it sits to the left of the detail column inside the
            // horizontal row.
            filaLayout.Children.Add(imagen);
            filaLayout.Children.Add(detalleLayout);

            // The rounded container is the cell's only view. Its margin of 5 leaves a gap between
            // neighbouring rows.
            var contenedor = new RoundedCornerView()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(5),
                Style = (Style)GetStaticResource("RoundedList")
            };
            contenedor.Children.Add(filaLayout);

            return new ViewCell() { View = contenedor };
        }

        /// <summary>
        /// Menu-choice row (mode "0"): photo, name and the chosen menu, or the button that opens
        /// the options for the row's item while none is chosen.
        /// </summary>
        object CreateAsistenciaEmplCell()
        {
            // Each call creates a new image, so every cell gets its own instance with its own
            // binding.
            var imagen = CreateFotoFila();

            var lblNombre = new Label()
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = "montserratregular",
                Style = (Style)GetStaticResource("LabelsListas")
            };
            lblNombre.SetBinding(Label.TextProperty, "nombreComplete");

            var lblMenu = new Label()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)GetStaticResource("LabelsListas"),
                FontFamily = "montserratregular"
            };
            // All three bindings read the same property through different converters: one for the
            // text, one for whether the label shows, one for its text color. A change to
            // menu_seleccionado updates all three at once.
            lblMenu.SetBinding(Label.TextProperty, new Binding("menu_seleccionado", converter: (IValueConverter)GetStaticResource("showItemToItemConverter")));
            lblMenu.SetBinding(VisualElement.IsVisibleProperty, new Binding("menu_seleccionado", converter: (IValueConverter)GetStaticResource("showToMenuConverter")));
            lblMenu.SetBinding(Label.TextColorProperty, new Binding("menu_seleccionado", converter: (IValueConverter)GetStaticResource("showToMenuColorTextConverter")));

            var btnMenu = new Button()
            {
                StyleId = "btnSinOpcion",
                Margin = new Thickness(10, 5),
                Padding = new Thickness(10, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = 10,
                Text = "Escoger menú"
            };
            btnMenu.SetBinding(Button.CommandParameterProperty, ".");
            // The button's visibility uses another converter on that same property, so the choice
            // between label and button depends on these two converters.
            btnMenu.SetBinding(VisualElement.IsVisibleProperty, new Binding("menu_seleccionado", converter: (IValueConverter)GetStaticResource("showToButtonConverter")));
            btnMenu.Clicked += BtnSinOpcion_Clicked;
            btnMenu.Style = (Style)GetStaticResource("BtnsListas");
            btnMenu.FontFamily = "montserratsemibold";

            var detalleLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0, 0, 20, 0)
            };
            detalleLayout.Children.Add(lblNombre);
            // Unnamed separator, 1 unit high and white, the same as the rating row's but without
            // explicit layout options.
            detalleLayout.Children.Add(new BoxView() { HeightRequest = 1, Color = Color.White });
            detalleLayout.Children.Add(lblMenu);
            detalleLayout.Children.Add(btnMenu);

            var filaLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0, 10)
            };
            // The background uses a different converter from the rating row's, so the two kinds of
            // row can color the same menu_seleccionado value differently.
            filaLayout.SetBinding(VisualElement.BackgroundProperty, new Binding("menu_seleccionado", converter: (IValueConverter)GetStaticResource("showToMenuColorConverter")));
            filaLayout.Children.Add(imagen);
            filaLayout.Children.Add(detalleLayout);

            var contenedor = new RoundedCornerView()
            {
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(5),
                Style = (Style)GetStaticResource("RoundedList")
            };
            contenedor.Children.Add(filaLayout);
            return new ViewCell() { View = contenedor };
        }

        /// <summary>
        /// The row's photo, shared by the rating and menu-choice rows.
        /// </summary>
        CachedImage CreateFotoFila()
        {
            // A CachedImage from FFImageLoading, which is needed for the Transformations list used
            // below.
            var imagen = new CachedImage()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                Style = (Style)GetStaticResource("ImageList")
            };
            // The source is whatever the byteToImageConverter resource produces from the item's
            // "identificacion" value.
            imagen.SetBinding(CachedImage.SourceProperty, new Binding("identificacion", converter: (IValueConverter)GetStaticResource("byteToImageConverter")));
            // Rounds the corners with a radius of 20 each time the image loads.
            imagen.Transformations.Add(new RoundedTransformation() { Radius = 20, CropHeightRatio = 0, CropWidthRatio = 0 });
            return imagen;
        }

        /// <summary>
        /// Looks up a resource by key: the page's dictionary first, then the application's. Callers
        /// cast the result straight to Style or IValueConverter, so a value of the wrong type
        /// raises an InvalidCastException while the cell is being built.
        /// </summary>
        object GetStaticResource(string key)
        {
            // TryGetValue lets a key that is missing on the page fall through without an
            // exception. A key defined on the page hides an application resource with the same
            // key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // The indexer has no fallback: a key found in neither dictionary throws here instead
            // of returning null.
            return Application.Current.Resources[key];
        }
    }
}
