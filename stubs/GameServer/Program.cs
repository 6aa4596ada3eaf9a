// Stand-in for the game's HTTP server (the real one cannot be had); NOT the real server.
// Point the game at it with http_proxy=http://127.0.0.1:8080: requests arrive in absolute form
// (GET http://server.example:8080/login.php?...) and are routed on the path only, whatever the host.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;

var json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.Create(UnicodeRanges.All), WriteIndented = true };
var dataPath = Environment.GetEnvironmentVariable("GAMESERVER_DATA") is { Length: > 0 } p ? p : "records.json";
var records = File.Exists(dataPath) ? JsonSerializer.Deserialize<List<Rec>>(File.ReadAllText(dataPath), json) ?? new() : new List<Rec>();
var gate = new object();

var builder = WebApplication.CreateBuilder(args);
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.Encoder = json.Encoder);
// Accept absolute-form targets even if the Host header names another host.
builder.WebHost.ConfigureKestrel(k => k.AllowHostHeaderOverride = true);
var app = builder.Build();

IResult Fail(string msg) => Results.Json(new { code = 1, msg });
string? Str(HttpRequest r, string k) => r.Query[k].FirstOrDefault() is { Length: > 0 } v ? v : null;
int? Int(HttpRequest r, string k) => int.TryParse(Str(r, k), out var n) ? n : null;
// plat_id is required; plat_id and game_id, when given, must be integers.
string? BadIds(HttpRequest r) =>
    Int(r, "plat_id") is null ? "missing or invalid plat_id"
    : Str(r, "game_id") is not null && Int(r, "game_id") is null ? "invalid game_id" : null;
// Sorted by record descending; ties keep storage order (earlier stored first).
List<Rec> Sorted() => records.OrderByDescending(x => x.Record).ToList();

app.MapGet("/login.php", (HttpRequest r) => BadIds(r) is { } e ? Fail(e) : Results.Json(new { code = 0 }));

app.MapGet("/record.php", (HttpRequest r) =>
{
    if (BadIds(r) is { } e) return Fail(e);
    var key = Str(r, "user_key"); var name = Str(r, "user_name"); var rec = Int(r, "record");
    if (key is null) return Fail("missing user_key");
    if (name is null) return Fail("missing user_name");
    if (rec is null) return Fail("missing or invalid record");
    lock (gate)
    {
        records.RemoveAll(x => x.UserKey == key);
        var mine = new Rec { Name = name, Record = rec.Value, UserKey = key, Time = Str(r, "user_time") ?? "" };
        records.Add(mine);
        var tmp = dataPath + ".tmp";
        File.WriteAllText(tmp, JsonSerializer.Serialize(records, json));
        File.Move(tmp, dataPath, true);
        var rank = Sorted().IndexOf(mine) + 1;
        var win = records.Count(x => x != mine && x.Record < mine.Record);
        return Results.Json(new { code = 0, rank, win });
    }
});

app.MapGet("/rank.php", (HttpRequest r) =>
{
    if (BadIds(r) is { } e) return Fail(e);
    var key = Str(r, "user_key"); var rec = Int(r, "record");
    if (key is null) return Fail("missing user_key");
    if (rec is null) return Fail("missing or invalid record");
    lock (gate)
    {
        var sorted = Sorted();
        var i = sorted.FindIndex(x => x.UserKey == key);
        // Without a kept record: the place a newly stored record would take (after equal ones).
        var rank = i >= 0 ? i + 1 : sorted.Count(x => x.Record >= rec.Value) + 1;
        var rank_list = sorted.Take(50).Select(x => new { name = x.Name, record = x.Record, time = x.Time });
        return Results.Json(new { code = 0, rank, rank_list });
    }
});

app.Run("http://127.0.0.1:8080");

class Rec
{
    public string Name { get; set; } = "";
    public int Record { get; set; }
    public string UserKey { get; set; } = "";
    public string Time { get; set; } = "";
}
