// Stand-in for IeuanWalker.CustomSwitch's CustomSwitch: a track (BackgroundColor, or
// ToggledBackgroundColor when on and set; CornerRadius) holding BackgroundContent and a knob
// (KnobColor, KnobWidth/KnobHeight, KnobCornerRadius, HorizontalKnobMargin, KnobLimit) that sits
// at the start when off and at the end when on. A tap flips IsToggled; any change of IsToggled
// (tap, code or binding) raises Toggled with the new value.
using System;
using Xamarin.Forms;

namespace Switch
{
    /// <summary>How far the knob travels: to the track's edges, or with its centre on them.</summary>
    public enum KnobLimitEnum
    {
        Boundary,
        Centre
    }

    public class CustomSwitch : ContentView
    {
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled), typeof(bool),
            typeof(CustomSwitch), false, BindingMode.TwoWay, propertyChanged: OnIsToggledChanged);
        public static readonly BindableProperty BackgroundContentProperty = Look(nameof(BackgroundContent), typeof(View), null);
        public static readonly BindableProperty ToggledBackgroundColorProperty = Look(nameof(ToggledBackgroundColor), typeof(Color), Color.Default);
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
        public Color ToggledBackgroundColor { get => (Color)GetValue(ToggledBackgroundColorProperty); set => SetValue(ToggledBackgroundColorProperty, value); }
        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public Color KnobColor { get => (Color)GetValue(KnobColorProperty); set => SetValue(KnobColorProperty, value); }
        public double KnobWidth { get => (double)GetValue(KnobWidthProperty); set => SetValue(KnobWidthProperty, value); }
        public double KnobHeight { get => (double)GetValue(KnobHeightProperty); set => SetValue(KnobHeightProperty, value); }
        public CornerRadius KnobCornerRadius { get => (CornerRadius)GetValue(KnobCornerRadiusProperty); set => SetValue(KnobCornerRadiusProperty, value); }
        public double HorizontalKnobMargin { get => (double)GetValue(HorizontalKnobMarginProperty); set => SetValue(HorizontalKnobMarginProperty, value); }
        public KnobLimitEnum KnobLimit { get => (KnobLimitEnum)GetValue(KnobLimitProperty); set => SetValue(KnobLimitProperty, value); }

        readonly BoxView track = new BoxView();
        readonly ContentView backgroundHolder = new ContentView();
        readonly BoxView knob = new BoxView { VerticalOptions = LayoutOptions.Center };

        public CustomSwitch()
        {
            var grid = new Grid { Children = { track, backgroundHolder, knob } };
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => IsToggled = !IsToggled;
            grid.GestureRecognizers.Add(tap);
            Content = grid;
            UpdateLook();
        }

        static BindableProperty Look(string name, Type type, object defaultValue) =>
            BindableProperty.Create(name, type, typeof(CustomSwitch), defaultValue,
                propertyChanged: (b, o, n) => ((CustomSwitch)b).UpdateLook());

        static void OnIsToggledChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var sw = (CustomSwitch)bindable;
            sw.UpdateLook();
            sw.Toggled?.Invoke(sw, new ToggledEventArgs((bool)newValue));
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == BackgroundColorProperty.PropertyName)
                UpdateLook();
        }

        void UpdateLook()
        {
            if (knob == null)
                return; // a property set while the base constructor runs
            track.Color = IsToggled && ToggledBackgroundColor != Color.Default ? ToggledBackgroundColor : BackgroundColor;
            track.CornerRadius = CornerRadius;
            backgroundHolder.Content = BackgroundContent;
            knob.Color = KnobColor;
            knob.WidthRequest = KnobWidth;
            knob.HeightRequest = KnobHeight;
            knob.CornerRadius = KnobCornerRadius;
            double inset = HorizontalKnobMargin - (KnobLimit == KnobLimitEnum.Centre ? KnobWidth / 2 : 0d);
            knob.Margin = new Thickness(inset, 0d);
            knob.HorizontalOptions = IsToggled ? LayoutOptions.End : LayoutOptions.Start;
        }
    }
}
