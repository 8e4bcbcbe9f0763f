// A stand-in for the Sabre host (web services and the agent's desktop workspace), not the real host.
// It holds the bookings it is given as files and answers the requests that 013's templates and cryptic
// entries send, from those bookings and from what earlier requests changed. Data folder (--data):
//   Bookings/*.xml        GetReservationRS documents, one booking each
//   Queues.txt            optional, one line per queue: "<queue> <locator>[/<prefatory code>] ..."
//   Screen1.txt, ...      the agent's last screen, page by page (a page ending "¥" continues)
//   Command.txt           the agent's last command
//   CarLocations/<location code>.xml   a LocationDetails element
//   Hotels/<hotel code>.xml            a HotelDetailsInfo element
//   Tickets/<13-digit number>.xml      an electronic document (its DocumentDetailsDisplay and Agent elements)
// Options: --pcc, --user, --sign, --lniata (the desktop agent), --cert (tokens of the test system).
using System.Globalization;
using System.Text;
using System.Xml.Linq;

var app = WebApplication.CreateBuilder(args).Build();
var host = new SabreHost(app.Configuration);
app.MapPost("/", (HttpRequest r) => host.Soap(r, false));
app.MapPost("/desktop", (HttpRequest r) => host.Soap(r, true));
app.MapGet("/desktop/screen", () => host.Screen());
app.MapGet("/desktop/command", () => host.Command());
app.Run();

class Session
{
    public string Pcc, HomePcc, User, Sign, Lniata, Locator, ReceivedFrom, Queue;
    public XElement Working;
    public List<(string Code, string Text)> Changes = new();
    public List<string> BookingList;
    public int QueuePos;
}

class SabreHost
{
    static readonly XNamespace SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
    static readonly XNamespace Wsse = "http://schemas.xmlsoap.org/ws/2002/12/secext";
    static readonly XNamespace S2011 = "http://webservices.sabre.com/sabreXML/2011/10";
    static readonly XNamespace Res = "http://webservices.sabre.com/pnrbuilder/v1_19";
    static readonly XNamespace Stl = "http://services.sabre.com/STL/v01";
    static readonly XNamespace HotelNs = "http://services.sabre.com/hotel/details/v5_0_0";
    static readonly XNamespace EDoc = "http://www.sabre.com/ns/Ticketing/EDoc";
    static readonly XNamespace EDocStl = "http://www.sabre.com/ns/Ticketing/EDocStl";

    readonly string _data;
    readonly bool _cert;
    readonly Dictionary<string, XElement> _bookings = new();
    readonly Dictionary<string, List<string>> _queues = new();
    readonly Dictionary<string, string> _prefatoryCodes = new();
    readonly Dictionary<string, List<string>> _history = new();
    readonly Dictionary<string, Session> _sessions = new();
    readonly Session _desktop;
    readonly List<string> _screen = new();
    int _page;

