/*
 * Android implementation of the shared IOpenAppService interface, registered through the
 * Xamarin.Forms Dependency attribute so that shared code can resolve it at run time. It restarts
 * or kills the app, keeps settings in the default SharedPreferences, and writes or reads text and
 * image files under the app's external files folder. It also keeps a printer configuration file in
 * the Personal folder, samples CPU, battery, memory and disk status, and checks the network.
 * Several settings share the pipe-separated "configApp" string: CreateConfig seeds it, and
 * SaveLogConfig and IsLogActiveRequest rewrite or read its second field. Most methods reach the
 * app through MainActivity.Instance, so they can only run once that activity exists. Most failures
 * are caught and either logged or turned into an empty string, false or 0.
 */
using System;
using System.Threading.Tasks;
using System.IO;
using System.Text;
using Android.Content;
using Android.Media;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;
using Android.Widget;
using SistemaComedor.Class.Interfaces;
using SistemaComedor.Droid;
using Java.IO;
using Java.Lang;
using Java.Net;
using Java.Text;
using static Android.App.ActivityManager;
using Environment = Android.OS.Environment;
using File = Java.IO.File;
using Exception = System.Exception;
using String = Java.Lang.String;
using Android.Preferences;
using IOException = Java.IO.IOException;
using Android.Graphics;
using ApplicationInfo = Android.Content.PM.ApplicationInfo;
using SistemaComedor.Class;

[assembly: Xamarin.Forms.Dependency(typeof(OpenAppService))]
namespace SistemaComedor.Droid
{
    /// <summary>
    /// Holds no state of its own apart from the static log flag; every instance builds the same
    /// paths from the application context when it is created.
    /// </summary>
    public class OpenAppService:IOpenAppService
    {
        /// <summary>
        /// Private Personal folder of the app; only the printer configuration file is kept here.
        /// </summary>
        private string pathConfig = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

        /// <summary>
        /// Root of the app-specific external folder, built once when the instance is created, so
        /// Application.Context must already be available at that point.
        /// </summary>
        private string pathBio = Android.App.Application.Context.GetExternalFilesDir("").AbsolutePath + "/IXRIVO";       
        /// <summary>
        /// Sits one level below pathBio; CreateLog makes pathBio first because Mkdir creates only
        /// the last folder in a path.
        /// </summary>
        private string pathLog = Android.App.Application.Context.GetExternalFilesDir("").AbsolutePath + "/IXRIVO/d2ConsumoServer";
        /// <summary>
        /// The bare external files folder; the marcaciones files and the test-mode file build their
        /// paths from it by string concatenation.
        /// </summary>
        private string pathMarc = Android.App.Application.Context.GetExternalFilesDir("").AbsolutePath;

        private string FileNameLog = "d2ComedorLog.txt";
        private string FilePrinterConf = "d2ComedorPrinterConf.txt";

        /// <summary>
        /// Static, so every instance sees the same value; only IsLogActiveRequest changes it.
        /// </summary>
        private static bool LogActive;

        public void CloseError()
        {
            // Ends the process at once without finishing activities or scheduling a restart.
            Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
        }

        /// <summary>
        /// Restarts the app, taking a different route depending on the Android version.
        /// </summary>
        public void CloseApp()
        {

            // On Android 9 and later, the launch intent is started directly before the process is
            // killed; older versions use an alarm instead.
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.P)
            {
                // The process id is captured before FinishAffinity closes every activity in the
                // task.
                var id = Android.OS.Process.MyPid();
                var pm = MainActivity.Instance.PackageManager;
                var intent = pm.GetLaunchIntentForPackage(MainActivity.Instance.PackageName);
                MainActivity.Instance.FinishAffinity();
                MainActivity.Instance.StartActivity(intent);
                Android.OS.Process.KillProcess(id);
            }
            else
            {

                // AlarmType.Rtc expects wall-clock milliseconds since the Unix epoch, so the
                // elapsed time since 1970-01-01 UTC is computed by hand.
                DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                TimeSpan diff = DateTime.UtcNow.Subtract(epoch);
                long mil = (long)diff.TotalMilliseconds;
                Android.Content.Intent mStartActivity = Android.App.Application.Context.PackageManager.GetLaunchIntentForPackage(MainActivity.Instance.PackageName);
                // Fixed request code for the PendingIntent; with CancelCurrent, any earlier
                // pending intent using the same code is replaced.
                int mPendingIntentId = 12345;
                Android.App.PendingIntent mPendingIntent = Android.App.PendingIntent.GetActivity(Android.App.Application.Context, mPendingIntentId, mStartActivity, Android.App.PendingIntentFlags.CancelCurrent);
                Android.App.AlarmManager mgr = (Android.App.AlarmManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.AlarmService);
                // The alarm fires 100 ms later and relaunches the app, so it has to be set before
                // the process is killed on the next line.
                mgr.Set(Android.App.AlarmType.Rtc, mil + 100, mPendingIntent);
                Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
            }         
        }

