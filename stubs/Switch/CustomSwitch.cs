// Stand-in for IeuanWalker.CustomSwitch's CustomSwitch: the look the XAML sets (BackgroundContent,
// CornerRadius and the knob's size, colour, corners, margin and limit) is only kept, as nothing is
// drawn. A tap flips IsToggled; any change of IsToggled (tap, code or binding) raises Toggled with
// the new value.
using System;
using Xamarin.Forms;

namespace Switch
{
    /// <summary>How far the knob travels: to the track's edges.</summary>
    public enum KnobLimitEnum
    {
        Boundary
    }

    public class CustomSwitch : ContentView
    {
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled), typeof(bool),
            typeof(CustomSwitch), false, BindingMode.TwoWay, propertyChanged: OnIsToggledChanged);
        public static readonly BindableProperty BackgroundContentProperty = Look(nameof(BackgroundContent), typeof(View), null);
        public static readonly BindableProperty CornerRadiusProperty = Look(nameof(CornerRadius), typeof(CornerRadius), default(CornerRadius));
        public static readonly BindableProperty KnobColorProperty = Look(nameof(KnobColor), typeof(Color), Color.White);
        public static readonly BindableProperty KnobWidthProperty = Look(nameof(KnobWidth), typeof(double), 20d);
        public static readonly BindableProperty KnobHeightProperty = Look(nameof(KnobHeight), typeof(double), 20d);
        public static readonly BindableProperty KnobCornerRadiusProperty = Look(nameof(KnobCornerRadius), typeof(CornerRadius), default(CornerRadius));
        public static readonly BindableProperty HorizontalKnobMarginProperty = Look(nameof(HorizontalKnobMargin), typeof(double), 0d);
        public static readonly BindableProperty KnobLimitProperty = Look(nameof(KnobLimit), typeof(KnobLimitEnum), KnobLimitEnum.Boundary);

        public event EventHandler<ToggledEventArgs> Toggled;

        public bool IsToggled { get => (bool)GetValue(IsToggledProperty); set => SetValue(IsToggledProperty, value); }
        public View BackgroundContent { get => (View)GetValue(BackgroundContentProperty); set => SetValue(BackgroundContentProperty, value); }
        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public Color KnobColor { get => (Color)GetValue(KnobColorProperty); set => SetValue(KnobColorProperty, value); }
        public double KnobWidth { get => (double)GetValue(KnobWidthProperty); set => SetValue(KnobWidthProperty, value); }
        public double KnobHeight { get => (double)GetValue(KnobHeightProperty); set => SetValue(KnobHeightProperty, value); }
        public CornerRadius KnobCornerRadius { get => (CornerRadius)GetValue(KnobCornerRadiusProperty); set => SetValue(KnobCornerRadiusProperty, value); }
        public double HorizontalKnobMargin { get => (double)GetValue(HorizontalKnobMarginProperty); set => SetValue(HorizontalKnobMarginProperty, value); }
        public KnobLimitEnum KnobLimit { get => (KnobLimitEnum)GetValue(KnobLimitProperty); set => SetValue(KnobLimitProperty, value); }

        public CustomSwitch()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => IsToggled = !IsToggled;
            GestureRecognizers.Add(tap);
        }

        static BindableProperty Look(string name, Type type, object defaultValue) =>
            BindableProperty.Create(name, type, typeof(CustomSwitch), defaultValue);

        static void OnIsToggledChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var sw = (CustomSwitch)bindable;
            sw.Toggled?.Invoke(sw, new ToggledEventArgs((bool)newValue));
        }
    }
}
