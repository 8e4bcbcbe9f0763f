// Part of the Galileo host stand-in: what it holds, read from the --data folder at start.
//   *.xml                 bookings: retrieve replies (PNRBFManagement_49 with PNRBFRetrieve, stored quotes...) found by
//                         their GenPNRInfo/RecLoc; ends are written back into the file;
//   Queues.json           {"<queue>": {"<category, 0 for none>": ["<record locator>", ...]}};
//   Schedules.json        [{Carrier, Flight, Days "1234567", Classes "J9 Y9", Fare, Currency, FareBasis,
//                           Legs: [{From, To, Dep, Arr, DayChange, DepTerminal, ArrTerminal, Equipment, Miles,
//                                   Co2Economy, Co2Premium, Meals, Duration "h:mm"}]}] for the flight screens;
//   Tickets/<13 digits>.xml             e-ticket retrieval replies;
//   Descriptions/CAR-<vendor>-<location>.xml, HTL-<property>[-<keyword>].xml   description replies.
using System.Text;
using System.Text.Json;
using System.Xml.Linq;

namespace GalileoHost;

public class Booking
{
    public string RecLoc;
    public string File;
    public XElement Doc;
    public List<string> History = new List<string>();
}

public class QueueEntry
{
    public string Category;
    public string RecLoc;
}

public class Leg
{
    public string From { get; set; }
    public string To { get; set; }
    public string Dep { get; set; }
    public string Arr { get; set; }
    public int DayChange { get; set; }
    public string DepTerminal { get; set; } = "";
    public string ArrTerminal { get; set; } = "";
    public string Equipment { get; set; } = "";
    public int Miles { get; set; }
    public int Co2Economy { get; set; }
    public int Co2Premium { get; set; }
    public string Meals { get; set; } = "";
    public string Duration { get; set; } = "";
}

public class ScheduledFlight
{
    public string Carrier { get; set; }
    public string Flight { get; set; }
    public string Days { get; set; } = "1234567";
    public string Classes { get; set; } = "";
    public string Fare { get; set; }
    public string Currency { get; set; } = "";
    public string FareBasis { get; set; } = "";
    public List<Leg> Legs { get; set; } = new List<Leg>();
    public string From => Legs.First().From;
    public string To => Legs.Last().To;
    public string Dep => Legs.First().Dep;
    public string Arr => Legs.Last().Arr;
    public int DayChange => Legs.Sum(l => l.DayChange);
}

public class Context
{
    public string Agent;
    public bool SignedOn = true;
    public string Pcc;
    public Booking Current;
    public XElement Working;
    public List<string> Changes = new List<string>();
    public (string Queue, string Category)? OnQueue;
    public List<string> Screen = new List<string>();
    public int ScreenPage;
    public List<string> AvailabilityRequest;
}

public class HostData
{
    public const int Width = 64, PageLines = 16;
    public readonly string Folder;
    private readonly string _user, _password;
    public readonly string HomePcc;
    public readonly Dictionary<string, Booking> Bookings = new Dictionary<string, Booking>();
    public readonly Dictionary<string, List<QueueEntry>> Queues = new Dictionary<string, List<QueueEntry>>();
    public readonly List<ScheduledFlight> Schedules = new List<ScheduledFlight>();
    private readonly Dictionary<string, Context> _contexts = new Dictionary<string, Context>();
    public readonly object Lock = new object();

