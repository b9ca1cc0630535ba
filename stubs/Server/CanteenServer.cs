// Small working stand-in for the canteen web service (ServicioComedor.asmx): an HttpListener on
// 127.0.0.1 that takes the app's url-encoded form POSTs at "/ServicioComedor.asmx/<Method>" and
// answers from the data file and from the calls it has received (all state is kept in memory).
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Web;

namespace SistemaComedor.Server;

/// <summary>One answer: HTTP status, content type and body.</summary>
public sealed record Reply(int Status, string ContentType, string Body)
{
    public static Reply Text(string body) => new(200, "text/plain; charset=utf-8", body);
    public static Reply Json(object value) => new(200, "application/json; charset=utf-8",
        JsonSerializer.Serialize(value, JsonOut));
    public static readonly Reply Refused = Text("-1");
    public static Reply NotFound(string message) => new(404, "text/plain; charset=utf-8", message);
    static readonly JsonSerializerOptions JsonOut = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
}

/// <summary>A device health report received through EnviaRecursos.</summary>
public sealed record HealthReport(DateTime Received, string Empresa, string FechaHora, string IdMovil,
    string Descripcion, string Cpu, string Memoria, string Disco, string Bateria, string Reintentos);

/// <summary>A check-in taken by a biometric reader (Marcar) and what happened to it since.</summary>
public sealed class CheckIn
{
    public int Secuencial { get; init; }
    public int Ticket { get; init; }
    public required Company Company { get; init; }
    public required string Reader { get; init; }
    public required Employee Employee { get; init; }
    public required Period Period { get; init; }
    /// <summary>Local time of the check-in.</summary>
    public DateTime Time { get; init; }
    public MenuOption? Option { get; internal set; }
    public bool Delivered { get; internal set; }
    public Choice? Rating { get; internal set; }
    public Choice? Reason { get; internal set; }
}

public sealed class CanteenServer : IDisposable
{
    /// <summary>The path the app appends to its server URL before the method name.</summary>
    public const string UrlApi = "/ServicioComedor.asmx/";

    readonly HttpListener listener;
    readonly object gate = new();
    readonly List<CheckIn> checkIns = new();
    readonly List<HealthReport> reports = new();
    readonly Dictionary<string, Func<Func<string, string>, Reply>> methods;
    int lastSecuencial;
    bool stopped;

    public CanteenData Data { get; }
    public int Port { get; }
    /// <summary>Server URL as the app's configuration holds it, e.g. "http://127.0.0.1:5080".</summary>
    public string Url => $"http://127.0.0.1:{Port}";
    /// <summary>Url + UrlApi: append a method name to get its endpoint.</summary>
    public string ApiUrl => Url + UrlApi;
    /// <summary>Local "now" used for meal periods and check-in times (tests may replace it).</summary>
    public Func<DateTime> Clock { get; set; } = () => DateTime.Now;
    /// <summary>Where each call is logged as one line; null = silent.</summary>
    public TextWriter? Log { get; set; } = Console.Out;

    public IReadOnlyList<CheckIn> CheckIns { get { lock (gate) return checkIns.ToArray(); } }
    public IReadOnlyList<HealthReport> HealthReports { get { lock (gate) return reports.ToArray(); } }

    CanteenServer(CanteenData data, HttpListener listener, int port)
    {
        Data = data; this.listener = listener; Port = port;
        methods = new(StringComparer.OrdinalIgnoreCase)
        {
            ["VerificarMarcacionConsumo"] = f => Json(ListRows(f, null)),
            ["ListadoMarcacionMenu"] = f => Json(ListRows(f, Mode.Menu)),
            ["ListadoMarcacionConsumo"] = f => Json(ListRows(f, Mode.Consumo)),
            ["ListadoMarcacionCalificacion"] = f => Json(ListRows(f, Mode.Calificacion)),
            ["OpcionMenuConsumo"] = MenuOptions,
            ["OpcionCalificacionConsumo"] = f => Json(FindCompany(f("empresa")) == null ? new List<object>() : Choices(Data.Ratings)),
            ["MotivoCalificacionConsumo"] = f => Json(FindCompany(f("empresa")) == null ? new List<object>() : Choices(Data.Reasons)),
            ["ObtieneImagenPersonalConsumo"] = Photo,
            ["RegistroOpcionMenu"] = RegistroOpcionMenu,
            ["RegistroOpcionCalificacion"] = RegistroOpcionCalificacion,
            ["ActualizaEstadoConsumo"] = ActualizaEstadoConsumo,
            ["EnviaRecursos"] = EnviaRecursos,
            ["Marcar"] = Marcar,
        };
    }

