// Part of the Galileo host stand-in: answers to the structured (XML Select) requests, computed from the held
// bookings, queues and schedules and from the state of the caller's session.
using System.Xml.Linq;

namespace GalileoHost;

public static class Structured
{
    public static XElement Answer(HostData host, Context context, XElement request)
    {
        lock (host.Lock)
        {
            string root = request.Name.LocalName;
            var reply = new XElement(root);
            if (root.StartsWith("SignOnOff"))
                SignOnOrEmulate(host, context, request, reply);
            else if (!context.SignedOn)
                reply.Add(new XElement("TransactionErrorCode", new XElement("Domain", "AppErrorSeverityLevel/1"), new XElement("Code", "1")),
                    new XElement("ErrText", new XElement("Text", "AGENT NOT SIGNED ON")));
            else if (root.StartsWith("QueueCount"))
                reply.Add(QueueCount(host, request.Descendants("QNum").First().Value));
            else if (root.StartsWith("ETicketRetrieval"))
                return host.Ticket(request.Descendants("TktNum").First().Value)
                    ?? new XElement(root, new XElement("EticketRetrieval", new XElement("ErrText", new XElement("Text", "TICKET NUMBER NOT FOUND"))));
            else if (root.StartsWith("FlightService"))
                reply.Add(FlightServices(host, request));
            else if (root.StartsWith("CarDescription"))
                return host.Description($"CAR-{Value(request, "CarV")}-{Value(request, "LocnCode")}") ?? new XElement(root, new XElement("CarDesc", new XElement("ErrText", "NO DESCRIPTION FOUND")));
            else if (root.StartsWith("HotelDescription"))
                return host.Description($"HTL-{Value(request, "HtlPropNum")}" + (request.Descendants("Keyword").Any() ? "-" + Value(request, "Keyword") : ""))
                    ?? new XElement(root, new XElement("HotelDescHeader", new XElement("HotelError", new XElement("Text", "PROPERTY NOT FOUND"))));
            else if (root.StartsWith("PNRBFManagement"))
                BookingFile(host, context, request, reply);
            else
                reply.Add(new XElement("ErrText", new XElement("Text", "REQUEST NOT SUPPORTED " + root)));
            return reply;
        }
    }

    private static string Value(XElement request, string name) => request.Descendants(name).FirstOrDefault()?.Value ?? string.Empty;

    private static void SignOnOrEmulate(HostData host, Context context, XElement request, XElement reply)
    {
        string num, text;
        if (request.Descendants("SignOnInfo").Any())
        {
            // Any non-empty sign-on and password are accepted, and no credential is checked,
            // unlike a live host, which refuses unknown agents or wrong passwords.
            bool ok = Value(request, "AgntSignOn").Length > 0 && Value(request, "Password").Length > 0;
            if (ok)
            {
                context.Agent = Value(request, "AgntSignOn");
                context.SignedOn = true;
            }
            num = ok ? "0" : "8";
            text = ok ? "SIGN-ON COMPLETE" : "INVALID SIGN ON OR PASSWORD";
        }
        else
        {
            string pcc = Value(request, "PCC");
            bool ok = host.KnownPcc(pcc);
            if (ok) context.Pcc = pcc;
            num = ok ? "0" : "5";
            text = ok ? "PROCEED/" + pcc : "INVALID PSEUDO CITY CODE";
        }
        reply.Add(new XElement("SecurityMessage", new XElement("Num", num), new XElement("Text", text)));
    }

    private static IEnumerable<XElement> QueueCount(HostData host, string queue)
    {
        foreach (var q in host.Queues.Where(q => queue.Length == 0 || q.Key == queue.TrimStart('0')).OrderBy(q => q.Key))
        {
            var count = new XElement("QueueCount", new XElement("HeaderCount",
                new XElement("TotPNRBFCnt", q.Value.Count), new XElement("QTitle", "QUEUE " + q.Key), new XElement("PCC", host.HomePcc),
                new XElement("QNum", q.Key), new XElement("QPNRBFCnt", q.Value.Count(e => e.Category == "0"))));
            // All of a category's entries are counted in one date range numbered 1, whatever their
            // dates, whereas a live host spreads them over its date ranges.
            foreach (var cat in q.Value.Where(e => e.Category != "0").GroupBy(e => e.Category).OrderBy(c => c.Key))
                count.Add(new XElement("CategoryDataCount", new XElement("Cat", cat.Key), new XElement("CatTitle", "CATEGORY " + cat.Key), new XElement("CatPNRCnt", cat.Count())),
                    new XElement("DateRangeCount", new XElement("DtRangeAry", new XElement("DtRangeInfo", new XElement("DtRange", "1"), new XElement("DtRangePNRCnt", cat.Count())))));
            yield return count;
        }
    }

