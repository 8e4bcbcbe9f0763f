/*
 * Booking file item that tags an endorsement with its kind. When EndorsementType is never set, it
 * reads as SystemGenerated, the first enum member.
 */
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Fares
{
    public class FareEndorsement : BookingFileItem
    {
        public enum EndorsementInfo {SystemGenerated, AgentGenerated, Override, OverrideWithED, SystemRestriction, ReissueType, MaskEntered,
            Endorsement, InternalEndorsement, AirlineEndorsement, OnDEndorsement, ReissueFareRule, RefundableFareRule, Remark}

        public EndorsementInfo EndorsementType { get; set; }
    }
}
