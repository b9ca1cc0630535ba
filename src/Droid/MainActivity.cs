/*
 * Starts the Xamarin.Forms app inside an Android activity. OnCreate publishes the activity through
 * Instance, initialises Essentials, Forms and the popup plugin, and then loads App. Permission
 * results go to Essentials before the base activity sees them.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace SistemaComedor.Droid
{
    /// <summary>
    /// Hosts the Xamarin.Forms app; SplashActivity starts it, and the platform services reach the
    /// running activity through Instance.
    /// </summary>
    [Activity(Name = "SistemaComedor.Droid.MainActivity", Label = "d2Consumo", Icon = "@drawable/isotipo", Theme = "@style/MainTheme", MainLauncher = false, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        public static MainActivity Instance;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Set before LoadApplication so anything that reaches Instance while the first page is
            // built finds this activity; each new activity overwrites it.
            Instance = this;

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            // Forms and the popup plugin are initialised before LoadApplication, which builds the
            // pages and PopupPage dialogs that need them.
            Rg.Plugins.Popup.Popup.Init(this);
            LoadApplication(new App());
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
