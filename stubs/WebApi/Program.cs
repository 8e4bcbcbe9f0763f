// A stand-in for the company REST web API ("SOA") that the product's WebApiComms calls; not the real
// service. It answers from the files under Data/ (read at start):
//   EncodeDecode/*.json  {"<Table>": {"<key>": record-or-text}}, all files merged table by table;
//   Regex/*.json         {"<Key>": "pattern"}, all files merged;
//   Customisation/<productCode>.<customisationType>.<ext>, else <customisationType>.<ext>, returned as text;
//   Accounts/*.json      {"<HostGDS>;<GDSID>": AccountInfo}, all files merged.
// Licence/authorisation requests are always refused. Start: dotnet run --project stubs/WebApi -- --urls http://127.0.0.1:5080
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

var app = WebApplication.CreateBuilder(args).Build();
string dataFolder = Path.Combine(AppContext.BaseDirectory, "Data");
var tables = new Dictionary<string, Dictionary<string, JsonNode>>(StringComparer.OrdinalIgnoreCase);
foreach (var file in JsonObjects("EncodeDecode"))
    foreach (var table in file)
        Merge(table.Value.AsObject(), Table(table.Key));
var regex = new Dictionary<string, JsonNode>(StringComparer.OrdinalIgnoreCase);
foreach (var file in JsonObjects("Regex")) Merge(file, regex);
var accounts = new Dictionary<string, JsonNode>(StringComparer.OrdinalIgnoreCase);
foreach (var file in JsonObjects("Accounts")) Merge(file, accounts);

// EncodeDecode: a record (or text) found by its key; an unknown code gets an empty record (or text).
void Record(string path, string table, params string[] keys) =>
    app.MapGet("/v1/EncodeDecode/" + path, (HttpRequest r) => Json(Find(table, keys.Select(k => Q(r, k)).ToArray()) ?? new JsonObject()));
void Text(string path, string table, params string[] keys) =>
    app.MapGet("/v1/EncodeDecode/" + path, (HttpRequest r) => Json(Find(table, keys.Select(k => Q(r, k)).ToArray()) ?? ""));

Record("Flight/GetEquipmentInfo", "Equipment", "code");
Text("Flight/GetFlightServiceName", "FlightServices", "code");
Record("Flight/GetClassAndCabinInfoSimple", "ClassesAndCabins", "carrier", "flightClass");
Record("Flight/GetClassAndCabinInfo", "ClassesAndCabins", "carrier", "flightClass");
Record("Iata/GetIATAInfo", "Iata", "code");
Record("Hotel/GetHotelChainInfo", "HotelChains", "code");
Text("Hotel/GetHotelCodeName", "HotelCodes", "codeType", "code");
Record("Car/GetCarVendorInfo", "CarVendors", "code");
Text("Car/GetCarTypeName", "CarCodes", "codeType", "code");
Record("Rail/GetRailVendorInfo", "RailVendors", "code");
Record("Rail/GetAmtrakStationInfo", "AmtrakStations", "code");
Record("Codes/GetStatusInfo", "Statuses", "codeType", "statusCode");
Text("Codes/GetMealName", "Meals", "code");
Text("Codes/GetSeatAttributeName", "SeatAttributes", "gds", "code");
Record("Codes/GetSSRInfo", "SSRs", "code");
Record("Codes/GetOTAInfo", "OTACodes", "codeType", "code");

// A carrier by its code, or by its ticketing code ("125" is BA).
app.MapGet("/v1/EncodeDecode/Flight/GetCarrierInfo", (HttpRequest r) =>
    Json(Find("Carriers", Q(r, "code")) ?? Where("Carriers", "AirlineTicketCode", Q(r, "code")).FirstOrDefault() ?? new JsonObject()));
app.MapGet("/v1/EncodeDecode/Flight/GetAllCarriersInAlliance", (HttpRequest r) =>
{
    string alliance = (string)Find("Carriers", Q(r, "code"))?["AllianceMembership"];
    return Json(new JsonArray(string.IsNullOrEmpty(alliance) ? Array.Empty<JsonNode>() : Where("Carriers", "AllianceMembership", alliance).ToArray()));
});
app.MapGet("/v1/EncodeDecode/Iata/GetIATAName", (HttpRequest r) => Json((string)Find("Iata", Q(r, "code"))?["IATAName"] ?? ""));
// Two-letter codes (and aliases such as UK) are keys; three-letter codes are searched for.
app.MapGet("/v1/EncodeDecode/Iata/GetCountryInfo", (HttpRequest r) =>
    Json(Find("Countries", Q(r, "countryTwoLetterCode"))
         ?? Where("Countries", "ThreeLetterCode", Q(r, "countryThreeLetterCode")).FirstOrDefault() ?? new JsonObject()));
