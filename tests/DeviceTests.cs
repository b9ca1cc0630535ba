using System.Collections;
using Android.Runtime;
using SistemaComedor.Class;
using SistemaComedor.Class.Interfaces;
using Xamarin.Forms;
using Xunit;

namespace SistemaComedor.Tests
{
    public class DeviceTests
    {
        const string Header = "--------------- Biométrika Archivo de Log ---------------";

        /// <summary>
        /// The list poll counts its runs: at the 995th the device's health goes out, at the 1000th
        /// the app saves one more restart and starts itself again.
        /// </summary>
        [Fact]
        public void AtThe995thPollTheHealthReportGoesOutAndAtThe1000thTheAppSavesOneMoreRestartAndRestarts()
        {
            using var kiosk = Kiosk.Start(prefs: ("reintentos", "3"));
            var panel = kiosk.Panel;
            Initialized(kiosk);
            Kiosk.SetField(panel, "repeticion", 994);
            try
            {
                Assert.True(kiosk.WaitFor(() => kiosk.KilledWithRestart != null, 10), "the app did not restart");
            }
            finally
            {
                // The polls outlive the "killed" process here: keep them from restarting the next kiosk.
                Kiosk.SetField(panel, "repeticion", 0);
            }
            Assert.True(kiosk.KilledWithRestart);
            Assert.Equal("4", kiosk.Pref("reintentos"));
            Assert.True(kiosk.Server.HealthReports.Count == 1, "no single health report (EnviaRecursos) before the restart: " + kiosk.Server.HealthReports.Count);
            var report = kiosk.Server.HealthReports[0];
            Assert.InRange(float.Parse(report.Cpu), 0f, 1f);
            Assert.True(float.Parse(report.Memoria) > 0, "memoria " + report.Memoria);
            Assert.True(float.Parse(report.Disco) > 0, "disco " + report.Disco);
            Assert.True(report.Bateria == "-1" || int.Parse(report.Bateria) is >= 0 and <= 100, "bateria " + report.Bateria);
            Assert.Equal("3", report.Reintentos);
            Assert.Equal("EMPRESA1", report.Empresa);
        }

        /// <summary>
        /// The share is measured over the call's own window from /proc/stat; the old fault took
        /// the system field as idle and reported about 1 on an idle machine.
        /// </summary>
        [Fact]
        public void CpuStatusReportsTheBusyShareNotTheIdleShare()
        {
            using var kiosk = Kiosk.Start();
            var before = ProcStat();
            var cpu = DependencyService.Get<IOpenAppService>().CpuStatus();
            var after = ProcStat();
            double busy = (double)(after.Busy - before.Busy) / (after.Busy + after.Idle - before.Busy - before.Idle);

            Assert.InRange(cpu, 0f, 1f);
            Assert.True(Math.Abs(cpu - busy) < 0.3, $"CpuStatus {cpu}, busy share {busy:0.00}");
        }

