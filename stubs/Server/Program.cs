// Stand-in for the back-end server that the plug-in's request clients talk to: the old API
// (/client/add and the SQL behind DataRequest.QueryOne) and /ClientManagementService/. It keeps its
// data in the SQLite file named by the setting "Database" and answers {"status","message","data"}.
using Microsoft.Data.Sqlite;
using System.Text;
using System.Text.Json;

var builder = WebApplication.CreateBuilder(args);
builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();
var store = new Store(app.Configuration["Database"] ?? "client.db");

void MapBody(string route, Func<Dictionary<string, JsonElement>, HttpRequest, object> work) =>
    app.MapPost(route, async (HttpRequest request) =>
    {
        var body = await Store.Body(request);
        return Store.Reply(() => work(body, request));
    });

MapBody("/client/add", (body, request) => store.AddClient(body, request.Headers["Key"]));
MapBody("/sql/queryOne", (body, _) => store.QueryOne(body));
const string service = "/ClientManagementService";
MapBody(service + "/query", (body, _) => store.QueryClients(body));
MapBody(service + "/update", (body, _) => store.UpdateClient(body));
app.MapPost(service + "/deleteById", (long? id) => Store.Reply(() => store.Delete("t_client", id)));
MapBody(service + "/subscribe/add", (body, _) => store.AddSubscription(body));
MapBody(service + "/subscribe/update", (body, _) => store.UpdateSubscription(body));
MapBody(service + "/subscribe/query", (body, _) => store.QuerySubscriptions(body));
app.MapGet(service + "/subscribe/getById", (long? id) => Store.Reply(() => store.GetSubscription(id)));
app.MapPost(service + "/subscribe/delete", (long? id) => Store.Reply(() => store.Delete("t_client_subscribe", id)));

app.Run();

/// <summary>Bad input, answered with status "error" and the message.</summary>
class Refused(string message) : Exception(message);

class Store
{
    private static readonly string[] IntegerColumns =
    {
        "Source", "CreditStatus", "Paydays", "Status", "InvoicePrint", "InvoiceType", "PrintPick", "AutoPay",
        "AutoInsurance", "IsCooperation", "FollowupStatus"
    };
    private static readonly string[] RealColumns =
    {
        "CreditLimit", "UsedLimit", "TotalArrears", "CustomerBalance", "BillAmount", "GenerateBillAmount"
    };
    private static readonly string[] TextColumns =
    {
        "AuthId", "Name", "MobilePhone", "Email", "ManagerName", "ServiceUserName", "PickupUserName", "Type",
        "SettlementMode", "SettlerName", "Address", "Postcode", "Qq", "Wechat", "Msn", "Skype", "Telephone", "Fax",
        "Feature", "CreateUser", "CreateDate", "ModifyUser", "ModifyDate", "Memo", "Referrer", "Country", "Province",
        "City", "SenderName", "SenderCountry", "SenderProvince", "SenderCity", "SenderAddress", "SenderPostcode",
        "SenderSms", "SenderPhone", "InvoiceTitle", "TaxpayerNum", "TaxpayerName", "TaxpayerPhone", "BusinessLicense",
        "LegalPerson", "LegaoPersonId", "CeoName", "BankName", "BankAccount", "Account", "Password", "Key",
        "FreezeDate", "PayAccount", "PaymentAccount"
    };

    /// <summary>A payload key, folded by Key(), to its t_client column; the edit dialog sends payday and legal_person_id.</summary>
    private static readonly Dictionary<string, string> Columns = IntegerColumns.Concat(RealColumns).Concat(TextColumns)
        .Select(column => (Key(column), column)).Append(("payday", "Paydays")).Append(("legalpersonid", "LegaoPersonId"))
        .ToDictionary(pair => pair.Item1, pair => pair.Item2);

    private readonly string _connection;

