using System;
using SistemaComedor.Class.Api;
using SistemaComedor.Class.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SistemaComedor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {

        public SettingsPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            
            // Named controls exist only after InitializeComponent, so it must run before they are
            // filled.
            InitializeComponent();
            this.inicializarComponentes();
            guardarBtn.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // Whitespace-only input counts as empty; all four fields must be filled before
                    // anything is saved.
                    if (!txtdirecc.Text.Trim().Equals("") &&
                    !txtuser.Text.Trim().Equals("") &&
                    !txtpass.Text.Trim().Equals("") &&
                    !txtbbdd.Text.Trim().Equals("")
                    )
                    {
                        // Fields are trimmed before joining, so the reloaded values lose
                        // surrounding whitespace. They are joined with the unit separator
                        // (U+001F), which no entry holds, so a comma in a field is kept.
                        String connection = $"{txtdirecc.Text.Trim()}\u001F{txtuser.Text.Trim()}\u001F{txtpass.Text.Trim()}\u001F{txtbbdd.Text.Trim()}";
                        var encryptConnection = EncryptionHelper.Encrypt(connection);
                        DependencyService.Get<IOpenAppService>().SaveConnection(encryptConnection);
                        DependencyService.Get<IOpenAppService>().ToastMessage("Cadena de conexión guardada exitosamente!");
                    }
                    else
                    {
                        DependencyService.Get<IOpenAppService>().ToastMessage("Todos los campos son obligatorios");
                    }
                })
            });
        }

        private void inicializarComponentes()
        {
            

            String getRecord = DependencyService.Get<IOpenAppService>().GetConnection();
            // An empty stored value means nothing was saved yet; the fields are then cleared.
            if (!getRecord.Equals(""))
            {
                // The stored value is one string of four parts in the order address, user,
                // password, database, so the indices below depend on that order. It is joined
                // with U+001F; a value saved before that was comma-joined and is split on commas.
                String record = EncryptionHelper.Decrypt(getRecord);
                String[] split = record.Split(record.Contains('\u001F') ? '\u001F' : ',');

                txtdirecc.Text = split[0];
                txtuser.Text = split[1];
                txtpass.Text = split[2];
                txtbbdd.Text = split[3];
                return;
            }

            txtdirecc.Text = "";
            txtuser.Text = "";
            txtpass.Text = "";
            txtbbdd.Text = "";
        }
    }
}
