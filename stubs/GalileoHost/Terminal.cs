// Part of the Galileo host stand-in: terminal (cryptic) entries, answered as a 64-column screen from the held
// bookings and schedules. Long displays are paged: MD moves down, MT back to the top, A* to the next availability.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace GalileoHost;

public static class Terminal
{
    private static readonly CultureInfo En = CultureInfo.InvariantCulture;

    public static string Answer(HostData host, Context context, string entry)
    {
        lock (host.Lock)
        {
            entry = entry.Trim().ToUpperInvariant();
            List<string> rows = context.SignedOn || entry == "SOF" ? Rows(host, context, entry) : new List<string> { "AGENT NOT SIGNED ON" };
            var screen = new StringBuilder();
            foreach (string row in rows) screen.Append(row.Length >= HostData.Width ? row : row.PadRight(HostData.Width));
            return screen.ToString();
        }
    }

    private static string Day(DateTime date) => date.ToString("ddMMM", En).ToUpper();
    private static string Day(string hostDate) => Day(DateTime.ParseExact(hostDate, "yyyyMMdd", En));
    private static string V(XElement e, string name) => e.Element(name)?.Value ?? string.Empty;

    private static DateTime ParseDay(string ddMMM)
    {
        var date = DateTime.ParseExact(ddMMM, "ddMMM", En);
        return date < DateTime.Today.AddDays(-1) ? date.AddYears(1) : date;
    }

    private static List<string> Rows(HostData host, Context context, string entry)
    {
        Match m;
        if (entry == "SOF")
        {
            context.SignedOn = false;
            Structured.Open(context, null);
            return new List<string> { "SIGN-OFF COMPLETE" };
        }
        if ((m = Regex.Match(entry, @"^SEM/(\w+)/AG$")).Success)
        {
            if (!host.KnownPcc(m.Groups[1].Value)) return new List<string> { "INVALID PSEUDO CITY CODE" };
            context.Pcc = m.Groups[1].Value;
            return new List<string> { "PROCEED/" + context.Pcc };
        }
        if (entry == "MD" || entry == "MT")
        {
            if (context.Screen.Count == 0) return new List<string> { "NOTHING TO SCROLL" };
            context.ScreenPage = entry == "MT" ? 0 : context.ScreenPage + 1;
            return Page(context.Screen, context.ScreenPage, "END OF DISPLAY");
        }
        if (entry == "*H") return Show(context, History(context));
        if (entry == "*SVC") return Co2(host, context);
        if ((m = Regex.Match(entry, @"^TT([A-Z0-9]{2})(\d{1,4})/(\d{2}[A-Z]{3})([A-Z]{3})([A-Z]{3})$")).Success) return Legs(host, m);
        if ((m = Regex.Match(entry, @"^FL((?:[A-Z]{3}){2,})$")).Success) return Mileage(host, m.Groups[1].Value);
        if ((m = Regex.Match(entry, @"^TT([A-Z]{3})([A-Z]{3})(\d{2}[A-Z]{3})$")).Success) return Show(context, Timetable(host, m));
        if ((m = Regex.Match(entry, @"^FS(\d{2}[A-Z]{3})([A-Z]{3})([A-Z]{3})$")).Success) return Show(context, Shopping(host, m));
        if ((m = Regex.Match(entry, @"^A(\d{2}[A-Z]{3})([A-Z]{3})([A-Z]{3})$")).Success)
        {
            context.AvailabilityRequest = new List<string> { m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value };
            context.ScreenPage = 0;
            return Availability(host, context, false, 0);
        }
        if (entry == "A*" && context.AvailabilityRequest != null)
        {
            context.ScreenPage++;
            return Availability(host, context, false, 0);
        }
        if ((m = Regex.Match(entry, @"^A@#(\d+)$")).Success && context.AvailabilityRequest != null)
            return Availability(host, context, true, int.Parse(m.Groups[1].Value));
        if ((m = Regex.Match(entry, @"^(NP|DI|RI)\.(.+)$")).Success) return Remark(context, m.Groups[1].Value, m.Groups[2].Value);
        if ((m = Regex.Match(entry, @"^QB(\d+)/(\d+)-(\d+)$")).Success) return MoveQueue(host, m);
        if ((m = Regex.Match(entry, @"^LD/Q(\d+)(?:C(\d+))?/(\d{2}[A-Z]{3}\d{2})-(\d{2}[A-Z]{3}\d{2})/(\w+)(?:/(\w+))?$")).Success) return BookingList(host, context, m);
        return new List<string> { "INVALID FORMAT" };
    }

