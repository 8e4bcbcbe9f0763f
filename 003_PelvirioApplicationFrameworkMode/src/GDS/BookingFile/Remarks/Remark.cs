/*
 * Base for every remark type, adding passenger name, Sabre name number and GDS remark type.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks
{
    public abstract class Remark : BookingFileItem
    {
        /// <summary>
        /// True only when OrigSegmentAssociation exists and its StarredString is neither "ALL" nor
        /// empty.
        /// </summary>
        public bool IsAssociated { get { return (this.OrigSegmentAssociation != null && this.OrigSegmentAssociation.StarredString != "ALL" && this.OrigSegmentAssociation.StarredString != ""); } }
        public PassengerName PaxName { get; set; }
        public string SabreNameNumber { get; set; }
        public string GDSRemarkType { get; set; }
    }
}
