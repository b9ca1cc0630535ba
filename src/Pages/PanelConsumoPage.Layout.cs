/*
 * Builds the consumption panel in code: InitializeComponent registers converters and idiom-sized
 * styles in Resources, sets a title bar, then lays out a three-row grid with a clock and mode
 * header, a body and a version and connection footer. The logo and the lists share the body row,
 * and the lists start hidden. The fields keep the views that the rest of the class updates.
 */
using FFImageLoading.Forms;
using System;
using System.Windows.Input;
using Rg.Plugins.Popup.Services;

using SistemaComedor.Pages.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SistemaComedor.Pages.CustomViews.RoundedCornerView;

namespace SistemaComedor.Pages
{
    public partial class PanelConsumoPage : ContentPage
    {
        private static readonly Color HeaderTextColor = Color.FromRgb(35, 31, 32);

        private Grid navBarView;
        private Label subtitle;
        private Label config;
        private Grid contentPageView;
        private Label lbltexto1;
        private Label lbltexto2;
        private Label horaSistemaIcon;
        private Label mododispositivoIconImg;
        private Label mododispositivoTextImg;
        private StackLayout InicioIcon;
        private Image Logo;
        /// <summary>
        /// Shares grid row 1 with InicioIcon and starts hidden, so only one of them should be
        /// visible at a time.
        /// </summary>
        private StackLayout ListaConsumo;
        private ListView listAsistenciaEmpl;
        private ListView listConsumoCatering;
        private ListView listCalificacionConsum;
        private Label txtversion;
        private StackLayout statusBDLy;
        private Label statusBD;
        private Image dbIcon;
        private Label txtversion1;

        private static Style CreateSizeStyle(Type targetType, BindableProperty property, OnIdiom<double> size)
        {
            var style = new Style(targetType);
            // The OnIdiom cast resolves once, for the running device: with Phone 15 and Tablet 25,
            // a phone gets 15.
            style.Setters.Add(new Setter { Property = property, Value = (double)size });
            return style;
        }

