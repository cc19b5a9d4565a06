// イベント登録 Web サービスの代替 (stand-in)。README の「Web サービス API」の呼び出しのみに答える。
// data.json を起動時に読み込み、メモリ上で保持する (終了すると変更は消える)。
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;
using Microsoft.Extensions.Primitives;

const string DATE = "yyyy-MM-dd HH:mm:ss";
const string COOKIE = "SESSION";

var app = WebApplication.CreateBuilder(args).Build();
var json = new JsonSerializerOptions(JsonSerializerDefaults.Web) { Encoder = JavaScriptEncoder.Create(UnicodeRanges.All) };
var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")), json)!;
var sessions = new Dictionary<string, Session>();
var gate = new object();

// ログイン: アカウントを確認してセッション Cookie を発行する
app.MapPost("/api/login", async (HttpContext ctx) =>
{
    var form = await ctx.Request.ReadFormAsync();
    if (form["loginId"] != data.Account.LoginId || form["password"] != data.Account.Password)
    {
        return Answer(401, "LOGIN_FAILED", "ログインIDまたはパスワードが正しくありません。");
    }
    var id = Guid.NewGuid().ToString("N");
    lock (gate) sessions[id] = new Session(data.Account.LoginId);
    ctx.Response.Cookies.Append(COOKIE, id, new CookieOptions { HttpOnly = true, Path = "/" });
    return Ok();
});

// ログアウト: セッションを終了する
app.MapPost("/api/logout", (HttpContext ctx) => Handle(ctx.Request, false, s =>
{
    sessions.Remove(ctx.Request.Cookies[COOKIE]!);
    ctx.Response.Cookies.Delete(COOKIE);
    return Ok();
}));

// ログインユーザーのイベント一覧
app.MapGet("/api/events", (HttpRequest req) => Handle(req, false, s =>
    Ok(("data", data.Events.Where(e => e.Userid == s.User).ToList()))));

// イベント詳細
app.MapGet("/api/event", (HttpRequest req, string? eventId) => Handle(req, false, s =>
{
    var ev = EventOf(s, eventId);
    return ev == null ? NotFound() : Ok(("data", ev));
}));

// イベント選択 (セッションに記憶する)
app.MapPost("/api/event/select", async (HttpRequest req) =>
{
    var form = await req.ReadFormAsync();
    return Handle(req, false, s =>
    {
        var ev = EventOf(s, form["eventId"]);
        if (ev == null) return NotFound();
        s.EventId = ev.EventId;
        return Ok(("eventId", ev.EventId));
    });
});

// 申し込みフォームの項目名
app.MapGet("/api/form/header", (HttpRequest req) => Handle(req, true, s => Ok(("header", data.Header))));

