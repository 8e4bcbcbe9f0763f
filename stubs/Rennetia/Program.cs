// Stand-in for the RENNETIA visa API (https://api.rennetia.com/api/v1/), not the real service: the
// visa check that 007 CIBTAPI calls. The answer is worked out from the query and Data/visa-rules.json
// (per destination: nationalities that need no visa, and those that get an electronic one).
// Missing or unknown values give 400 with a list of name/reason pairs; no X-Api-Key gives 401.
// Start: dotnet run --project stubs/Rennetia -- --urls http://127.0.0.1:5082
using System.Text.Json.Nodes;

var app = WebApplication.CreateBuilder(args).Build();
var rules = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "visa-rules.json")));
var purposes = new Dictionary<string, string> { ["B"] = "Business", ["T"] = "Tourist", ["TR"] = "Transit" };

// CIBTAPI joins its base address and path with a double slash ("v1//visacheck"): both forms are served.
app.MapGet("/api/v1/{*rest}", (HttpRequest request, string rest) =>
{
    if (rest.Trim('/') != "visacheck")
        return Results.NotFound();
    if (string.IsNullOrEmpty(request.Headers["X-Api-Key"]))
        return Results.Json(new { message = "Missing API key" }, statusCode: 401);

    var q = request.Query;
    string destination = q["destination"], nationality = q["nationality"], purpose = q["purpose"];
    var errors = new JsonArray();
    void Check(bool ok, string name, string reason)
    {
        if (!ok) errors.Add(new JsonObject { ["name"] = name, ["reason"] = reason });
    }
    Check(!string.IsNullOrEmpty(q["accountcode"]), "accountcode", "Account code is required");
    Check(rules[destination ?? ""] != null, "destination", $"Unknown destination '{destination}'");
    Check(!string.IsNullOrEmpty(nationality) && nationality.Length == 2, "nationality", $"Invalid nationality '{nationality}'");
    Check(purposes.ContainsKey(purpose ?? ""), "purpose", $"Invalid purpose '{purpose}'");
    if (errors.Count > 0)
        return Results.Text(errors.ToJsonString(), "application/json", statusCode: 400);

    var rule = rules[destination];
    bool visaFree = nationality == destination || rule["visaFree"].AsArray().Any(n => (string)n == nationality);
    bool electronic = !visaFree && rule["electronic"].AsArray().Any(n => (string)n == nationality);
    var root = new JsonObject
    {
        ["destination"] = destination,
        ["purpose"] = purpose,
        ["purposeName"] = purposes[purpose],
        ["visarequired"] = visaFree ? "false" : "true",
        ["isElectronic"] = electronic,
        ["embassyDirect"] = !visaFree && !electronic,
        ["landingurl"] = $"{request.Scheme}://{request.Host}/landing/{destination}?nationality={nationality}&purpose={purpose}",
        ["visaCheckComments"] = visaFree
            ? $"No visa is required for {nationality} nationals travelling to {rule["name"]}."
            : $"{(electronic ? "An electronic visa" : "A visa from the embassy")} is required for {nationality} nationals travelling to {rule["name"]}.",
        ["healthentry"] = new JsonArray(),
        ["visaChanges"] = new JsonArray(),
        ["maxStay"] = new JsonArray(new JsonObject
        {
            ["validityName"] = purposes[purpose], ["entryName"] = "Single",
            ["maxStayLimit"] = (int)rule["maxStayDays"], ["maxStayLimitUnit"] = "days",
            ["maxStayResetLimit"] = 180, ["maxStayResetLimitUnit"] = "days"
        })
    };
    return Results.Text(root.ToJsonString(), "application/json");
});

app.Run();
