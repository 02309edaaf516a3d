// Stand-in for the AuthSystem REST API, which the app's screens call and which is not to be had
// here. It keeps its data in memory, seeded from data.json, answers only requests that carry the
// app's bearer key, and does the search, sort, paging, filtering and writes the screens ask for.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

var app = WebApplication.CreateBuilder(args).Build();
var key = app.Configuration["ApiKey"];
var imageBase = app.Configuration["ImageBase"];
var data = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")),
    new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
var gate = new SemaphoreSlim(1);

app.Use(async (context, next) =>
{
    if (context.Request.Headers.Authorization != "Bearer " + key)
    {
        context.Response.StatusCode = 401;
        return;
    }
    await gate.WaitAsync();
    try { await next(); } finally { gate.Release(); }
});

JArray Table(string name) => (JArray)data[name];
IEnumerable<JObject> Rows(string name) => Table(name).Children<JObject>();
string Text(JToken row, string field) => ((JObject)row).GetValue(field ?? "", StringComparison.OrdinalIgnoreCase)?.ToString() ?? "";
JObject Find(string table, string id) => Rows(table).FirstOrDefault(r => Text(r, "id") == id);
string NameOf(string table, JToken row, string idField, string nameField) => Find(table, Text(row, idField)) is JObject found ? Text(found, nameField) : "";
string Now() => DateTime.Now.ToString("s");
string Date(JToken row, string field) => DateTime.TryParse(Text(row, field), out var date) ? date.ToString("MM-dd-yyyy") : Text(row, field);
IResult Json(object value) => Results.Content(JsonConvert.SerializeObject(value), "application/json");
async Task<JObject> Body(HttpRequest request) => JsonConvert.DeserializeObject<JObject>(await new StreamReader(request.Body).ReadToEndAsync(),
    new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });

// Writes a posted object's values onto a row, matching field names without regard to case.
void Merge(JObject row, JObject values)
{
    foreach (var value in values.Properties())
    {
        var name = row.Properties().FirstOrDefault(p => p.Name.Equals(value.Name, StringComparison.OrdinalIgnoreCase))?.Name;
        row[name ?? char.ToLowerInvariant(value.Name[0]) + value.Name[1..]] = value.Value;
    }
}

// Adds a row under the next id, or updates the row whose id is posted; true when it added.
bool Save(string table, JObject values, JObject newRow)
{
    var row = Find(table, Text(values, "id"));
    var added = row == null || Text(values, "id") == "0";
    if (added)
    {
        row = newRow;
        row["id"] = Rows(table).Select(r => (int)r["id"]).DefaultIfEmpty().Max() + 1;
        Table(table).Add(row);
    }
    values.Remove("id");
    values.Remove("Id");
    Merge(row, values);
    return added;
}

// One page in the shape every list screen reads: a JSON array holding one page object. No sort
// field keeps the newest rows first.
IResult Page(IEnumerable<JObject> rows, string search, string[] columns, JToken sortBy, JToken order, JToken page, JToken size)
{
    if (!string.IsNullOrEmpty(search))
        rows = rows.Where(r => columns.Any(c => Text(r, c).Contains(search, StringComparison.OrdinalIgnoreCase)));
    var field = sortBy?.ToString();
    rows = string.IsNullOrEmpty(field) ? rows.OrderByDescending(r => (int)r["id"])
        : order?.ToString() == "desc" ? rows.OrderByDescending(r => Text(r, field), StringComparer.OrdinalIgnoreCase)
        : rows.OrderBy(r => Text(r, field), StringComparer.OrdinalIgnoreCase);
    var list = rows.ToList();
    int currentPage = (int)page, pageSize = (int)size;
    return Json(new[]
    {
        new
        {
            Items = list.Skip((currentPage - 1) * pageSize).Take(pageSize),
            CurrentPage = currentPage,
            NextPage = currentPage + 1,
            PrevPage = currentPage - 1,
            TotalPage = (int)Math.Ceiling(list.Count / (double)pageSize),
            PageSize = pageSize,
            TotalRecord = list.Count
        }
    });
}

app.MapPost("/api/ApiOffering/CMSOfferingListV2", async (HttpRequest request) =>
{
    var body = await Body(request);
    var rows = Rows("offerings").Select(o =>
    {
        var row = (JObject)o.DeepClone();
        row["vendorName"] = NameOf("vendors", o, "vendorID", "vendorName");
        row["businessTypeName"] = NameOf("businessTypes", o, "businessTypeID", "businessTypeName");
        row["membershipName"] = NameOf("memberships", o, "membershipID", "membershipName");
        row["imgUrl"] = imageBase + Text(o, "imgUrl");
        row["startDateTime"] = Date(o, "startDateTime");
        row["endDateTime"] = Date(o, "endDateTime");
        row["status"] = row["isExpired"];
        return row;
    });
    return Page(rows, (string)body["searchValue"], ["offeringID", "offeringName", "promoDesc", "vendorName", "businessTypeName", "membershipName", "isExpired"],
        body["sort"]?["sortBy"], body["sort"]?["sort"], body["pageNumber"], body["pageSize"]);
});

app.MapPost("/api/ApiOffering/SaveOffering", async (HttpRequest request) =>
{
    var body = await Body(request);
    // The form sends the image's address or its file name; only the file name is kept.
    body["ImgUrl"] = Path.GetFileName(Text(body, "ImgUrl"));
    var added = Save("offerings", body, new JObject { ["dateCreated"] = Now(), ["isExpired"] = "Active" });
    return Json(new { stats = added ? "Successfully Added" : "Successfully Updated" });
});