    public Store(string file)
    {
        _connection = new SqliteConnectionStringBuilder { DataSource = file }.ToString();
        var columns = IntegerColumns.Select(c => $"\"{c}\" integer")
            .Concat(RealColumns.Select(c => $"\"{c}\" real"))
            .Concat(TextColumns.Select(c => $"\"{c}\" text"));
        Execute($"create table if not exists t_client (Id integer primary key autoincrement, {string.Join(", ", columns)})");
        Execute("create table if not exists t_client_subscribe (Id integer primary key autoincrement, ClientId integer not null, " +
                "Phone text, Email text, Item text, CreateUser text, CreateDate text, ModifyUser text, ModifyDate text)");
    }

    /// <summary>Payload keys come snake_case, camelCase or PascalCase: compared without "_" and case.</summary>
    public static string Key(string name) => name.Replace("_", "").ToLowerInvariant();

    public static async Task<Dictionary<string, JsonElement>> Body(HttpRequest request)
    {
        var text = await new StreamReader(request.Body, Encoding.UTF8).ReadToEndAsync();
        if (string.IsNullOrWhiteSpace(text)) return new Dictionary<string, JsonElement>();
        using var document = JsonDocument.Parse(text);
        return document.RootElement.EnumerateObject().ToDictionary(p => Key(p.Name), p => p.Value.Clone());
    }

    public static IResult Reply(Func<object> work)
    {
        try
        {
            return Results.Json(new { status = "success", message = (string)null, data = work() });
        }
        catch (Exception ex) when (ex is Refused or SqliteException or JsonException or InvalidOperationException)
        {
            return Results.Json(new { status = "error", message = ex.Message, data = (object)null });
        }
    }

    private static object Value(JsonElement element) => element.ValueKind switch
    {
        JsonValueKind.String => element.GetString(),
        JsonValueKind.Number => element.TryGetInt64(out var whole) ? whole : element.GetDouble(),
        JsonValueKind.True => 1L,
        JsonValueKind.False => 0L,
        JsonValueKind.Array => string.Join(",", element.EnumerateArray().Select(e => Value(e)?.ToString())),
        _ => null
    };

    private static object Field(Dictionary<string, JsonElement> body, string key) =>
        body.TryGetValue(key, out var element) ? Value(element) : null;

    private static string Now() => DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");

    private SqliteCommand Command(SqliteConnection connection, string sql, IEnumerable<object> args)
    {
        var command = connection.CreateCommand();
        command.CommandText = sql;
        var i = 0;
        foreach (var arg in args)
            command.Parameters.AddWithValue("@p" + i++, arg ?? DBNull.Value);
        return command;
    }

    private int Execute(string sql, params object[] args)
    {
        using var connection = new SqliteConnection(_connection);
        connection.Open();
        return Command(connection, sql, args).ExecuteNonQuery();
    }

    private long Insert(string sql, IEnumerable<object> args)
    {
        using var connection = new SqliteConnection(_connection);
        connection.Open();
        Command(connection, sql, args).ExecuteNonQuery();
        return (long)Command(connection, "select last_insert_rowid()", []).ExecuteScalar();
    }

    private List<Dictionary<string, object>> Rows(string sql, IEnumerable<object> args)
    {
        using var connection = new SqliteConnection(_connection);
        connection.Open();
        using var reader = Command(connection, sql, args).ExecuteReader();
        var rows = new List<Dictionary<string, object>>();
        while (reader.Read())
        {
            var row = new Dictionary<string, object>();
            for (var i = 0; i < reader.FieldCount; i++)
                row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
            rows.Add(row);
        }
        return rows;
    }

    /// <summary>The t_client columns among the payload's keys, with their values.</summary>
    private static List<KeyValuePair<string, object>> ClientFields(Dictionary<string, JsonElement> body) =>
        body.Where(p => Columns.ContainsKey(p.Key))
            .Select(p => new KeyValuePair<string, object>(Columns[p.Key], Value(p.Value))).ToList();