// 申し込み検索 (item の項目に text を含むもの、text が無ければ全件)
app.MapGet("/api/applications", (HttpRequest req, string? item, string? text) => Handle(req, true, s =>
{
    var regs = RegistrationsOf(s);
    if (!string.IsNullOrEmpty(text))
    {
        var prop = typeof(Registration).GetProperty(item ?? "", BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
        if (prop == null) return Answer(400, "BAD_ITEM", "検索項目が正しくありません。");
        regs = regs.Where(r => (prop.GetValue(r)?.ToString() ?? "").Contains(text, StringComparison.OrdinalIgnoreCase));
    }
    return Ok(("header", data.Header), ("data", regs.ToList()));
}));

// 受付番号の申し込み
app.MapGet("/api/member", (HttpRequest req, string? registNumber) => Handle(req, true, s =>
{
    var reg = RegistrationsOf(s).FirstOrDefault(r => r.RegistNumber == registNumber);
    return reg == null ? NotFound() : Ok(("header", data.Header), ("data", reg));
}));

// 受付番号のサブイベント申し込み
app.MapGet("/api/subscription", (HttpRequest req, string? registNumber) => Handle(req, true, s =>
{
    var reg = RegistrationsOf(s).FirstOrDefault(r => r.RegistNumber == registNumber);
    if (reg == null) return NotFound();
    var subs = SubscriptionsOf(reg.RegistNumber);
    return Ok(("hasSubevent", subs.Count > 0), ("subevents", subs));
}));

// 全登録の申し込み状態 (登録ごとに 1 件)
app.MapGet("/api/subscriptions", (HttpRequest req) => Handle(req, true, s =>
    Ok(("subscriptions", RegistrationsOf(s).Select(r => new
    {
        registNumber = r.RegistNumber,
        status = r.Status,
        lastUpdate = r.UpdateDate,
        hasSubevent = SubscriptionsOf(r.RegistNumber).Count > 0,
        subevents = SubscriptionsOf(r.RegistNumber)
    }).ToList()))));

// 選択中イベントのサブイベント
app.MapGet("/api/subevents", (HttpRequest req) => Handle(req, true, s =>
{
    var list = data.Subevents.GetValueOrDefault(s.EventId!) ?? new List<SubEvent>();
    return Ok(("available", list.Count > 0), ("subevents", list));
}));

// 同期: 送られた状態を反映する (登録の status 0 は変えず、プログラムの状態のみ反映)
app.MapPost("/api/synchronize", async (HttpRequest req) =>
{
    var form = await req.ReadFormAsync();
    return Handle(req, true, s =>
    {
        SyncData? sync;
        try { sync = JsonSerializer.Deserialize<SyncData>(form["data"].ToString(), json); }
        catch (JsonException) { sync = null; }
        if (sync?.Regist == null || sync.Id != s.EventId) return Answer(400, "BAD_DATA", "同期データが正しくありません。");
        var regs = RegistrationsOf(s).ToDictionary(r => r.RegistNumber);
        if (sync.Regist.Any(e => !regs.ContainsKey(e.RegistNumber))) return NotFound();
        var now = DateTime.Now.ToString(DATE);
        foreach (var entry in sync.Regist)
        {
            var reg = regs[entry.RegistNumber];
            if (entry.Status != 0)
            {
                reg.Status = entry.Status;
                reg.UpdateDate = entry.LastUpdate ?? now;
            }
            var subs = SubscriptionsOf(reg.RegistNumber);
            foreach (var se in entry.Subevents ?? new List<SubEventCondition>())
            {
                var mine = subs.Find(x => x.Id == se.Id);
                if (mine == null) subs.Add(mine = new SubEventCondition { Id = se.Id });
                foreach (var p in se.Programs ?? new List<ProgramCondition>())
                {
                    var cur = mine.Programs.Find(x => x.Id == p.Id);
                    if (cur == null) mine.Programs.Add(cur = new ProgramCondition { Id = p.Id });
                    cur.Status = p.Status;
                    cur.LastUpdate = p.LastUpdate ?? now;
                }
            }
        }
        return Ok();
    });
});

app.Run("http://localhost:5000");

// 共通部分 {"status","code","message"} に項目を加えた JSON 応答
IResult Answer(int statusCode, string code, string message, params (string Key, object? Value)[] fields)
{
    var body = new Dictionary<string, object?> { ["status"] = statusCode == 200, ["code"] = code, ["message"] = message };
    foreach (var (key, value) in fields) body[key] = value;
    return Results.Json(body, json, statusCode: statusCode);
}

IResult Ok(params (string Key, object? Value)[] fields) => Answer(200, "OK", "", fields);

IResult NotFound() => Answer(404, "NOT_FOUND", "該当するデータがありません。");

// セッション (必要ならイベント選択も) を確認してから処理する
IResult Handle(HttpRequest req, bool needEvent, Func<Session, IResult> body)
{
    lock (gate)
    {
        if (!req.Cookies.TryGetValue(COOKIE, out var id) || !sessions.TryGetValue(id, out var s))
            return Answer(401, "NOT_LOGGED_IN", "ログインしていません。");
        if (needEvent && s.EventId == null)
            return Answer(400, "NO_EVENT", "イベントが選択されていません。");
        return body(s);
    }
}

EventData? EventOf(Session s, StringValues eventId) =>
    data.Events.FirstOrDefault(e => e.EventId == eventId && e.Userid == s.User);

IEnumerable<Registration> RegistrationsOf(Session s) => data.Registrations.Where(r => r.EventId == s.EventId);

List<SubEventCondition> SubscriptionsOf(string registNumber) =>
    data.Subscriptions.TryGetValue(registNumber, out var list) ? list : data.Subscriptions[registNumber] = new();

class Session(string user)
{
    public string User { get; } = user;
    public string? EventId { get; set; }
}

class Data
{
    public Account Account { get; set; } = new();
    public List<EventData> Events { get; set; } = new();
    public Dictionary<string, string> Header { get; set; } = new();
    public List<Registration> Registrations { get; set; } = new();
    public Dictionary<string, List<SubEvent>> Subevents { get; set; } = new();
    public Dictionary<string, List<SubEventCondition>> Subscriptions { get; set; } = new();
}

class Account
{
    public string LoginId { get; set; } = "";
    public string Password { get; set; } = "";
}

class EventData
{
    public string EventId { get; set; } = "";
    public string? EventName { get; set; }
    public string? StartDate { get; set; }
    public string? ExpireDate { get; set; }
    public string? MaxMembers { get; set; }
    public string? Available { get; set; }
    public string? RegisteredPerson { get; set; }
    public string? Userid { get; set; }
}

class Registration
{
    public string? EventId { get; set; }
    public string RegistNumber { get; set; } = "";
    public int Status { get; set; }
    public string? CreateDate { get; set; }
    public string? UpdateDate { get; set; }
    public string? Name { get; set; }
    public string? Kana { get; set; }
    public string? Company { get; set; }
    public string? Email { get; set; }
}

class SubEvent
{
    public int SubeventId { get; set; }
    public string? SubeventName { get; set; }
    public string? SubeventDate { get; set; }
    public List<ProgramInfo> Programs { get; set; } = new();
}

class ProgramInfo
{
    public int ProgramId { get; set; }
    public string? ProgramName { get; set; }
    public string? StartTime { get; set; }
    public string? EndTime { get; set; }
}

class SubEventCondition
{
    public int Id { get; set; }
    public List<ProgramCondition> Programs { get; set; } = new();
}

class ProgramCondition
{
    public int Id { get; set; }
    public int Status { get; set; }
    public string? LastUpdate { get; set; }
}

class SyncData
{
    public string? Id { get; set; }
    public List<SyncEntry> Regist { get; set; } = new();
}

class SyncEntry
{
    public string RegistNumber { get; set; } = "";
    public int Status { get; set; }
    public string? LastUpdate { get; set; }
    public List<SubEventCondition>? Subevents { get; set; }
}
