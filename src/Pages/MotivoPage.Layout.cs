/*
 * Builds the reason-selection popup in code, with phone and tablet sizes, a hidden reason list,
 * and Calificar and Cancelar buttons bound to commands.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using SistemaComedor.Pages.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.StyleSheets;

namespace SistemaComedor.Pages
{
    public partial class MotivoPage : PopupPage
    {
        /// <summary>
        /// Styles must be registered before controls read them by key, since the dictionary indexer
        /// throws on missing keys.
        /// </summary>
        private void InitializeComponent()
        {
            Style CreateStyle(Type targetType, BindableProperty property, object value)
            {
                var style = new Style(targetType);
                style.Setters.Add(new Setter { Property = property, Value = value });
                return style;
            }

            var labelsSize = new OnIdiom<double> { Phone = 15d, Tablet = 30d };
            var labelsSizeIcon = new OnIdiom<double> { Phone = 25d, Tablet = 40d };
            var rowStyleSize = new OnIdiom<int> { Phone = 50, Tablet = 95 };
            var labelsSizeList = new OnIdiom<double> { Phone = 15d, Tablet = 35d };
            var roudBckgList = new OnIdiom<double> { Phone = 10d, Tablet = 5d };
            var labelsSizeTime = new OnIdiom<double> { Phone = 14d, Tablet = 30d };
            var labelsSizeBtns = new OnIdiom<double> { Phone = 18d, Tablet = 40d };
            var roudBckgBtns = new OnIdiom<double> { Phone = 10d, Tablet = 5d };
            var spacingSize1 = new OnIdiom<Thickness> { Phone = new Thickness(0d, 5d), Tablet = new Thickness(0d, 20d) };
            var spacingSize2 = new OnIdiom<Thickness> { Phone = new Thickness(10d, 0d), Tablet = new Thickness(30d, 0d) };

            var rowHeightStyle = CreateStyle(typeof(ListView), ListView.RowHeightProperty, rowStyleSize);
            rowHeightStyle.Setters.Add(new Setter { Property = ListView.SeparatorVisibilityProperty, Value = SeparatorVisibility.None });

            var resources = new ResourceDictionary();
            Resources = resources;
            resources.Add("optionToConceptConverter", new OptionToConceptConverter());
            resources.Add("optionToWordsColorConverter", new OptionToWordsColorConverter());
            resources.Add("selectedMotivoToColorConverter", new SelectedMotivoToColorConverter());
            resources.Add("LabelsSize", labelsSize);
            resources.Add("LabelEncabezado", CreateStyle(typeof(Label), Label.FontSizeProperty, labelsSize));
            resources.Add("LabelsSizeIcon", labelsSizeIcon);
            resources.Add("LabelEncabezadoIcon", CreateStyle(typeof(Label), Label.FontSizeProperty, labelsSizeIcon));
            resources.Add("RowStyleSize", rowStyleSize);
            resources.Add("RowHeightStyle", rowHeightStyle);
            resources.Add("LabelsSizeList", labelsSizeList);
            resources.Add("LabelList", CreateStyle(typeof(Label), Label.FontSizeProperty, labelsSizeList));
            resources.Add("roudBckgList", roudBckgList);
            resources.Add("RoundedList", CreateStyle(typeof(RoundedCornerView), RoundedCornerView.RoundedCornerRadiusProperty, roudBckgList));
            resources.Add("LabelsSizeTime", labelsSizeTime);
            resources.Add("LabelTimeout", CreateStyle(typeof(Label), Label.FontSizeProperty, labelsSizeTime));
            resources.Add("LabelsSizeBtns", labelsSizeBtns);
            resources.Add("LabelBtns", CreateStyle(typeof(Label), Label.FontSizeProperty, labelsSizeBtns));
            resources.Add("roudBckgBtns", roudBckgBtns);
            resources.Add("RoundedBtns", CreateStyle(typeof(RoundedCornerView), RoundedCornerView.RoundedCornerRadiusProperty, roudBckgBtns));
            resources.Add("SpacingSize1", spacingSize1);
            resources.Add("Spacing1", CreateStyle(typeof(StackLayout), View.MarginProperty, spacingSize1));
            resources.Add("SpacingSize2", spacingSize2);
            resources.Add("Spacing2", CreateStyle(typeof(StackLayout), View.MarginProperty, spacingSize2));
            resources.Add(StyleSheet.FromResource("Assets/stylesDialogs.css", typeof(MotivoPage).GetTypeInfo().Assembly));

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

            var rootLayout = new StackLayout
            {
                Padding = new Thickness(20d),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            var centerLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            var dialogFrame = new Frame
            {
                HasShadow = true,
                Padding = new Thickness(10d),
                StyleClass = new List<string> { "backgroundDialogs" }
            };
            var dialogLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            // Header with close icon
            var headerLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            var closeLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            btnCerrar = new Label
            {
                Text = "\uEE1C",
                HorizontalTextAlignment = TextAlignment.Center,
                FontFamily = "iconmoon",
                Padding = new Thickness(5d),
                TextColor = Color.FromRgb(168, 169, 173),
                Style = (Style)resources["LabelEncabezadoIcon"]
            };
            var closeTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            closeTap.SetBinding(TapGestureRecognizer.CommandProperty, "CloseDialog");
            btnCerrar.GestureRecognizers.Add(closeTap);
            closeLayout.Children.Add(btnCerrar);
            headerLayout.Children.Add(closeLayout);
            dialogLayout.Children.Add(headerLayout);

            // Prompt
            var messageLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0d, 0d, 0d, 10d),
                Style = (Style)resources["Spacing1"]
            };
            var messageCenterLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            stklMensaje = new Label
            {
                Text = "Escoja el motivo de la calificación:",
                FontFamily = "montserratlight",
                Style = (Style)resources["LabelEncabezado"]
            };
            messageCenterLayout.Children.Add(stklMensaje);
            messageLayout.Children.Add(messageCenterLayout);
            dialogLayout.Children.Add(messageLayout);

            // List of reasons
            var listLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = (Style)resources["Spacing2"]
            };
            listViewMotivoText = new ListView
            {
                SelectionMode = ListViewSelectionMode.None,
                IsVisible = false,
                Style = (Style)resources["RowHeightStyle"]
            };
            listViewMotivoText.ItemTapped += ListView_Selected;
            listViewMotivoText.ItemTemplate = new DataTemplate(CreateMotivoCell);
            listLayout.Children.Add(listViewMotivoText);
            dialogLayout.Children.Add(listLayout);

            // Time label
            var timeLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = (Style)resources["Spacing1"]
            };
            Grid.SetRow(timeLayout, 0);
            Grid.SetColumn(timeLayout, 0);
            var timeCenterLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            timeCalif = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontFamily = "montserratlight",
                Style = (Style)resources["LabelTimeout"]
            };
            timeCenterLayout.Children.Add(timeCalif);
            timeLayout.Children.Add(timeCenterLayout);
            dialogLayout.Children.Add(timeLayout);

            // Buttons
            var buttonsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = (Style)resources["Spacing2"]
            };

            var calificarContainer = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false
            };
            btnCalificarmot = new RoundedCornerView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(5d),
                IsEnabled = false,
                Style = (Style)resources["RoundedBtns"]
            };
            var calificarTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            calificarTap.SetBinding(TapGestureRecognizer.CommandProperty, "CalificarCommand");
            btnCalificarmot.GestureRecognizers.Add(calificarTap);
            var calificarLayout = new StackLayout
            {
                StyleClass = new List<string> { "buttonpositive" },
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5d),
                VerticalOptions = LayoutOptions.Fill
            };
            lblcalificarmot = new Label
            {
                Text = "Calificar",
                FontFamily = "montserratlight",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)resources["LabelBtns"]
            };
            calificarLayout.Children.Add(lblcalificarmot);
            Iconcalificarmot = new Label
            {
                Text = "\uEB7B",
                FontFamily = "iconmoon",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0d, 0d, 5d, 0d),
                Style = (Style)resources["LabelBtns"]
            };
            calificarLayout.Children.Add(Iconcalificarmot);
            loadingCalificarmot = new ActivityIndicator
            {
                IsVisible = false,
                Opacity = 0d,
                IsRunning = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                Color = Color.White
            };
            var indicatorScale = new OnPlatform<double>();
            indicatorScale.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = "0.5" });
            loadingCalificarmot.Scale = indicatorScale;
            calificarLayout.Children.Add(loadingCalificarmot);
            btnCalificarmot.Children.Add(calificarLayout);
            calificarContainer.Children.Add(btnCalificarmot);
            buttonsLayout.Children.Add(calificarContainer);

            btnCancelar = new RoundedCornerView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(5d),
                Style = (Style)resources["RoundedBtns"]
            };
            var cancelarTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            cancelarTap.SetBinding(TapGestureRecognizer.CommandProperty, "CloseDialog");
            btnCancelar.GestureRecognizers.Add(cancelarTap);
            var cancelarLayout = new StackLayout
            {
                StyleClass = new List<string> { "buttonnegative" },
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5d),
                VerticalOptions = LayoutOptions.Fill
            };
            cancelarLayout.Children.Add(new Label
            {
                Text = "Cancelar",
                FontFamily = "montserratlight",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)resources["LabelBtns"]
            });
            cancelarLayout.Children.Add(new Label
            {
                Text = "\uEE1B",
                FontFamily = "iconmoon",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0d, 0d, 5d, 0d),
                Style = (Style)resources["LabelBtns"]
            });
            btnCancelar.Children.Add(cancelarLayout);
            buttonsLayout.Children.Add(btnCancelar);
            dialogLayout.Children.Add(buttonsLayout);

            dialogFrame.Content = dialogLayout;
            centerLayout.Children.Add(dialogFrame);
            rootLayout.Children.Add(centerLayout);
            Content = rootLayout;
        }
    }
}