    private static List<string> Show(Context context, List<string> display)
    {
        context.Screen = display;
        context.ScreenPage = 0;
        return Page(display, 0, "END OF DISPLAY");
    }

    private static List<string> Page(List<string> display, int page, string last)
    {
        var rows = display.Skip(page * HostData.PageLines).Take(HostData.PageLines).ToList();
        if ((page + 1) * HostData.PageLines >= display.Count) rows.Add(last);
        return rows;
    }

    private static List<string> History(Context context)
    {
        if (context.Current == null) return new List<string> { "NO B.F. TO DISPLAY" };
        var doc = context.Current.Doc;
        var info = doc.Descendants("GenPNRInfo").First();
        var rows = new List<string> { $"{context.Current.RecLoc}  BOOKING FILE HISTORY", "** ORIGINAL CREATOR **" };
        foreach (var name in doc.Descendants("FNameInfo"))
            rows.Add($"AN  {V((XElement)name.ElementsBeforeSelf("LNameInfo").Last(), "LName")}/{V(name, "FName")}");
        foreach (var seg in doc.Descendants("AirSeg"))
            rows.Add($"AS  {V(seg, "AirV")}{V(seg, "FltNum")} {V(seg, "BIC")} {Day(V(seg, "Dt"))} {V(seg, "StartAirp")}{V(seg, "EndAirp")} HS{V(seg, "NumPsgrs")}");
        rows.Add("RCVD-" + V(info, "CreatingAgntSignOn"));
        rows.Add($"    {V(info, "CreatingAgntSignOn")}/{V(info, "OwningAgncyPCC")} 0000Z/{Day(V(info, "CreationDt"))}");
        rows.AddRange(context.Current.History);
        return rows;
    }

    private static IEnumerable<Leg> LegsBetween(HostData host, string from, string to) =>
        host.Schedules.SelectMany(f => f.Legs).Where(l => l.From == from && l.To == to);

    private static List<string> Co2(HostData host, Context context)
    {
        if (context.Working == null) return new List<string> { "NO B.F. TO DISPLAY" };
        var rows = new List<string> { "SERVICE INFORMATION - CO2 PER PASSENGER" };
        int economy = 0, premium = 0, flights = 0;
        foreach (var seg in context.Working.Descendants("AirSeg"))
        {
            var flight = host.Schedules.FirstOrDefault(f => f.Carrier == V(seg, "AirV") && f.Flight == V(seg, "FltNum"));
            if (flight == null) continue;
            flights++;
            foreach (var leg in flight.Legs)
            {
                rows.Add($"{leg.From}{leg.To} CO2 ECONOMY {leg.Co2Economy} KG PREMIUM {leg.Co2Premium} KG");
                economy += leg.Co2Economy;
                premium += leg.Co2Premium;
            }
        }
        if (flights > 1) rows.Add($"TOTAL  CO2 ECONOMY {economy} KG PREMIUM {premium} KG");
        return rows;
    }

    private static List<string> Legs(HostData host, Match m)
    {
        var flight = host.Schedules.FirstOrDefault(f => f.Carrier == m.Groups[1].Value && f.Flight == m.Groups[2].Value);
        if (flight == null) return new List<string> { "INVALID FLIGHT NUMBER" };
        var rows = new List<string> { $"{flight.Carrier} {flight.Flight} {m.Groups[3].Value}" };
        int dayChange = 0;
        Leg previous = null;
        foreach (var leg in flight.Legs)
        {
            string start = Change(dayChange);
            dayChange += leg.DayChange;
            string end = Change(dayChange);
            string ground = previous == null ? "" : (TimeSpan.ParseExact(leg.Dep, "hhmm", En) - TimeSpan.ParseExact(previous.Arr, "hhmm", En)).Add(TimeSpan.FromDays(1)).ToString(@"h\:mm");
            rows.Add($"{leg.From} {leg.DepTerminal,-2} {leg.Dep}{start} {leg.To} {leg.ArrTerminal,-2} {leg.Arr}{end} {leg.Equipment,-3} {leg.Duration,5} {ground,5}".TrimEnd());
            previous = leg;
        }
        return rows;
    }