    public HostData(string folder, string user, string password)
    {
        Folder = folder;
        _user = user;
        _password = password;
        Directory.CreateDirectory(folder);
        foreach (string file in Directory.GetFiles(folder, "*.xml"))
        {
            var doc = XElement.Load(file);
            string recLoc = doc.Descendants("GenPNRInfo").Elements("RecLoc").FirstOrDefault()?.Value;
            if (!string.IsNullOrEmpty(recLoc))
                Bookings[recLoc] = new Booking { RecLoc = recLoc, File = file, Doc = doc };
        }
        HomePcc = Bookings.Values.Select(b => b.Doc.Descendants("OwningAgncyPCC").FirstOrDefault()?.Value).FirstOrDefault(p => !string.IsNullOrEmpty(p)) ?? "XQ1";
        string queues = Path.Combine(folder, "Queues.json");
        if (File.Exists(queues))
        {
            var placed = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, List<string>>>>(File.ReadAllText(queues));
            foreach (var q in placed)
                foreach (var cat in q.Value)
                    foreach (string recLoc in cat.Value)
                        Queue(q.Key).Add(new QueueEntry { Category = cat.Key, RecLoc = recLoc });
        }
        string schedules = Path.Combine(folder, "Schedules.json");
        if (File.Exists(schedules))
            Schedules.AddRange(JsonSerializer.Deserialize<List<ScheduledFlight>>(File.ReadAllText(schedules)));
    }

    public bool Authorised(string header)
    {
        if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return false;
        string[] pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())).Split(':', 2);
        if (pair.Length != 2 || pair[0].Length == 0) return false;
        // When no user or password was configured, any Basic header with a non-empty user name
        // passes this check; with both configured, the pair must match exactly. The live service
        // checks credentials against its own accounts.
        return (_user == null || pair[0] == _user) && (_password == null || pair[1] == _password);
    }

    public List<QueueEntry> Queue(string number)
    {
        number = number.TrimStart('0');
        if (!Queues.TryGetValue(number, out var list)) Queues[number] = list = new List<QueueEntry>();
        return list;
    }

    public string BeginSession(string profile)
    {
        lock (Lock)
        {
            string token = Guid.NewGuid().ToString("N");
            _contexts["T:" + token] = NewContext(profile);
            return token;
        }
    }

    public void EndSession(string token)
    {
        lock (Lock)
        {
            if (!_contexts.Remove("T:" + token)) throw new HostFault("Invalid session token");
        }
    }

    public Context ContextForToken(string token)
    {
        if (!_contexts.TryGetValue("T:" + token, out var context)) throw new HostFault("Invalid session token");
        return context;
    }

    public Context ContextForProfile(string profile)
    {
        if (string.IsNullOrEmpty(profile)) throw new HostFault("Profile missing");
        // Sessionless calls share one kept context per profile here. This means that a signed-on
        // agent, an open booking or a queue position carries over from one SubmitXml call to the
        // next, unlike the live service, where each SubmitXml call stands alone.
        if (!_contexts.TryGetValue("P:" + profile, out var context)) _contexts["P:" + profile] = context = NewContext(profile);
        return context;
    }

    private Context NewContext(string profile) => new Context { Agent = "ZZ" + profile.Substring(0, Math.Min(2, profile.Length)).ToUpper(), Pcc = HomePcc };

    public bool KnownPcc(string pcc) => pcc == HomePcc || Bookings.Values.Any(b => b.Doc.Descendants("OwningAgncyPCC").Any(p => p.Value == pcc));

    public void Save(Booking booking, XElement working, IEnumerable<string> changes, string receivedFrom, Context context)
    {
        booking.Doc = new XElement(working);
        booking.History.AddRange(changes);
        booking.History.Add("RCVD-" + receivedFrom);
        booking.History.Add($"    {context.Agent}/{context.Pcc} {DateTime.UtcNow:HHmm}Z/{DateTime.UtcNow.ToString("ddMMM").ToUpper()}");
        booking.Doc.Save(booking.File);
    }

    public XElement Description(string key)
    {
        string file = Path.Combine(Folder, "Descriptions", key + ".xml");
        return File.Exists(file) ? XElement.Load(file) : null;
    }

    public XElement Ticket(string number)
    {
        string file = Path.Combine(Folder, "Tickets", number + ".xml");
        return File.Exists(file) ? XElement.Load(file) : null;
    }
}
