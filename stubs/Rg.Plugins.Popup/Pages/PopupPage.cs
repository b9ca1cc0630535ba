// Stand-in for Rg.Plugins.Popup's PopupPage: a ContentPage shown above the current page through
// PopupNavigation. It keeps the members the app's popups set or override: the bindable
// CloseWhenBackgroundIsClicked and Animation, and OnBackgroundClicked (void, as
// CalificacionPage overrides it). Nothing is drawn here, so no tap outside a popup reaches it.
// OnBackButtonPressed is Page's own.
using Rg.Plugins.Popup.Animations;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(IPopupAnimation), typeof(PopupPage));

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        public IPopupAnimation Animation
        {
            get => (IPopupAnimation)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        protected virtual void OnBackgroundClicked() { }
    }
}
