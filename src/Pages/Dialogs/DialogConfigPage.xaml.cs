/*
 * Gates an action behind a password popup that reports its outcome to the caller through a
 * callback. Confirm compares the entry to a fixed string and, on a match, reports true and closes.
 * Cancel and the close icon report false and close.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using SistemaComedor.Class.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SistemaComedor.Pages.Dialogs {
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DialogConfigPage : PopupPage {
        
        /// <summary>
        /// Supplied by the opener and may be null, which is why each call uses ?.
        /// </summary>
        private readonly System.Action<bool> setResultAction;
        
        public DialogConfigPage(System.Action<bool> setResultAction) {
            this.InitializeComponent();
            this.setResultAction = setResultAction;
            // Background taps cannot dismiss the popup, so it closes only through the handlers,
            // which report a result first.
            base.CloseWhenBackgroundIsClicked = false;
            this.entryPass.Focus();

            this.clicConfirmar.Tapped += (sender, e) => {
                BtnAceptar_Clicked(sender, e);
            };

            this.clicCancelDialog.Tapped += (sender, e) => {
                BtnCancel_Clicked(sender, e);
            };
            // The close icon shares the cancel path, so it also reports false.
            this.closeDialog.Tapped += (sender, e) => {
                BtnCancel_Clicked(sender, e);
            };
        }
        
        public void BtnAceptar_Clicked(object sender, System.EventArgs e) {
            var pass = this.entryPass.Text;
            
            if(pass == "CONFIG_PASSWORD_PLACEHOLDER")
            {
                this.entryPass.Text = "";
                setResultAction?.Invoke(true);
                Navigation.PopPopupAsync(true).ConfigureAwait(true);
            }
            else
            {
                // On a mismatch the popup stays open and the callback is not called, so the user
                // can retry.
                this.entryPass.Text = "";
                DependencyService.Get<IOpenAppService>().ToastMessage("Contraseña Incorrecta");
            }
        }
        
        public void BtnCancel_Clicked(object sender, System.EventArgs e) {
            setResultAction?.Invoke(false);
            Navigation.PopPopupAsync(true).ConfigureAwait(false);
        }
    }
}