app.MapGet("/v1/EncodeDecode/Codes/GetAllSSRInfo", (HttpRequest r) =>
{
    string only = Q(r, "codeType"), not = Q(r, "notCodeType");
    return Json(new JsonArray(Table("SSRs").Values
        .Where(s => (only == "" || Same((string)s["Type"], only)) && (not == "" || !Same((string)s["Type"], not)))
        .Select(s => s.DeepClone()).ToArray()));
});
// Decimal places of a currency, from the countries that use it; 2 when no country does.
app.MapGet("/v1/EncodeDecode/Misc/GetCurrencyDecimalPlaces", (HttpRequest r) =>
    Json(Where("Countries", "CurrencyCode", Q(r, "code")).Select(c => (int?)c["NumberOfDecimalPlaces"]).FirstOrDefault() ?? 2));
app.MapGet("/v1/EncodeDecode/Misc/GetPassengerTitles", () => Json(new JsonArray(Table("PassengerTitles").Keys.Select(k => (JsonNode)k).ToArray())));
app.MapGet("/v1/EncodeDecode/Misc/GetAllTimeZones", () => Json(new JsonArray(Table("TimeZones").Values.Select(t => t.DeepClone()).ToArray())));

// The licence service of this stand-in refuses every product, office and GDS.
app.MapGet("/v1/Authorisation/IsPCCAuthorisedWithDetails", Refuse);
app.MapGet("/v1/Authorisation/IsPCCAuthorisedForVisaEase", Refuse);
app.MapGet("/v1/Authorisation/GetAccountInfo", (HttpRequest r) =>
    Json(accounts.GetValueOrDefault(Q(r, "HostGDS") + ";" + Q(r, "GDSID")) ?? new JsonObject { ["HostGDS"] = Q(r, "HostGDS"), ["GDSID"] = Q(r, "GDSID") }));

app.MapGet("/v1/Customisation/GetCustomisation", (HttpRequest r) => Customisation(Q(r, "CustomisationType"), Q(r, "ProductCode")));
app.MapGet("/v1/Customisation/GetCustomisationSpecificType", (HttpRequest r) => Customisation(Q(r, "customisationType")));
app.MapGet("/v1/Configuration/GetRegularExpression", (HttpRequest r) =>
    regex.TryGetValue(Q(r, "key"), out var pattern) ? Json(pattern) : Results.NotFound("No regular expression named " + Q(r, "key")));

app.Run();

IResult Refuse(HttpRequest r) => Json(new JsonObject
{
    ["IsAuthorised"] = false,
    ["Message"] = $"Not authorised: product '{Q(r, "ProductCode")}' is not licensed for {Q(r, "HostGDS")} office '{Q(r, "GDSID")}'.",
    ["GDSIDUsedForAuthentication"] = Q(r, "GDSID")
});

IResult Customisation(string type, string product = "")
{
    string folder = Path.Combine(dataFolder, "Customisation");
    string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
    string file = files.FirstOrDefault(f => Same(Path.GetFileNameWithoutExtension(f), product + "." + type))
        ?? files.FirstOrDefault(f => Same(Path.GetFileNameWithoutExtension(f), type));
    return file == null ? Results.NotFound("No customisation " + type) : Json(File.ReadAllText(file));
}

string Q(HttpRequest r, string name) => r.Query[name].ToString();

bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

Dictionary<string, JsonNode> Table(string name)
{
    if (!tables.TryGetValue(name, out var table)) tables[name] = table = new Dictionary<string, JsonNode>(StringComparer.OrdinalIgnoreCase);
    return table;
}

// The entry under the keys joined with ';' (e.g. "BA;F"), else under the last key alone (e.g. "F").
JsonNode Find(string table, params string[] keys)
{
    var entries = Table(table);
    return entries.GetValueOrDefault(string.Join(";", keys.Where(k => k != ""))) ?? entries.GetValueOrDefault(keys.Last());
}

IEnumerable<JsonNode> Where(string table, string field, string value) =>
    value == "" ? Enumerable.Empty<JsonNode>() : Table(table).Values.Where(v => v is JsonObject && Same((string)v[field], value)).Select(v => v.DeepClone());

IResult Json(object value) => Results.Text(value is JsonNode node ? node.ToJsonString() : JsonSerializer.Serialize(value), "application/json");

IEnumerable<JsonObject> JsonObjects(string folder)
{
    string path = Path.Combine(dataFolder, folder);
    if (!Directory.Exists(path)) yield break;
    foreach (var file in Directory.GetFiles(path, "*.json").OrderBy(f => f, StringComparer.Ordinal))
        yield return JsonNode.Parse(File.ReadAllText(file)).AsObject();
}

void Merge(JsonObject from, Dictionary<string, JsonNode> into)
{
    foreach (var entry in from) into[entry.Key] = entry.Value?.DeepClone();
}