        /// <summary>
        /// Seeds "configApp" only when it is missing or empty, so an existing configuration is
        /// never overwritten.
        /// </summary>
        public void CreateConfig()
        {
            try
            {
                var preferences = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance);
                if (preferences.GetString("configApp", "").Equals(""))
                {
                    var editor = preferences.Edit();
                    // Four pipe fields: "0", the log flag "False" and two empty values.
                    // SaveLogConfig needs all four fields and IsLogActiveRequest reads the second.
                    editor.PutString("configApp", "0|False||");
                    editor.Apply();
                }
            }
            catch (System.Exception ex)
            {
                Android.Util.Log.Info("OpenAppService", ex.Message);
            }
        }

        /// <summary>
        /// Returns the raw "configApp" string, or "" when it is unset or reading it fails.
        /// </summary>
        public string ReadFile()
        {
            try
            {
                var preferences = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance);
                return preferences.GetString("configApp", "");
            }
            catch (System.Exception ex)
            {
                Android.Util.Log.Info("OpenAppService", ex.ToString());
                return "";
            }

        }

        /// <summary>
        /// Replaces the whole "configApp" string, so the caller must pass all four pipe fields.
        /// Apply updates the in-memory preferences at once and writes to disk in the background, so
        /// true means the edit was accepted.
        /// </summary>
        public bool SaveNumDispo(string value)
        {
            try
            {
                var preferences = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance);
                var editor = preferences.Edit();
                editor.PutString("configApp", value);
                editor.Apply();

                return true;
            }
            catch (Exception e)
            {

                return false;
            }
        }

        /// <summary>
        /// Makes sure the folders and the log file exist, and writes a header when the file is new
        /// or has grown too large.
        /// </summary>
        public void CreateLog()
        {
            string fichero = System.IO.Path.Combine(pathLog, FileNameLog);
            try
            {
                // Mkdir makes one level only, so pathBio must exist before pathLog can be created.
                File bioFolder = new File(pathBio);
                if (!bioFolder.Exists())
                {
                    bioFolder.Mkdir();
                }


                File logFolder = new File(pathLog);
                if (!logFolder.Exists())
                {
                    logFolder.Mkdir();
                }

                File nuevo = new File(fichero);
                if (!nuevo.Exists())
                {
                    nuevo.CreateNewFile();
                    // FileMode.Open on the file created just above; writing starts at offset 0.
                    var writer = new Java.IO.PrintWriter(new BufferedWriter(new Java.IO.OutputStreamWriter(new System.IO.FileStream(fichero, System.IO.FileMode.Open), "UTF-8")));
                    // The header records the app version name, the SDK level and the device name
                    // from getDeviceName.
                    string msg = "--------------- Biométrika Archivo de Log ---------------\r\n" +
                            "Nombre App: d2Consumo\r\nPlataforma: Android\r\n" +
                            "Versión App: " + MainActivity.Instance.PackageManager.GetPackageInfo(MainActivity.Instance.PackageName, 0).VersionName + "\r\n" +
                            "Versión dispositivo: " + Android.OS.Build.VERSION.SdkInt.ToString() + "\r\n" +
                            "Dispositivo: " + getDeviceName() + "\r\n" +
                            "---------------------------------------------------------\r\n";

                    writer.Println(msg);
                    writer.Close();
                    writer.Flush();
                }
                else
                {
                    // length / 1024 is integer division done before the value becomes a double, so
                    // kilobytes are truncated. For example, 3,000,000 bytes gives 2929 KB, about
                    // 2.86 MB, and the log is reset; 2,000,000 bytes gives about 1.91 MB and the
                    // log is kept.
                    long length = nuevo.Length();
                    double size = length / 1024;
                    double sizeMb = size / 1024;
                    if (sizeMb > 2)
                    {
                        // The old contents are thrown away and the file starts over with a fresh
                        // header.
                        nuevo.Delete();
                        nuevo.CreateNewFile();
                        string msg = "--------------- Biométrika Archivo de Log ---------------\r\n" +
                           "Nombre App: d2Consumo\r\nPlataforma: Android\r\n" +
                           "Versión App: " + MainActivity.Instance.PackageManager.GetPackageInfo(MainActivity.Instance.PackageName, 0).VersionName + "\r\n" +
                           "Versión dispositivo: " + Android.OS.Build.VERSION.SdkInt.ToString() + "\r\n" +
                           "Dispositivo: " + getDeviceName() + "\r\n" +
                           "---------------------------------------------------------\r\n";
                        var writer = new Java.IO.PrintWriter(new BufferedWriter(new Java.IO.OutputStreamWriter(new System.IO.FileStream(fichero, System.IO.FileMode.Open), "UTF-8")));

                        writer.Println(msg);
                        writer.Close();
                        writer.Flush();
                    }
                }


            }
            catch (System.Exception e)
            {
                Android.Util.Log.Info("OpenAppService", e.Message);
            }
        }

        /// <summary>
        /// Builds "Manufacturer Model", leaving out the manufacturer when the model already starts
        /// with it, ignoring case. For example, manufacturer "abc" with model "ABC Tab" gives "ABC
        /// Tab", and with model "T5" gives "Abc T5".
        /// </summary>
        public static string getDeviceName()
        {
            try
            {
                string manufacturer = Android.OS.Build.Manufacturer;
                string model = Android.OS.Build.Model;
                if (model.ToLower().StartsWith(manufacturer.ToLower()))
                {
                    return capitalize(model);
                }
                else
                {
                    return capitalize(manufacturer) + " " + model;
                }
            }
            catch (Exception ex)
            {

                // Fixed placeholder returned when either Build value cannot be read or compared.
                return "SinManufacter SinModel";
            }
           
        }

        /// <summary>
        /// Changes only the first character; null or empty input gives "".
        /// </summary>
        static string capitalize(string s)
        {
            if (s == null || s.Length == 0)
            {
                return "";
            }
            char first = s.ToCharArray()[0];
            if (Java.Lang.Character.IsUpperCase(first))
            {
                return s;
            }
            else
            {
                // Adding a char to a string produces a string, so the uppercased first letter is
                // joined to the rest.
                return Java.Lang.Character.ToUpperCase(first) + s.Substring(1);
            }
        }

        /// <summary>
        /// Appends one entry to the log file whether or not the log flag is set; it creates no
        /// folders, so any failure to open the file is only written to logcat.
        /// </summary>
        public void SaveLog(string value)
        {
            try
            {
                string log = " /** " + "Fecha:" + DateTime.Now.ToLongDateString() + "--- Hora:"
                   + DateTime.Now.ToLongTimeString() + "\r\n" + "Mensaje: " + value + " **/\r\n ";
                // FileWriter is opened with append set to true, so earlier entries are kept.
                var dos = new Java.IO.PrintWriter(new BufferedWriter(new FileWriter(System.IO.Path.Combine(pathLog, FileNameLog), true)));
                dos.Println(log);
                dos.Close();
                dos.Flush();

            }
            catch (System.Exception ex)
            {
                Android.Util.Log.Info("OpenAppService", ex.ToString());
            }
        }

        /// <summary>
        /// Rewrites only the second "configApp" field and keeps the first, third and fourth. For
        /// example, "3|False|a|b" with true becomes "3|True|a|b". A string with fewer than four
        /// fields throws, which is caught and logged, and nothing is saved.
        /// </summary>
        public void SaveLogConfig(bool LogIsActive)
        {
            try
            {
                string configuracion = "";
                string newConfiguracion = "";
                var preferences = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance);
                configuracion = preferences.GetString("configApp", "");

                //Separar los valores guardados
                string[] values = configuracion.Split('|');
                if (LogIsActive)
                {
                    newConfiguracion = values[0] + "|True|" + values[2] + "|" + values[3];
                    var editor = preferences.Edit();
                    editor.PutString("configApp", newConfiguracion);
                    editor.Apply();
                }
                else
                {
                    newConfiguracion = values[0] + "|False|" + values[2] + "|" + values[3];
                    var editor = preferences.Edit();
                    editor.PutString("configApp", newConfiguracion);
                    editor.Apply();
                }
            }
            catch (System.Exception e)
            {
                Android.Util.Log.Info("OpenAppService", e.ToString());
            }
        }

        /// <summary>
        /// Sets the static LogActive from the second "configApp" field, which must be exactly
        /// "True" (case-sensitive) to count as on. Any exception is logged and leaves LogActive as
        /// it was.
        /// </summary>
        public void IsLogActiveRequest()
        {
            try
            {

                string configuracion = "";
                var preferences = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance);
                configuracion = preferences.GetString("configApp", "");

                //Separar los valores guardados
                string[] values = configuracion.Split('|');
                if (values.Length > 0)
                {
                    if (values[1] == "True")
                    {
                        LogActive = true;
                    }
                    else
                    {
                        LogActive = false;
                    }
                }
                else
                {
                    LogActive = false;
                }
            }
            catch (System.Exception ex)
            {
                Android.Util.Log.Info("IsLogActiveRequest", ex.ToString());
            }

        }

        /// <summary>
        /// Reads the preference again on every call, so a change made by SaveLogConfig shows up
        /// right away.
        /// </summary>
        public bool IsLogActive()
        {
            IsLogActiveRequest();
            return LogActive;
        }

        /// <summary>
        /// async void, so callers cannot await it; every failure is caught and sent to SaveLog.
        /// Java's PrintWriter(fileName, charset) creates or truncates the file, so each call leaves
        /// only the latest line in it.
        /// </summary>
        public async void SaveMarcacionesAsync(string marcacion)
        {
            string rutaArchivo = pathMarc + "/IXRIVO/d2ConsumoServer/Marcaciones/MarcacionesComedor.txt";
            string rutaFolder = pathMarc + "/IXRIVO/d2ConsumoServer/Marcaciones";
            File existe = new File(rutaArchivo);

            if (!existe.Exists())
            {
                try
                {
                    File Folder = new File(rutaFolder);
                    // Mkdir makes only the Marcaciones folder, relying on the parent folders from
                    // CreateLog. It returns false when the folder already exists, and both
                    // branches then write the same way.
                    if (Folder.Mkdir())
                    {
                        PrintWriter writer = new PrintWriter(rutaArchivo, "UTF-8");
                        await writer.PrintlnAsync(marcacion);
                        writer.Close();
                    }
                    else
                    {
                        PrintWriter writer = new PrintWriter(rutaArchivo, "UTF-8");
                        await writer.PrintlnAsync(marcacion);
                        writer.Close();
                    }

                }
                catch (System.Exception ex)
                {
                    SaveLog(ex.ToString());
                }
            }
            else
            {
                try
                {
                    PrintWriter writer = new PrintWriter(rutaArchivo, "UTF-8");
                    await writer.PrintlnAsync(marcacion);
                    writer.Close();

                }
                catch (System.Exception ex)
                {
                    SaveLog(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Runs synchronously. When the file is missing it tries to create the folder and a blank
        /// file, and returns "". Otherwise it returns every line joined with no separator, so the
        /// lines "a" and "b" come back as "ab".
        /// </summary>
        public string ReadMarcacionesAsync()
        {
            string rutaArchivo = pathMarc + "/IXRIVO/d2ConsumoServer/Marcaciones/MarcacionesComedor.txt";
            string rutaFolder = pathMarc + "/IXRIVO/d2ConsumoServer/Marcaciones";
            string lectura = "";
            string Text = "";

            File existe = new File(rutaArchivo);

            if (!existe.Exists())
            {
                try
                {
                    File Folder = new File(rutaFolder);
                    if (Folder.Mkdir())
                    {
                        // The placeholder file is only written when Mkdir has just created the
                        // folder.
                        PrintWriter writer = new PrintWriter(rutaArchivo, "UTF-8");
                        writer.Println("");
                        writer.Close();
                    }
                }
                catch (System.Exception ex)
                {
                    SaveLog(ex.ToString());
                }
                return Text;
            }

            try
            {
                BufferedReader archivo = null;
                StringBuffer buffer = new StringBuffer();
                try
                {
                    archivo = new BufferedReader(new FileReader(rutaArchivo));
                    while ((lectura = archivo.ReadLine()) != null)
                    {
                        buffer.Append(lectura);
                    }
                    archivo.Close();
                    Text = buffer.ToString();
                }
                catch (System.Exception ex)
                {
                    SaveLog(ex.ToString());
                    return Text;
                }

                return Text;
            }
            catch (IOException e)
            {
                SaveLog(e.ToString());
                return Text;
            }

        }

        /// <summary>
        /// Deletes the marcaciones file and recreates it holding one empty line. If the delete
        /// fails, for example because the file does not exist, nothing is created.
        /// </summary>
        public void DeleteMarcacionesAsync()
        {
            string rutaArchivo = pathMarc + "/IXRIVO/d2ConsumoServer/Marcaciones/MarcacionesComedor.txt";
            File existe = new File(rutaArchivo);
            try
            {
                if (existe.Delete())
                {
                    PrintWriter writer = new PrintWriter(rutaArchivo, "UTF-8");
                    writer.Println("");
                    writer.Close();
                }
            }
            catch (System.Exception ex)
            {
                SaveLog(ex.ToString());
            }
        }

        /// <summary>
        /// Same write path as SaveMarcacionesAsync, but for the pending file directly inside
        /// d2ConsumoServer. It also truncates, so only the last value passed is kept.
        /// </summary>
        public async void SaveMarcacionesNotAsync(string marcacion)
        {
            string rutaArchivo = pathMarc + "/IXRIVO/d2ConsumoServer/MarcacionesPendientes.txt";
            string rutaFolder = pathMarc + "/IXRIVO/d2ConsumoServer/";
            File existe = new File(rutaArchivo);
            if (!existe.Exists())
            {
                try
                {
                    File Folder = new File(rutaFolder);
                    // Mkdir usually returns false here because the folder is pathLog, which
                    // CreateLog already made; the else branch writes the same way in that case.
                    if (Folder.Mkdir())
                    {
                        PrintWriter writer = new PrintWriter(rutaArchivo, "UTF-8");
                        await writer.PrintlnAsync(marcacion);
                        writer.Close();
                    }
                    else
                    {
                        PrintWriter writer = new PrintWriter(rutaArchivo, "UTF-8");
                        await writer.PrintlnAsync(marcacion);
                        writer.Close();
                    }

                }
                catch (System.Exception ex)
                {
                    SaveLog(ex.ToString());
                }
            }
            else
            {
                try
                {
                    PrintWriter writer = new PrintWriter(rutaArchivo, "UTF-8");
                    await writer.PrintlnAsync(marcacion);
                    writer.Close();

                }
                catch (System.Exception ex)
                {
                    SaveLog(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Reads the pending file the same way ReadMarcacionesAsync reads its file: "" when the
        /// file is missing, otherwise all lines joined with no separator.
        /// </summary>
        public string ReadMarcacionesNotAsync()
        {
            string rutaArchivo = pathMarc + "/IXRIVO/d2ConsumoServer/MarcacionesPendientes.txt";
            string rutaFolder = pathMarc + "/IXRIVO/d2ConsumoServer/";
            string lectura = "";
            string Text = "";

            File existe = new File(rutaArchivo);

            if (!existe.Exists())
            {
                try
                {
                    File Folder = new File(rutaFolder);
                    if (Folder.Mkdir())
                    {
                        PrintWriter writer = new PrintWriter(rutaArchivo, "UTF-8");
                        writer.Println("");
                        writer.Close();
                    }
                }
                catch (System.Exception ex)
                {
                    SaveLog(ex.ToString());
                }
                return Text;
            }

            try
            {
                BufferedReader archivo = null;
                StringBuffer buffer = new StringBuffer();
                try
                {
                    archivo = new BufferedReader(new FileReader(rutaArchivo));
                    while ((lectura = archivo.ReadLine()) != null)
                    {
                        buffer.Append(lectura);
                    }
                    archivo.Close();
                    Text = buffer.ToString();
                }
                catch (System.Exception ex)
                {
                    SaveLog(ex.ToString());
                    return Text;
                }

                return Text;
            }
            catch (IOException e)
            {
                SaveLog(e.ToString());
                return Text;
            }
        }

        /// <summary>
        /// Replaces the whole printer file with the caller's text; SaveTypePrinter expects it in
        /// the form "type|value".
        /// </summary>
        public void SavePrinterConf(string data)
        {
            try
            {
                System.IO.File.WriteAllText(System.IO.Path.Combine(pathConfig, FilePrinterConf), data);
            }
            catch (System.Exception ex)
            {
                Android.Util.Log.Info("OpenAppService", ex.ToString());
            }

        }

        /// <summary>
        /// Replaces the first "|" field with type and keeps the second, so "bt|X" with "usb"
        /// becomes "usb|X". The file is emptied before the split, so text without a "|" leaves the
        /// file empty once the exception is caught.
        /// </summary>
        public void SaveTypePrinter(string type)
        {
            try
            {
                string configuracion = "";
                string newConfiguracion = "";
                // The second argument turns on byte-order-mark encoding detection. A missing file
                // throws here, before anything has been changed.
                using (var reader = new System.IO.StreamReader(System.IO.Path.Combine(pathConfig, FilePrinterConf), true))
                {
                    configuracion = reader.ReadToEnd();
                    reader.Close();
                }

                System.IO.File.WriteAllText(System.IO.Path.Combine(pathConfig, FilePrinterConf), "");

                //Separar los valores guardados
                string[] values = configuracion.Split('|');
                if (type == "usb")
                {
                    newConfiguracion = type + "|" + values[1];
                    System.IO.File.WriteAllText(System.IO.Path.Combine(pathConfig, FilePrinterConf), newConfiguracion);

                }
                else
                {
                    newConfiguracion = type + "|" + values[1];
                    System.IO.File.WriteAllText(System.IO.Path.Combine(pathConfig, FilePrinterConf), newConfiguracion);
                }
            }
            catch (System.Exception ex)
            {
                Android.Util.Log.Info("OpenAppService", ex.ToString());
            }
        }

        /// <summary>
        /// Returns the raw printer file text, or "" when the file is missing or cannot be read.
        /// </summary>
        public string GetConfigPrinter()
        {
            try
            {
                string configuracion = ""; using (var reader = new System.IO.StreamReader(System.IO.Path.Combine(pathConfig, FilePrinterConf), true))
                {
                    configuracion = reader.ReadToEnd();
                    reader.Close();
                }

                return configuracion;

            }
            catch (System.Exception ex)
            {
                Android.Util.Log.Info("OpenAppService", ex.ToString());
                return "";
            }
        }

        /// <summary>
        /// Reads the first line of /proc/stat twice, 360 ms apart, and returns busy time as a
        /// fraction between 0 and 1, not a percentage. Any exception is logged to both logcat and
        /// the log file, and 0 is returned.
        /// </summary>
        public float CpuStatus()
        {
            RandomAccessFile reader = null;
            string load = null;
            try
            {
                reader = new RandomAccessFile("/proc/stat", "r");
                string line = reader.ReadLine();
                // The fields are taken by position after splitting on single spaces: "cpu" is
                // followed by two spaces, so toks[1] is empty, user, nice and system are toks[2] to
                // toks[4], idle is toks[5] and iowait, irq and softirq are toks[6] to toks[8].
                string[] toks = line.Split(" ");

                long idle1 = Long.ParseLong(toks[5]);
                long cpu1 = Long.ParseLong(toks[2]) + Long.ParseLong(toks[3]) + Long.ParseLong(toks[4])
                    + Long.ParseLong(toks[6]) + Long.ParseLong(toks[7]) + Long.ParseLong(toks[8]);

                try
                {
                    // The pause lets the kernel counters move on between the two samples.
                    System.Threading.Thread.Sleep(360);
                }
                catch (System.Exception e)
                {

                }

                // Seeks the same handle back to the start so the aggregate "cpu" line can be read
                // again.
                reader.Seek(0);
                load = reader.ReadLine();
                reader.Close();

                toks = load.Split(" ");

                long idle2 = Long.ParseLong(toks[5]);
                long cpu2 = Long.ParseLong(toks[2]) + Long.ParseLong(toks[3]) + Long.ParseLong(toks[4])
                    + Long.ParseLong(toks[6]) + Long.ParseLong(toks[7]) + Long.ParseLong(toks[8]);

                // Busy delta over total delta. For example, busy 1000→1090 and idle 3000→3270
                // gives 90 / (4360 − 4000) = 0.25. The cast applies to the numerator, so this is
                // float division, and a zero total gives NaN instead of an exception.
                return (float)(cpu2 - cpu1) / ((cpu2 + idle2) - (cpu1 + idle1));

            }
            catch (System.Exception ex)
            {
                Android.Util.Log.Info("CpuStatus", ex.Message);
                SaveLog(ex.Message);
            }
            return 0;

        }

        /// <summary>
        /// Registering a null receiver returns the last sticky battery broadcast. The raw level
        /// extra is returned without scaling by ExtraScale; it is -1 if that extra is missing and 0
        /// if anything throws.
        /// </summary>
        public int BatteryStatus()
        {
            try
            {
                IntentFilter ifilter = new IntentFilter(Android.Content.Intent.ActionBatteryChanged);
                Intent batteryStatus = MainActivity.Instance.RegisterReceiver(null, ifilter);
                return batteryStatus.GetIntExtra(BatteryManager.ExtraLevel, -1);
            }
            catch (Exception e)
            {
                SaveLog("Error al obtener estado de la bateria: " + e.Message);
                return 0;
            }

        }

        /// <summary>
        /// Returns available RAM in whole megabytes. The long division truncates before the float
        /// conversion, so 1,610,612,736 bytes gives 1536.
        /// </summary>
        public float MemoryStatus()
        {

            try
            {
                MemoryInfo memInfo = new MemoryInfo();
                Android.App.ActivityManager activityManager = (Android.App.ActivityManager)MainActivity.Instance.GetSystemService(Android.Content.Context.ActivityService);
                activityManager.GetMemoryInfo(memInfo);
                return memInfo.AvailMem / 1048576L;
            }
            catch (Exception e)
            {
                SaveLog("Error al obtener estado de la memoria ram: " + e.Message);
                return 0;
            }
        }

        /// <summary>
        /// Free space on the root of public external storage, passed through formatSize, so the
        /// result may be in MB, KB or bytes depending on its size, and no unit is returned with it.
        /// </summary>
        public float DiscStatus()
        {
            try
            {
                File path = Environment.GetExternalStoragePublicDirectory("/");
                StatFs stat = new StatFs(path.Path);
                long blockSize = stat.BlockSizeLong;
                long availableBlocks = stat.AvailableBlocksLong;

                return formatSize(availableBlocks * blockSize);
            }
            catch (System.Exception e)
            {
                SaveLog("Error al obtener estado de la disco: " + e.Message);
                return 0;
            }
        }

        /// <summary>
        /// This divides by 1024 at most twice. For example, 5,368,709,120 bytes gives 5120 (MB) and
        /// 500 bytes gives 500 (bytes).
        /// </summary>
        public float formatSize(long size)
        {
            // Every step is integer division and truncates. For example, 1,600,000 bytes gives
            // 1562 and then 1, so the result is 1 MB.
            try
            {
                if (size >= 1024)
                {
                    size /= 1024;
                    if (size >= 1024)
                    {
                        size /= 1024;
                    }
                }

                return size;
            }
            catch (System.Exception e)
            {
                SaveLog("Error formatSize: " + e.Message);
                return 0;
            }

        }

        /// <summary>
        /// The retry count is stored as a string under "reintentos".
        /// </summary>
        public void SaveReintentos(int num)
        {
            string numero = num.ToString();
            var preferences = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance);
            var editor = preferences.Edit();
            editor.PutString("reintentos", numero);
            editor.Apply();
        }

        /// <summary>
        /// Writes and returns 0 when no count has been stored. A stored value that is not a number
        /// makes Convert.ToInt32 throw to the caller, since nothing here catches it.
        /// </summary>
        public int GetReintentos()
        {
            var preferences = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance);
            if (preferences.GetString("reintentos", "").Equals(""))
            {
                var editor = preferences.Edit();
                editor.PutString("reintentos", "0");
                editor.Apply();
                return 0;
            }
            else
            {
                return System.Convert.ToInt32(preferences.GetString("reintentos", "0"));
            }
        }

        /// <summary>
        /// Deletes only the top-level entries of the cache folder and stops at the first one that
        /// fails, leaving the rest. Java's File.Delete does not remove a non-empty folder, so any
        /// subfolder holding files makes this return false.
        /// </summary>
        public bool clearCache()
        {
            try
            {
                File[] files = MainActivity.Instance.CacheDir.ListFiles();
                for (int i = 0; i < files.Length; i++)
                {
                    if (!files[i].Delete())
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// Returns Settings.Secure.ANDROID_ID for this device and app signing context.
        /// </summary>
        public string GetAndroidId()
        {
            return Android.Provider.Settings.Secure.GetString(MainActivity.Instance.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
        }

        /// <summary>
        /// Sends one ping packet (-c 1) with a 3-second deadline (-w 3); an exit code of 0 means a
        /// reply came back. The host goes in as its own argument, not through a shell. Errors from
        /// Exec are not caught and reach the awaiting caller.
        /// </summary>
        public async Task<bool> makePing(string url)
        {
            Java.Lang.Process mIpAddrProcess = Java.Lang.Runtime.GetRuntime().Exec(new string[] { "ping", "-w", "3", "-c", "1", url });
            int mExitValue = await mIpAddrProcess.WaitForAsync();
            mIpAddrProcess.Destroy();
            if (mExitValue == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Toast.MakeText needs a thread with a Looper, such as the UI thread.
        /// </summary>
        public void ToastMessage(string msg)
        {
            Toast.MakeText(MainActivity.Instance, msg, ToastLength.Short).Show();
        }

        /// <summary>
        /// Reads ModoPruebaC.txt from the external files root with all lines joined and no
        /// separator; returns "" when the file does not exist or reading fails.
        /// </summary>
        public string GetStringSql()
        {
            string rutaArchivo = pathMarc + "/ModoPruebaC.txt";
            string lectura = "";
            string Text = "";

            File existe = new File(rutaArchivo);

            if (existe.Exists())
            {

                try
                {
                    BufferedReader archivo = null;
                    StringBuffer buffer = new StringBuffer();
                    try
                    {
                        archivo = new BufferedReader(new FileReader(rutaArchivo));
                        while ((lectura = archivo.ReadLine()) != null)
                        {
                            buffer.Append(lectura);
                        }
                        archivo.Close();
                        Text = buffer.ToString();
                    }
                    catch (System.Exception ex)
                    {
                        SaveLog(ex.ToString());
                        return Text;
                    }

                    return Text;
                }
                catch (IOException e)
                {
                    SaveLog(e.ToString());
                    return Text;
                }
            }
            else
            {
                return "";
            }

        }

        /// <summary>
        /// Test mode is on exactly when ModoPruebaC.txt exists, which is the same file GetStringSql
        /// reads.
        /// </summary>
        public bool ModoPrueba()
        {
            string rutaArchivo = pathMarc + "/ModoPruebaC.txt";
            try
            {
                File existe = new File(rutaArchivo);
                if (existe.Exists())
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Lollipop is API level 21.
        /// </summary>
        public bool AndroidVersionNewest()
        {
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public void Savetoday()
        {
            var preferences = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance);
            var editor = preferences.Edit();
            // DateTime.ToString() uses the current culture's default format, so reading the value
            // back as a date has to use that same culture.
            editor.PutString("today", DateTime.Now.ToString());
            editor.Apply();
        }

        public string Gettoday()
        {
            var preferences = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance);
            return preferences.GetString("today", "");
        }

        public void SaveConnection(string data)
        {
            var preferences = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance);
            var editor = preferences.Edit();
            // The connection string is stored as a plain preference value.
            editor.PutString("sqlconnection", data);
            editor.Apply();
        }

        public string GetConnection()
        {
            var preferences = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance);
            return preferences.GetString("sqlconnection", "");
        }

        /// <summary>
        /// True only when the active network is Wi-Fi or mobile; other types, or no active network,
        /// give false. It does not check that a host can be reached; makePing does that.
        /// </summary>
        public bool IsNetworkActive()
        {
            try
            {
                var connectivityManager = (ConnectivityManager)MainActivity.Instance.GetSystemService(Android.Content.Context.ConnectivityService);
                if (connectivityManager != null)
                {
                    NetworkInfo activeNetworkInfo = connectivityManager.ActiveNetworkInfo;
                    if (activeNetworkInfo != null)
                    {
                        if (activeNetworkInfo.Type == ConnectivityType.Wifi)
                        {
                            return true;
                        }
                        return activeNetworkInfo.Type == ConnectivityType.Mobile;
                    }
                }

                return false;
            }
            catch (System.Exception e)
            {
                Android.Util.Log.Info("IsNetworkActive", e.ToString());
                return false;
            }

        }

        /// <summary>
        /// Decodes base64 image data and saves it as Pictures/&lt;id&gt;.jpg at 140×170. It does
        /// nothing when that file already exists, so an id's picture is never replaced. Every
        /// exception is swallowed.
        /// </summary>
        public void SaveImage(string id, string data)
        {
            FileOutputStream writer = null;
            try
            {
                File Pictures = new File(this.pathLog + "/Pictures");
                if (!Pictures.Exists())
                {
                    bool created = Pictures.Mkdirs();
                    Android.Util.Log.Info("Algo", " " + created.ToString());
                }

                File Picture = new File(this.pathLog + "/Pictures" + File.Separator + id + ".jpg");
                if (!Picture.Exists())
                {

                    // Base64Flags.Default expects standard base64; line breaks in the input are
                    // accepted.
                    byte[] pictureBytes = Android.Util.Base64.Decode(data, Android.Util.Base64Flags.Default);

                    var picturesFolder = new File(this.pathLog + "/Pictures");
                    if (!picturesFolder.Exists())
                    {
                        picturesFolder.Mkdirs();
                    }


                    // DecodeByteArray returns null for bytes that are not an image, so the Width
                    // check then throws, the exception is caught, and no file is written.
                    Bitmap pictureBitmap = BitmapFactory.DecodeByteArray(pictureBytes, 0, pictureBytes.Length);
                    if (pictureBitmap.Width > 300)
                    {
                        // Both branches scale to exactly 140×170 without keeping the aspect ratio
                        // (filter false means no bilinear filtering); only the JPEG quality
                        // differs, 30 for sources wider than 300 px and 40 otherwise.
                        Bitmap bitmapSd = Bitmap.CreateScaledBitmap(pictureBitmap, 140, 170, false);

                        FileStream photoStream = new FileStream(this.pathLog + "/Pictures" + File.Separator + id + ".jpg", FileMode.Create);
                        bitmapSd.Compress(Bitmap.CompressFormat.Jpeg, 30, photoStream);
                        photoStream.Close();
                        bitmapSd.Dispose();
                    }
                    else
                    {
                        Bitmap bitmapSd = Bitmap.CreateScaledBitmap(pictureBitmap, 140, 170, false);

                        FileStream photoStream = new FileStream(this.pathLog + "/Pictures" + File.Separator + id + ".jpg", FileMode.Create);
                        bitmapSd.Compress(Bitmap.CompressFormat.Jpeg, 40, photoStream);
                        photoStream.Close();
                    }

                    pictureBitmap.Dispose();
                    picturesFolder.Dispose();
                    writer?.Dispose();

                }
                Picture.Dispose();
                Pictures.Dispose();
                return;
            }
            catch (Exception e)
            {
                return;
            }
            finally
            {
                if (writer != null)
                {
                    writer = null;
                }
            }
        }

        /// <summary>
        /// Explicit interface implementation, so it can only be called through an IOpenAppService
        /// reference. It also creates the Pictures folder if it is missing.
        /// </summary>
        bool IOpenAppService.ExistImage(string id)
        {
            try
            {
                var Pictures = new File(this.pathLog + "/Pictures");
                if (!Pictures.Exists())
                {
                    Pictures.Mkdirs();
                }

                var Picture = new File(this.pathLog + "/Pictures" + Java.IO.File.Separator + id + ".jpg");
                if (Picture.Exists())
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception e)
            {
                Android.Util.Log.Info("Open App Service", e.Message);
                return false;
            }
        }

        /// <summary>
        /// Stores data as Dishes/&lt;id&gt;/&lt;concepto&gt;_&lt;id&gt;_dish.txt, first deleting
        /// any earlier file so the append-mode writer starts from empty. ExistDish relies on the
        /// file's modified time to expire the content when the day changes.
        /// </summary>
        public void SaveDish(string id, string data, string concepto)
        {

            try
            {

                var Dish = pathLog + "/Dishes" + File.Separator + id;
                string fileName = concepto + "_" + id + "_dish.txt";
                var dishFolder = new File(Dish);
                if (!dishFolder.Exists())
                {
                    dishFolder.Mkdirs();
                }

                var oldFile = new File(Dish + File.Separator + fileName);
                if (oldFile.Exists())
                {
                    oldFile.Delete();
                }

                try
                {
                    var writer = new Java.IO.PrintWriter(new BufferedWriter(new FileWriter(System.IO.Path.Combine(Dish, fileName), true)));
                    writer.Println(data);
                    writer.Close();
                    writer.Flush();
                    // oldFile points to the path just written, so this stamps the new file with
                    // the current time in epoch milliseconds.
                    oldFile.SetLastModified(DateTimeOffset.Now.ToUnixTimeMilliseconds());
                }
                catch (System.Exception ex)
                {
                    Android.Util.Log.Info("OpenAppService", ex.ToString());
                }
            }
            catch (Exception e)
            {

            }

        }

        /// <summary>
        /// Returns the stored text only if the file was last modified on today's local calendar
        /// day. A file from an earlier day is deleted and "" is returned, so a file written at
        /// 23:50 and read at 00:10 is dropped.
        /// </summary>
        public string ExistDish(string id, string concepto)
        {
            string mensaje = "";
            string fileName = concepto + "_" + id + "_dish.txt";
            string Dish = pathLog + "/Dishes" + File.Separator + id;

            try
            {
                var file = new File(System.IO.Path.Combine(Dish, fileName));
                if (file.Exists())
                {
                    //Fecha archivo
                    DateTime dateTimeOld = DateTimeOffset.FromUnixTimeMilliseconds(file.LastModified()).LocalDateTime;
                    // Formatting to yyyy-MM-dd and parsing back strips the time of day, so the
                    // comparison below is by calendar day only. A file dated later than today, for
                    // example after the clock was moved back, is still returned.
                    string fArchivo = dateTimeOld.ToString("yyyy-MM-dd");

                    //Fecha Actual
                    dateTimeOld = DateTime.Now;
                    string fActual = dateTimeOld.ToString("yyyy-MM-dd");

                    //Comparar Fecha
                    if (DateTime.Compare(DateTime.ParseExact(fActual, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture),
                                DateTime.ParseExact(fArchivo, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)) > 0)
                    {
                        file.Delete();
                        mensaje = "";

                    }
                    else
                    {
                        string valor = "";
                        // The text comes back with the line break Println added after the data.
                        using (var reader = new System.IO.StreamReader(System.IO.Path.Combine(Dish, fileName), true))
                        {
                            valor = reader.ReadToEnd();
                            reader.Close();
                        }
                        mensaje = valor;
                    }

                }
                else
                {
                    Android.Util.Log.Info("OpenAppService", "No existe Archivo");
                    mensaje = "";
                }


                return mensaje;
            }
            catch (Exception e)
            {
                Android.Util.Log.Info("OpenAppService", e.ToString());
                mensaje = "";
                return mensaje;
            }
        }

        /// <summary>
        /// The device mode is saved under "modeDevice"; GetConfigDevice returns "" until this has
        /// been called.
        /// </summary>
        public void SaveConfigDevice(string opcion)
        {
            var preferences = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance);
            var editor = preferences.Edit();
            editor.PutString("modeDevice", opcion);
            editor.Apply();
        }

        string IOpenAppService.GetConfigDevice()
        {
            var preferences = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance);
            return preferences.GetString("modeDevice", "");
        }

        public void SaveTimeoutOptions(string tiempo)
        {
            var preferences = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance);
            var editor = preferences.Edit();
            editor.PutString("tiempoOption", tiempo);
            editor.Apply();
        }

        public string GetTimeoutOptions()
        {
            var preferences = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance);
            // Defaults to the string "5" when nothing has been saved.
            return preferences.GetString("tiempoOption", "5");
        }

        public void SaveTimeRequest(string tiempo)
        {
            var preferences = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance);
            var editor = preferences.Edit();
            editor.PutString("tiempoRequest", tiempo);
            editor.Apply();
        }

        public string GetTimeRequest()
        {
            var preferences = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance);
            // Defaults to the string "1" when nothing has been saved.
            return preferences.GetString("tiempoRequest", "1");
        }

        public string GetFirstConfig()
        {
            var preferences = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance);
            return preferences.GetString("firstConfig", "");
        }

        public void SaveFirstConfig(string data)
        {
            var preferences = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance);
            var editor = preferences.Edit();
            editor.PutString("firstConfig", data);
            editor.Apply();
        }

        /// <summary>
        /// Returns cached data for "menus", "calificacion" or "motivo", and "" for any other name.
        /// The data expires 23 hours after its "timetoliveRsc" stamp. When no stamp exists, one is
        /// written with the current time and the data is returned as is.
        /// </summary>
        public string GetLocalResources(string rsc)
        {
            var preferences = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance);
            string Datos = "";
            switch (rsc)
            {
                case "menus":
                    Datos = preferences.GetString("menusData", "");
                    break;
                case "calificacion":
                    Datos = preferences.GetString("calificData", "");
                    break;
                case "motivo":
                    Datos = preferences.GetString("motivoData", "");
                    break;
            }

            if (!preferences.GetString("timetoliveRsc" + rsc, "").Equals(""))
            {
                DateTime fechaInicial = System.DateTime.Parse(preferences.GetString("timetoliveRsc" + rsc, ""));
                DateTime fechaFinal = System.DateTime.Now;
                // The difference is measured in hours. A stamp at 08:00 yesterday read at 07:30
                // today gives 23.5, which clears the cache.
                double diferenciaEnHoras = (fechaFinal - fechaInicial).TotalHours;

                // On expiry the data is cleared but the old stamp stays. Every later call keeps
                // returning "" until SaveLocalResources finds the data empty and writes a new
                // stamp.
                if (diferenciaEnHoras >= 23)
                {
                    var editor = preferences.Edit();
                    switch (rsc)
                    {
                        case "menus":
                            editor.PutString("menusData", "");
                            break;
                        case "calificacion":
                            editor.PutString("calificData", "");
                            break;
                        case "motivo":
                            editor.PutString("motivoData", "");
                            break;
                    }
                    editor.Apply();
                    return "";
                }
                else
                {
                    return Datos;
                }

            }
            else
            {
                DateTime date = DateTime.Now;
                var editor = preferences.Edit();
                // The escaped colons and dot are literal characters, so the stamp reads
                // "yyyy-MM-dd HH:mm:ss.fff" whatever the culture's time separators are.
                editor.PutString("timetoliveRsc" + rsc, date.ToString(@"yyyy-MM-dd HH\:mm\:ss\.fff"));
                editor.Apply();

                return Datos;
            }
        }

        /// <summary>
        /// The stamp is only renewed when the cached value for that resource is empty. Replacing
        /// data that is still cached keeps the old stamp, so the 23-hour window runs from the first
        /// fill after a clear.
        /// </summary>
        public void SaveLocalResources(string rsc, string data)
        {
            var preferences = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance);
            string Datos = "";
            switch (rsc)
            {
                case "menus":
                    Datos = preferences.GetString("menusData", "");
                    break;
                case "calificacion":
                    Datos = preferences.GetString("calificData", "");
                    break;
                case "motivo":
                    Datos = preferences.GetString("motivoData", "");
                    break;
            }

            if (Datos.Equals(""))
            {
                DateTime date = DateTime.Now;
                var stampEditor = preferences.Edit();
                stampEditor.PutString("timetoliveRsc" + rsc, date.ToString(@"yyyy-MM-dd HH\:mm\:ss\.fff"));
                stampEditor.Apply();
            }

            // A second editor is used for the data itself; for an unknown resource name it applies
            // no change.
            var editor = preferences.Edit();
            switch (rsc)
            {
                case "menus":
                    editor.PutString("menusData", data);
                    break;
                case "calificacion":
                    editor.PutString("calificData", data);
                    break;
                case "motivo":
                    editor.PutString("motivoData", data);
                    break;
            }
            editor.Apply();
        }

        public string getUseLocalResources()
        {
            var preferences = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance);
            // The flag is kept as a string and defaults to "false", so callers have to compare
            // text, not a bool.
            return preferences.GetString("useLocalResources", "false");
        }

        public void setUseLocalResources(string useRsc)
        {
            var preferences = PreferenceManager.GetDefaultSharedPreferences(MainActivity.Instance);
            var editor = preferences.Edit();
            editor.PutString("useLocalResources", useRsc);
            editor.Apply();
        }

    }
}
