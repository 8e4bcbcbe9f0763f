// Stand-in for the Ical.Net library, not the real library: only the members that 009
// ICSFileFunctions calls. It writes RFC 5545 iCalendar text: VEVENTs with UTC, floating or
// date-only times, escaped and folded lines.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Ical.Net.CalendarComponents;
using Ical.Net.DataTypes;

namespace Ical.Net
{
    public class Calendar
    {
        public List<CalendarEvent> Events { get; } = new List<CalendarEvent>();

        /// <summary>Creates an event that belongs to this calendar.</summary>
        public T Create<T>() where T : CalendarEvent, new()
        {
            var component = new T();
            Events.Add(component);
            return component;
        }
    }
}

namespace Ical.Net.CalendarComponents
{
    public class CalendarEvent
    {
        public string Uid { get; set; } = Guid.NewGuid().ToString();
        public CalDateTime Start { get; set; }
        public CalDateTime End { get; set; }
        public int Sequence { get; set; }
        public string Summary { get; set; }
        public string Location { get; set; }
        public string Description { get; set; }
        public List<KeyValuePair<string, string>> Properties { get; } = new List<KeyValuePair<string, string>>();

        public void AddProperty(string name, string value)
        {
            Properties.Add(new KeyValuePair<string, string>(name, value));
        }
    }
}

namespace Ical.Net.DataTypes
{
    /// <summary>A date-time: UTC when the value's Kind is Utc, floating otherwise, or a date alone.</summary>
    public class CalDateTime
    {
        public CalDateTime(DateTime value, bool hasTime)
        {
            Value = hasTime ? value : DateTime.SpecifyKind(value.Date, DateTimeKind.Unspecified);
            HasTime = hasTime;
        }

        public DateTime Value { get; }
        public bool HasTime { get; }

        public CalDateTime AddDays(int days)
        {
            return new CalDateTime(Value.AddDays(days), HasTime);
        }

        public CalDateTime AddHours(int hours)
        {
            return new CalDateTime(Value.AddHours(hours), true);
        }

        /// <summary>The property's parameters and value, e.g. ";VALUE=DATE:20260103" or ":20260103T101500Z".</summary>
        internal string ToICalendar()
        {
            // This stub has no time zones, so a time is written as UTC or floating. Ical.Net adds
            // a TZID parameter for a zoned time.
            if (!HasTime)
                return ";VALUE=DATE:" + Value.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            return ":" + Value.ToString("yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture) + (Value.Kind == DateTimeKind.Utc ? "Z" : string.Empty);
        }
    }
}

namespace Ical.Net.Serialization
{
    public class CalendarSerializer
    {
        public string SerializeToString(Calendar calendar)
        {
            var lines = new List<string> { "BEGIN:VCALENDAR", "VERSION:2.0", "PRODID:-//Pelvirio//Ical.Net stand-in//EN" };
            string stamp = DateTime.UtcNow.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture);
            foreach (CalendarEvent e in calendar.Events)
            {
                lines.Add("BEGIN:VEVENT");
                lines.Add("UID:" + Escape(e.Uid));
                lines.Add("DTSTAMP:" + stamp);
                if (e.Start != null) lines.Add("DTSTART" + e.Start.ToICalendar());
                if (e.End != null) lines.Add("DTEND" + e.End.ToICalendar());
                lines.Add("SEQUENCE:" + e.Sequence.ToString(CultureInfo.InvariantCulture));
                if (e.Summary != null) lines.Add("SUMMARY:" + Escape(e.Summary));
                if (e.Location != null) lines.Add("LOCATION:" + Escape(e.Location));
                if (e.Description != null) lines.Add("DESCRIPTION:" + Escape(e.Description));
                lines.AddRange(e.Properties.Select(p => p.Key + ":" + Escape(p.Value)));
                lines.Add("END:VEVENT");
            }
            lines.Add("END:VCALENDAR");
            return string.Concat(lines.Select(l => Fold(l) + "\r\n"));
        }

        private static string Escape(string text)
        {
            return text.Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,")
                .Replace("\r\n", "\\n").Replace("\n", "\\n").Replace("\r", "\\n");
        }

        /// <summary>Lines longer than 75 octets continue on lines starting with a space (RFC 5545 3.1).</summary>
        private static string Fold(string line)
        {
            var folded = new StringBuilder();
            int octets = 0;
            for (int i = 0; i < line.Length; i++)
            {
                int width = char.IsHighSurrogate(line[i]) && i + 1 < line.Length ? 2 : 1;
                int size = Encoding.UTF8.GetByteCount(line.ToCharArray(i, width));
                if (octets + size > 75)
                {
                    folded.Append("\r\n ");
                    octets = 1;
                }
                folded.Append(line, i, width);
                octets += size;
                i += width - 1;
            }
            return folded.ToString();
        }
    }
}