    public SabreHost(IConfiguration config)
    {
        _data = config["data"] ?? Path.Combine(AppContext.BaseDirectory, "Data");
        _cert = config["cert"] != null;
        var pcc = config["pcc"] ?? "A1B2";
        _desktop = new Session { Pcc = pcc, HomePcc = pcc, User = config["user"] ?? "1234", Sign = config["sign"] ?? "AB", Lniata = config["lniata"] ?? "A1B2C3" };
        if (Directory.Exists(Path.Combine(_data, "Bookings")))
            foreach (var file in Directory.GetFiles(Path.Combine(_data, "Bookings"), "*.xml"))
            {
                var booking = XDocument.Load(file).Root;
                _bookings[Locator(booking)] = booking;
                _history[Locator(booking)] = CreationHistory(booking);
            }
        var queues = Path.Combine(_data, "Queues.txt");
        if (File.Exists(queues))
            foreach (var parts in File.ReadAllLines(queues).Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)).Where(p => p.Length > 0))
                foreach (var entry in parts.Skip(1).Select(e => e.Split('/')))
                    Enqueue(parts[0], entry[0], entry.Length > 1 ? entry[1] : null);
        for (int i = 1; File.Exists(Path.Combine(_data, $"Screen{i}.txt")); i++)
            _screen.Add(File.ReadAllText(Path.Combine(_data, $"Screen{i}.txt")));
    }

    public IResult Screen() => Results.Text(_screen.FirstOrDefault() ?? string.Empty);

    public IResult Command() => Results.Text(ReadData("Command.txt") ?? string.Empty);

    string ReadData(string name) => File.Exists(Path.Combine(_data, name)) ? File.ReadAllText(Path.Combine(_data, name)) : null;

    static string Locator(XElement booking) => booking.Descendants(Res + "BookingDetails").Elements(Res + "RecordLocator").FirstOrDefault()?.Value;

    static string Text(XElement request, string localName) => request.Descendants().FirstOrDefault(e => e.Name.LocalName == localName)?.Value?.Trim();

    static string Attr(XElement request, string element, string attribute) =>
        request.DescendantsAndSelf().Where(e => e.Name.LocalName == element).Select(e => (string)e.Attribute(attribute)).FirstOrDefault(v => v != null);

    public async Task<IResult> Soap(HttpRequest request, bool desktop)
    {
        XDocument envelope;
        using (var reader = new StreamReader(request.Body, Encoding.UTF8))
            envelope = XDocument.Parse(await reader.ReadToEndAsync());
        var payload = envelope.Descendants(SoapNs + "Body").Elements().First();
        lock (this)
        {
            if (payload.Name.LocalName == "SessionCreateRQ")
                return Envelope(CreateSession(envelope.Root, out var token), token);
            var token2 = envelope.Descendants().FirstOrDefault(e => e.Name.LocalName == "BinarySecurityToken")?.Value;
            Session session = desktop ? _desktop : token2 != null && _sessions.TryGetValue(token2, out var s) ? s : null;
            if (session == null)
                return Fault("INVALID OR EXPIRED BINARY SECURITY TOKEN");
            return Envelope(Answer(payload, session, token2));
        }
    }

    XElement CreateSession(XElement rq, out string token)
    {
        var user = Text(rq, "Username");
        var pcc = Text(rq, "Organization");
        token = null;
        if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(Text(rq, "Password")) || string.IsNullOrEmpty(pcc))
            return Failure("SessionCreateRS", "USER ID OR PASSWORD INVALID");
        token = "Shared/IDL:SabreHost/" + (_cert ? "CRT." : "RES.") + Guid.NewGuid().ToString("N");
        _sessions[token] = new Session { Pcc = pcc, HomePcc = pcc, User = user, Sign = user.Length > 2 ? user.Substring(0, 2) : user, Lniata = _desktop.Lniata };
        return new XElement(S2011 + "SessionCreateRS", new XAttribute("status", "Approved"), new XElement(S2011 + "ConversationId", token));
    }

    XElement Answer(XElement rq, Session session, string token)
    {
        switch (rq.Name.LocalName)
        {
            case "SessionCloseRQ":
                _sessions.Remove(token);
                return new XElement(S2011 + "SessionCloseRS", new XAttribute("status", "Approved"));
            case "SabreCommandLLSRQ":
                return new XElement(S2011 + "SabreCommandLLSRS", new XElement(S2011 + "Response", Cryptic(session, Text(rq, "HostCommand") ?? string.Empty)));
            case "GetReservationRQ":
                return GetReservation(session, Text(rq, "Locator"));
            case "EndTransactionRQ":
                if (!string.IsNullOrEmpty(Attr(rq, "Source", "ReceivedFrom"))) session.ReceivedFrom = Attr(rq, "Source", "ReceivedFrom");
                return Outcome("EndTransactionRS", End(session, false));
            case "IgnoreTransactionRQ":
                Ignore(session, false);
                return Outcome("IgnoreTransactionRS", null);
            case "QueueCountRQ":
                return QueueCount(Attr(rq, "QueueIdentifier", "Number"));
            case "QueueAccessRQ":
                return Outcome("QueueAccessRS", Attr(rq, "Navigation", "Action") is string action ? Navigate(session, action) : SignIn(session, Attr(rq, "QueueIdentifier", "Number")));
            case "QueueMoveRQ":
                return Outcome("QueueMoveRS", Move(Attr(rq, "FromQueue", "Number"), Attr(rq, "ToQueue", "Number")));
            case "QueuePlaceRQ":
                return Outcome("QueuePlaceRS", Place(session, rq.Descendants().Where(e => e.Name.LocalName == "QueueIdentifier").ToList()));
            case "VerifyFlightDetailsRQ":
                return FlightDetails(Attr(rq, "MarketingAirline", "Code"), Attr(rq, "FlightSegment", "FlightNumber"), Attr(rq, "OriginLocation", "LocationCode"), Attr(rq, "DestinationLocation", "LocationCode"));
            case "VehLocDetailsRQ":
                return Reference("VehLocDetailsRS", "CarLocations", Attr(rq, "PickUpLocation", "LocationCode"), d => new XElement(S2011 + "VehVendorAvail", Into(S2011, d)), "NO LOCATION DETAILS FOUND");
            case "GetHotelDetailsRQ":
                return Reference("GetHotelDetailsRS", "Hotels", Attr(rq, "HotelRef", "HotelCode"), d => Into(HotelNs, d), "PROPERTY NOT FOUND", HotelNs);
            case "GetElectronicDocumentRQ":
                return ElectronicDocument(Text(rq, "DocumentNumber"));
            case "eTicketCouponRQ":
                return Failure("eTicketCouponRS", "NO COUPON DATA HELD FOR " + Attr(rq, "Ticketing", "eTicketNumber"));
            default:
                return Failure(rq.Name.LocalName.Replace("RQ", "RS"), "REQUEST NOT SUPPORTED " + rq.Name.LocalName);
        }
    }

    // The reference data files are written without namespace; the reply puts them in the service's one.
    static XElement Into(XNamespace ns, XElement e) =>
        new XElement(ns + e.Name.LocalName, e.Attributes(), e.Nodes().Select(n => n is XElement c ? Into(ns, c) : n));

    XElement Reference(string rs, string folder, string key, Func<XElement, XElement> body, string notFound, XNamespace ns = null)
    {
        ns ??= S2011;
        var file = Path.Combine(_data, folder, (key ?? string.Empty) + ".xml");
        if (string.IsNullOrEmpty(key) || !File.Exists(file))
            return Failure(rs, notFound, ns);
        return new XElement(ns + rs, new XElement(Stl + "ApplicationResults", new XAttribute("status", "Complete"), new XElement(Stl + "Success")), body(XElement.Load(file)));
    }

    XElement ElectronicDocument(string number)
    {
        var file = Path.Combine(_data, "Tickets", (number ?? string.Empty) + ".xml");
        var result = File.Exists(file)
            ? new XElement(EDocStl + "Success")
            : new XElement(EDocStl + "Error", new XElement(EDocStl + "Message", "TICKET NUMBER NOT FOUND"));
        return new XElement(EDoc + "GetElectronicDocumentRS",
            new XElement(EDocStl + "STL_Header.RS", new XElement(EDocStl + "Results", result)),
            File.Exists(file) ? Into(EDoc, XElement.Load(file)).Elements() : null);
    }

    static XElement Outcome(string rs, string error) => error == null
        ? new XElement(S2011 + rs, new XElement(Stl + "ApplicationResults", new XAttribute("status", "Complete"), new XElement(Stl + "Success")))
        : Failure(rs, error);

    static XElement Failure(string rs, string message, XNamespace ns = null) =>
        new XElement((ns ?? S2011) + rs, new XElement(Stl + "ApplicationResults", new XAttribute("status", "NotProcessed"),
            new XElement(Stl + "Error", new XAttribute("type", "BusinessLogic"),
                new XElement(Stl + "SystemSpecificResults", new XElement(Stl + "Message", message)))));

    static IResult Envelope(XElement payload, string token = null) => Results.Text(new XDocument(
        new XElement(SoapNs + "Envelope", new XAttribute(XNamespace.Xmlns + "soap-env", SoapNs),
            new XElement(SoapNs + "Header", token == null ? null : new XElement(Wsse + "Security", new XElement(Wsse + "BinarySecurityToken", token))),
            new XElement(SoapNs + "Body", payload))).ToString(), "text/xml", Encoding.UTF8);

    static IResult Fault(string text) => Results.Text(new XDocument(new XElement(SoapNs + "Envelope",
        new XElement(SoapNs + "Body", new XElement(SoapNs + "Fault", new XElement("faultcode", "soap-env:Client.InvalidSecurityToken"), new XElement("faultstring", text))))).ToString(),
        "text/xml", Encoding.UTF8, 500);

    // ---- bookings ----

    XElement GetReservation(Session session, string locator)
    {
        if (!string.IsNullOrEmpty(locator))
        {
            if (!_bookings.ContainsKey(locator))
                return ReservationError("PNR NOT FOUND - " + locator);
            Open(session, locator);
        }
        return session.Working != null ? new XElement(session.Working) : ReservationError("No PNR in AAA");
    }

    static XElement ReservationError(string message) =>
        new XElement(Res + "GetReservationRS", new XElement(Res + "Errors", new XElement(Res + "Error", new XElement(Res + "Code", "ERR.SP.BUSINESS_ERROR"), new XElement(Res + "Message", message))));

    void Open(Session session, string locator)
    {
        session.Locator = locator;
        session.Working = locator == null ? null : new XElement(_bookings[locator]);
        session.Changes.Clear();
        session.ReceivedFrom = null;
    }

    string End(Session session, bool redisplay)
    {
        if (session.Working == null)
            return "NO TRANS AAA";
        if (string.IsNullOrEmpty(session.ReceivedFrom) && !session.Working.Descendants(Res + "ReceivedFrom").Any())
            return "NEED RECEIVED FROM - USE 6";
        if (!string.IsNullOrEmpty(session.ReceivedFrom))
        {
            session.Working.Descendants(Res + "ReceivedFrom").Remove();
            Reservation(session).Add(new XElement(Res + "ReceivedFrom", new XElement(Res + "Name", session.ReceivedFrom)));
        }
        if (session.Changes.Count > 0)
        {
            var block = session.Changes.Select(c => $"{c.Code,-4}{c.Text}").ToList();
            block.Add("R-  " + (session.ReceivedFrom ?? string.Empty));
            block.Add($"    {session.User}.{session.Pcc}*A{session.Sign} {DateTime.Now:HHmm}/{DateTime.Now.ToString("ddMMM", CultureInfo.InvariantCulture).ToUpperInvariant()}");
            _history[session.Locator].AddRange(block);
        }
        _bookings[session.Locator] = new XElement(session.Working);
        Open(session, redisplay ? session.Locator : null);
        return null;
    }

    void Ignore(Session session, bool redisplay) => Open(session, redisplay ? session.Locator : null);

    static XElement Reservation(Session session) => session.Working.Descendants(Res + "Reservation").FirstOrDefault() ?? session.Working;

    List<string> CreationHistory(XElement booking)
    {
        var lines = new List<string>();
        foreach (var pax in booking.Descendants(Res + "Passenger"))
            lines.Add($"AN  {pax.Element(Res + "LastName")?.Value}/{pax.Element(Res + "FirstName")?.Value}");
        foreach (var air in booking.Descendants(Res + "Air"))
            lines.Add($"AS  {air.Element(Res + "MarketingAirlineCode")?.Value}{air.Element(Res + "FlightNumber")?.Value} {air.Element(Res + "DepartureAirport")?.Value}{air.Element(Res + "ArrivalAirport")?.Value}");
        var created = DateTime.TryParse(booking.Descendants(Res + "CreationTimestamp").FirstOrDefault()?.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var c) ? c : DateTime.Now;
        var agent = booking.Descendants(Res + "CreationAgentID").FirstOrDefault()?.Value ?? "AA";
        var pcc = (string)booking.Descendants(Res + "Source").FirstOrDefault()?.Attribute("PseudoCityCode") ?? _desktop.Pcc;
        lines.Add("R-  " + (booking.Descendants(Res + "ReceivedFrom").Elements(Res + "Name").FirstOrDefault()?.Value ?? string.Empty));
        lines.Add($"    {agent}.{pcc}*A{agent} {created:HHmm}/{created.ToString("ddMMM", CultureInfo.InvariantCulture).ToUpperInvariant()}");
        return lines;
    }

    // ---- cryptic entries ----

    string Cryptic(Session session, string entry)
    {
        if (entry.Contains('§'))
            return string.Join("\n", entry.Split('§').Select(part => Cryptic(session, part)));
        entry = entry.Replace('‡', '¥').Trim();
        if (entry == "BBSESSION")
            return $"USER ID     {session.User}\nLNIATA      {session.Lniata}\nCURRENT PCC {session.Pcc}\nHOME PCC    {session.HomePcc}\nAGENT SIGN  {session.Sign}\nACTIVE AREA A";
        if (entry == "*S*")
            return "AREA AGENT PNR\n" + string.Join("\n", "ABCDEF".Select(a => $"{a}    {session.Sign}    {(a == 'A' ? session.Locator : string.Empty)}".TrimEnd()));
        if (entry.StartsWith("AAA"))
        {
            var pcc = entry.Substring(3);
            if (pcc.Length < 3 || pcc.Length > 4 || !pcc.All(char.IsLetterOrDigit))
                return "¥FORMAT - " + pcc;
            session.Pcc = pcc;
            return $"{pcc}.{session.HomePcc}*A{session.Sign}.A";
        }
        if (entry == "*H")
            return session.Locator == null ? "¥NO PNR IN AAA" : $"HISTORY {session.Locator}\n" + string.Join("\n", _history[session.Locator]);
        if (entry.StartsWith("5"))
            return Remark(session, entry.Substring(1));
        if (entry.StartsWith("6"))
        {
            session.ReceivedFrom = entry.Substring(1);
            return "*";
        }
        if (entry == "E" || entry == "ER")
            return End(session, entry == "ER") is string error ? "¥" + error : "OK " + DateTime.Now.ToString("HHmm") + " " + session.Locator;
        if (entry == "I" || entry == "IR")
        {
            Ignore(session, entry == "IR");
            return "IGD";
        }
        if (entry.StartsWith("QK"))
            return BookingList(session, entry);
        if (entry == "U")
            return session.BookingList == null ? "¥NO LIST" : "BOOKING LIST\n" + string.Join("\n", session.BookingList.Select((l, i) => $"{i + 1,3} {l}")) + $"\nTOTAL - {session.BookingList.Count}\nSPECTRA KEYS: QJ/QUEUE";
        if (entry.StartsWith("QJ/"))
        {
            if (session.BookingList == null) return "¥NO LIST";
            var queue = entry.Substring(3);
            session.BookingList.ForEach(l => Enqueue(queue, l, null));
            return $"ON Q {queue} - {session.BookingList.Count} PNRS";
        }
        if (entry == "MD" || entry == "1*")
            return _page + 1 < _screen.Count ? _screen[++_page] : "¥NOTHING TO SCROLL";
        if (entry == "MB")
            return _screen.Count == 0 ? "¥NOTHING TO SCROLL" : _screen[_page = _screen.Count - 1];
        if (entry == "MT")
        {
            // The whole response from its top: every page, without the continuation marks.
            _page = 0;
            return string.Join("\n", _screen.Select(p => p.TrimEnd('\n').TrimEnd('¥').TrimEnd('\n')));
        }
        return "¥FORMAT";
    }

    string Remark(Session session, string text)
    {
        if (session.Working == null)
            return "¥NO TRANS AAA";
        string type = "REG", code = "A5";
        if (text.StartsWith("¥S") && text.Contains(' ')) { type = "ITINSEGASSOC"; text = text.Substring(text.IndexOf(' ') + 1); }
        else if (text.StartsWith("¥")) { type = "ITINERARY"; text = text.Substring(1); }
        else if (text.StartsWith(".")) { type = "INVOICE"; text = text.Substring(1); }
        else if (text.StartsWith("H-")) { type = "HS"; code = "A5H"; text = text.Substring(2); }
        else if (text.Length > 1 && text[1] == '¥') { type = "CODED"; }
        var remarks = Reservation(session).Element(Res + "Remarks");
        if (remarks == null) Reservation(session).Add(remarks = new XElement(Res + "Remarks"));
        int index = remarks.Elements(Res + "Remark").Count() + 1;
        remarks.Add(new XElement(Res + "Remark", new XAttribute("index", index), new XAttribute("type", type), new XAttribute("id", 100 + index),
            new XElement(Res + "RemarkLines", new XElement(Res + "RemarkLine", new XElement(Res + "Text", text)))));
        session.Changes.Add((code, text));
        return "*";
    }

    // QK[/branch]¥SD-ddMMM-ddMMM[/criteria]: the bookings of the branch with an air segment leaving in the range.
    string BookingList(Session session, string entry)
    {
        var head = entry.Split('¥')[0];
        var branch = head.Length > 3 ? head.Substring(3) : session.Pcc;
        var spec = entry.Contains("¥SD-") ? entry.Substring(entry.IndexOf("¥SD-") + 4) : null;
        if (spec == null || spec.Length < 11
            || !DateTime.TryParseExact(spec.Substring(0, 5), "ddMMM", CultureInfo.InvariantCulture, DateTimeStyles.None, out var from)
            || !DateTime.TryParseExact(spec.Substring(6, 5), "ddMMM", CultureInfo.InvariantCulture, DateTimeStyles.None, out var to))
            return "¥FORMAT";
        session.BookingList = _bookings.Values
            .Where(b => ((string)b.Descendants(Res + "Source").FirstOrDefault()?.Attribute("PseudoCityCode") ?? _desktop.Pcc) == branch)
            .Where(b => b.Descendants(Res + "Air").Select(a => a.Element(Res + "DepartureDateTime")?.Value)
                .Any(d => DateTime.TryParse(d, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dep) && InRange(dep, from, to)))
            .Select(Locator).ToList();
        return "OK - STARTED";
    }

    // The list dates carry no year: a date is compared by month and day.
    static bool InRange(DateTime date, DateTime from, DateTime to)
    {
        var d = new DateTime(from.Year, date.Month, date.Day);
        return to >= from ? d >= from && d <= to : d >= from || d <= to;
    }

    // ---- queues ----

    List<string> QueueList(string queue) => _queues.TryGetValue(queue, out var list) ? list : _queues[queue] = new List<string>();

    void Enqueue(string queue, string locator, string prefatoryCode)
    {
        if (!QueueList(queue).Contains(locator))
            QueueList(queue).Add(locator);
        if (!string.IsNullOrEmpty(prefatoryCode))
            _prefatoryCodes[queue + "/" + locator] = prefatoryCode;
    }

    XElement QueueCount(string queue) => new XElement(S2011 + "QueueCountRS",
        new XElement(Stl + "ApplicationResults", new XAttribute("status", "Complete"), new XElement(Stl + "Success")),
        new XElement(S2011 + "QueueInfo", _queues.Where(q => string.IsNullOrEmpty(queue) || q.Key == queue)
            .Select(q => new XElement(S2011 + "QueueIdentifier", new XAttribute("Number", q.Key), new XAttribute("Count", q.Value.Count),
                q.Value.Where(l => _prefatoryCodes.ContainsKey(q.Key + "/" + l)).GroupBy(l => _prefatoryCodes[q.Key + "/" + l])
                    .Select(g => new XElement(S2011 + "PrefatoryInstructionCode", new XAttribute("Code", g.Key), new XAttribute("Count", g.Count())))))));

    string SignIn(Session session, string queue)
    {
        if (queue == null || !_queues.TryGetValue(queue, out var list) || list.Count == 0)
            return "QUEUE EMPTY - " + queue;
        session.Queue = queue;
        session.QueuePos = 0;
        Open(session, list[0]);
        return null;
    }

    string Navigate(Session session, string action)
    {
        if (session.Queue == null)
            return "NOT SIGNED IN TO A QUEUE";
        var list = QueueList(session.Queue);
        var current = session.Locator;
        if (action.Contains('E') && End(session, false) is string error)
            return error;
        if (action.Contains('E') || action == "QR")
            list.Remove(current);
        else
            session.QueuePos++;
        if (action.StartsWith("QX") || session.QueuePos >= list.Count)
        {
            session.Queue = null;
            Open(session, null);
        }
        else
            Open(session, list[session.QueuePos]);
        return null;
    }

    string Move(string from, string to)
    {
        if (from == null || to == null || !_queues.ContainsKey(from))
            return "QUEUE EMPTY - " + from;
        foreach (var locator in _queues[from])
            Enqueue(to, locator, _prefatoryCodes.TryGetValue(from + "/" + locator, out var code) ? code : null);
        _queues[from].Clear();
        return null;
    }

    string Place(Session session, List<XElement> queues)
    {
        if (session.Locator == null)
            return "NO PNR IN AAA";
        foreach (var q in queues)
            Enqueue((string)q.Attribute("Number"), session.Locator, (string)q.Attribute("PrefatoryInstructionCode"));
        return null;
    }

    // ---- flight details: the legs of the held air segment, through its hidden stops ----

    XElement FlightDetails(string carrier, string number, string origin, string destination)
    {
        var air = _bookings.Values.SelectMany(b => b.Descendants(Res + "Air")).FirstOrDefault(a =>
            a.Element(Res + "MarketingAirlineCode")?.Value == carrier && a.Element(Res + "FlightNumber")?.Value.TrimStart('0') == number?.TrimStart('0')
            && a.Element(Res + "DepartureAirport")?.Value == origin && a.Element(Res + "ArrivalAirport")?.Value == destination);
        if (air == null)
            return Failure("VerifyFlightDetailsRS", $"NO FLIGHT {carrier}{number} {origin}{destination}");
        var points = new List<(string Airport, string Arrive, string Depart)> { (origin, null, air.Element(Res + "DepartureDateTime")?.Value) };
        points.AddRange(air.Elements(Res + "HiddenStop").Select(h => (h.Element(Res + "Airport")?.Value, h.Element(Res + "ArrivalDateTime")?.Value, h.Element(Res + "DepartureDateTime")?.Value)));
        points.Add((destination, air.Element(Res + "ArrivalDateTime")?.Value, null));
        var legs = points.Zip(points.Skip(1), (a, b) =>
        {
            var elapsed = DateTime.Parse(b.Arrive, CultureInfo.InvariantCulture) - DateTime.Parse(a.Depart, CultureInfo.InvariantCulture);
            return new XElement(S2011 + "FlightSegment", new XAttribute("DepartureDateTime", a.Depart), new XAttribute("ArrivalDateTime", b.Arrive),
                new XAttribute("ElapsedTime", $"{(int)elapsed.TotalHours:00}.{elapsed.Minutes:00}"),
                new XElement(S2011 + "DestinationLocation", new XAttribute("LocationCode", b.Airport)),
                new XElement(S2011 + "Equipment", new XAttribute("AirEquipType", air.Element(Res + "EquipmentType")?.Value ?? string.Empty)),
                new XElement(S2011 + "OriginLocation", new XAttribute("LocationCode", a.Airport)));
        });
        return new XElement(S2011 + "VerifyFlightDetailsRS",
            new XElement(Stl + "ApplicationResults", new XAttribute("status", "Complete"), new XElement(Stl + "Success")),
            new XElement(S2011 + "OriginDestinationOptions", new XElement(S2011 + "OriginDestinationOption", legs)));
    }
}