    private static List<string> Mileage(HostData host, string points)
    {
        var rows = new List<string> { "MILEAGE" };
        for (int i = 0; i + 6 <= points.Length; i += 3)
        {
            string from = points.Substring(i, 3), to = points.Substring(i + 3, 3);
            var leg = LegsBetween(host, from, to).FirstOrDefault();
            rows.Add(leg == null ? $"{from} {to} NO MILEAGE" : $"{from} {to} {leg.Miles,6}");
        }
        return rows;
    }

    private static IEnumerable<ScheduledFlight> Operating(HostData host, string from, string to, DateTime date) =>
        host.Schedules.Where(f => f.From == from && f.To == to && f.Days.Contains(((int)date.DayOfWeek + 6) % 7 + 1 + "")).OrderBy(f => f.Dep);

    /// <summary>The screens' day-change mark: blank, # next day, * two days later, - the day before.</summary>
    private static string Change(int days) => days == 0 ? " " : days == 1 ? "#" : days == 2 ? "*" : "-";

    private static List<string> Timetable(HostData host, Match m)
    {
        var start = ParseDay(m.Groups[3].Value);
        var until = start.AddDays(6);
        var rows = new List<string> { $"TIMETABLE {m.Groups[1].Value}{m.Groups[2].Value} {start.ToString("ddMMMyy", En).ToUpper()} - {until.ToString("ddMMMyy", En).ToUpper()}" };
        foreach (var f in host.Schedules.Where(f => f.From == m.Groups[1].Value && f.To == m.Groups[2].Value).OrderBy(f => f.Dep))
        {
            string days = string.Concat("1234567".Select(d => f.Days.Contains(d) ? d : '.'));
            rows.Add($"{days} {f.From} {f.Dep}  {f.Carrier}{f.Flight,5} {f.To} {f.Arr}{Change(f.DayChange)} {f.Legs.First().Equipment,-3} {f.Legs.Count - 1}");
        }
        if (rows.Count == 1) rows.Add("NO FLIGHTS FOUND");
        return rows;
    }

    private static List<string> Shopping(HostData host, Match m)
    {
        var date = ParseDay(m.Groups[1].Value);
        var rows = new List<string> { $"FARE SHOPPING {m.Groups[2].Value}{m.Groups[3].Value} {date.ToString("ddMMMyy", En).ToUpper()}" };
        int option = 1;
        foreach (var f in Operating(host, m.Groups[2].Value, m.Groups[3].Value, date).Where(f => f.Fare != null).OrderBy(f => decimal.Parse(f.Fare, En)))
        {
            rows.Add($"{option++,2} {f.Currency} {f.Fare,10} PUBLISHED");
            rows.Add($"     {f.Carrier}{f.Flight,5} {f.FareBasis.Substring(0, 1)} {Day(date)} {f.From}{f.To} {f.Dep} {f.Arr}{Change(f.DayChange)} {f.Legs.First().Equipment,-3} {f.Legs.Count - 1} {f.FareBasis}");
        }
        if (option == 1) rows.Add("NO FARES FOUND");
        return rows;
    }

    private const int AvailabilityLines = 5, ClassesShown = 8;

    private static List<string> Availability(HostData host, Context context, bool oneLine, int line)
    {
        var request = context.AvailabilityRequest;
        var date = ParseDay(request[0]);
        var all = Operating(host, request[1], request[2], date).ToList();
        var page = all.Skip(context.ScreenPage * AvailabilityLines).Take(AvailabilityLines).ToList();
        if (oneLine && (line < 1 || line > page.Count)) return new List<string> { "INVALID LINE NUMBER" };
        var rows = new List<string> { $"** AVAILABILITY ** {date.ToString("ddMMMyy", En).ToUpper()} {date.ToString("ddd", En).ToUpper()} {request[1]}/{request[2]}" };
        for (int i = 0; i < page.Count; i++)
        {
            if (oneLine && i + 1 != line) continue;
            var f = page[i];
            var classes = f.Classes.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            rows.Add($"{i + 1,2} {f.Carrier}{f.Flight,5} {string.Join(" ", classes.Take(ClassesShown)).PadRight(ClassesShown * 3 - 1)} {f.From}{f.To} {f.Dep} {f.Arr}{Change(f.DayChange)} {f.Legs.First().Equipment,-3} {f.Legs.Count - 1}");
            if (oneLine && classes.Length > ClassesShown)
                rows.Add(new string(' ', 11) + string.Join(" ", classes.Skip(ClassesShown)));
        }
        if (!oneLine)
            rows.Add((context.ScreenPage + 1) * AvailabilityLines < all.Count ? "MORE FLIGHTS >A*" : "NO MORE LATER FLIGHTS");
        return rows;
    }

