/*
 * Builds the consumption popup in code: per-idiom size styles, a scale animation, then close,
 * message, header, option list, time and button rows stacked inside a shadowed frame. Close and
 * cancel taps bind to "CloseDialog" and send taps to "EnviarCommand", so the binding context must
 * supply both.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Input;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using SistemaComedor.Pages.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.StyleSheets;
using Xamarin.Forms.Xaml;

namespace SistemaComedor.Pages
{
    public partial class ListaMenu : PopupPage
    {
        private Label btnCerrar;
        private Label stklMensaje;
        private Label titleHeader;
        private ListView listViewCompuesta;
        private Label titleNoAut;
        private Label time;
        /// <summary>
        /// Starts disabled inside a hidden container; both must be turned on before a tap reaches
        /// "EnviarCommand".
        /// </summary>
        private RoundedCornerView btnEnviarConsumo;
        private Label lblenviar;
        private Label Iconenviar;
        /// <summary>
        /// Running but hidden with zero opacity; its scale is 0 off Android.
        /// </summary>
        private ActivityIndicator loadingEnviar;
        private RoundedCornerView btnCancelar;

        public ListaMenu()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the popup in code; the send button starts hidden and disabled.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            resources.Add("optionToConceptConverter", new OptionToConceptConverter());
            resources.Add("optionToWordsColorConverter", new OptionToWordsColorConverter());
            resources.Add("selectedToColorConverter", new SelectedToColorConverter());

            var labelsSize = new OnIdiom<double> { Phone = 15d, Tablet = 30d };
            resources.Add("LabelsSize", labelsSize);
            var labelEncabezado = new Style(typeof(Label))
            {
                Setters = { new Setter { Property = Label.FontSizeProperty, Value = (double)labelsSize } }
            };
            resources.Add("LabelEncabezado", labelEncabezado);

            var labelsSizeIcon = new OnIdiom<double> { Phone = 25d, Tablet = 40d };
            resources.Add("LabelsSizeIcon", labelsSizeIcon);
            var labelEncabezadoIcon = new Style(typeof(Label))
            {
                Setters = { new Setter { Property = Label.FontSizeProperty, Value = (double)labelsSizeIcon } }
            };
            resources.Add("LabelEncabezadoIcon", labelEncabezadoIcon);

            var labelsSizeCon = new OnIdiom<double> { Phone = 16d, Tablet = 40d };
            resources.Add("LabelsSizeCon", labelsSizeCon);
            var labelConcepto = new Style(typeof(Label))
            {
                Setters = { new Setter { Property = Label.FontSizeProperty, Value = (double)labelsSizeCon } }
            };
            resources.Add("LabelConcepto", labelConcepto);

            var rowStyleSize = new OnIdiom<int> { Phone = 50, Tablet = 95 };
            resources.Add("RowStyleSize", rowStyleSize);
            var rowHeightStyle = new Style(typeof(ListView))
            {
                Setters =
                {
                    new Setter { Property = ListView.RowHeightProperty, Value = (int)rowStyleSize },
                    new Setter { Property = ListView.SeparatorVisibilityProperty, Value = SeparatorVisibility.None }
                }
            };
            resources.Add("RowHeightStyle", rowHeightStyle);

            var labelsSizeList = new OnIdiom<double> { Phone = 15d, Tablet = 35d };
            resources.Add("LabelsSizeList", labelsSizeList);
            var labelList = new Style(typeof(Label))
            {
                Setters = { new Setter { Property = Label.FontSizeProperty, Value = (double)labelsSizeList } }
            };
            resources.Add("LabelList", labelList);

            var roudBckgList = new OnIdiom<double> { Phone = 10d, Tablet = 5d };
            resources.Add("roudBckgList", roudBckgList);
            var roundedList = new Style(typeof(RoundedCornerView))
            {
                Setters = { new Setter { Property = RoundedCornerView.RoundedCornerRadiusProperty, Value = (double)roudBckgList } }
            };
            resources.Add("RoundedList", roundedList);

            var labelsSizeTime = new OnIdiom<double> { Phone = 14d, Tablet = 30d };
            resources.Add("LabelsSizeTime", labelsSizeTime);
            var labelTimeout = new Style(typeof(Label))
            {
                Setters = { new Setter { Property = Label.FontSizeProperty, Value = (double)labelsSizeTime } }
            };
            resources.Add("LabelTimeout", labelTimeout);

            var labelsSizeBtns = new OnIdiom<double> { Phone = 18d, Tablet = 40d };
            resources.Add("LabelsSizeBtns", labelsSizeBtns);
            var labelBtns = new Style(typeof(Label))
            {
                Setters = { new Setter { Property = Label.FontSizeProperty, Value = (double)labelsSizeBtns } }
            };
            resources.Add("LabelBtns", labelBtns);

            var roudBckgBtns = new OnIdiom<double> { Phone = 10d, Tablet = 5d };
            resources.Add("roudBckgBtns", roudBckgBtns);
            var roundedBtns = new Style(typeof(RoundedCornerView))
            {
                Setters = { new Setter { Property = RoundedCornerView.RoundedCornerRadiusProperty, Value = (double)roudBckgBtns } }
            };
            resources.Add("RoundedBtns", roundedBtns);

            var spacingSize1 = new OnIdiom<Thickness> { Phone = new Thickness(0d, 5d), Tablet = new Thickness(0d, 20d) };
            resources.Add("SpacingSize1", spacingSize1);
            var spacing1 = new Style(typeof(StackLayout))
            {
                Setters = { new Setter { Property = View.MarginProperty, Value = (Thickness)spacingSize1 } }
            };
            resources.Add("Spacing1", spacing1);

            var spacingSize2 = new OnIdiom<Thickness> { Phone = new Thickness(20d, 0d), Tablet = new Thickness(30d, 0d) };
            resources.Add("SpacingSize2", spacingSize2);
            var spacing2 = new Style(typeof(StackLayout))
            {
                Setters = { new Setter { Property = View.MarginProperty, Value = (Thickness)spacingSize2 } }
            };
            resources.Add("Spacing2", spacing2);

            resources.Add(StyleSheet.FromResource("Assets/stylesDialogs.css", typeof(ListaMenu).GetTypeInfo().Assembly));
            Resources = resources;

            Animation = new ScaleAnimation
            {
                PositionIn = MoveAnimationOptions.Center,
                PositionOut = MoveAnimationOptions.Center,
                ScaleIn = 1.2,
                ScaleOut = 0.8,
                DurationIn = 400,
                DurationOut = 300,
                EasingIn = Easing.SinOut,
                EasingOut = Easing.SinIn,
                HasBackgroundAnimation = true
            };

            // Close icon
            btnCerrar = new Label
            {
                Text = "\uEE1C",
                HorizontalTextAlignment = TextAlignment.Center,
                FontFamily = "iconmoon",
                Padding = new Thickness(5d),
                TextColor = Color.FromRgb(168, 169, 173),
                Style = labelEncabezadoIcon
            };
            var closeTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            closeTap.SetBinding(TapGestureRecognizer.CommandProperty, "CloseDialog");
            btnCerrar.GestureRecognizers.Add(closeTap);

            var closeInner = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 0d
            };
            closeInner.Children.Add(btnCerrar);
            var closeRow = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0d
            };
            closeRow.Children.Add(closeInner);

            // Message
            stklMensaje = new Label
            {
                Text = "Escoja la opción a consumir:",
                FontFamily = "montserratlight",
                Style = labelEncabezado
            };
            var messageInner = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 0d
            };
            messageInner.Children.Add(stklMensaje);
            var messageRow = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0d
            };
            messageRow.Children.Add(messageInner);

            // Header
            titleHeader = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontFamily = "montserratbold",
                Style = labelConcepto
            };
            var headerInner = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            headerInner.Children.Add(titleHeader);
            var headerRow = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = spacing1
            };
            headerRow.Children.Add(headerInner);

            // Option list
            var listRow = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = spacing2
            };
            listViewCompuesta = new ListView
            {
                SelectionMode = ListViewSelectionMode.None,
                Style = rowHeightStyle
            };
            listViewCompuesta.ItemTapped += ListView_Selected;

            var noAuthorizedContainer = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            titleNoAut = new Label
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                IsVisible = false,
                Style = labelList
            };

            // Time
            time = new Label
            {
                Style = labelTimeout,
                HorizontalTextAlignment = TextAlignment.Center,
                FontFamily = "montserratlight"
            };
            var timeInner = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            timeInner.Children.Add(time);
            var timeRow = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = spacing1
            };
            timeRow.Children.Add(timeInner);

            // Buttons
            var buttonsRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = spacing2
            };

            var sendContainer = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false
            };
            btnEnviarConsumo = new RoundedCornerView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(5d),
                IsEnabled = false,
                Style = roundedBtns
            };
            var sendTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            sendTap.SetBinding(TapGestureRecognizer.CommandProperty, "EnviarCommand");
            btnEnviarConsumo.GestureRecognizers.Add(sendTap);

            var sendContent = new StackLayout
            {
                StyleClass = new List<string> { "buttonpositive" },
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5d),
                VerticalOptions = LayoutOptions.Fill
            };
            lblenviar = new Label
            {
                Text = "Enviar",
                FontFamily = "montserratlight",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = labelBtns
            };
            sendContent.Children.Add(lblenviar);
            Iconenviar = new Label
            {
                Text = "\uEB7B",
                FontFamily = "iconmoon",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0d, 0d, 5d, 0d),
                Style = labelBtns
            };
            sendContent.Children.Add(Iconenviar);
            loadingEnviar = new ActivityIndicator
            {
                IsVisible = false,
                Opacity = 0d,
                IsRunning = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                Color = Color.White,
                Scale = Device.RuntimePlatform == Device.Android ? 0.5 : 0d
            };
            sendContent.Children.Add(loadingEnviar);
            btnEnviarConsumo.Children.Add(sendContent);
            sendContainer.Children.Add(btnEnviarConsumo);
            buttonsRow.Children.Add(sendContainer);

            btnCancelar = new RoundedCornerView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(5d),
                Padding = new Thickness(15d),
                Style = roundedBtns
            };
            var cancelTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            cancelTap.SetBinding(TapGestureRecognizer.CommandProperty, "CloseDialog");
            btnCancelar.GestureRecognizers.Add(cancelTap);

            var cancelContent = new StackLayout
            {
                StyleClass = new List<string> { "buttonnegative" },
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5d),
                VerticalOptions = LayoutOptions.Fill
            };
            cancelContent.Children.Add(new Label
            {
                Text = "Cancelar",
                FontFamily = "montserratlight",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = labelBtns
            });
            cancelContent.Children.Add(new Label
            {
                Text = "\uEE1B",
                FontFamily = "iconmoon",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0d, 0d, 5d, 0d),
                Style = labelBtns
            });
            btnCancelar.Children.Add(cancelContent);
            buttonsRow.Children.Add(btnCancelar);

            // Dialog frame
            var dialogContent = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 0d
            };
            var frame = new Frame
            {
                HasShadow = true,
                Padding = new Thickness(10d),
                StyleClass = new List<string> { "backgroundDialogs" }
            };
            var frameContainer = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            var rootLayout = new StackLayout
            {
                Padding = new Thickness(20d),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            listViewCompuesta.ItemTemplate = CreateOpcionTemplate();

            listRow.Children.Add(listViewCompuesta);
            noAuthorizedContainer.Children.Add(titleNoAut);
            listRow.Children.Add(noAuthorizedContainer);

            dialogContent.Children.Add(closeRow);
            dialogContent.Children.Add(messageRow);
            dialogContent.Children.Add(headerRow);
            dialogContent.Children.Add(listRow);
            dialogContent.Children.Add(timeRow);
            dialogContent.Children.Add(buttonsRow);

            frame.Content = dialogContent;
            frameContainer.Children.Add(frame);
            rootLayout.Children.Add(frameContainer);
            Content = rootLayout;
        }
    }
}
