/*
 * Shows a message popup with two tappable close elements, each of which reports true to the
 * caller's callback and then removes the popup.
 */
using System;

using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SistemaComedor.Pages.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DialogMensajesPage : PopupPage
    {
        public DialogMensajesPage(string mensaje, Action<bool> setResultAction)
        {
            InitializeComponent();
            msgTxt.Text = mensaje;
            // Background taps do not close the popup, so dismissal goes through the tap handlers
            // below.
            CloseWhenBackgroundIsClicked = false;
            clicCancelDialog.Tapped += (sender, e) =>
            {
                // Both handlers pass true, so the caller cannot tell which element was tapped.
                setResultAction?.Invoke(true);
                Navigation.PopPopupAsync().ConfigureAwait(true);
            };
            closeDialog.Tapped += (sender, e) =>
            {
                setResultAction?.Invoke(true);
                Navigation.PopPopupAsync().ConfigureAwait(true);
            };
        }
    }
}
