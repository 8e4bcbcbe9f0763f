/*
 * Carries one due or paid entry of a booking file: its kind, name, start time, text indicator and
 * the amount of money involved.
 */
using System;
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile
{
    public class DuePaidInfo : BookingFileItem
    {
        #region Properties

        public string Type { get; set; }
        public string Name { get; set; }
        public DateTime StartDateTime { get; set; }
        public string DuePaidTextIndicator { get; set; }
        public Money Amount { get; set; }
        #endregion
    }
}
