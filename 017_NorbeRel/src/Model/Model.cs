/*
 * Settings models for processing options and a weekly schedule, with JSON property names given
 * explicitly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace NorbeRel.Model
{
    public class ProcessSettings
    {
        [JsonPropertyName("IgnoreExchange")]
        public bool IgnoreExchange { get; set; }

        [JsonPropertyName("IgnoreNDC")]
        public bool IgnoreNDC { get; set; }

        [JsonPropertyName("IgnoreLowCost")]
        public bool IgnoreLowCost { get; set; }
    }

    public class Schedule
    {
        [JsonPropertyName("ScheduleEnabled")]
        public bool ScheduleEnabled { get; set; }

        [JsonPropertyName("ScheduleSettings")]
        public List<ScheduleSetting> ScheduleSettings { get; set; }

        [JsonConstructor]
        public Schedule()
        {
            ScheduleSettings = new List<ScheduleSetting>();

            // Ensures the schedule holds one entry for each weekday, Monday to Sunday, in that
            // order.
            foreach (string day in (new string[] { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" , "Sunday"})){
                if (!ScheduleSettings.Any(s => s.Day == day))
                {
                    ScheduleSettings.Add(new ScheduleSetting { Day = day });
                }
            }
        }
    }

    public class ScheduleSetting
    {
        [JsonPropertyName("Time")]
        private string _time;
        public string Time
        {
            get => _time; 
            // A blank value becomes null, and a value matching digits-colon-digits is kept as
            // given. Any other value is parsed as an integer and formatted as "00:00", so "930"
            // becomes "09:30" and "7" becomes "00:07". A non-numeric value throws.
            set => _time = string.IsNullOrWhiteSpace(value) ? null : Regex.IsMatch(value, @"\d{1,2}:\d{2}") ? value : int.Parse(value).ToString("00:00");
        }
        [JsonPropertyName("DaysAhead")]
        public int? DaysAhead { get; set; }

        [JsonPropertyName("Day")]
        public string Day { get; set; }

        [JsonPropertyName("Run")]
        public bool Run { get; set; }
    }

}