    public object AddClient(Dictionary<string, JsonElement> body, string user)
    {
        var fields = ClientFields(body);
        if (string.IsNullOrWhiteSpace(Field(body, "name") as string))
            throw new Refused("客户名称不能为空");
        if (!fields.Any(f => f.Key == "CreateDate")) fields.Add(new("CreateDate", Now()));
        if (!fields.Any(f => f.Key == "CreateUser")) fields.Add(new("CreateUser", user));
        var names = string.Join(", ", fields.Select(f => $"\"{f.Key}\""));
        var values = string.Join(", ", fields.Select((f, i) => "@p" + i));
        return Insert($"insert into t_client ({names}) values ({values})", fields.Select(f => f.Value));
    }

    /// <summary>Writes only the keys sent, to the client with the payload's id.</summary>
    public object UpdateClient(Dictionary<string, JsonElement> body)
    {
        var id = Field(body, "id") ?? throw new Refused("缺少客户 id");
        var fields = ClientFields(body);
        var set = string.Join(", ", fields.Select((f, i) => $"\"{f.Key}\" = @p{i}").Prepend("Id = Id"));
        var count = Execute($"update t_client set {set} where Id = @p{fields.Count}",
            fields.Select(f => f.Value).Append(id).ToArray());
        return count == 0 ? throw new Refused($"客户 {id} 不存在") : count;
    }

    /// <summary>The where clause and arguments of a list query; a null or empty filter filters nothing.</summary>
    private sealed class Filters(Dictionary<string, JsonElement> body)
    {
        public readonly List<string> Conditions = new();
        public readonly List<object> Args = new();

        /// <summary>Adds the condition with @v bound to the key's value.</summary>
        public void Add(string key, string condition, Func<object, object> arg = null)
        {
            var value = Field(body, key);
            if (value == null || value as string == "") return;
            Args.Add(arg == null ? value : arg(value));
            Conditions.Add(condition.Replace("@v", "@p" + (Args.Count - 1)));
        }

        public void Like(string key, string column) => Add(key, $"{column} like @v", v => $"%{v}%");

        /// <summary>The where clause, then the order and the page of Offset and Limit.</summary>
        public string Clause(string order)
        {
            Args.Add(Field(body, "limit") ?? 1000L);
            Args.Add(Field(body, "offset") ?? 0L);
            var where = Conditions.Count == 0 ? "" : "where " + string.Join(" and ", Conditions);
            return $"{where} order by {order} limit @p{Args.Count - 2} offset @p{Args.Count - 1}";
        }
    }

    /// <summary>The client list's and the review list's filters.</summary>
    public object QueryClients(Dictionary<string, JsonElement> body)
    {
        var filters = new Filters(body);
        if (body.TryGetValue("clientids", out var ids) && ids.ValueKind == JsonValueKind.Array)
        {
            var list = ids.EnumerateArray().Select(Value).Where(v => v != null && v as string != "").ToList();
            if (list.Count > 0)
            {
                filters.Conditions.Add($"Id in ({string.Join(", ", list.Select((v, i) => "@p" + (filters.Args.Count + i)))})");
                filters.Args.AddRange(list);
            }
        }
        foreach (var (key, column) in new[] { ("name", "Name"), ("email", "Email"), ("mobilephone", "MobilePhone"),
                     ("mobliephone", "MobilePhone"), ("customerservice", "ServiceUserName"), ("managername", "ManagerName"),
                     ("settlername", "SettlerName") })
            filters.Like(key, column);
        foreach (var (key, column) in new[] { ("status", "Status"), ("autopay", "AutoPay"), ("source", "Source") })
            filters.Add(key, $"{column} = @v");
        foreach (var key in new[] { "startdate", "createdate" })
            filters.Add(key, "substr(CreateDate, 1, 10) >= substr(@v, 1, 10)");
        foreach (var key in new[] { "enddate", "modifydate" })
            filters.Add(key, "substr(CreateDate, 1, 10) <= substr(@v, 1, 10)");
        filters.Add("businessrecord", "(coalesce(IsCooperation, 0) = 1) = (@v = 'true')");
        // A registration is a client not yet activated (FollowupStatus 2).
        filters.Add("isactivity", "(coalesce(FollowupStatus, 0) = 2) = (@v = 1)");
        var rows = Rows($"select * from t_client {filters.Clause("Id")}", filters.Args);
        foreach (var row in rows) row["AutoPays"] = row["AutoPay"];
        return rows;
    }

