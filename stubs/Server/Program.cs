// Small working stand-in for the canteen web service (ServicioComedor.asmx), for running the app
// without the real service.
//
// Usage:  cd stubs/Server && dotnet run -- [--port 5080]
//   Listens on http://127.0.0.1:<port>/ServicioComedor.asmx/<Method> (configure the app with
//   server URL http://127.0.0.1:<port>), answering from data.json beside the program.
// A check-in, as a biometric reader would send it:
//   curl -d "lector=1&identificacion=0102030405" http://127.0.0.1:5080/ServicioComedor.asmx/Marcar
// Stop with Ctrl+C or SIGTERM.
using System.Runtime.InteropServices;

namespace SistemaComedor.Server;

public static class Program
{
    public static int Main(string[] args)
    {
        int port = 5080;
        string data = Path.Combine(AppContext.BaseDirectory, "data.json");
        for (int i = 0; i < args.Length; i++)
        {
            string next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException($"{args[i]} needs a value");
            try
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(next()); break;
                    default: throw new ArgumentException($"unknown argument {args[i]}");
                }
            }
            catch (Exception e) when (e is ArgumentException or FormatException or OverflowException)
            {
                Console.Error.WriteLine($"SistemaComedor.Server: {e.Message}");
                return 2;
            }
        }

        CanteenServer server;
        try { server = CanteenServer.Start(port, data); }
        catch (Exception e)
        {
            Console.Error.WriteLine($"SistemaComedor.Server: cannot start: {e.Message}");
            return 1;
        }

        using var done = new ManualResetEventSlim();
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; done.Set(); };
        using var term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; done.Set(); });
        Console.WriteLine($"Canteen service stand-in listening on {server.ApiUrl} (data: {data}; companies: "
            + string.Join(", ", server.Data.Companies.Select(c => $"{c.Name} readers {string.Join(",", c.Readers)}")) + ")");
        done.Wait();
        server.Stop();
        Console.WriteLine("Canteen service stand-in stopped.");
        return 0;
    }
}