    private static IEnumerable<XElement> FlightServices(HostData host, XElement request)
    {
        foreach (var seg in request.Descendants("FltSeg"))
        {
            var flight = host.Schedules.FirstOrDefault(f => f.Carrier == Value(seg, "AirV") && f.Flight == Value(seg, "FltNum"));
            if (flight == null) continue;
            // The journey time is always sent empty below, although each leg holds a Duration,
            // whereas a live host fills in the journey time of each leg.
            yield return new XElement("FltData", new XElement("AirV", flight.Carrier), new XElement("FltNum", flight.Flight), new XElement("StartDt", Value(seg, "Dt")), new XElement("NumLegs", flight.Legs.Count));
            foreach (var leg in flight.Legs)
                yield return new XElement("InFltLegData", new XElement("StartCity", leg.From), new XElement("EndCity", leg.To),
                    new XElement("StTerm", leg.DepTerminal), new XElement("EndTerm", leg.ArrTerminal), new XElement("Equip", leg.Equipment),
                    new XElement("JrnyTm", ""), new XElement("Meals", leg.Meals));
        }
    }

    private static void BookingFile(HostData host, Context context, XElement request, XElement reply)
    {
        bool display = request.Descendants("AreaInfoReq").Any();
        if (request.Descendants("Ignore").Any())
        {
            reply.Add(new XElement("Ignore", new XElement("TextMsg", "IGNORED")));
            MoveOnQueue(host, context, false);
        }
        var queueMods = request.Element("QueueMods");
        var end = request.Descendants("EndTransactRequest").FirstOrDefault();
        if (end != null && !End(host, context, end, queueMods, reply)) return;
        if (queueMods != null && end == null && !Queue(host, context, queueMods, reply)) return;
        var address = request.Descendants("PNRAddr").FirstOrDefault();
        if (address != null)
        {
            if (!host.Bookings.TryGetValue(Value(address, "RecLoc"), out var booking))
            {
                reply.Add(new XElement("TransactionErrorCode", new XElement("Domain", "AppErrorSeverityLevel/1"), new XElement("Code", "6")),
                    new XElement("ErrText", new XElement("Text", "INVALID RECORD LOCATOR")));
                return;
            }
            Open(context, booking);
        }
        if (request.Descendants("ETicketNumReq").Any())
            reply.Add(TicketNumbers(context));
        if (display) Display(host, context, reply);
    }

    public static void Open(Context context, Booking booking)
    {
        context.Current = booking;
        context.Working = booking == null ? null : new XElement(booking.Doc);
        context.Changes.Clear();
    }

    private static bool End(HostData host, Context context, XElement end, XElement queueMods, XElement reply)
    {
        string error = context.Current == null ? "NO BOOKING FILE TO END"
            : Value(end, "RcvdFrom").Trim().Length == 0 ? "RECEIVED FROM MISSING" : null;
        if (error == null && !context.Changes.Contains("CONTINUITY CHECKED") && Discontinuous(context.Working))
        {
            context.Changes.Add("CONTINUITY CHECKED");
            reply.Add(new XElement("EndTransaction", new XElement("EndTransactMessage", new XElement("TypeInd", "W"), new XElement("Text", "CHECK CONTINUITY"))));
            return false;
        }
        if (error != null)
        {
            reply.Add(new XElement("EndTransaction", new XElement("EndTransactMessage", new XElement("TypeInd", "E"), new XElement("Text", error))));
            return false;
        }
        var booking = context.Current;
        host.Save(booking, context.Working, context.Changes.Where(c => c != "CONTINUITY CHECKED"), Value(end, "RcvdFrom").Trim(), context);
        var result = new XElement("EndTransaction", new XElement("EndTransactResponse", new XElement("RecLoc", booking.RecLoc)));
        reply.Add(result);
        var places = queueMods?.Descendants("QueueCatInfo").ToList() ?? new List<XElement>();
        if (!places.Any() && context.OnQueue != null)
        {
            // Ending a booking worked from a queue takes it off the queue and shows the next one.
            if (!MoveOnQueue(host, context, true)) result.Add(Message("I", "QUEUE EMPTY"));
            return true;
        }
        if (places.Any())
        {
            if (context.OnQueue is var (q, _))
            {
                host.Queue(q).RemoveAll(e => e.RecLoc == booking.RecLoc);
                result.Add(Message("I", "OFF QUEUE"));
                context.OnQueue = null;
            }
            foreach (var place in places)
            {
                string cat = Value(place, "Cat").Length == 0 ? "0" : Value(place, "Cat");
                host.Queue(Value(place, "QNum")).Add(new QueueEntry { RecLoc = booking.RecLoc, Category = cat });
                booking.History.Insert(booking.History.Count - 2, $"AQ  Q{Value(place, "QNum")}C{cat} {(Value(place, "PCC").Length > 0 ? Value(place, "PCC") : host.HomePcc)}");
                result.Add(Message("I", $"ON Q {Value(place, "QNum")}"));
            }
        }
        Open(context, Value(end, "ETInd") == "R" ? booking : null);
        return true;
    }

    private static XElement Message(string type, string text) => new XElement("EndTransactMessage", new XElement("TypeInd", type), new XElement("Text", text));

    private static bool Discontinuous(XElement booking)
    {
        var segments = booking.Descendants().Where(e => e.Name == "AirSeg" || e.Name == "ARNK").ToList();
        for (int i = 1; i < segments.Count; i++)
            if (segments[i].Name == "AirSeg" && segments[i - 1].Name == "AirSeg"
                && Value(segments[i - 1], "EndAirp") != Value(segments[i], "StartAirp")
                && Value(segments[i - 1], "StartAirp") != Value(segments[i], "EndAirp"))
                return true;
        return false;
    }