        /// <summary>
        /// A dish is kept with today's time and given back the same day; one from an earlier day
        /// is deleted and gives "".
        /// </summary>
        [Fact]
        public void ASavedDishIsReadBackOnItsDayAndDroppedOnALaterOne()
        {
            using var kiosk = Kiosk.Start();
            var service = DependencyService.Get<IOpenAppService>();
            var file = kiosk.DeviceFiles + "/Dishes/0102030405/Almuerzo_0102030405_dish.txt";

            service.SaveDish("0102030405", "Seco de pollo", "Almuerzo");
            Assert.InRange(File.GetLastWriteTime(file), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            Assert.Equal("Seco de pollo", service.ExistDish("0102030405", "Almuerzo").Trim());

            File.SetLastWriteTime(file, DateTime.Now.AddDays(-1));
            Assert.Equal("", service.ExistDish("0102030405", "Almuerzo"));
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void WithLoggingOnTheAppsLogLinesGoToTheLogFileUnderItsHeaderNotToTheConsole()
        {
            using var kiosk = Kiosk.Start(launch: false);
            var config = "1,2|True|" + kiosk.Server.Url + "|EMPRESA1";
            kiosk.Pref("configApp", config);
            Launch(kiosk);
            try
            {
                var log = ReadLog(kiosk, "ListadoMarcacion Response");
                Assert.StartsWith(Header, log);
                Assert.Contains("Mensaje: Configuración de Modo: 0", log);
                Assert.DoesNotContain("SistemaComedor Configuración de Modo", kiosk.Output);
                Assert.DoesNotContain("SistemaComedor ListadoMarcacion Response", kiosk.Output);
            }
            finally
            {
                // Polls still in flight when the next kiosk empties the device folder must not write here.
                kiosk.Pref("configApp", config.Replace("|True|", "|False|"));
            }
        }

        /// <summary>
        /// CreateLog starts the log again when it is past 2 MB at start, and keeps it otherwise.
        /// </summary>
        [Theory]
        [InlineData(2048, false)]
        [InlineData(2049, true)]
        public void ALogPastTwoMegabytesIsStartedAgainAtStart(int kilobytes, bool startedAgain)
        {
            using var kiosk = Kiosk.Start(launch: false);
            Directory.CreateDirectory(kiosk.DeviceFiles);
            const string old = "OLD ENTRY\r\n";
            File.WriteAllText(kiosk.DeviceFiles + "/d2ComedorLog.txt", old + new string('x', kilobytes * 1024 - old.Length));
            Launch(kiosk);

            Initialized(kiosk);
            var log = ReadLog(kiosk, startedAgain ? Header : old);
            Assert.Equal(startedAgain, log.StartsWith(Header));
            Assert.Equal(!startedAgain, log.StartsWith(old));
        }

        [Theory]
        [InlineData("40", 40)]
        [InlineData("abc", 30)]
        [InlineData(null, 30)]
        public void TheNumberInFontTxtIsTheFontSizeEveryRecordCarries(string font, int size)
        {
            using var kiosk = Kiosk.Start(launch: false);
            if (font != null)
            {
                Directory.CreateDirectory(kiosk.DeviceFiles);
                File.WriteAllText(kiosk.DeviceFiles + "/Font.txt", font);
            }
            Launch(kiosk);
            kiosk.Marcar("0102030405");

            var list = kiosk.El<ListView>(kiosk.Panel, "listAsistenciaEmpl");
            Assert.True(kiosk.WaitFor(() => (list.ItemsSource as IList)?.Count == 1, 3), "the check-in did not reach the list");
            Assert.Equal(size, kiosk.Ui(() => ((ConsumoObjectClass)((IList)list.ItemsSource)[0]).FontsizeP));
        }

        static void Launch(Kiosk kiosk)
        {
            DeviceHost.StartLauncher();
            Assert.True(kiosk.WaitFor(() => kiosk.Panel != null, 15), "the kiosk page did not show");
        }

        /// <summary>
        /// Waits until InitializeApp has run (it names the mode once the log, config and retries
        /// are read).
        /// </summary>
        static void Initialized(Kiosk kiosk) =>
            Assert.True(kiosk.WaitFor(() => Kiosk.Field<Label>(kiosk.Panel, "mododispositivoTextImg").Text == "Selección de menú"), "the app did not initialize");

        /// <summary>
        /// The log once it holds the text (the app may hold it open for writing meanwhile).
        /// </summary>
        static string ReadLog(Kiosk kiosk, string text)
        {
            var path = kiosk.DeviceFiles + "/d2ComedorLog.txt";
            string log = "";
            bool found = kiosk.WaitFor(() =>
            {
                try { log = File.ReadAllText(path); } catch (IOException) { }
                return log.Contains(text);
            }, 5);
            Assert.True(found, "the log does not hold \"" + text + "\": " + log[..Math.Min(log.Length, 600)]);
            return log;
        }

        static (long Busy, long Idle) ProcStat()
        {
            var f = File.ReadLines("/proc/stat").First().Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(1).Select(long.Parse).ToArray();
            return (f[0] + f[1] + f[2] + f[4] + f[5] + f[6], f[3]);
        }
    }
}