    /// <summary>Loads the data file and listens on 127.0.0.1:port (0 = a free port).</summary>
    public static CanteenServer Start(int port, string dataPath)
    {
        var data = CanteenData.Load(dataPath);
        for (int attempt = 0; ; attempt++)
        {
            int p = port != 0 ? port : FreePort();
            var l = new HttpListener();
            l.Prefixes.Add($"http://127.0.0.1:{p}/");
            try { l.Start(); }
            catch (HttpListenerException) when (port == 0 && attempt < 10) { l.Close(); continue; }
            var server = new CanteenServer(data, l, p);
            _ = Task.Run(server.AcceptLoop);
            return server;
        }
    }

    static int FreePort()
    {
        var t = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        t.Start();
        try { return ((IPEndPoint)t.LocalEndpoint).Port; } finally { t.Stop(); }
    }

    public void Stop()
    {
        lock (gate) { if (stopped) return; stopped = true; }
        try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
    }

    public void Dispose() => Stop();

    async Task AcceptLoop()
    {
        while (true)
        {
            HttpListenerContext ctx;
            try { ctx = await listener.GetContextAsync(); }
            catch (HttpListenerException) when (!stopped) { continue; }
            catch (Exception) { return; }
            _ = Task.Run(() => Serve(ctx));
        }
    }

