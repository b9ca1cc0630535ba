/*
 * Builds the row template for a list of selectable options. Each row is a rounded container
 * holding a horizontal stack with a text label bound to the item's Tipo and a fixed icon label.
 * The row background follows the item's Selected value through a converter. Styles and the
 * converter are looked up by key, first in the page's own resources and then in the application's.
 */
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
	public partial class CalificacionPage : PopupPage
	{
		/// <summary>
		/// Popup where a diner rates the meal by picking one option, which is posted to the server.
		/// </summary>
		public CalificacionPage()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Page-level entries win over application-wide ones with the same key, because the page
		/// dictionary is checked first.
		/// </summary>
		private object BuscarRecurso(string clave)
		{
			if (this.Resources != null && this.Resources.TryGetValue(clave, out object valor))
				return valor;
			return Application.Current.Resources[clave];
		}

		private DataTemplate CrearPlantillaOpcion()
		{
			// The factory runs once for each cell created, so every row gets its own views.
			return new DataTemplate(() =>
			{
				Label lblTipo = new Label
				{
					FontFamily = "montserratregular",
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					Style = (Style)BuscarRecurso("LabelList")
				};
				// The path resolves against each row's item, which must expose Tipo.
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
				// The background changes when Selected changes only if the item raises change
				// notifications.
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
