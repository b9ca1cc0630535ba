/*
 * Picks per-meal styling for the consumption panel and offers two small utilities. The lowercased
 * meal concept selects both a top-to-bottom gradient background and a solid navigation bar colour.
 * For each meal, the bar colour equals the gradient's first stop so the two blend, and unknown
 * concepts fall back to a neutral pair. validUrl accepts only absolute http or https addresses,
 * and ImprimirLogs sends messages either to the platform log service or to the console, depending
 * on that service's log switch.
 */
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using SistemaComedor.Class.Interfaces;
using System;
using System.Net;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SistemaComedor.Class;

namespace SistemaComedor.Pages
{
    public partial class PanelConsumoPage : ContentPage
    {
        /// <summary>
        /// Returns a vertical brush from StartPoint (0,0) to EndPoint (0,1), with the meal-specific
        /// colour at offset 0.1 fading into a light colour at 0.9. For example, "Almuerzo"
        /// lowercases to "almuerzo" and yields #d7e3bd over #faf8fb.
        /// </summary>
        private LinearGradientBrush getColorBackground(string concepto)
        {
            LinearGradientBrush colorBackground;

            // concepto must not be null here, since ToLower is called on it. Matching ignores case
            // but does not trim, so " cena" with a leading space falls to the default branch.
            switch (concepto.ToLower())
            {
                case "desayuno":
                    colorBackground = new LinearGradientBrush
                    {
                        StartPoint = new Point(0, 0),
                        EndPoint = new Point(0, 1),
                        GradientStops = new GradientStopCollection
                        {
                            new GradientStop { Color = Color.FromHex("#eeefa8"), Offset = 0.1f },
                            new GradientStop { Color = Color.FromHex("#E6E7E8"), Offset = 0.9f }
                        }
                    };
                    break;
                case "almuerzo":
                    colorBackground = new LinearGradientBrush
                    {
                        StartPoint = new Point(0, 0),
                        EndPoint = new Point(0, 1),
                        GradientStops = new GradientStopCollection
                        {
                            new GradientStop { Color = Color.FromHex("#d7e3bd"), Offset = 0.1f },
                            new GradientStop { Color = Color.FromHex("#faf8fb"), Offset = 0.9f }
                        }
                    };
                    break;
                case "merienda":
                    colorBackground = new LinearGradientBrush
                    {
                        StartPoint = new Point(0, 0),
                        EndPoint = new Point(0, 1),
                        GradientStops = new GradientStopCollection
                        {
                            new GradientStop { Color = Color.FromHex("#c0accf"), Offset = 0.1f },
                            new GradientStop { Color = Color.FromHex("#faf8fb"), Offset = 0.9f }
                        }
                    };
                    break;
                case "cena":
                    colorBackground = new LinearGradientBrush
                    {
                        StartPoint = new Point(0, 0),
                        EndPoint = new Point(0, 1),
                        GradientStops = new GradientStopCollection
                        {
                            new GradientStop { Color = Color.FromHex("#a9d9f0"), Offset = 0.1f },
                            new GradientStop { Color = Color.FromHex("#faf8fb"), Offset = 0.9f }
                        }
                    };
                    break;
                // Any unlisted concept, including an empty string, gets this neutral #e4e4e5
                // gradient.
                default:
                    colorBackground = new LinearGradientBrush
                    {
                        StartPoint = new Point(0, 0),
                        EndPoint = new Point(0, 1),
                        GradientStops = new GradientStopCollection
                        {
                            new GradientStop { Color = Color.FromHex("#e4e4e5"), Offset = 0.1f },
                            new GradientStop { Color = Color.FromHex("#faf8fb"), Offset = 0.9f }
                        }
                    };
                    break;
            }
            return colorBackground;
        }

        /// <summary>
        /// Keep these hex values in step with the first gradient stop in getColorBackground so the
        /// bar matches the top of the page background.
        /// </summary>
        private Color getColorNavBar(string concepto)
        {
            // When isConfigpage is set, the meal is ignored and the neutral #e4e4e5 is returned,
            // so concepto is never lowercased on that path.
            if (!isConfigpage)
            {
                Color color;

                switch (concepto.ToLower())
                {
                    case "desayuno":
                        color = Color.FromHex("#eeefa8");
                        break;
                    case "almuerzo":
                        color = Color.FromHex("#d7e3bd");
                        break;
                    case "merienda":
                        color = Color.FromHex("#c0accf");
                        break;
                    case "cena":
                        color = Color.FromHex("#a9d9f0");
                        break;
                    default:
                        color = Color.FromHex("#e4e4e5");
                        break;
                }

                return color;
            }

            return Color.FromHex("#e4e4e5");
        }

        /// <summary>
        /// Uri.TryCreate reports failure by returning false rather than throwing, so relative
        /// paths, malformed text and null all yield false. A parsed URI still fails unless its
        /// scheme is exactly http or https, which rules out ftp, file or mailto URIs.
        /// </summary>
        public bool validUrl(string url)
        {
            try
            {
                return Uri.TryCreate(url, UriKind.Absolute, out Uri uriResult)
                        && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
            }
            catch (Exception e)
            {
                // Any unexpected exception is flattened into one message, logged, and treated as
                // an invalid URL instead of propagating to the caller.
                ImprimirLogs(Utility.FlattenException(e));
                return false;
            }
        }

        /// <summary>
        /// Static so it can be called without a page instance, including from the static side of
        /// the class.
        /// </summary>
        public static void ImprimirLogs(String mensaje)
        {
            // IOpenAppService is resolved through DependencyService on every call, so a platform
            // implementation must be registered before the first log. When IsLogActive is false,
            // the message goes to the console prefixed with "SistemaComedor" instead.
            if (DependencyService.Get<IOpenAppService>().IsLogActive())
                DependencyService.Get<IOpenAppService>().SaveLog(mensaje.ToString());
            else
                Console.WriteLine("SistemaComedor {0}", mensaje);
        }
    }
}
