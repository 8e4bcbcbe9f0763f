using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;
using Pelvirio.ApplicationFramework.GDS;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelvirio.ApplicationFramework.Common.GDS.BookingFile.Remarks
{
    public class RemarkFunctions
    {
        /// <summary>
		/// Use IGDS object .Normalize() first before calling this method so that segments are populated and remarks are associated
		/// </summary>
		public static void AddAssociatedRemarks(List<Segment> segments, List<ItineraryRmk> remarks)
        {
            segments.ForEach(seg => AddAssociatedRemarkToSegment(seg, remarks));
        }

        /// <summary>
        /// Use IGDS object .Normalize() first before calling this method so that segments are populated and remarks are associated
        /// </summary>
        public static void AddAssociatedRemarks(List<Segment> segments, IGDS myGDS)
        {
            List<ItineraryRmk> remarks = myGDS.RemarkTransactions.GetItineraryRemarksAssociated();
            AddAssociatedRemarks(segments, remarks);
        }

        /// <summary>
        /// Use IGDS object .Normalize() first before calling this method so that segments are populated and remarks are associated
        /// </summary>
        public static void AddAssociatedRemarks(List<Flight> flightSegs, List<Hotel> hotelSegs, List<Car> carSegs, List<Ancillary> auxSegs, List<Train> trainSegs, IGDS myGDS)
        {
            // The remarks are read once and shared by every segment type, so all lists are matched
            // against the same snapshot.
            List<ItineraryRmk> remarks = myGDS.RemarkTransactions.GetItineraryRemarksAssociated();
            AddAssociatedRemarks(flightSegs, hotelSegs, carSegs, auxSegs, trainSegs, remarks);
        }

        /// <summary>
        /// Use IGDS object .Normalize() first before calling this method so that segments are populated and remarks are associated
        /// </summary>
        public static void AddAssociatedRemarks(List<Flight> flightSegs, List<Hotel> hotelSegs, List<Car> carSegs, List<Ancillary> auxSegs, List<Train> trainSegs, List<ItineraryRmk> remarks)
        {
            // A null list of any segment type is skipped, so callers can pass null for types the
            // booking lacks.
            if (flightSegs != null)
            {
                flightSegs.ForEach(flt => AddAssociatedRemarkToSegment(flt, remarks));
            }

            if (hotelSegs != null)
            {
                hotelSegs.ForEach(htl => AddAssociatedRemarkToSegment(htl, remarks));
            }

            if (carSegs != null)
            {
                carSegs.ForEach(car => AddAssociatedRemarkToSegment(car, remarks));
            }

            if (auxSegs != null)
            {
                auxSegs.ForEach(aux => AddAssociatedRemarkToSegment(aux, remarks));
            }

            if (trainSegs != null)
            {
                trainSegs.ForEach(trn => AddAssociatedRemarkToSegment(trn, remarks));
            }
        }

        /// <summary>
        /// The text added is OrigData, the remark's raw text, in the order the remarks appear in
        /// the list.
        /// </summary>
        public static void AddAssociatedRemarkToSegment(Segment segment, List<ItineraryRmk> remarks)
        {
            // Only remarks flagged as associated count. A remark whose segment reference matches
            // several segments is copied to each of them, because remarks are never removed from
            // the shared list.
            IEnumerable<string> assocRemarks = remarks
                .Where(rmk => rmk.IsAssociated && (rmk.OrigSegmentAssociation.Contains(segment.OrigNumber, true)))
                .Select(rmk => rmk.OrigData);

            // A segment with no matching remark keeps whatever AssociatedRemarks it already had,
            // which may be null. A segment with matches gets a new list, so any earlier entries
            // are replaced rather than added to. The query runs twice, once for Any and once for
            // ToList.
            if (assocRemarks.Any())
            {
                segment.AssociatedRemarks = new List<string>();
                assocRemarks.ToList().ForEach(rmk => segment.AssociatedRemarks.Add(rmk));
            }
        }
    }
}