    private static bool Queue(HostData host, Context context, XElement queueMods, XElement reply)
    {
        string text = null;
        if (queueMods.Element("QueueSignIn") is XElement signIn)
        {
            string q = Value(signIn, "QNum"), cat = Value(signIn, "Cat").Length == 0 ? "0" : Value(signIn, "Cat");
            var first = host.Queue(q).FirstOrDefault(e => e.Category == cat);
            if (first == null || !host.Bookings.ContainsKey(first.RecLoc)) text = "NOTHING ON QUEUE";
            else
            {
                context.OnQueue = (q, cat);
                Open(context, host.Bookings[first.RecLoc]);
            }
        }
        else if (queueMods.Element("QueueExitIgnore") != null)
        {
            text = context.OnQueue == null ? "NOT SIGNED INTO QUEUE" : "IGNORED - OFF QUEUE";
            context.OnQueue = null;
            Open(context, null);
        }
        else if (queueMods.Element("QueueRemove") != null)
        {
            if (context.OnQueue is not var (q, cat)) text = "NOT SIGNED INTO QUEUE";
            else
            {
                context.Current.History.Add($"XQ  Q{q}C{cat}");
                if (!MoveOnQueue(host, context, true)) text = "OFF QUEUE";
            }
        }
        if (text == null) return true;
        reply.Add(new XElement("QueueErrText", new XElement("TextMsg", new XElement("Txt", text))));
        return false;
    }

    /// <summary>Leaves the current booking (removing it from the queue or not) for the next one on the queue.</summary>
    private static bool MoveOnQueue(HostData host, Context context, bool remove)
    {
        if (context.OnQueue is not var (q, cat))
        {
            Open(context, null);
            return false;
        }
        var entries = host.Queue(q);
        int at = entries.FindIndex(e => e.Category == cat && e.RecLoc == context.Current?.RecLoc);
        if (remove && at >= 0) entries.RemoveAt(at);
        var next = entries.Skip(remove ? at : at + 1).FirstOrDefault(e => e.Category == cat);
        if (next == null) context.OnQueue = null;
        Open(context, next == null ? null : host.Bookings[next.RecLoc]);
        return next != null;
    }

    private static IEnumerable<XElement> TicketNumbers(Context context)
    {
        var numbers = context.Working?.Descendants("AdditionalPsgrFareInfo").Select(a => Value(a, "TkNum").Split('-')).Where(n => n[0].Length == 13).GroupBy(n => n[0]).Select(g => g.First())
            ?? Enumerable.Empty<string[]>();
        return new[] { new XElement("TicketNumberData", numbers.Select(n => new XElement("ETicketNum",
            new XElement("TkType", "E"), new XElement("AirV", n[0].Substring(0, 3)), new XElement("FirstTkNum", n[0].Substring(3)), new XElement("LastTkNum", n.Length > 1 ? n[1] : "")))) };
    }

    private static void Display(HostData host, Context context, XElement reply)
    {
        var booking = context.Working;
        string name = booking?.Descendants("LNameInfo").Select(l => Value(l, "LName")).FirstOrDefault() ?? "";
        var areas = new XElement("AAAAreaAry");
        foreach (char area in "ABCDE")
            areas.Add(new XElement("AAAAreaInfo", new XElement("AAAArea", area.ToString()), new XElement("PNRName", area == 'A' ? name : ""),
                new XElement("ActiveInd", area == 'A' ? "Y" : "N"), new XElement("AgntInitials", context.Agent.Substring(0, 2)),
                new XElement("AgntID", context.Agent), new XElement("AAACity", context.Pcc)));
        reply.Add(new XElement("SessionInfo", new XElement("AreaInfoResp", new XElement("Sys", "1G"), areas)));
        if (booking == null)
        {
            // An empty work area: a new booking file of this agent and office, with no record locator yet.
            reply.Add(new XElement("GenPNRInfo", new XElement("RecLoc"), new XElement("CreatingAgntSignOn", context.Pcc + context.Agent),
                new XElement("OwningAgncyPCC", context.Pcc), new XElement("CurAgncyPCC", context.Pcc), new XElement("CreationDt", DateTime.UtcNow.ToString("yyyyMMdd")),
                new XElement("InUseInd", "N"), new XElement("SimultaneousUpdInd", "N"), new XElement("OrigBkLocn", context.Pcc),
                new XElement("TkNumExistInd", "N"), new XElement("FareDataExistsInd", "N"), new XElement("QInd", "N"), new XElement("GlobInd", "N")));
            return;
        }
        reply.Add(booking.Elements().Where(e => e.Name != "SessionInfo").Select(e => new XElement(e)));
        foreach (var info in reply.Descendants("GenPNRInfo"))
        {
            info.SetElementValue("QInd", context.OnQueue == null ? "N" : "Y");
            info.SetElementValue("CurAgncyPCC", context.Pcc);
        }
    }
}
