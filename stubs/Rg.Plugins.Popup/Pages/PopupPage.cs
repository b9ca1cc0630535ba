// Stand-in for Rg.Plugins.Popup's PopupPage: a ContentPage shown above the current page through
// PopupNavigation. It keeps the members the app's popups set or override: the bindable
// CloseWhenBackgroundIsClicked and Animation, and OnBackgroundClicked (void, as
// CalificacionPage overrides it), which closes the popup when CloseWhenBackgroundIsClicked is set.
// OnBackButtonPressed is Page's own. SendBackgroundClick is how a host reports a tap outside
// the popup's content (nothing is drawn here).
using System;
using System.Linq;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;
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

        public event EventHandler BackgroundClicked;

        /// <summary>A tap outside the popup's content.</summary>
        public void SendBackgroundClick()
        {
            BackgroundClicked?.Invoke(this, EventArgs.Empty);
            OnBackgroundClicked();
        }

        protected virtual void OnBackgroundClicked()
        {
            if (CloseWhenBackgroundIsClicked && PopupNavigation.Instance.PopupStack.Contains(this))
                _ = PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}
