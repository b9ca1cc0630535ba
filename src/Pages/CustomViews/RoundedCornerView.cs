/*
 * Declares a Grid with four bindable properties: corner radius, circle flag, border width and
 * border colour. Styles, such as the dialogs' RoundedBtns, and bindings can set them like any
 * other property. The view itself draws nothing and only stores the values.
 */
using Xamarin.Forms;

namespace SistemaComedor.Pages.CustomViews
{
    /// <summary>
    /// Layout whose children are clipped to rounded corners, or to a circle with MakeCircle, with
    /// an optional border; the Android renderer does the clipping and the stroke.
    /// </summary>
    public class RoundedCornerView : Grid
    {
        /// <summary>
        /// Defaults to 0, which gives square corners; the dialog styles set 10 on phones and 5 on
        /// tablets.
        /// </summary>
        public static readonly BindableProperty RoundedCornerRadiusProperty =
            BindableProperty.Create(nameof(RoundedCornerRadius), typeof(double), typeof(RoundedCornerView), 0d);

        public static readonly BindableProperty MakeCircleProperty =
            BindableProperty.Create(nameof(MakeCircle), typeof(bool), typeof(RoundedCornerView), false);

        /// <summary>
        /// Width and colour are separate properties; they default to 0 and Transparent.
        /// </summary>
        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(RoundedCornerView), 0d);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(RoundedCornerView), Color.Transparent);

        /// <summary>
        /// Each CLR property only wraps GetValue/SetValue on its BindableProperty, so a value set
        /// in code, by a Style or by a binding goes through the same store and raises the same
        /// change notifications.
        /// </summary>
        public double RoundedCornerRadius
        {
            get => (double)GetValue(RoundedCornerRadiusProperty);
            set => SetValue(RoundedCornerRadiusProperty, value);
        }

        public bool MakeCircle
        {
            get => (bool)GetValue(MakeCircleProperty);
            set => SetValue(MakeCircleProperty, value);
        }

        public double BorderWidth
        {
            get => (double)GetValue(BorderWidthProperty);
            set => SetValue(BorderWidthProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }
    }
}
