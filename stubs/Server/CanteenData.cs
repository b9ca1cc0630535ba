// Small working stand-in for the canteen web service: the data file it answers from
// (companies, biometric readers, employees with photos, meal periods with their menus, rating
// options and reasons), loaded from JSON and checked once at start.
using System.Globalization;
using System.Text.Json;

namespace SistemaComedor.Server;

public sealed class CanteenData
{
    public List<Company> Companies { get; set; } = new();
    /// <summary>Rating options; Opcion "1" means the app asks for a reason.</summary>
    public List<Choice> Ratings { get; set; } = new();
    /// <summary>Reasons, matched to a rating by Tipo (case-insensitive).</summary>
    public List<Choice> Reasons { get; set; } = new();

    public static CanteenData Load(string path)
    {
        var options = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
        };
        var data = JsonSerializer.Deserialize<CanteenData>(File.ReadAllText(path), options)
                   ?? throw new InvalidDataException($"{path}: empty data file");
        data.Validate(path);
        return data;
    }

    void Validate(string path)
    {
        void Fail(string what) => throw new InvalidDataException($"{path}: {what}");
        var readers = new HashSet<string>();
        foreach (var c in Companies)
        {
            if (string.IsNullOrWhiteSpace(c.Name)) Fail("a company has no name");
            foreach (var r in c.Readers)
                if (!readers.Add(r)) Fail($"reader '{r}' is listed twice (a reader belongs to one company)");
            foreach (var e in c.Employees)
            {
                if (string.IsNullOrEmpty(e.Id_emp) || e.Id_emp == "0" || string.IsNullOrEmpty(e.Identificacion))
                    Fail($"{c.Name}: an employee needs id_emp (not \"0\") and identificacion");
                try { Convert.FromBase64String(e.Photo); }
                catch (FormatException) { Fail($"{c.Name}: photo of {e.Identificacion} is not base64"); }
            }
            foreach (var p in c.Periods)
            {
                if (!TimeSpan.TryParseExact(p.Start, @"hh\:mm", CultureInfo.InvariantCulture, out var s) ||
                    !TimeSpan.TryParseExact(p.End, @"hh\:mm", CultureInfo.InvariantCulture, out var e))
                    { Fail($"{c.Name}/{p.Name}: start and end must be HH:mm"); return; }
                p.From = s; p.To = e;
            }
        }
    }
}

public sealed class Company
{
    public string Name { get; set; } = "";
    public List<string> Readers { get; set; } = new();
    public List<Employee> Employees { get; set; } = new();
    public List<Period> Periods { get; set; } = new();
}

public sealed class Employee
{
    public string Id_emp { get; set; } = "";
    public string Identificacion { get; set; } = "";
    public string Nombre { get; set; } = "";
    public string Apellido { get; set; } = "";
    public string Nombre_depto { get; set; } = "";
    public string Ubicacion { get; set; } = "";
    public string Clasificacion { get; set; } = "";
    /// <summary>Base64 of a JPEG.</summary>
    public string Photo { get; set; } = "";
}

public sealed class Period
{
    public string Name { get; set; } = "";
    /// <summary>Local time of day, "HH:mm"; start inclusive, end exclusive (end before start = past midnight).</summary>
    public string Start { get; set; } = "";
    public string End { get; set; } = "";
    public string Text1 { get; set; } = "";
    public string Text2 { get; set; } = "";
    /// <summary>The menu's Tipo: every option's Tipo and the rows' autoriza.</summary>
    public string Tipo { get; set; } = "";
    public List<MenuOption> Options { get; set; } = new();

    internal TimeSpan From, To;

    public bool Covers(TimeSpan t) => From <= To ? t >= From && t < To : t >= From || t < To;
    public string Header => $"{Name.ToUpperInvariant()}\r\n{Text1}/{Text2}";
}

public sealed class MenuOption
{
    public string Id { get; set; } = "";
    public string Opcion { get; set; } = "";
}

public sealed class Choice
{
    public string ID { get; set; } = "";
    public string Tipo { get; set; } = "";
    public string Opcion { get; set; } = "";
}