    private static List<string> Remark(Context context, string kind, string text)
    {
        if (context.Working == null) return new List<string> { "NO B.F. TO MODIFY" };
        var now = DateTime.UtcNow;
        XElement element;
        Match m;
        switch (kind)
        {
            case "NP":
                string qualifier = (m = Regex.Match(text, @"^([A-Z]{1,2})\*(.*)$")).Success ? m.Groups[1].Value : "";
                element = new XElement("GenRmkInfo", new XElement("GenRmkNum", context.Working.Descendants("GenRmkInfo").Count() + 1),
                    new XElement("CreationDt", now.ToString("yyyyMMdd", En)), new XElement("CreationTm", now.ToString("HHmm", En)),
                    new XElement("GenlRmkQual", qualifier), new XElement("GenRmk", m.Success ? m.Groups[2].Value : text));
                context.Changes.Add("DA  NP." + text);
                break;
            case "DI":
                if (!(m = Regex.Match(text, @"^([A-Z]{2})-(.+)$")).Success) return new List<string> { "INVALID FORMAT" };
                element = new XElement("InvoiceRmk", new XElement("ItemNum", context.Working.Descendants("InvoiceRmk").Count() + 1),
                    new XElement("Keyword", m.Groups[1].Value), new XElement("Rmk", m.Groups[2].Value));
                context.Changes.Add("DA  DI." + text);
                break;
            default:
                m = Regex.Match(text, @"^S(\d+)\*(.*)$");
                element = new XElement("ItinRmk", new XElement("RmkNum", context.Working.Descendants("ItinRmk").Count() + 1),
                    new XElement("SegNum", m.Success ? m.Groups[1].Value : ""), new XElement("Rmk", m.Success ? m.Groups[2].Value : text));
                context.Changes.Add("AI  RI." + text);
                break;
        }
        var last = context.Working.Descendants(element.Name).LastOrDefault();
        if (last != null) last.AddAfterSelf(element); else (context.Working.Element("PNRBFRetrieve") ?? context.Working).Add(element);
        return new List<string> { " *" };
    }

    private static List<string> MoveQueue(HostData host, Match m)
    {
        var from = host.Queue(m.Groups[1].Value);
        var moving = from.Take(int.Parse(m.Groups[3].Value)).ToList();
        from.RemoveRange(0, moving.Count);
        host.Queue(m.Groups[2].Value).AddRange(moving);
        return new List<string> { $"{moving.Count} BOOKING FILES MOVED TO Q{m.Groups[2].Value.TrimStart('0')}" };
    }

    private static List<string> BookingList(HostData host, Context context, Match m)
    {
        DateTime start = DateTime.ParseExact(m.Groups[3].Value, "ddMMMyy", En), end = DateTime.ParseExact(m.Groups[4].Value, "ddMMMyy", En);
        string pcc = m.Groups[6].Success ? m.Groups[6].Value : context.Pcc, category = m.Groups[2].Success ? m.Groups[2].Value : "0";
        if (m.Groups[5].Value != "ALL") return new List<string> { "INVALID SEARCH CRITERIA" };
        var queue = host.Queue(m.Groups[1].Value);
        var found = host.Bookings.Values.Where(b => b.Doc.Descendants("OwningAgncyPCC").Any(p => p.Value == pcc)
            && b.Doc.Descendants("AirSeg").Any(s => DateTime.ParseExact(V(s, "Dt"), "yyyyMMdd", En) is var d && d >= start && d <= end)).ToList();
        if (found.Count == 0) return new List<string> { "NO MATCHING BOOKING FILES FOUND" };
        foreach (var booking in found.Where(b => !queue.Any(e => e.RecLoc == b.RecLoc && e.Category == category)))
            queue.Add(new QueueEntry { RecLoc = booking.RecLoc, Category = category });
        return new List<string> { $"{found.Count} BOOKING FILES ON QUEUE {m.Groups[1].Value}" };
    }
}
