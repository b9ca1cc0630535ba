using Android.Widget;
using Rg.Plugins.Popup.Extensions;
using SistemaComedor.Class;
using SistemaComedor.Pages.CustomViews;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using System.Globalization;

namespace SistemaComedor.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CalificacionPage : PopupPage
	{
		/// <summary>
		/// Popup where a diner answers each rating question by picking one option; the answers and
		/// time are then saved before the payment screen opens.
		/// </summary>
		public CalificacionPage()
		{
			InitializeComponent();
		}
		private void evento_btncerra_Click(object sender, EventArgs e)
		{
			this.Navigation.PopPopupAsync();
		}
		private void evento_btncancelar_Click(object sender, EventArgs e)
		{
			// The sound is stopped before returning to the main page, so it does not keep playing
			// after the popup closes.
			MainPage.sonido.Stop();
			this.Navigation.PushAsync(new MainPage());
			this.Navigation.PopPopupAsync();
		}
		private async void evento_btncalificar_Click(object sender, EventArgs e)
		{
			
			List<ItemCalificacion> input = this.listViewCalificacionesText.ItemsSource as List<ItemCalificacion>;
			// With no scanned student, tapping does nothing at all, and no notice is shown.
			if (Data.codigoAlumnoEscaneado.Count > 0)
			{
				Data.HoraCalificacion = timeCalif.Text.ToString(CultureInfo.CurrentCulture);
				// Keys come from each question's text, so two questions with equal text make
				// ToDictionary throw. A question with nothing selected maps to null.
				Data.PreguntasCalificacion = (from respuesta in input select respuesta).ToDictionary(x => x.Pregunta.ToString(), x => x.Consultas.FirstOrDefault(y => y.Selected == true)?.Texto);
				// At least one answer must be "Buena", "Excelente" or "Mala"; a form where every
				// answer is null or some other text only shows the notice.
				bool mensajeCalificar = Data.PreguntasCalificacion.Values.Any(t => t == "Buena") || Data.PreguntasCalificacion.Values.Any(r => r == "Excelente") || Data.PreguntasCalificacion.Values.Any(e => e == "Mala");
				if (mensajeCalificar)
				{
					await this.loadingCalificar.ScaleTo(1, 300, Easing.SpringIn);
					// When offline, the spinner stays visible and no notice is shown.
					bool mensaje = await LoginPage.InternetOk();
					if (mensaje)
					{
						bool finish = await LoginPage._registerConsumo.RegistrarCalificancion(Data.codigoAlumnoEscaneado, Data.PreguntasCalificacion, Data.HoraCalificacion);
						if (finish)
						{
							await this.loadingCalificar.ScaleTo(0, 200, Easing.SpinIn);
							// Only the first scanned student is passed on, as user, name and grade
							// in that order.
							List<string> usuario = new List<string>()
								{
									Data.codigoAlumnoEscaneado.First().Usuario,
									Data.codigoAlumnoEscaneado.First().Nombre,
									Data.codigoAlumnoEscaneado.First().Grado,
								};
							// Set before the page is pushed, so the payment page can read it as
							// soon as it is built.
							PagoConsumo.dataCalificar = true;
							await this.Navigation.PushModalAsync(new PagoConsumo(usuario));
							await this.Navigation.PopModalAsync();
						}
						else
						{
							await this.loadingCalificar.ScaleTo(0, 200, Easing.SpinIn);
							Toast.MakeText(Xamarin.Essentials.Platform.CurrentActivity, AppResources.muyrapido, ToastLength.Long).SetTitleToast().Show();
						}
					}
				}
				else
				{
					await this.loadingCalificar.ScaleTo(0, 200, Easing.SpinIn);
					Toast.MakeText(Xamarin.Essentials.Platform.CurrentActivity, AppResources.llenarCalificar, ToastLength.Long).SetTitleToast().Show();
				}
			}
		}
		protected override bool OnBackButtonPressed()
		{
			this.Navigation.PopPopupAsync();
			// Returning false lets the default back handling run as well as closing the popup.
			return false;
		}

		private object BuscarRecurso(string clave)
		{
			// Looks in the page's own resources first, then in the application's. A missing key
			// there throws.
			if (this.Resources != null && this.Resources.TryGetValue(clave, out object valor))
				return valor;
			return Application.Current.Resources[clave];
		}

		private DataTemplate CrearPlantillaOpcion()
		{
			return new DataTemplate(() =>
			{
				Label lblTipo = new Label
				{
					FontFamily = "montserratregular",
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					Style = (Style)BuscarRecurso("LabelList")
				};
				lblTipo.SetBinding(Label.TextProperty, "Tipo");

				Label lblIcono = new Label
				{
					Text = "\uEB8A",
					FontFamily = "iconmoon",
					HorizontalOptions = LayoutOptions.End,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					Style = (Style)BuscarRecurso("LabelList")
				};

				StackLayout stkOpcion = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Padding = new Thickness(15, 0),
					VerticalOptions = LayoutOptions.Fill
				};
				stkOpcion.SetBinding(VisualElement.BackgroundProperty, new Binding("Selected", converter: (IValueConverter)BuscarRecurso("selectedToColorConverter")));
				stkOpcion.Children.Add(lblTipo);
				stkOpcion.Children.Add(lblIcono);

				RoundedCornerView contenedor = new RoundedCornerView
				{
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.Fill,
					Margin = new Thickness(0, 5),
					Style = (Style)BuscarRecurso("RoundedList")
				};
				contenedor.Children.Add(stkOpcion);

				return new ViewCell { View = contenedor };
			});
		}
	}
}
