/*
 * Shows the splash layout and then opens MainActivity. Only on the first launch does it wait three
 * seconds first, and it records that launch in default shared preferences under "splashfirst".
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Preference;
using Xamarin.Essentials;

namespace SistemaComedor.Droid
{
    /// <summary>
    /// The launcher (its intent filter is in the manifest); it always hands off to MainActivity
    /// and finishes so it leaves no back-stack entry.
    /// </summary>
    [Activity(Name = "SistemaComedor.Droid.SplashActivity", Label = "d2Consumo", Icon = "@drawable/isotipo", Theme = "@style/MainTheme", MainLauncher = false)]
    public class SplashActivity : Activity
    {
        Handler handler;

        protected override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_splash);

            // A missing key reads as the empty default, so any stored non-empty value, such as the
            // "true" written below, skips the delay.
            bool primeravez = GetFirstTime().Equals("");
            
            if (primeravez)
            {
                // Handler() binds to the current thread's looper, here the UI thread, so the
                // action runs there.
                handler = new Handler();
                // The flag is saved only inside this delayed action. If OnDestroy removes the
                // action before 3000 ms pass, the next launch waits again.
                Action action = () =>
                {
                    SaveFirstTime("true");
                    StartActivity(typeof(MainActivity));
                    Finish();
                };
                handler.PostDelayed(action, 3000);
            } else
            {
                StartActivity(typeof(MainActivity));
                Finish();
            }
           
        }

        /// <summary>
        /// Leaving during the first-launch delay drops the pending hand-off to MainActivity.
        /// </summary>
        protected override void OnDestroy()
        {
            handler?.RemoveCallbacksAndMessages(null);
            base.OnDestroy();
        }

        public string GetFirstTime()
        {
            var prefs = PreferenceManager.GetDefaultSharedPreferences(this);
            return prefs.GetString("splashfirst","");
        }

        public void SaveFirstTime(string data)
        {
            ISharedPreferences sharedPref = PreferenceManager.GetDefaultSharedPreferences(this);
            ISharedPreferencesEditor editor = sharedPref.Edit();
            editor.PutString("splashfirst", data);
            // Apply writes asynchronously without blocking the UI thread, unlike Commit.
            editor.Apply();
        }


    }
}
