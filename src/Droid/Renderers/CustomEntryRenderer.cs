/*
 * Android renderer registered for CustomEntry that gives the native text field a transparent
 * background.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(SistemaComedor.Pages.CustomViews.CustomEntry), typeof(SistemaComedor.Droid.Renderers.CustomEntryRenderer))]
namespace SistemaComedor.Droid.Renderers
{
    public class CustomEntryRenderer : EntryRenderer
    {
        public CustomEntryRenderer(Context context) : base(context)
        {
            // AutoPackage is off so the base renderer makes no packager for child elements.
            AutoPackage = false;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // Control stays null until the native view exists, and this check skips that case.
            if (Control != null)
            {
              
                // Swapping the default EditText background drawable also removes its underline, so
                // only Forms-level styling stays visible.
                Control.Background = new ColorDrawable(Android.Graphics.Color.Transparent);
            }

        }

    }

    
}
