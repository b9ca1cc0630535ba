/*
 * Builds the rating popup in code. It sets up idiom-sized styles and a scale animation, then
 * stacks a header, prompt, rating list, countdown and rate/cancel buttons whose taps bind to
 * CloseDialog and CalificarCommand.
 */
using System.Collections.Generic;
using System.Net.Http;
using SistemaComedor.Pages.CustomViews;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.StyleSheets;
using Xamarin.Forms.Xaml;


namespace SistemaComedor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalificacionPage : PopupPage
    {
        private Label btnCerrar;
        private Label stklMensaje;
        private ListView listViewCalificacionesText;
        private Label timeCalif;
        private RoundedCornerView btnCalificarConsumo;
        private Label lblcalificar;
        private Label Iconcalificar;
        private ActivityIndicator loadingCalificar;
        private RoundedCornerView btnCancelar;

        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            resources.Add("optionToConceptConverter", new OptionToConceptConverter());
            resources.Add("optionToWordsColorConverter", new OptionToWordsColorConverter());
            resources.Add("selectedToColorConverter", new SelectedToColorConverter());

            var labelsSize = new OnIdiom<double> { Phone = 15d, Tablet = 30d };
            resources.Add("LabelsSize", labelsSize);
            var labelEncabezado = new Style(typeof(Label));
            labelEncabezado.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = (double)labelsSize });
            resources.Add("LabelEncabezado", labelEncabezado);

            var labelsSizeIcon = new OnIdiom<double> { Phone = 25d, Tablet = 40d };
            resources.Add("LabelsSizeIcon", labelsSizeIcon);
            var labelEncabezadoIcon = new Style(typeof(Label));
            labelEncabezadoIcon.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = (double)labelsSizeIcon });
            resources.Add("LabelEncabezadoIcon", labelEncabezadoIcon);

            var rowStyleSize = new OnIdiom<int> { Phone = 50, Tablet = 95 };
            resources.Add("RowStyleSize", rowStyleSize);
            var rowHeightStyle = new Style(typeof(ListView));
            rowHeightStyle.Setters.Add(new Setter { Property = ListView.RowHeightProperty, Value = (int)rowStyleSize });
            rowHeightStyle.Setters.Add(new Setter { Property = ListView.SeparatorVisibilityProperty, Value = SeparatorVisibility.None });
            resources.Add("RowHeightStyle", rowHeightStyle);

            var labelsSizeList = new OnIdiom<double> { Phone = 15d, Tablet = 35d };
            resources.Add("LabelsSizeList", labelsSizeList);
            var labelList = new Style(typeof(Label));
            labelList.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = (double)labelsSizeList });
            resources.Add("LabelList", labelList);

            var roudBckgList = new OnIdiom<double> { Phone = 10d, Tablet = 5d };
            resources.Add("roudBckgList", roudBckgList);
            var roundedList = new Style(typeof(RoundedCornerView));
            roundedList.Setters.Add(new Setter { Property = RoundedCornerView.RoundedCornerRadiusProperty, Value = (double)roudBckgList });
            resources.Add("RoundedList", roundedList);

            var labelsSizeTime = new OnIdiom<double> { Phone = 14d, Tablet = 30d };
            resources.Add("LabelsSizeTime", labelsSizeTime);
            var labelTimeout = new Style(typeof(Label));
            labelTimeout.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = (double)labelsSizeTime });
            resources.Add("LabelTimeout", labelTimeout);

            var labelsSizeBtns = new OnIdiom<double> { Phone = 18d, Tablet = 40d };
            resources.Add("LabelsSizeBtns", labelsSizeBtns);
            var labelBtns = new Style(typeof(Label));
            labelBtns.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = (double)labelsSizeBtns });
            resources.Add("LabelBtns", labelBtns);

            var roudBckgBtns = new OnIdiom<double> { Phone = 10d, Tablet = 5d };
            resources.Add("roudBckgBtns", roudBckgBtns);
            var roundedBtns = new Style(typeof(RoundedCornerView));
            roundedBtns.Setters.Add(new Setter { Property = RoundedCornerView.RoundedCornerRadiusProperty, Value = (double)roudBckgBtns });
            resources.Add("RoundedBtns", roundedBtns);

            var spacingSize1 = new OnIdiom<Thickness> { Phone = new Thickness(0d, 5d), Tablet = new Thickness(0d, 20d) };
            resources.Add("SpacingSize1", spacingSize1);
            var spacing1 = new Style(typeof(StackLayout));
            spacing1.Setters.Add(new Setter { Property = View.MarginProperty, Value = (Thickness)spacingSize1 });
            resources.Add("Spacing1", spacing1);

            var spacingSize2 = new OnIdiom<Thickness> { Phone = new Thickness(10d, 0d), Tablet = new Thickness(30d, 0d) };
            resources.Add("SpacingSize2", spacingSize2);
            var spacing2 = new Style(typeof(StackLayout));
            spacing2.Setters.Add(new Setter { Property = View.MarginProperty, Value = (Thickness)spacingSize2 });
            resources.Add("Spacing2", spacing2);

            resources.Add(StyleSheet.FromResource("Assets/stylesDialogs.css", typeof(CalificacionPage).Assembly));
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

            // Header with the close icon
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

            var closeContainer = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            closeContainer.Children.Add(btnCerrar);
            var headerRow = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            headerRow.Children.Add(closeContainer);

            // Prompt
            stklMensaje = new Label
            {
                Text = "Realice la calificación de su consumo:",
                FontFamily = "montserratlight",
                Style = labelEncabezado
            };
            var messageContainer = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            messageContainer.Children.Add(stklMensaje);
            var messageRow = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Style = spacing1 };
            messageRow.Children.Add(messageContainer);

            // Rating options
            listViewCalificacionesText = new ListView
            {
                SelectionMode = ListViewSelectionMode.None,
                IsVisible = false,
                Style = rowHeightStyle,
                ItemTemplate = CrearPlantillaOpcion()
            };
            listViewCalificacionesText.ItemTapped += ListView_Selected;
            var listRow = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Style = spacing2 };
            listRow.Children.Add(listViewCalificacionesText);

            // Countdown
            timeCalif = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontFamily = "montserratlight",
                Style = labelTimeout
            };
            var timeContainer = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            timeContainer.Children.Add(timeCalif);
            var timeRow = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Style = spacing1 };
            timeRow.Children.Add(timeContainer);

            // Rate button
            lblcalificar = new Label
            {
                Text = "Calificar",
                FontFamily = "montserratlight",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = labelBtns
            };
            Iconcalificar = new Label
            {
                Text = "\uEB7B",
                FontFamily = "iconmoon",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0d, 0d, 5d, 0d),
                Style = labelBtns
            };
            var loadingScale = new OnPlatform<double>();
            loadingScale.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = 0.5 });
            loadingCalificar = new ActivityIndicator
            {
                IsVisible = false,
                Opacity = 0d,
                IsRunning = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                Color = Color.White,
                Scale = loadingScale
            };
            var rateContent = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5d),
                VerticalOptions = LayoutOptions.Fill
            };
            rateContent.StyleClass = new List<string> { "buttonpositive" };
            rateContent.Children.Add(lblcalificar);
            rateContent.Children.Add(Iconcalificar);
            rateContent.Children.Add(loadingCalificar);

            btnCalificarConsumo = new RoundedCornerView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(5d),
                IsEnabled = false,
                Style = roundedBtns
            };
            var rateTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            rateTap.SetBinding(TapGestureRecognizer.CommandProperty, "CalificarCommand");
            btnCalificarConsumo.GestureRecognizers.Add(rateTap);
            btnCalificarConsumo.Children.Add(rateContent);

            var rateContainer = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false
            };
            rateContainer.Children.Add(btnCalificarConsumo);

            // Cancel button
            var cancelLabel = new Label
            {
                Text = "Cancelar",
                FontFamily = "montserratlight",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = labelBtns
            };
            var cancelIcon = new Label
            {
                Text = "\uEE1B",
                FontFamily = "iconmoon",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0d, 0d, 5d, 0d),
                Style = labelBtns
            };
            var cancelContent = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5d),
                VerticalOptions = LayoutOptions.Fill
            };
            cancelContent.StyleClass = new List<string> { "buttonnegative" };
            cancelContent.Children.Add(cancelLabel);
            cancelContent.Children.Add(cancelIcon);

            btnCancelar = new RoundedCornerView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(5d),
                Style = roundedBtns
            };
            var cancelTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            cancelTap.SetBinding(TapGestureRecognizer.CommandProperty, "CloseDialog");
            btnCancelar.GestureRecognizers.Add(cancelTap);
            btnCancelar.Children.Add(cancelContent);

            var buttonsRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = spacing2
            };
            buttonsRow.Children.Add(rateContainer);
            buttonsRow.Children.Add(btnCancelar);

            // Dialog body
            var body = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            body.Children.Add(headerRow);
            body.Children.Add(messageRow);
            body.Children.Add(listRow);
            body.Children.Add(timeRow);
            body.Children.Add(buttonsRow);

            var frame = new Frame
            {
                HasShadow = true,
                Padding = new Thickness(10d),
                Content = body
            };
            frame.StyleClass = new List<string> { "backgroundDialogs" };

            var frameContainer = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            frameContainer.Children.Add(frame);

            var root = new StackLayout
            {
                Padding = new Thickness(20d),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            root.Children.Add(frameContainer);

            Content = root;
        }

        /// <summary>
        /// Tapping outside the dialog runs CloseDialog, the same command the close and cancel
        /// buttons bind to, before the base handling.
        /// </summary>
        protected override void OnBackgroundClicked()
        {
            this.CloseDialog.Execute(null);
            base.OnBackgroundClicked();

        }
    }
}
