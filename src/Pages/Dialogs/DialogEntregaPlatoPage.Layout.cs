/*
 * Builds the delivery-confirmation popup in code: it registers phone/tablet-dependent styles and a
 * CSS stylesheet, sets a scale animation, and assembles a close icon, a diner card bound to the
 * page's binding context, a question, a countdown label, and confirm and cancel buttons.
 */
using System.Collections.Generic;
using System.Reflection;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using SistemaComedor.Pages.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.StyleSheets;

namespace SistemaComedor.Pages.Dialogs
{
    public partial class DialogEntregaPlatoPage : PopupPage
    {
        private TapGestureRecognizer clicCloseDialog;
        private Label btnCerrar;
        private Label time;
        private Label lblconfirmar;
        private Label Iconconfirmar;
        /// <summary>
        /// Created running but hidden with zero opacity, so showing it requires changing both
        /// IsVisible and Opacity.
        /// </summary>
        private ActivityIndicator loadingConfirmar;
        private TapGestureRecognizer clicConfirmar;
        private RoundedCornerView btnConfirmarConsumo;
        private TapGestureRecognizer clicCancelDialog;
        private RoundedCornerView btnCancelar;

        /// <summary>
        /// The casts of OnIdiom values pick the phone or tablet size once, when the page is built.
        /// </summary>
        private void InitializeComponent()
        {
            var byteToImageConverter = new ByteToImageConverter();
            var optionToConceptConverter = new OptionToConceptConverter();
            var optionToWordsColorConverter = new OptionToWordsColorConverter();

            var labelsSize = new OnIdiom<double> { Phone = 15d, Tablet = 30d };
            var labelEncabezado = new Style(typeof(Label))
            {
                Setters = { new Setter { Property = Label.FontSizeProperty, Value = (double)labelsSize } }
            };

            var labelsSizeIcon = new OnIdiom<double> { Phone = 25d, Tablet = 40d };
            var labelEncabezadoIcon = new Style(typeof(Label))
            {
                Setters = { new Setter { Property = Label.FontSizeProperty, Value = (double)labelsSizeIcon } }
            };

            var labelsSizeOpSel = new OnIdiom<double> { Phone = 16d, Tablet = 26d };
            var labelOpcionSelec = new Style(typeof(Label))
            {
                Setters = { new Setter { Property = Label.FontSizeProperty, Value = (double)labelsSizeOpSel } }
            };

            var labelsSizeList = new OnIdiom<double> { Phone = 12d, Tablet = 30d };
            var labelList = new Style(typeof(Label))
            {
                Setters = { new Setter { Property = Label.FontSizeProperty, Value = (double)labelsSizeList } }
            };

            var roudBckgList = new OnIdiom<double> { Phone = 10d, Tablet = 5d };
            var roundedList = new Style(typeof(RoundedCornerView))
            {
                Setters = { new Setter { Property = RoundedCornerView.RoundedCornerRadiusProperty, Value = (double)roudBckgList } }
            };

            var imageWList = new OnIdiom<double> { Phone = 80d, Tablet = 160d };
            var imageHList = new OnIdiom<double> { Phone = 80d, Tablet = 160d };
            var imageList = new Style(typeof(CachedImage))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = (double)imageWList },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = (double)imageHList }
                }
            };

            var labelsSizeTime = new OnIdiom<double> { Phone = 14d, Tablet = 30d };
            var labelTimeout = new Style(typeof(Label))
            {
                Setters = { new Setter { Property = Label.FontSizeProperty, Value = (double)labelsSizeTime } }
            };

            var labelsSizeBtns = new OnIdiom<double> { Phone = 18d, Tablet = 40d };
            var labelBtns = new Style(typeof(Label))
            {
                Setters = { new Setter { Property = Label.FontSizeProperty, Value = (double)labelsSizeBtns } }
            };

            var roudBckgBtns = new OnIdiom<double> { Phone = 10d, Tablet = 5d };
            var roundedBtns = new Style(typeof(RoundedCornerView))
            {
                Setters = { new Setter { Property = RoundedCornerView.RoundedCornerRadiusProperty, Value = (double)roudBckgBtns } }
            };

            var spacingSize1 = new OnIdiom<Thickness> { Phone = new Thickness(0d, 10d), Tablet = new Thickness(0d, 20d) };
            var spacing1 = new Style(typeof(StackLayout))
            {
                Setters = { new Setter { Property = View.MarginProperty, Value = (Thickness)spacingSize1 } }
            };

            var spacingSize2 = new OnIdiom<Thickness> { Phone = new Thickness(13d, 0d), Tablet = new Thickness(30d, 0d) };
            var spacing2 = new Style(typeof(StackLayout))
            {
                Setters = { new Setter { Property = View.MarginProperty, Value = (Thickness)spacingSize2 } }
            };

            var resources = new ResourceDictionary
            {
                { "byteToImageConverter", byteToImageConverter },
                { "optionToConceptConverter", optionToConceptConverter },
                { "optionToWordsColorConverter", optionToWordsColorConverter },
                { "LabelsSize", labelsSize },
                { "LabelEncabezado", labelEncabezado },
                { "LabelsSizeIcon", labelsSizeIcon },
                { "LabelEncabezadoIcon", labelEncabezadoIcon },
                { "LabelsSizeOpSel", labelsSizeOpSel },
                { "LabelOpcionSelec", labelOpcionSelec },
                { "LabelsSizeList", labelsSizeList },
                { "LabelList", labelList },
                { "roudBckgList", roudBckgList },
                { "RoundedList", roundedList },
                { "imageWList", imageWList },
                { "imageHList", imageHList },
                { "ImageList", imageList },
                { "LabelsSizeTime", labelsSizeTime },
                { "LabelTimeout", labelTimeout },
                { "LabelsSizeBtns", labelsSizeBtns },
                { "LabelBtns", labelBtns },
                { "roudBckgBtns", roudBckgBtns },
                { "RoundedBtns", roundedBtns },
                { "SpacingSize1", spacingSize1 },
                { "Spacing1", spacing1 },
                { "SpacingSize2", spacingSize2 },
                { "Spacing2", spacing2 }
            };
            resources.Add(StyleSheet.FromResource("Assets/stylesDialogs.css", typeof(DialogEntregaPlatoPage).GetTypeInfo().Assembly));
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

            // Close button
            clicCloseDialog = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            btnCerrar = new Label
            {
                Text = "\uEE1C",
                Style = labelEncabezadoIcon,
                HorizontalTextAlignment = TextAlignment.Center,
                FontFamily = "iconmoon",
                Padding = 5,
                TextColor = Color.FromRgb(168, 169, 173),
                GestureRecognizers = { clicCloseDialog }
            };
            var encabezado = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Children =
                {
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Spacing = 0,
                        Children = { btnCerrar }
                    }
                }
            };

            // Selected option title
            var opcionSeleccionada = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Children =
                {
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Spacing = 0,
                        Children =
                        {
                            new Label
                            {
                                Text = "Opción seleccionada:",
                                TextTransform = TextTransform.Uppercase,
                                FontFamily = "montserratsemibold",
                                Style = labelOpcionSelec
                            }
                        }
                    }
                }
            };

            // Diner card
            var foto = new CachedImage
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                Style = imageList
            };
            foto.SetBinding(CachedImage.SourceProperty, new Binding("identificacion", converter: byteToImageConverter));
            foto.Transformations.Add(new RoundedTransformation { Radius = 20d, CropHeightRatio = 0d, CropWidthRatio = 0d });

            var nombre = new Label
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                FontFamily = "montserratregular",
                Style = labelList
            };
            nombre.SetBinding(Label.TextProperty, new Binding("nombreComplete"));

            var menu = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontFamily = "montserratregular",
                Style = labelList
            };
            menu.SetBinding(Label.TextProperty, new Binding("menu_seleccionado"));

            var datos = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0d, 0d, 20d, 0d),
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        VerticalOptions = LayoutOptions.Start,
                        Children =
                        {
                            new Label
                            {
                                HorizontalOptions = LayoutOptions.Start,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                VerticalTextAlignment = TextAlignment.Center,
                                HorizontalTextAlignment = TextAlignment.Start,
                                Text = "\uEE49",
                                FontFamily = "iconmoon",
                                Margin = new Thickness(0d, 0d, 5d, 0d),
                                Style = labelList
                            },
                            nombre
                        }
                    },
                    new BoxView
                    {
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Fill,
                        HeightRequest = 1d,
                        Color = Color.White
                    },
                    new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.Center,
                        Children = { menu }
                    }
                }
            };

            var fila = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0d, 10d),
                VerticalOptions = LayoutOptions.Fill,
                Children = { foto, datos }
            };
            fila.SetBinding(VisualElement.BackgroundProperty, new Binding("concepto", converter: optionToConceptConverter));

            var tarjeta = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Style = spacing2,
                Children =
                {
                    new RoundedCornerView
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.Fill,
                        Margin = 5,
                        Style = roundedList,
                        Children = { fila }
                    }
                }
            };

            // Question
            var pregunta = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    new Label
                    {
                        Text = "¿Está seguro de hacer esta entrega?",
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Center,
                        Style = labelEncabezado,
                        FontFamily = "montserratlight"
                    }
                }
            };

            // Countdown
            time = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = "montserratlight",
                Style = labelTimeout
            };
            var tiempo = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Style = spacing1,
                Children = { time }
            };

            // Confirm button
            lblconfirmar = new Label
            {
                Text = "Confirmar",
                FontFamily = "montserratlight",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = labelBtns
            };
            Iconconfirmar = new Label
            {
                Text = "\uEB7B",
                FontFamily = "iconmoon",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0d, 0d, 5d, 0d),
                Style = labelBtns
            };
            loadingConfirmar = new ActivityIndicator
            {
                IsVisible = false,
                Opacity = 0d,
                IsRunning = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.White,
                Scale = new OnPlatform<double>
                {
                    Platforms = { new On { Platform = new List<string> { Device.Android }, Value = 0.5 } }
                }
            };
            clicConfirmar = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            btnConfirmarConsumo = new RoundedCornerView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = 5,
                Style = roundedBtns,
                GestureRecognizers = { clicConfirmar },
                Children =
                {
                    new StackLayout
                    {
                        StyleClass = new List<string> { "buttonpositive" },
                        Orientation = StackOrientation.Horizontal,
                        Padding = 5,
                        VerticalOptions = LayoutOptions.Fill,
                        Children = { lblconfirmar, Iconconfirmar, loadingConfirmar }
                    }
                }
            };

            // Cancel button
            clicCancelDialog = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            btnCancelar = new RoundedCornerView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = 5,
                Style = roundedBtns,
                GestureRecognizers = { clicCancelDialog },
                Children =
                {
                    new StackLayout
                    {
                        StyleClass = new List<string> { "buttonnegative" },
                        Orientation = StackOrientation.Horizontal,
                        Padding = 5,
                        VerticalOptions = LayoutOptions.Fill,
                        Children =
                        {
                            new Label
                            {
                                Text = "Cancelar",
                                FontFamily = "montserratlight",
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                Style = labelBtns
                            },
                            new Label
                            {
                                Text = "\uEE1B",
                                FontFamily = "iconmoon",
                                HorizontalOptions = LayoutOptions.End,
                                VerticalOptions = LayoutOptions.Center,
                                Margin = new Thickness(0d, 0d, 5d, 0d),
                                Style = labelBtns
                            }
                        }
                    }
                }
            };

            var botones = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = spacing2,
                Children =
                {
                    new StackLayout
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Children = { btnConfirmarConsumo }
                    },
                    btnCancelar
                }
            };

            var fondo = new StackLayout
            {
                Padding = 10,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 0,
                StyleClass = new List<string> { "backgroundDialogs" },
                Children = { encabezado, opcionSeleccionada, tarjeta, pregunta, tiempo, botones }
            };

            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                Spacing = 0,
                Children =
                {
                    new StackLayout
                    {
                        Padding = 20,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Fill,
                        Spacing = 0,
                        Children = { fondo }
                    }
                }
            };
        }
    }
}
