/*
 * A popup that lets the user pick one of three modes and hands the chosen mode's ID back through a
 * callback. A constructor fills the list, wires the tap gestures and shows one button layout.
 * ListView_Selected keeps itemModes and the rows' Selected flags in step. BtnAceptar_Clicked
 * returns itemModes.ID and closes the popup, while BtnCancelar_Clicked returns an empty string and
 * closes it.
 */
using SistemaComedor.Class;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SistemaComedor.Class.Interfaces;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;

namespace SistemaComedor.Pages.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DialogModesPage : PopupPage
    {
        /// <summary>
        /// Receives the chosen ID, or "" on cancel; it may be null because every call uses
        /// ?.Invoke.
        /// </summary>
        private readonly Action<string> setResultAction;
        private ObservableCollection<ModesClass> modosView;

        /// <summary>
        /// The currently chosen row, shared by the tap handler and Aceptar; null until a row is
        /// picked.
        /// </summary>
        private ModesClass itemModes;


        /// <summary>
        /// Starts with no row chosen and shows only lytAceptar, so a row must be tapped before
        /// confirming.
        /// </summary>
        public DialogModesPage(Action<string> setResultAction)
        {
            InitializeComponent();

            this.setResultAction = setResultAction;
            modosView = new ObservableCollection<ModesClass>();

            modosView.Add(new ModesClass() { ID = "0", Modo = "Asistencia", Icono = "\xEE52", Selected = false });
            modosView.Add(new ModesClass() { ID = "1", Modo = "Catering", Icono = "\xEE63", Selected = false});
            modosView.Add(new ModesClass() { ID = "2", Modo = "Calificación", Icono = "\xEDD9", Selected = false });


            // clicConfirmar and clicAceptar both lead to BtnAceptar_Clicked, so either layout
            // confirms the same way.
            clicCancelDialog.Tapped += (sender, e) =>
            {
                BtnCancelar_Clicked(sender, e);
            };
            clicConfirmar.Tapped += (sender, e) =>
            {
                BtnAceptar_Clicked(sender, e);
            };

            
            clicAceptar.Tapped += (sender, e) =>
            {
                BtnAceptar_Clicked(sender, e);
            };

            listViewModos.ItemsSource = modosView;
            // Tapping outside the popup does not dismiss it, so it closes through these tap
            // handlers.
            CloseWhenBackgroundIsClicked = false;
            lytAceptar.IsVisible = true;
            BindingContext = this;
        }


        /// <summary>
        /// Preselects the row whose ID matches option and shows lytAceptarCancelar instead of
        /// lytAceptar.
        /// </summary>
        public DialogModesPage(Action<string> setResultAction, string option)
        {
            InitializeComponent();

            this.setResultAction = setResultAction;

            CloseWhenBackgroundIsClicked = false;


            modosView = new ObservableCollection<ModesClass>();

            // Only the row whose ID equals option starts highlighted, and it is the choice that
            // Confirmar returns until another row is tapped. A null or unknown option highlights
            // none.
            modosView.Add(new ModesClass() { ID = "0", Modo = "Asistencia", Icono = "\xEE52", Selected = option == "0" });
            modosView.Add(new ModesClass() { ID = "1", Modo = "Catering", Icono = "\xEE63", Selected = option == "1" });
            modosView.Add(new ModesClass() { ID = "2", Modo = "Calificación", Icono = "\xEDD9", Selected = option == "2" }) ;
            // Stays null when option matched no row, so Confirmar then shows the toast.
            itemModes = modosView.FirstOrDefault(m => m.Selected);
           


            clicCancelDialog.Tapped += (sender, e) =>
            {
                BtnCancelar_Clicked(sender, e);
            };
            clicConfirmar.Tapped += (sender, e) =>
            {
                BtnAceptar_Clicked(sender, e);
            };
            clicAceptar.Tapped += (sender, e) =>
            {
                BtnAceptar_Clicked(sender, e);
            };


            listViewModos.ItemsSource = modosView;
            lytAceptarCancelar.IsVisible = true;
            BindingContext = this;
        }


        /// <summary>
        /// Tapping the row that is already chosen returns early. Any other row becomes itemModes
        /// and is the only row flagged Selected.
        /// </summary>
        private void ListView_Selected(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            var item = e.Item as ModesClass;

            if (itemModes == null)
                itemModes = item;
            else if (item.ID.Equals(itemModes.ID))
                return;
            else
                itemModes = item;

            foreach (var itemlist in modosView)
            {
                if (itemlist != item)
                    itemlist.Selected = false;
                else
                    itemlist.Selected = true;
            }
            // Clearing ItemsSource and setting it again makes the list reload its rows from
            // modosView, so they show the new Selected flags.
            listViewModos.ItemsSource = null;
            listViewModos.ItemsSource = modosView;
        }

        public void BtnAceptar_Clicked(object sender, EventArgs e)
        {
            // Nothing is returned and the popup stays open while no row is chosen.
            if (itemModes != null) {
                // The pop is started without awaiting it, so the callback runs right away. For
                // example, with Catering chosen the callback receives "1".
                _ = Navigation.PopPopupAsync(true).ConfigureAwait(true);
                setResultAction?.Invoke(itemModes.ID);
            } else
            {
                DependencyService.Get<IOpenAppService>().ToastMessage("Escoja un modo de configuración.");
            }
        }

        public void BtnCancelar_Clicked(object sender, EventArgs e)
        {
            // The empty string lets the caller tell a cancel apart from the IDs "0" to "2".
            setResultAction?.Invoke("");
            _ = Navigation.PopPopupAsync(true).ConfigureAwait(true);
        }

    }
}
