// Stand-in for the Thrust Carbon emissions API (https://app.thrustcarbon.com/api/2/), not the real
// service: the three routes that 009 ThrustCarbonComms posts to. Emissions are worked out from each
// request: air and rail from the great-circle distance between the IATA codes in Data/airports.json,
// by travel class and passengers; hotels by room-nights; cars by days. Unknown places are reported
// as invalid segments. Start: dotnet run --project stubs/ThrustCarbon -- --urls http://127.0.0.1:5081
using System.Text.Json;
using System.Text.Json.Nodes;

var app = WebApplication.CreateBuilder(args).Build();
var airports = JsonSerializer.Deserialize<Dictionary<string, double[]>>(
    File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "airports.json")));

double? Distance(JsonNode segment)
{
    string from = (string)segment["origin"]?["iata"], to = (string)segment["destination"]?["iata"];
    if (from == null || to == null || !airports.TryGetValue(from, out var a) || !airports.TryGetValue(to, out var b))
        return null;
    double rad = Math.PI / 180, dLat = (b[0] - a[0]) * rad, dLon = (b[1] - a[1]) * rad;
    double h = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(a[0] * rad) * Math.Cos(b[0] * rad) * Math.Pow(Math.Sin(dLon / 2), 2);
    return 2 * 6371 * Math.Asin(Math.Sqrt(h));
}

// Kilograms of CO2e per passenger-kilometre by travel class.
double AirFactor(string travelClass) => travelClass switch
{
    "first" => 0.60, "business" => 0.43, "premium" => 0.24, _ => 0.15
};

// One itinerary: the sum over its segments, with the segments that could not be priced.
JsonObject Emission(JsonArray segments)
{
    double kgs = 0, km = 0;
    string methodology = null;
    var invalid = new JsonObject();
    for (int i = 0; i < segments.Count; i++)
    {
        var s = segments[i];
        string type = (string)s["type"];
        int passengers = Math.Max(1, (int?)s["passengers"] ?? 1);
        double? distance = type == "air" || type == "rail" ? Distance(s) : 0;
        if (type == null || distance == null)
        {
            invalid[i.ToString()] = new JsonObject { ["origin"] = new JsonArray(type == null ? "segment type missing" : "unknown origin or destination") };
            continue;
        }
        km += distance.Value;
        switch (type)
        {
            case "air":
                methodology ??= (string)s["methodology_requested"];
                kgs += distance.Value * AirFactor((string)s["travel_class"]) * passengers * ((double?)s["config"]?["radiative_forcing_factor"] ?? 1);
                break;
            case "rail":
                kgs += distance.Value * 0.035 * passengers;
                break;
            case "hotel":
                kgs += 20.0 * Math.Max(1, (int?)s["rooms"] ?? 1) * ((int?)s["nights"] ?? 0);
                break;
            case "car":
                kgs += 25.0 * ((int?)s["days"] ?? 0);
                break;
        }
    }
    return new JsonObject
    {
        ["tonnes_of_emissions"] = Math.Round(kgs / 1000, 4),
        ["distance"] = Math.Round(km, 1),
        ["methodology_requested"] = methodology,
        ["methodology_applied"] = methodology ?? "icao_plus",
        ["equivalencies"] = new JsonArray(),
        ["invalid_segments"] = invalid
    };
}

async Task<IResult> Answer(HttpRequest request, Func<JsonNode, JsonNode> answer)
{
    if (!request.Headers.Authorization.ToString().StartsWith("Bearer ") || request.Headers.Authorization.ToString().Length <= 7)
        return Results.Json(new { message = "Unauthenticated." }, statusCode: 401);
    var body = await JsonNode.ParseAsync(request.Body);
    if (body?["segments"] is not JsonArray)
        return Results.Json(new { message = "The segments field is required." }, statusCode: 422);
    return Results.Text(answer(body["segments"]).ToJsonString(), "application/json");
}

app.MapPost("/api/2/emission", (HttpRequest r) => Answer(r, segments => Emission(segments.AsArray())));

app.MapPost("/api/2/emission/batch", (HttpRequest r) => Answer(r, batch =>
{
    var results = new JsonObject();
    var tonnes = new List<double>();
    int i = 0;
    foreach (var itinerary in batch.AsArray())
    {
        var emission = Emission(itinerary.AsArray());
        tonnes.Add((double)emission["tonnes_of_emissions"]);
        results[(i++).ToString()] = emission;
    }
    return new JsonObject
    {
        ["segments"] = results,
        ["compare"] = new JsonObject
        {
            ["highest_emissions"] = tonnes.DefaultIfEmpty().Max(),
            ["lowest_emissions"] = tonnes.DefaultIfEmpty().Min(),
            ["average_emissions"] = tonnes.DefaultIfEmpty().Average()
        }
    };
}));

// A journey by air shorter than 1,000 km gets rail as its greener alternative.
app.MapPost("/api/2/engage/suggestions/journey", (HttpRequest r) => Answer(r, segments =>
{
    var summary = Emission(segments.AsArray());
    var suggestions = new JsonObject();
    double km = (double)summary["distance"];
    if (segments.AsArray().Any(s => (string)s["type"] == "air") && km > 0 && km < 1000)
        suggestions["0"] = new JsonObject
        {
            ["type"] = "rail",
            ["order"] = 1,
            ["heading"] = "Consider the train",
            ["body"] = $"By rail this journey would emit about {Math.Round(km * 0.035, 1)} kg of CO2e."
        };
    return new JsonObject { ["emission_summary"] = summary, ["alternative_suggestions"] = suggestions };
}));

app.Run();