    void Serve(HttpListenerContext ctx)
    {
        try
        {
            var req = ctx.Request;
            var fields = HttpUtility.ParseQueryString(req.Url?.Query ?? "");
            if (req.HasEntityBody)
            {
                using var reader = new StreamReader(req.InputStream, req.ContentEncoding ?? Encoding.UTF8);
                fields.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));
            }
            string path = req.Url?.AbsolutePath ?? "";
            int at = path.IndexOf(UrlApi, StringComparison.OrdinalIgnoreCase);
            string method = at < 0 ? path : path[(at + UrlApi.Length)..].TrimEnd('/');
            var dict = fields.AllKeys.Where(k => k != null).ToDictionary(k => k!, k => fields[k] ?? "");
            var reply = at >= 0 ? Invoke(method, dict) : Reply.NotFound($"Not found: {path}");
            if (at < 0) Log?.WriteLine($"{DateTime.Now:HH:mm:ss} {req.HttpMethod} {path} -> 404");
            var bytes = Encoding.UTF8.GetBytes(reply.Body);
            ctx.Response.StatusCode = reply.Status;
            ctx.Response.ContentType = reply.ContentType;
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes);
            ctx.Response.Close();
        }
        catch (Exception e)
        {
            Log?.WriteLine($"{DateTime.Now:HH:mm:ss} error: {e.Message}");
            try { ctx.Response.StatusCode = 500; ctx.Response.Close(); } catch { }
        }
    }

    /// <summary>Runs one method on the given form fields, as an HTTP call would (and logs it).</summary>
    public Reply Invoke(string method, IReadOnlyDictionary<string, string> fields)
    {
        string F(string key) => fields.TryGetValue(key, out var v) ? v.Trim() : "";
        Reply reply;
        if (!methods.TryGetValue(method, out var handler)) reply = Reply.NotFound($"Unknown method: {method}");
        else lock (gate) reply = handler(F);
        string shown = reply.Body.Length <= 60 && !reply.Body.Contains('\n') ? $"\"{reply.Body}\"" : $"({reply.Body.Length} chars)";
        Log?.WriteLine($"{DateTime.Now:HH:mm:ss} {method} {string.Join("&", fields.Select(kv => kv.Key + "=" + kv.Value))} -> {reply.Status} {shown}");
        return reply;
    }

    // ---- lookups ----

    static Reply Json(object value) => Reply.Json(value);

    Company? FindCompany(string name) =>
        Data.Companies.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));

    Period? CurrentPeriod(Company c) => c.Periods.FirstOrDefault(p => p.Covers(Clock().TimeOfDay));

    static bool TryDate(string s, out DateTime date) =>
        DateTime.TryParseExact(s.Length > 10 ? s[..10] : s, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date);

    /// <summary>The check-in <paramref name="secuencial"/> of employee id_emp in that company, or null.</summary>
    CheckIn? FindCheckIn(string empresa, string idEmp, string secuencial)
    {
        var c = FindCompany(empresa);
        if (c == null || !int.TryParse(secuencial, out int seq)) return null;
        return checkIns.FirstOrDefault(x => x.Company == c && x.Secuencial == seq && x.Employee.Id_emp == idEmp);
    }

    static List<object> Choices(IEnumerable<Choice> list) =>
        list.Select(x => (object)new { x.ID, x.Tipo, x.Opcion, Selected = false }).ToList();

    // ---- check-in lists ----

    enum Mode { Menu, Consumo, Calificacion }

    /// <summary>
    /// mode null = VerificarMarcacionConsumo: every check-in of that day at those readers.
    /// Otherwise the lists of the current meal period (none now = []), filtered by mode, with the
    /// period header in row 0's bandera (a lone header row when nothing is left).
    /// </summary>
    List<Dictionary<string, object>> ListRows(Func<string, string> f, Mode? mode)
    {
        var rows = new List<Dictionary<string, object>>();
        var company = FindCompany(f("empresa"));
        if (company == null || !TryDate(f("fecha"), out var date)) return rows;
        var readers = f("terminal").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToHashSet();
        var period = mode == null ? null : CurrentPeriod(company);
        if (mode != null && period == null) return rows;
        var list = checkIns.Where(x => x.Company == company && x.Time.Date == date.Date && readers.Contains(x.Reader)
                                       && (period == null || x.Period == period)
                                       && (mode != Mode.Consumo || !x.Delivered)
                                       && (mode != Mode.Calificacion || x.Delivered))
                           .OrderByDescending(x => x.Secuencial);
        rows.AddRange(list.Select(x => Row(x, mode)));
        if (period != null)
        {
            if (rows.Count == 0) rows.Add(new() { ["bandera"] = "", ["id_emp"] = "0", ["identificacion"] = "" });
            rows[0]["bandera"] = period.Header;
        }
        return rows;
    }

    static Dictionary<string, object> Row(CheckIn x, Mode? mode)
    {
        var e = x.Employee;
        bool rating = mode == Mode.Calificacion;
        return new()
        {
            ["bandera"] = "",
            ["id_emp"] = e.Id_emp,
            ["identificacion"] = e.Identificacion,
            ["nombre"] = e.Nombre,
            ["apellido"] = e.Apellido,
            ["nombre_depto"] = e.Nombre_depto,
            ["ubicacion"] = e.Ubicacion,
            ["clasificacion"] = e.Clasificacion,
            ["concepto"] = x.Period.Name,
            ["autoriza"] = x.Period.Tipo,
            ["fecha_hora_s"] = x.Time.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture),
            ["secuencial_transaccion"] = x.Secuencial,
            ["ticket_consumo_1"] = x.Ticket,
            ["menu_seleccionado"] = rating ? x.Rating?.Opcion ?? "" : x.Option?.Opcion ?? "",
            ["descrip_seleccionado"] = rating
                ? x.Rating == null ? "" : x.Reason == null ? x.Rating.Tipo : $"{x.Rating.Tipo} - {x.Reason.Opcion}"
                : "",
            ["opcion"] = int.TryParse(x.Option?.Id, out int id) ? id : 0,
            ["EstadoEntrega"] = x.Delivered,
        };
    }

    // ---- methods ----

    Reply MenuOptions(Func<string, string> f)
    {
        var c = FindCompany(f("empresa"));
        var p = c == null ? null : CurrentPeriod(c);
        return Json(p == null ? new List<object>()
            : p.Options.Select(o => (object)new { id = o.Id, Tipo = p.Tipo, o.Opcion, Selected = false }).ToList());
    }

    Reply Photo(Func<string, string> f)
    {
        var e = FindCompany(f("empresa"))?.Employees.FirstOrDefault(x => x.Identificacion == f("identificacion"));
        if (e == null) return Reply.NotFound($"No photo: unknown employee '{f("identificacion")}' of company '{f("empresa")}'");
        return new(200, "text/xml; charset=utf-8",
            $"<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<string xmlns=\"http://tempuri.org/\">{e.Photo}</string>");
    }

    Reply RegistroOpcionMenu(Func<string, string> f)
    {
        var x = FindCheckIn(f("empresa"), f("usuario"), f("secuencial_transaccion"));
        var option = x?.Period.Options.FirstOrDefault(o => o.Id == f("opcion"));
        if (x == null || option == null || x.Option != null) return Reply.Refused;
        x.Option = option;
        return Reply.Text("1");
    }

    /// <summary>
    /// CalificacionPage sends a rating whose Opcion is not "1" with motivo "0"; MotivoPage sends a
    /// rating (Opcion "1") with the chosen reason's ID. A reason, when given, must share the
    /// rating's Tipo.
    /// </summary>
    Reply RegistroOpcionCalificacion(Func<string, string> f)
    {
        var x = FindCheckIn(f("empresa"), f("usuario"), f("secuencial_tran"));
        var rating = Data.Ratings.FirstOrDefault(r => r.ID == f("opcion"));
        if (x == null || rating == null || !x.Delivered || x.Rating != null) return Reply.Refused;
        Choice? reason = null;
        string motivo = f("motivo");
        if (motivo != "" && motivo != "0")
        {
            reason = Data.Reasons.FirstOrDefault(r => r.ID == motivo && string.Equals(r.Tipo, rating.Tipo, StringComparison.OrdinalIgnoreCase));
            if (reason == null) return Reply.Refused;
        }
        x.Rating = rating; x.Reason = reason;
        return Reply.Text("1");
    }

    Reply ActualizaEstadoConsumo(Func<string, string> f)
    {
        var x = FindCheckIn(f("empresa"), f("idemp"), f("secuencial_tran"));
        if (x == null || x.Delivered) return Reply.Refused;
        x.Delivered = true;
        return Reply.Text("1");
    }

    Reply EnviaRecursos(Func<string, string> f)
    {
        if (FindCompany(f("empresa")) == null) return Reply.Refused;
        var r = new HealthReport(Clock(), f("empresa"), f("fechaHora"), f("idMovil"), f("descripcion"),
            f("cpu"), f("memoria"), f("disco"), f("bateria"), f("reintentos"));
        reports.Add(r);
        Log?.WriteLine($"Recursos {r.Empresa} [{r.IdMovil}] {r.FechaHora} {r.Descripcion}: cpu={r.Cpu} memoria={r.Memoria} disco={r.Disco} bateria={r.Bateria} reintentos={r.Reintentos}");
        return Reply.Text("1");
    }

    /// <summary>What a biometric reader sends: a check-in now, answered with its secuencial.</summary>
    Reply Marcar(Func<string, string> f)
    {
        var company = Data.Companies.FirstOrDefault(c => c.Readers.Contains(f("lector")));
        var employee = company?.Employees.FirstOrDefault(e => e.Identificacion == f("identificacion"));
        var period = company == null ? null : CurrentPeriod(company);
        if (company == null || employee == null || period == null) return Reply.Refused;
        var now = Clock();
        var x = new CheckIn
        {
            Secuencial = ++lastSecuencial,
            Ticket = checkIns.Count(c => c.Company == company && c.Time.Date == now.Date) + 1,
            Company = company, Reader = f("lector"), Employee = employee, Period = period, Time = now,
        };
        checkIns.Add(x);
        return Reply.Text(x.Secuencial.ToString(CultureInfo.InvariantCulture));
    }
}