app.MapPost("/api/ApiOffering/DeleteOffering", async (HttpRequest request) =>
{
    Find("offerings", Text(await Body(request), "id"))?.Remove();
    return Json(new { stats = "Successfully Deleted" });
});

app.MapPost("/api/ApiRegister/UserList", async (HttpRequest request) =>
{
    var body = await Body(request);
    var filters = new Dictionary<string, string>
    {
        ["corporateID"] = (string)body["Corporate"],
        ["positionID"] = (string)body["Position"],
        ["gender"] = (string)body["Gender"],
        ["isVIP"] = (string)body["IsVip"],
        ["status"] = (string)body["Status"]
    };
    var rows = Rows("users")
        .Where(u => filters.All(f => string.IsNullOrEmpty(f.Value) || Text(u, f.Key) == f.Value))
        .Select(u =>
        {
            var row = (JObject)u.DeepClone();
            row["fullname"] = Text(u, "fname") + " " + Text(u, "lname");
            row["corporatename"] = NameOf("companies", u, "corporateID", "corporateName");
            row["position"] = NameOf("positions", u, "positionID", "name");
            return row;
        });
    return Page(rows, (string)body["SearchString"], ["employeeID", "fullname", "username", "email", "gender", "corporatename", "position", "status"],
        body["SortBy"]?["Key"], body["SortBy"]?["Value"], body["PageNumber"], body["PageSize"]);
});

app.MapPost("/api/ApiRegister/GetCorpUserListId", async (HttpRequest request) =>
{
    var body = await Body(request);
    return Json(Rows("users").Where(u => Text(u, "id") == Text(body, "Id") && Text(u, "corporateID") == Text(body, "CorpId")));
});

app.MapPost("/api/ApiRegister/UpdateUser", async (HttpRequest request) =>
{
    Save("users", await Body(request), new JObject());
    return Json(new { stats = "Successfully Updated" });
});

app.MapGet("/api/ApiRegister/PositionList", () => Json(Table("positions")));
app.MapGet("/api/ApiCorporate/CompanyList", () => Json(Table("companies")));
app.MapGet("/api/ApiMembership/MembershipList", () => Json(Table("memberships")));
app.MapGet("/api/ApiBusinessType/BusinessTypeListv2", () => Json(Table("businessTypes")));
app.MapGet("/api/ApiVendor/VendorList", () => Json(Table("vendors")));
app.MapGet("/api/ApiVendor/GetVendor/{id}", (string id) => Json(Find("vendors", id)));

// Rows offer "Deactivate" while the screen's viewStatus is "Inactive", so that value lists the
// active vendors and "Active" the inactive ones.
app.MapPost("/api/ApiVendor/VendorListCMS", async (HttpRequest request) =>
{
    var body = await Body(request);
    var status = (string)body["viewStatus"] == "Inactive" ? "Active" : "Inactive";
    var types = body["BTids"]?.Select(t => Text(t, "Id")).ToList() ?? [];
    var rows = Rows("vendors").Where(v => Text(v, "status") == status && (types.Count == 0 || types.Contains(Text(v, "businessTypeId"))));
    return Page(rows, (string)body["Search"], ["vendorID", "vendorName", "email", "businessLocation", "status"],
        body["Sorting"]?["SortBy"], body["Sorting"]?["SortOrder"], body["Page"], body["PageSize"]);
});

app.MapPost("/api/ApiVendor/SaveVendor", async (HttpRequest request) =>
{
    var added = Save("vendors", await Body(request), new JObject { ["status"] = "Active", ["dateCreated"] = Now() });
    return Json(new { stats = added ? "Successfully Added" : "Successfully Updated" });
});

// Deactivating a vendor expires its offerings; activating brings the vendor back only.
app.MapPost("/api/ApiVendor/DeleteVendorInfo", async (HttpRequest request) =>
{
    var vendor = Find("vendors", Text(await Body(request), "id"));
    if (Text(vendor, "status") == "Active")
    {
        vendor["status"] = "Inactive";
        foreach (var offering in Rows("offerings").Where(o => Text(o, "vendorID") == Text(vendor, "id")))
            offering["isExpired"] = "Expired";
        return Json(new { stats = "Succesfully deleted!" });
    }
    vendor["status"] = "Active";
    return Json(new { stats = "Succesfully activated!" });
});

app.MapPost("/api/ApiNotifcation/NotificationListV2", async (HttpRequest request) =>
{
    var body = await Body(request);
    return Page(Rows("notifications"), "", [], body["filter"]?["sortBy"], body["filter"]?["sort"], body["pageNumber"], body["pageSize"]);
});

app.MapPost("/api/ApiNotifcation/PostNotification", async (HttpRequest request) =>
{
    Save("notifications", await Body(request), new JObject { ["dateCreated"] = Now() });
    return Json(new { stats = "Success!" });
});

app.MapPost("/api/ApiAuditTrail/QRTrailList", async (HttpRequest request) =>
{
    var body = await Body(request);
    return Page(Rows("qrTrail"), (string)body["searchText"],
        ["employeeID", "fullname", "country", "city", "region", "areaCode", "ipAddres", "longtitude", "latitude", "timeZone", "zipCode"],
        body["sorting"]?["sortBy"], body["sorting"]?["sort"], body["pageNumber"], body["pageSize"]);
});

app.Run();