    public object Delete(string table, long? id)
    {
        var count = Execute($"delete from {table} where Id = @p0", id);
        return count == 0 ? throw new Refused($"id {id} 不存在") : count;
    }

    /// <summary>Runs the SQL with the args bound to its "?" in order; the first column of the first row.</summary>
    public object QueryOne(Dictionary<string, JsonElement> body)
    {
        var sql = new StringBuilder();
        var quoted = false;
        var count = 0;
        foreach (var c in Field(body, "sql") as string ?? throw new Refused("缺少 sql"))
        {
            if (c == '\'') quoted = !quoted;
            sql.Append(c == '?' && !quoted ? "@p" + count++ : c.ToString());
        }
        var args = body.TryGetValue("args", out var list) && list.ValueKind == JsonValueKind.Array
            ? list.EnumerateArray().Select(Value).ToList() : new List<object>();
        var row = Rows(sql.ToString(), args).FirstOrDefault() ?? throw new Refused("没有数据");
        return row.Values.First();
    }

    private void RequireClient(object clientId)
    {
        if (clientId == null || Rows("select Id from t_client where Id = @p0", [clientId]).Count == 0)
            throw new Refused("客户不存在");
    }

    public object AddSubscription(Dictionary<string, JsonElement> body)
    {
        var clientId = Field(body, "clientid");
        RequireClient(clientId);
        return Insert("insert into t_client_subscribe (ClientId, Phone, Email, Item, CreateDate) values (@p0, @p1, @p2, @p3, @p4)",
            [clientId, Field(body, "phone"), Field(body, "email"), Field(body, "item"), Now()]);
    }

    public object UpdateSubscription(Dictionary<string, JsonElement> body)
    {
        var count = Execute("update t_client_subscribe set Phone = @p0, Email = @p1, Item = @p2, ModifyDate = @p3 where Id = @p4",
            Field(body, "phone"), Field(body, "email"), Field(body, "item"), Now(), Field(body, "id"));
        return count == 0 ? throw new Refused("订阅不存在") : count;
    }

    private const string Subscriptions =
        "select s.Id, c.Name as ClientName, s.Phone as ClientSubscribeSms, s.Email as ClientSubscribeEmail, " +
        "s.Item as ClientSubscribeItem, s.CreateUser, s.CreateDate, s.ModifyUser, s.ModifyDate " +
        "from t_client_subscribe s left join t_client c on c.Id = s.ClientId ";

    public object QuerySubscriptions(Dictionary<string, JsonElement> body)
    {
        var filters = new Filters(body);
        filters.Like("clientname", "c.Name");
        filters.Like("managername", "c.ManagerName");
        return Rows($"{Subscriptions} {filters.Clause("s.Id")}", filters.Args);
    }

    /// <summary>The subscription with its numbers (NumberType 1 phones, 2 e-mails) and one item per type.</summary>
    public object GetSubscription(long? id)
    {
        var row = Rows(Subscriptions + "where s.Id = @p0", [id]).FirstOrDefault() ?? throw new Refused("订阅不存在");
        row["ClientSubscribeNumberList"] = new[] { (1, row["ClientSubscribeSms"]), (2, row["ClientSubscribeEmail"]) }
            .Where(n => n.Item2 is string text && text != "")
            .Select(n => new { NumberType = n.Item1, NumberValue = n.Item2 }).ToList();
        row["ClientSubscribeItemList"] = ((row["ClientSubscribeItem"] as string) ?? "")
            .Split(',', StringSplitOptions.RemoveEmptyEntries).Select(item => new { ItemValue = item }).ToList();
        return row;
    }
}
