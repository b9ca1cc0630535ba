/*
 * Android implementation of IMessage, registered through the assembly Dependency attribute so that
 * DependencyService.Get<IMessage>() resolves to it. It shows toasts, checks connectivity and
 * manages a font size kept in default shared preferences under "fontsize". SetFontSize copies an
 * integer from Font.txt in the app's external files folder into that preference, storing 30 when
 * the file is missing or unreadable. GetFontSize reads the preference back, with 30 as its
 * default. A value in the file is therefore seen only after SetFontSize has run. Every method uses
 * MainActivity.Instance as its Android context.
 */
using System;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Preferences;
using Android.Widget;
using SistemaComedor.Class.Interfaces;
using Xamarin.Forms;
using Application = Android.App.Application;

[assembly: Xamarin.Forms.Dependency(typeof(SistemaComedor.Droid.MessagesActivity))]
namespace SistemaComedor.Droid
{
    public class MessagesActivity : IMessage
    {
        /// <summary>
        /// Evaluated when the instance is created; Font.txt is looked up inside this folder.
        /// </summary>
        private string pathLog = Application.Context.GetExternalFilesDir("").AbsolutePath + "/IXRIVO/d2ConsumoServer";

        public bool isConnected;


        /// <summary>
        ///     Show a toast message
        /// </summary>
        /// <param name="message">message of the toast</param>
        public void ShortAlert(string message)
        {
            Toast.MakeText(MainActivity.Instance, message, ToastLength.Short).Show();
        }

        public void StateWifi()
        {
        }

        /// <summary>
        ///     know if we ar connected or not return true or false
        /// </summary>
        /// <param name="ctx">context</param>
        /// <returns>bool</returns>
        public static bool isOnline(Context ctx)
        {
            // The connectivity service comes from MainActivity.Instance, not from ctx. The method
            // returns false when the service or the active network info is null.
            var cm = (ConnectivityManager) MainActivity.Instance.GetSystemService(Context.ConnectivityService);
            var netInfo = cm?.ActiveNetworkInfo;
            return netInfo != null && netInfo.IsConnectedOrConnecting;
        }

        public int GetFontSize()
        {
            var prefs = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance);
            // Returns 30 when no size has been stored yet.
            return prefs.GetInt("fontsize", 30);
        }

        public void SetFontSize()
        {
            var path = pathLog + "/Font.txt";
            try
            {
                var myFile = new Java.IO.File(path);
                // A missing file falls through to storing the default 30.
                if (myFile.Exists())
                {
                    int sizeText = 0;
                    using (var file = new System.IO.StreamReader(path, true))
                    {
                        // The whole file is parsed as a 16-bit integer, and surrounding whitespace
                        // such as a trailing newline is accepted, so "24\n" gives 24. Non-numeric
                        // or out-of-range text throws, and the catch then stores 30.
                        sizeText = Convert.ToInt16(file.ReadToEnd());
                        file.Dispose();
                        file.Close();
                    }
                    var prefs = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance);
                    var prefsEditor = prefs.Edit();
                    prefsEditor.PutInt("fontsize", sizeText);
                    // Apply writes to disk in the background, but GetInt sees the new value
                    // immediately.
                    prefsEditor.Apply();
                }
                else
                {
                    var prefs = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance);
                    var prefsEditor = prefs.Edit();
                    prefsEditor.PutInt("fontsize", 30);
                    prefsEditor.Apply();
                }
            }
            catch (Exception)
            {
                // Any failure, including I/O errors, leaves the preference at 30.
                var prefs = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance);
                var prefsEditor = prefs.Edit();
                prefsEditor.PutInt("fontsize", 30);
                prefsEditor.Apply();
            }
        }
    }
}
