using System;
using System.Globalization;
using SistemaComedor.Class.Interfaces;
using Xamarin.Forms;

namespace SistemaComedor
{
    /// <summary>
    /// Value converters used by the pages' row templates and dialogs (the XAML maps "local" to this
    /// namespace). Bindings are one way, so ConvertBack is not supported.
    /// </summary>
    public abstract class OneWayConverter : IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// True when the bound text holds something other than white space.
        /// </summary>
        protected static bool HasText(object value)
        {
            return !string.IsNullOrWhiteSpace(value as string);
        }

        /// <summary>
        /// Meal colours by concept, the same ones the navigation bar takes; anything else is grey.
        /// </summary>
        protected static Color MealColor(object concepto)
        {
            switch ((concepto as string ?? "").Trim().ToLower())
            {
                case "desayuno":
                    return Color.FromHex("#eeefa8");
                case "almuerzo":
                    return Color.FromHex("#d7e3bd");
                case "merienda":
                    return Color.FromHex("#c0accf");
                case "cena":
                    return Color.FromHex("#a9d9f0");
                default:
                    return Color.FromHex("#e4e4e5");
            }
        }
    }

    /// <summary>
    /// Row photo: the picture saved for the bound identificacion, or none while it is not saved.
    /// </summary>
    public class ByteToImageConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string identificacion = value as string;
            if (string.IsNullOrEmpty(identificacion) || !DependencyService.Get<IOpenAppService>().ExistImage(identificacion))
                return null;
            return ImageSource.FromFile(Android.App.Application.Context.GetExternalFilesDir("").AbsolutePath
                + "/IXRIVO/d2ConsumoServer/Pictures/" + identificacion + ".jpg");
        }
    }

    /// <summary>
    /// Background of a row by its concept (meal period).
    /// </summary>
    public class OptionToConceptConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new SolidColorBrush(MealColor(value));
        }
    }

    /// <summary>
    /// Text colour of a row by its concept: dark on a meal colour, grey out of hours.
    /// </summary>
    public class OptionToWordsColorConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return MealColor(value) == Color.FromHex("#e4e4e5") ? Color.FromHex("#838181") : Color.FromRgb(35, 31, 32);
        }
    }

    /// <summary>
    /// Colour of a diner's classification: a filled one is highlighted, an empty one is grey.
    /// </summary>
    public class ClasificationToColorConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return HasText(value) ? Color.FromHex("#91AE59") : Color.FromHex("#838181");
        }
    }

    /// <summary>
    /// The dish saved on the device for a DishConsult value ("identificacion_concepto").
    /// </summary>
    public class UserSToDishConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string dish = value as string ?? "";
            int separator = dish.IndexOf('_');
            if (separator < 0)
                return "";
            return DependencyService.Get<IOpenAppService>().ExistDish(dish.Substring(0, separator), dish.Substring(separator + 1)).Trim();
        }
    }

    /// <summary>
    /// The menu-choice button shows while no menu has been chosen.
    /// </summary>
    public class ShowToButtonConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !HasText(value);
        }
    }

    /// <summary>
    /// The chosen menu, as its text.
    /// </summary>
    public class ShowItemToItemConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return HasText(value) ? ((string)value).Trim() : "";
        }
    }

    /// <summary>
    /// The chosen menu shows once there is one.
    /// </summary>
    public class ShowToMenuConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return HasText(value);
        }
    }

    /// <summary>
    /// Row background: green once a menu is chosen, grey before.
    /// </summary>
    public class ShowToMenuColorConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new SolidColorBrush(HasText(value) ? Color.FromHex("#d7e3bd") : Color.FromHex("#e4e4e5"));
        }
    }

    /// <summary>
    /// Text colour of the chosen menu.
    /// </summary>
    public class ShowToMenuColorTextConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return HasText(value) ? Color.FromHex("#57585A") : Color.FromRgb(35, 31, 32);
        }
    }

    /// <summary>
    /// Company logo on the idle screen.
    /// </summary>
    public class ShowLogoEmpresaConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ImageSource.FromFile("isotipo.png");
        }
    }

    /// <summary>
    /// The rating button shows while the meal has not been rated.
    /// </summary>
    public class ShowToButtonCalificacionConverter : ShowToButtonConverter
    {
    }

    /// <summary>
    /// Row background: green once rated, grey before.
    /// </summary>
    public class ShowToCalificacionColorConverter : ShowToMenuColorConverter
    {
    }

    /// <summary>
    /// Text colour of a rated row.
    /// </summary>
    public class ShowToCalificacionTextColorConverter : ShowToMenuColorTextConverter
    {
    }

    /// <summary>
    /// Background of a selectable option: green when selected.
    /// </summary>
    public class SelectedToColorConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new SolidColorBrush(value is bool selected && selected ? Color.FromHex("#91AE59") : Color.FromHex("#E8E9EB"));
        }
    }

    /// <summary>
    /// Background of a selectable reason: red when selected.
    /// </summary>
    public class SelectedMotivoToColorConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new SolidColorBrush(value is bool selected && selected ? Color.FromHex("#E57373") : Color.FromHex("#E8E9EB"));
        }
    }
}