        private void InitializeComponent()
        {
            var showLogoEmpresaConverter = new ShowLogoEmpresaConverter();

            var labelsSize = new OnIdiom<double> { Phone = 15d, Tablet = 25d };
            var labelsSizeIcon = new OnIdiom<double> { Phone = 20d, Tablet = 25d };
            var labelModoRelojSize = new OnIdiom<double> { Phone = 18d, Tablet = 30d };
            var labelModoSize = new OnIdiom<double> { Phone = 14d, Tablet = 25d };
            var labelSizeListas = new OnIdiom<double> { Phone = 12d, Tablet = 30d };
            var labelSizeListasBtn = new OnIdiom<double> { Phone = 12d, Tablet = 35d };
            var btnSizeListas = new OnIdiom<double> { Phone = 30d, Tablet = 75d };
            var imageWList = new OnIdiom<double> { Phone = 90d, Tablet = 170d };
            var imageHList = new OnIdiom<double> { Phone = 90d, Tablet = 170d };
            var roudBckgList = new OnIdiom<double> { Phone = 20d, Tablet = 10d };
            var labelsConSize = new OnIdiom<double> { Phone = 15d, Tablet = 25d };
            var labelsConSizeDB = new OnIdiom<double> { Phone = 8d, Tablet = 12d };
            var labelVersionText = new OnIdiom<double> { Phone = 12d, Tablet = 20d };
            var rowReloj = new OnIdiom<GridLength> { Phone = new GridLength(60), Tablet = new GridLength(100) };
            var rowConnect = new OnIdiom<GridLength> { Phone = new GridLength(25), Tablet = new GridLength(35) };

            var labelEncabezado = CreateSizeStyle(typeof(Label), Label.FontSizeProperty, labelsSize);
            var labelEncabezadoIcon = CreateSizeStyle(typeof(Label), Label.FontSizeProperty, labelsSizeIcon);
            var labelsReloj = CreateSizeStyle(typeof(Label), Label.FontSizeProperty, labelModoRelojSize);
            var labelModo = CreateSizeStyle(typeof(Label), Label.FontSizeProperty, labelModoSize);
            var labelsListas = CreateSizeStyle(typeof(Label), Label.FontSizeProperty, labelSizeListas);

            var btnsListas = new Style(typeof(Button));
            btnsListas.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = (double)labelSizeListasBtn });
            btnsListas.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = (double)btnSizeListas });

            var imageList = new Style(typeof(CachedImage));
            imageList.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = (double)imageWList });
            imageList.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = (double)imageHList });

            var roundedList = CreateSizeStyle(typeof(RoundedCornerView), RoundedCornerView.RoundedCornerRadiusProperty, roudBckgList);
            var labelConexion = CreateSizeStyle(typeof(Label), Label.FontSizeProperty, labelsConSize);
            var labelConexionIcon = CreateSizeStyle(typeof(Label), Label.FontSizeProperty, labelsConSizeDB);
            var labelVersion = CreateSizeStyle(typeof(Label), Label.FontSizeProperty, labelVersionText);

            Resources = new ResourceDictionary
            {
                { "byteToImageConverter", new ByteToImageConverter() },
                { "optionToConceptConverter", new OptionToConceptConverter() },
                { "clasificationToColorConverter", new ClasificationToColorConverter() },
                { "optionToWordsColorConverter", new OptionToWordsColorConverter() },
                { "userSToDishConverter", new UserSToDishConverter() },
                { "showToButtonConverter", new ShowToButtonConverter() },
                { "showItemToItemConverter", new ShowItemToItemConverter() },
                { "showToMenuConverter", new ShowToMenuConverter() },
                { "showToMenuColorConverter", new ShowToMenuColorConverter() },
                { "showToMenuColorTextConverter", new ShowToMenuColorTextConverter() },
                { "showLogoEmpresaConverter", showLogoEmpresaConverter },
                { "showToButtonCalificacionConverter", new ShowToButtonCalificacionConverter() },
                { "showToCalificacionColorConverter", new ShowToCalificacionColorConverter() },
                { "showToCalificacionTextColorConverter", new ShowToCalificacionTextColorConverter() },
                { "LabelsSize", labelsSize },
                { "LabelEncabezado", labelEncabezado },
                { "LabelsSizeIcon", labelsSizeIcon },
                { "LabelEncabezadoIcon", labelEncabezadoIcon },
                { "LabelModoRelojSize", labelModoRelojSize },
                { "LabelsReloj", labelsReloj },
                { "LabelModoSize", labelModoSize },
                { "LabelModo", labelModo },
                { "LabelSizeListas", labelSizeListas },
                { "LabelsListas", labelsListas },
                { "LabelSizeListasBtn", labelSizeListasBtn },
                { "BtnSizeListas", btnSizeListas },
                { "BtnsListas", btnsListas },
                { "imageWList", imageWList },
                { "imageHList", imageHList },
                { "ImageList", imageList },
                { "roudBckgList", roudBckgList },
                { "RoundedList", roundedList },
                { "LabelsConSize", labelsConSize },
                { "LabelConexion", labelConexion },
                { "LabelsConSizeDB", labelsConSizeDB },
                { "LabelConexionIcon", labelConexionIcon },
                { "LabelVersionText", labelVersionText },
                { "LabelVersion", labelVersion },
                { "RowReloj", rowReloj },
                { "RowConnect", rowConnect }
            };

            // Navigation bar
            navBarView = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(5),
                ColumnSpacing = 0,
                RowSpacing = 0
            };

            var menuIcon = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start,
                Text = "\uEB89",
                FontSize = 20,
                Padding = new Thickness(5),
                FontFamily = "iconmoon",
                TextColor = Color.Transparent
            };
            Grid.SetRow(menuIcon, 0);
            Grid.SetColumn(menuIcon, 0);
            // The admin exit sits behind this transparent icon and the password.
            var exitTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            exitTap.Tapped += BtnSalir_Clicked;
            menuIcon.GestureRecognizers.Add(exitTap);
            navBarView.Children.Add(menuIcon);

            subtitle = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = "Fuera de horario",
                Padding = new Thickness(0),
                FontFamily = "montserratmedium",
                Style = labelEncabezado,
                TextColor = HeaderTextColor
            };
            Grid.SetRow(subtitle, 0);
            Grid.SetColumn(subtitle, 1);
            Grid.SetColumnSpan(subtitle, 4);
            navBarView.Children.Add(subtitle);

            config = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.End,
                Padding = new Thickness(5),
                Text = "\uEB1B",
                TextColor = HeaderTextColor,
                FontFamily = "iconmoon",
                Style = labelEncabezadoIcon
            };
            Grid.SetRow(config, 0);
            Grid.SetColumn(config, 5);
            var configTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            configTap.SetBinding(TapGestureRecognizer.CommandProperty, "ShowConfigCommand");
            config.GestureRecognizers.Add(configTap);
            navBarView.Children.Add(config);

            NavigationPage.SetTitleView(this, navBarView);

            // Page content
            contentPageView = new Grid
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill
            };
            contentPageView.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            contentPageView.RowDefinitions.Add(new RowDefinition { Height = rowReloj });
            contentPageView.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            contentPageView.RowDefinitions.Add(new RowDefinition { Height = rowConnect });

            // Clock and device mode
            var headerLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(10, 0)
            };
            Grid.SetRow(headerLayout, 0);
            Grid.SetColumn(headerLayout, 0);

            var clockLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Fill
            };

            lbltexto1 = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Style = labelModo,
                FontFamily = "montserratmedium"
            };
            clockLayout.Children.Add(lbltexto1);

            lbltexto2 = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = labelModo,
                FontFamily = "montserratmedium"
            };
            clockLayout.Children.Add(lbltexto2);

            horaSistemaIcon = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
                Style = labelsReloj,
                FontFamily = "montserratmedium"
            };
            clockLayout.Children.Add(horaSistemaIcon);
            headerLayout.Children.Add(clockLayout);

            var modeLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 10)
            };

            mododispositivoIconImg = new Label
            {
                Text = "\uEC03",
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = labelModo,
                FontFamily = "iconmoon"
            };
            modeLayout.Children.Add(mododispositivoIconImg);

            mododispositivoTextImg = new Label
            {
                Text = "Sin configuración",
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Style = labelModo,
                FontFamily = "montserratmedium"
            };
            modeLayout.Children.Add(mododispositivoTextImg);
            headerLayout.Children.Add(modeLayout);
            contentPageView.Children.Add(headerLayout);

            // Company logo
            InicioIcon = new StackLayout
            {
                IsVisible = true,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(5)
            };
            Grid.SetRow(InicioIcon, 1);
            Grid.SetColumn(InicioIcon, 0);

            var logoLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Fill
            };

            Logo = new Image
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Fill
            };
            Logo.SetBinding(Image.SourceProperty, new Binding(".", converter: showLogoEmpresaConverter));
            logoLayout.Children.Add(Logo);
            InicioIcon.Children.Add(logoLayout);
            contentPageView.Children.Add(InicioIcon);

            // Lists
            ListaConsumo = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.Transparent,
                IsVisible = false,
                Margin = new Thickness(5),
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(ListaConsumo, 1);
            Grid.SetColumn(ListaConsumo, 0);

            listAsistenciaEmpl = new ListView
            {
                SelectionMode = ListViewSelectionMode.None,
                HasUnevenRows = true,
                IsVisible = false,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = new DataTemplate(CreateAsistenciaEmplCell)
            };
            ListaConsumo.Children.Add(listAsistenciaEmpl);

            listConsumoCatering = new ListView
            {
                SelectionMode = ListViewSelectionMode.None,
                HasUnevenRows = true,
                IsVisible = false,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = new DataTemplate(CreateConsumoCateringCell)
            };
            ListaConsumo.Children.Add(listConsumoCatering);

            listCalificacionConsum = new ListView
            {
                SelectionMode = ListViewSelectionMode.None,
                HasUnevenRows = true,
                IsVisible = false,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = new DataTemplate(CreateCalificacionConsumCell)
            };
            ListaConsumo.Children.Add(listCalificacionConsum);
            contentPageView.Children.Add(ListaConsumo);

            // Footer: version and connection status
            var footerLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(5, 0)
            };
            Grid.SetRow(footerLayout, 2);
            Grid.SetColumn(footerLayout, 0);

            txtversion = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Style = labelVersion,
                FontFamily = "montserratmedium",
                TextColor = Color.Transparent
            };
            footerLayout.Children.Add(txtversion);

            statusBDLy = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            statusBD = new Label
            {
                Text = "No Conectado",
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = labelConexion,
                FontFamily = "montserratlight"
            };
            statusBDLy.Children.Add(statusBD);

            var dbIconLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 0
            };

            dbIcon = new Image
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Source = "icondesconectado"
            };
            dbIconLayout.Children.Add(dbIcon);
            statusBDLy.Children.Add(dbIconLayout);
            footerLayout.Children.Add(statusBDLy);

            txtversion1 = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
                Style = labelVersion,
                FontFamily = "montserratmedium"
            };
            footerLayout.Children.Add(txtversion1);
            contentPageView.Children.Add(footerLayout);

            Content = contentPageView;
        }
    } 
}
