/*
 * Builds one list row as a tree of views and returns it as a ViewCell. LoadDataTemplate creates
 * every view first, then sets layout values, binds row data, resolves named styles and converters
 * from resources, and finally nests the views. Each resource lookup goes through
 * CreateServiceProvider, which joins the element being resolved and its ancestors inside the row
 * with the builder's parentValues, so the lookup can climb from the element out past the cell. The
 * row shows an image from identificacion, a name from nombreComplete and text from OpcionConcepto.
 * Its button carries the row item as CommandParameter and sends Clicked to BtnEntregar_Clicked on
 * root.
 */
#pragma warning disable
using System;
using System.Reflection;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using FFImageLoading.Forms;
using SistemaComedor;
using SistemaComedor.Pages.CustomViews;
using FFImageLoading.Transformations;
          namespace  SistemaComedor.Pages {
    
    public partial class PanelConsumoPage : global::Xamarin.Forms.ContentPage {
        private sealed partial class ConsumoCateringCellBuilder {
            /// <summary>
            /// Each call builds a fresh ViewCell with its own views, name scope and bindings, so no
            /// view is shared between two results. No BindingContext is set here; the bindings
            /// below resolve against whatever item is later given to the cell. Because views are
            /// linked into the tree only near the end, the ancestor lists passed to each lookup are
            /// written out by hand rather than read from Parent.
            /// </summary>
            internal object LoadDataTemplate() {
                // Each object is paired with its markup file and source position so diagnostic
                // tools can map the live view back to the markup; these registrations do not
                // affect layout or data.
                global::Xamarin.Forms.Xaml.StaticResourceExtension __staticresource_extension = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__staticresource_extension, new global::System.Uri(@"Pages/PanelConsumoPage.xaml;assembly=SistemaComedor.Android", global::System.UriKind.RelativeOrAbsolute), 212, 131);
                global::Xamarin.Forms.Xaml.StaticResourceExtension __staticresource_extension1 = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__staticresource_extension1, new global::System.Uri(@"Pages/PanelConsumoPage.xaml;assembly=SistemaComedor.Android", global::System.UriKind.RelativeOrAbsolute), 214, 54);
                global::Xamarin.Forms.Xaml.BindingExtension __bindingExtension = new global::Xamarin.Forms.Xaml.BindingExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__bindingExtension, new global::System.Uri(@"Pages/PanelConsumoPage.xaml;assembly=SistemaComedor.Android", global::System.UriKind.RelativeOrAbsolute), 214, 54);
                global::Xamarin.Forms.Xaml.StaticResourceExtension __staticresource_extension2 = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__staticresource_extension2, new global::System.Uri(@"Pages/PanelConsumoPage.xaml;assembly=SistemaComedor.Android", global::System.UriKind.RelativeOrAbsolute), 216, 73);
                global::Xamarin.Forms.Xaml.BindingExtension __bindingExtension1 = new global::Xamarin.Forms.Xaml.BindingExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__bindingExtension1, new global::System.Uri(@"Pages/PanelConsumoPage.xaml;assembly=SistemaComedor.Android", global::System.UriKind.RelativeOrAbsolute), 216, 73);
                global::Xamarin.Forms.Xaml.StaticResourceExtension __staticresource_extension3 = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__staticresource_extension3, new global::System.Uri(@"Pages/PanelConsumoPage.xaml;assembly=SistemaComedor.Android", global::System.UriKind.RelativeOrAbsolute), 216, 156);
                // This transformation supplies the rounded corners of the row image; it is
                // configured later and appended to the image's transformation list.
                global::FFImageLoading.Transformations.RoundedTransformation __fftransformations_RoundedTransformation = new global::FFImageLoading.Transformations.RoundedTransformation();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__fftransformations_RoundedTransformation, new global::System.Uri(@"Pages/PanelConsumoPage.xaml;assembly=SistemaComedor.Android", global::System.UriKind.RelativeOrAbsolute), 218, 54);
                global::FFImageLoading.Forms.CachedImage __ffimageloading_CachedImage = new global::FFImageLoading.Forms.CachedImage();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__ffimageloading_CachedImage, new global::System.Uri(@"Pages/PanelConsumoPage.xaml;assembly=SistemaComedor.Android", global::System.UriKind.RelativeOrAbsolute), 215, 46);
                global::Xamarin.Forms.Xaml.StaticResourceExtension __staticresource_extension4 = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__staticresource_extension4, new global::System.Uri(@"Pages/PanelConsumoPage.xaml;assembly=SistemaComedor.Android", global::System.UriKind.RelativeOrAbsolute), 224, 108);
                global::Xamarin.Forms.Label __Label1 = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__Label1, new global::System.Uri(@"Pages/PanelConsumoPage.xaml;assembly=SistemaComedor.Android", global::System.UriKind.RelativeOrAbsolute), 223, 54);
                global::Xamarin.Forms.Xaml.BindingExtension __bindingExtension2 = new global::Xamarin.Forms.Xaml.BindingExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__bindingExtension2, new global::System.Uri(@"Pages/PanelConsumoPage.xaml;assembly=SistemaComedor.Android", global::System.UriKind.RelativeOrAbsolute), 226, 60);
                global::Xamarin.Forms.Xaml.StaticResourceExtension __staticresource_extension5 = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__staticresource_extension5, new global::System.Uri(@"Pages/PanelConsumoPage.xaml;assembly=SistemaComedor.Android", global::System.UriKind.RelativeOrAbsolute), 226, 123);
                global::Xamarin.Forms.Label __Label2 = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__Label2, new global::System.Uri(@"Pages/PanelConsumoPage.xaml;assembly=SistemaComedor.Android", global::System.UriKind.RelativeOrAbsolute), 225, 54);
                // __StackLayout2 is the name line: the icon label followed by the name label.
                global::Xamarin.Forms.StackLayout __StackLayout2 = new global::Xamarin.Forms.StackLayout();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__StackLayout2, new global::System.Uri(@"Pages/PanelConsumoPage.xaml;assembly=SistemaComedor.Android", global::System.UriKind.RelativeOrAbsolute), 222, 50);
                // One-unit-high white BoxView placed between the name line and the lower stack,
                // drawn as a separator.
                global::Xamarin.Forms.BoxView __BoxView1 = new global::Xamarin.Forms.BoxView();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__BoxView1, new global::System.Uri(@"Pages/PanelConsumoPage.xaml;assembly=SistemaComedor.Android", global::System.UriKind.RelativeOrAbsolute), 228, 50);
                global::Xamarin.Forms.Xaml.BindingExtension __bindingExtension3 = new global::Xamarin.Forms.Xaml.BindingExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__bindingExtension3, new global::System.Uri(@"Pages/PanelConsumoPage.xaml;assembly=SistemaComedor.Android", global::System.UriKind.RelativeOrAbsolute), 231, 60);
                global::Xamarin.Forms.Xaml.StaticResourceExtension __staticresource_extension6 = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__staticresource_extension6, new global::System.Uri(@"Pages/PanelConsumoPage.xaml;assembly=SistemaComedor.Android", global::System.UriKind.RelativeOrAbsolute), 231, 92);
                global::Xamarin.Forms.Label __Label3 = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__Label3, new global::System.Uri(@"Pages/PanelConsumoPage.xaml;assembly=SistemaComedor.Android", global::System.UriKind.RelativeOrAbsolute), 230, 54);
                global::Xamarin.Forms.Xaml.BindingExtension __bindingExtension4 = new global::Xamarin.Forms.Xaml.BindingExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__bindingExtension4, new global::System.Uri(@"Pages/PanelConsumoPage.xaml;assembly=SistemaComedor.Android", global::System.UriKind.RelativeOrAbsolute), 233, 77);
                global::Xamarin.Forms.Xaml.StaticResourceExtension __staticresource_extension7 = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__staticresource_extension7, new global::System.Uri(@"Pages/PanelConsumoPage.xaml;assembly=SistemaComedor.Android", global::System.UriKind.RelativeOrAbsolute), 234, 61);
                // The button is the only element given a name; btnEntregar is registered in this
                // cell's name scope below.
                global::Xamarin.Forms.Button __Button1 = new global::Xamarin.Forms.Button();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__Button1, new global::System.Uri(@"Pages/PanelConsumoPage.xaml;assembly=SistemaComedor.Android", global::System.UriKind.RelativeOrAbsolute), 232, 54);
                // __StackLayout1 stacks the OpcionConcepto label above the Entregar button.
                global::Xamarin.Forms.StackLayout __StackLayout1 = new global::Xamarin.Forms.StackLayout();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__StackLayout1, new global::System.Uri(@"Pages/PanelConsumoPage.xaml;assembly=SistemaComedor.Android", global::System.UriKind.RelativeOrAbsolute), 229, 50);
                // __StackLayout is the right-hand column holding the name line, the separator and
                // the label-and-button stack.
                global::Xamarin.Forms.StackLayout __StackLayout = new global::Xamarin.Forms.StackLayout();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__StackLayout, new global::System.Uri(@"Pages/PanelConsumoPage.xaml;assembly=SistemaComedor.Android", global::System.UriKind.RelativeOrAbsolute), 221, 46);
                // __StackLayout3 is the horizontal band inside the rounded container: the image on
                // the left and the column on the right, with a background taken from the item's
                // concepto.
                global::Xamarin.Forms.StackLayout __StackLayout3 = new global::Xamarin.Forms.StackLayout();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__StackLayout3, new global::System.Uri(@"Pages/PanelConsumoPage.xaml;assembly=SistemaComedor.Android", global::System.UriKind.RelativeOrAbsolute), 213, 42);
                // Outermost visible container of the row; it becomes the cell's View at the end.
                SistemaComedor.Pages.CustomViews.RoundedCornerView __SistemaComedor_Pages_CustomViews_RoundedCornerView = new SistemaComedor.Pages.CustomViews.RoundedCornerView();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__SistemaComedor_Pages_CustomViews_RoundedCornerView, new global::System.Uri(@"Pages/PanelConsumoPage.xaml;assembly=SistemaComedor.Android", global::System.UriKind.RelativeOrAbsolute), 212, 38);
                global::Xamarin.Forms.ViewCell __ViewCell = new global::Xamarin.Forms.ViewCell();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__ViewCell, new global::System.Uri(@"Pages/PanelConsumoPage.xaml;assembly=SistemaComedor.Android", global::System.UriKind.RelativeOrAbsolute), 210, 30);
                // A NameScope per cell means btnEntregar is registered once in each row, so
                // several rows never clash over the name and a lookup finds only the button of
                // that cell.
                var __nameScope = new global::Xamarin.Forms.Internals.NameScope();
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(__ViewCell, __nameScope);
                ((global::Xamarin.Forms.Internals.INameScope)__nameScope).RegisterName ("btnEntregar", __Button1);
                // StyleId is filled only when still null, so a value already present is kept.
                if (__Button1.StyleId == null)
                    __Button1.StyleId = "btnEntregar";
                // FillAndExpand vertically and Fill horizontally, with a margin of 5 units on
                // every side of the rounded container.
                __SistemaComedor_Pages_CustomViews_RoundedCornerView.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
                __SistemaComedor_Pages_CustomViews_RoundedCornerView.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Fill);
                __SistemaComedor_Pages_CustomViews_RoundedCornerView.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(5d));
                // Key is set before ProvideValue because the lookup uses it. The targets list the
                // element first, then its ancestors in this row innermost first, ending with the
                // cell; the lookup walks that chain and then parentValues for RoundedList, and
                // ProvideValue throws when no dictionary holds the key.
                __staticresource_extension.Key = "RoundedList";
                var staticResource = ((global::Xamarin.Forms.Xaml.IMarkupExtension)__staticresource_extension).ProvideValue(CreateServiceProvider(new object[] {
                    __SistemaComedor_Pages_CustomViews_RoundedCornerView,
                    __ViewCell}, Xamarin.Forms.VisualElement.StyleProperty, __nameScope, 212, 131));
                // The result is cast to Style, so a resource of another type under this key throws
                // InvalidCastException here.
                __SistemaComedor_Pages_CustomViews_RoundedCornerView.Style = (global::Xamarin.Forms.Style)staticResource;
                __StackLayout3.SetValue(global::Xamarin.Forms.StackLayout.OrientationProperty, Xamarin.Forms.StackOrientation.Horizontal);
                // Thickness(0, 10) is horizontal 0 and vertical 10: no side padding, 10 units
                // above and below.
                __StackLayout3.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(0d, 10d));
                __StackLayout3.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Fill);
                // Here the target property is BindingExtension.Converter found by reflection, not
                // a bindable property, because the resource feeds the binding extension itself;
                // that is why the extension leads the targets array, ahead of StackLayout3.
                __staticresource_extension1.Key = "optionToConceptConverter";
                var staticResource1 = ((global::Xamarin.Forms.Xaml.IMarkupExtension)__staticresource_extension1).ProvideValue(CreateServiceProvider(new object[] {
                    __bindingExtension,
                    __StackLayout3,
                    __SistemaComedor_Pages_CustomViews_RoundedCornerView,
                    __ViewCell}, typeof  (global::Xamarin.Forms.Xaml.BindingExtension).GetRuntimeProperty ("Converter"), __nameScope, 214, 54));
                // The converter must be on the extension before ProvideValue creates the Binding,
                // since the Binding is built from the extension's current settings.
                __bindingExtension.Converter = (global::Xamarin.Forms.IValueConverter)staticResource1;
                __bindingExtension.Path = "concepto";
                // The converter turns the item's concepto value into the band's Background. A null
                // service provider is enough because path and converter are already set on the
                // extension.
                __StackLayout3.SetBinding(global::Xamarin.Forms.VisualElement.BackgroundProperty, ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__bindingExtension).ProvideValue(null));
                // Centered both ways with AspectFit, so the whole picture is scaled to fit its
                // bounds without cropping.
                __ffimageloading_CachedImage.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                __ffimageloading_CachedImage.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                __ffimageloading_CachedImage.SetValue(global::FFImageLoading.Forms.CachedImage.AspectProperty, global::Xamarin.Forms.Aspect.AspectFit);
                // byteToImageConverter turns the item's identificacion value into what is assigned
                // to the image's Source.
                __staticresource_extension2.Key = "byteToImageConverter";
                var staticResource2 = ((global::Xamarin.Forms.Xaml.IMarkupExtension)__staticresource_extension2).ProvideValue(CreateServiceProvider(new object[] {
                    __bindingExtension1,
                    __ffimageloading_CachedImage,
                    __StackLayout3,
                    __SistemaComedor_Pages_CustomViews_RoundedCornerView,
                    __ViewCell}, typeof  (global::Xamarin.Forms.Xaml.BindingExtension).GetRuntimeProperty ("Converter"), __nameScope, 216, 73));
                __bindingExtension1.Converter = (global::Xamarin.Forms.IValueConverter)staticResource2;
                __bindingExtension1.Path = "identificacion";
                __ffimageloading_CachedImage.SetBinding(global::FFImageLoading.Forms.CachedImage.SourceProperty, ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__bindingExtension1).ProvideValue(null));
                // This chain has no binding extension in front because the target is the image's
                // own Style property.
                __staticresource_extension3.Key = "ImageList";
                var staticResource3 = ((global::Xamarin.Forms.Xaml.IMarkupExtension)__staticresource_extension3).ProvideValue(CreateServiceProvider(new object[] {
                    __ffimageloading_CachedImage,
                    __StackLayout3,
                    __SistemaComedor_Pages_CustomViews_RoundedCornerView,
                    __ViewCell}, Xamarin.Forms.VisualElement.StyleProperty, __nameScope, 216, 156));
                __ffimageloading_CachedImage.Style = (global::Xamarin.Forms.Style)staticResource3;
                // Radius 20 sets the rounding of the loaded picture's corners; both crop ratios
                // are set to 0 right after.
                __fftransformations_RoundedTransformation.Radius = 20;
                __fftransformations_RoundedTransformation.CropHeightRatio = 0;
                __fftransformations_RoundedTransformation.CropWidthRatio = 0;
                ((global::System.Collections.Generic.List<global::FFImageLoading.Work.ITransformation>)__ffimageloading_CachedImage.GetValue(global::FFImageLoading.Forms.CachedImage.TransformationsProperty)).Add(__fftransformations_RoundedTransformation);
                // Added first, the image sits at the left of the horizontal band.
                __StackLayout3.Children.Add(__ffimageloading_CachedImage);
                __StackLayout.SetValue(global::Xamarin.Forms.StackLayout.OrientationProperty, Xamarin.Forms.StackOrientation.Vertical);
                __StackLayout.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
                __StackLayout.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                // Thickness(0, 0, 20, 0) is left, top, right, bottom: only 20 units on the right,
                // keeping the column's content off the band's right edge.
                __StackLayout.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(0d, 0d, 20d, 0d));
                __StackLayout2.SetValue(global::Xamarin.Forms.StackLayout.OrientationProperty, Xamarin.Forms.StackOrientation.Horizontal);
                __StackLayout2.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Start);
                __Label1.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Start);
                __Label1.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
                // TextAlignment values are parsed from their invariant names, here Center and
                // Start.
                __Label1.SetValue(global::Xamarin.Forms.Label.VerticalTextAlignmentProperty, new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"));
                __Label1.SetValue(global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Start"));
                // The text is a single Private Use Area character; it renders as a glyph only with
                // the iconmoon font set next.
                __Label1.SetValue(global::Xamarin.Forms.Label.TextProperty, "\uEE49");
                __Label1.SetValue(global::Xamarin.Forms.Label.FontFamilyProperty, "iconmoon");
                __Label1.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0d, 0d, 5d, 0d));
                // The same LabelsListas key is looked up separately for each of the three labels,
                // each with its own extension, target chain and source position.
                __staticresource_extension4.Key = "LabelsListas";
                var staticResource4 = ((global::Xamarin.Forms.Xaml.IMarkupExtension)__staticresource_extension4).ProvideValue(CreateServiceProvider(new object[] {
                    __Label1,
                    __StackLayout2,
                    __StackLayout,
                    __StackLayout3,
                    __SistemaComedor_Pages_CustomViews_RoundedCornerView,
                    __ViewCell}, Xamarin.Forms.VisualElement.StyleProperty, __nameScope, 224, 108));
                // Values set directly on the label, such as its font family and alignments, take
                // precedence over setters for the same properties in this style.
                __Label1.Style = (global::Xamarin.Forms.Style)staticResource4;
                // The icon is added before the name label, so it shows at the start of the name
                // line.
                __StackLayout2.Children.Add(__Label1);
                __Label2.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Fill);
                __Label2.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
                __Label2.SetValue(global::Xamarin.Forms.Label.VerticalTextAlignmentProperty, new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"));
                __Label2.SetValue(global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Start"));
                // Label2 shows the item's nombreComplete value as its text, with no converter.
                __bindingExtension2.Path = "nombreComplete";
                __Label2.SetBinding(global::Xamarin.Forms.Label.TextProperty, ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__bindingExtension2).ProvideValue(null));
                // Set before the style is assigned, this font family still wins over any font
                // setter in LabelsListas because it is a local value.
                __Label2.SetValue(global::Xamarin.Forms.Label.FontFamilyProperty, "montserratregular");
                __staticresource_extension5.Key = "LabelsListas";
                var staticResource5 = ((global::Xamarin.Forms.Xaml.IMarkupExtension)__staticresource_extension5).ProvideValue(CreateServiceProvider(new object[] {
                    __Label2,
                    __StackLayout2,
                    __StackLayout,
                    __StackLayout3,
                    __SistemaComedor_Pages_CustomViews_RoundedCornerView,
                    __ViewCell}, Xamarin.Forms.VisualElement.StyleProperty, __nameScope, 226, 123));
                __Label2.Style = (global::Xamarin.Forms.Style)staticResource5;
                __StackLayout2.Children.Add(__Label2);
                // The column takes the name line first, then the separator, then the
                // label-and-button stack.
                __StackLayout.Children.Add(__StackLayout2);
                __BoxView1.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                __BoxView1.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Fill);
                // HeightRequest 1 with horizontal Fill draws a line as wide as the column.
                __BoxView1.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, 1d);
                __BoxView1.SetValue(global::Xamarin.Forms.BoxView.ColorProperty, global::Xamarin.Forms.Color.White);
                __StackLayout.Children.Add(__BoxView1);
                __StackLayout1.SetValue(global::Xamarin.Forms.StackLayout.OrientationProperty, Xamarin.Forms.StackOrientation.Vertical);
                __StackLayout1.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                __StackLayout1.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
                // CenterAndExpand plus centered text places OpcionConcepto in the middle of the
                // column's width.
                __Label3.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
                __Label3.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
                __Label3.SetValue(global::Xamarin.Forms.Label.VerticalTextAlignmentProperty, new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"));
                __Label3.SetValue(global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, new Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"));
                // OpcionConcepto is a read-only property of the row item that joins the chosen
                // menu and the concept, e.g. "Menu A - Almuerzo".
                __bindingExtension3.Path = "OpcionConcepto";
                __Label3.SetBinding(global::Xamarin.Forms.Label.TextProperty, ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__bindingExtension3).ProvideValue(null));
                // Label3's chain runs through StackLayout1 rather than StackLayout2, matching
                // where Label3 is placed.
                __staticresource_extension6.Key = "LabelsListas";
                var staticResource6 = ((global::Xamarin.Forms.Xaml.IMarkupExtension)__staticresource_extension6).ProvideValue(CreateServiceProvider(new object[] {
                    __Label3,
                    __StackLayout1,
                    __StackLayout,
                    __StackLayout3,
                    __SistemaComedor_Pages_CustomViews_RoundedCornerView,
                    __ViewCell}, Xamarin.Forms.VisualElement.StyleProperty, __nameScope, 231, 92));
                __Label3.Style = (global::Xamarin.Forms.Style)staticResource6;
                // Set after the style here; local values beat style setters either way, so the
                // order of these two steps does not change the result.
                __Label3.SetValue(global::Xamarin.Forms.Label.FontFamilyProperty, "montserratregular");
                __StackLayout1.Children.Add(__Label3);
                // Thickness(10, 5) gives 10 units left and right and 5 top and bottom, used once
                // as margin around the button and once as padding inside it.
                __Button1.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(10d, 5d));
                __Button1.SetValue(global::Xamarin.Forms.Button.PaddingProperty, new global::Xamarin.Forms.Thickness(10d, 5d));
                __Button1.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
                __Button1.SetValue(global::Xamarin.Forms.Button.CornerRadiusProperty, 10);
                __Button1.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                __Button1.SetValue(global::Xamarin.Forms.Button.TextProperty, "Entregar");
                // Path "." binds CommandParameter to the binding context itself, the whole row
                // item, so each row's button carries that row's item.
                __bindingExtension4.Path = ".";
                __Button1.SetBinding(global::Xamarin.Forms.Button.CommandParameterProperty, ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__bindingExtension4).ProvideValue(null));
                // Clicked goes straight to the handler on root rather than to a Command; one
                // handler serves every row's button, and the sender's CommandParameter tells the
                // rows apart.
                __Button1.Clicked += root.BtnEntregar_Clicked;
                // The BtnsListas style resolves along the button's own chain; the font family set
                // after it stays in force as a local value.
                __staticresource_extension7.Key = "BtnsListas";
                var staticResource7 = ((global::Xamarin.Forms.Xaml.IMarkupExtension)__staticresource_extension7).ProvideValue(CreateServiceProvider(new object[] {
                    __Button1,
                    __StackLayout1,
                    __StackLayout,
                    __StackLayout3,
                    __SistemaComedor_Pages_CustomViews_RoundedCornerView,
                    __ViewCell}, Xamarin.Forms.VisualElement.StyleProperty, __nameScope, 234, 61));
                __Button1.Style = (global::Xamarin.Forms.Style)staticResource7;
                __Button1.SetValue(global::Xamarin.Forms.Button.FontFamilyProperty, "montserratsemibold");
                // Nesting runs from the inside out: leaf views join their stacks, the stacks join
                // the column, the column joins the band, and the band joins the rounded container.
                __StackLayout1.Children.Add(__Button1);
                __StackLayout.Children.Add(__StackLayout1);
                __StackLayout3.Children.Add(__StackLayout);
                __SistemaComedor_Pages_CustomViews_RoundedCornerView.Children.Add(__StackLayout3);
                // The cell's View is set last, once the whole tree below it is complete.
                __ViewCell.View = __SistemaComedor_Pages_CustomViews_RoundedCornerView;
                // The return type is object, so callers receive the ViewCell typed as object and
                // cast it as needed.
                return __ViewCell;
            }

            /// <summary>
            /// Builds the services a markup extension reads while resolving one value. targets
            /// holds the element and its ancestors inside the row, innermost first; targetProperty
            /// is either a bindable property or a reflected PropertyInfo; line and position mark
            /// where the value sits in the markup.
            /// </summary>
            global::System.IServiceProvider CreateServiceProvider(object[] targets, object targetProperty, global::Xamarin.Forms.Internals.INameScope nameScope, int line, int position) {
                // The combined array puts targets first and parentValues after them, keeping
                // innermost-to-outermost order. Example: six targets and two parent values give an
                // array of 8, with targets in slots 0 to 5 and parent values in slots 6 and 7.
                object[] objectAndParents = new object[targets.Length + parentValues.Length];
                global::System.Array.Copy(targets, 0, objectAndParents, 0, targets.Length);
                global::System.Array.Copy(parentValues, 0, objectAndParents, targets.Length, parentValues.Length);
                // One SimpleValueTargetProvider answers both IProvideValueTarget and
                // IReferenceProvider, so the target object, the target property and name lookups
                // all see the same chain and name scope.
                var valueTargetProvider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(objectAndParents, targetProperty, nameScope);
                var serviceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
                serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget), valueTargetProvider);
                serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), valueTargetProvider);
                // A new resolver and service provider are built on every call; nothing is cached
                // between lookups.
                var namespaceResolver = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
                // The prefixes are the namespace declarations of the markup this row was built
                // from. A type name inside a resolved value uses these prefixes.
                namespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
                namespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
                namespaceResolver.Add("local", "clr-namespace:SistemaComedor");
                namespaceResolver.Add("custom", "clr-namespace:SistemaComedor.Pages.CustomViews");
                namespaceResolver.Add("ffimageloading", "clr-namespace:FFImageLoading.Forms;assembly=FFImageLoading.Forms");
                namespaceResolver.Add("fftransformations", "clr-namespace:FFImageLoading.Transformations;assembly=FFImageLoading.Transformations");
                namespaceResolver.Add("x1", "http://xamarin.com/schemas/2014/forms/design");
                // The type resolver pairs these prefixes with the assembly that holds
                // ConsumoCateringCellBuilder, and that assembly is searched for clr-namespace
                // prefixes that name no assembly, such as local and custom.
                serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver), new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(namespaceResolver, typeof(global::SistemaComedor.Pages.PanelConsumoPage.ConsumoCateringCellBuilder).GetTypeInfo().Assembly));
                // Line and position are wrapped for error reporting, so a failed lookup can point
                // at the markup location given by the caller.
                serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(line, position)));
                return serviceProvider;
            }
        }
    }
}
