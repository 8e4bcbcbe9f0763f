/*
 * Describes a coded status of a given kind, filling its long, short and common names and its group
 * lazily from one Decoders.GetStatusInfo call keyed by the code and the kind's enum name. Each
 * getter that finds its guard field empty repeats that call and refreshes all four cached fields
 * together, so whichever property is read first also fills the rest.
 */
using DalmeVia.EncodeDecode;
using Pelvirio.ApplicationFramework.Shared.WebApiServices;

namespace Pelvirio.ApplicationFramework.Models.General
{
    public class Status : BaseModel
    {
        public enum StatusType
        {
            Status,
            Action,
            ETicket,
            Fare,
            TicketStatus,
            TicketState,
            Special,
            Segment,
            Code,
            Booking,
            AirTravel
        }

        private string _statusGroup;
        private string _name = string.Empty;
        private string _shortName = string.Empty;
        private string _commonName = string.Empty;

        public Status()
        {
            Type = StatusType.Status;
        }

        public Status(string code, StatusType type)
        {
            Code = code;
            Type = type;
        }

        public string Code { get; set; }
        
        public string Name
        {
            get
            {
                // There is no done flag: when the lookup yields an empty long name, every later
                // read of Name or ShortName calls the decoder again.
                if (!string.IsNullOrEmpty(Code) && string.IsNullOrEmpty(_name))
                {
                    // Type.ToString() sends the enum member's name, so StatusType.ETicket is
                    // looked up as "ETicket".
                    StatusInfoRespDto info = Decoders.GetStatusInfo(Code, Type.ToString());
                    _name = info.LongName;
                    _statusGroup = info.CodeGroup;
                    _shortName = info.ShortName;
                    _commonName = info.CommonName;
                }
                return _name;
            }
        }

        public string ShortName
        {
            get
            {
                if (!string.IsNullOrEmpty(Code) && string.IsNullOrEmpty(_name))
                {
                    StatusInfoRespDto info = Decoders.GetStatusInfo(Code, Type.ToString());
                    _name = info.LongName;
                    _statusGroup = info.CodeGroup;
                    _shortName = info.ShortName;
                    _commonName = info.CommonName;
                }
                return _shortName;
            }
        }

        public string CommonName
        {
            get
            {
                // Guards on _commonName rather than _name, so a status whose common name comes
                // back empty is looked up again on each read even after Name has been filled.
                if (!string.IsNullOrEmpty(Code) && string.IsNullOrEmpty(_commonName))
                {
                    StatusInfoRespDto info = Decoders.GetStatusInfo(Code, Type.ToString());
                    _name = info.LongName;
                    _statusGroup = info.CodeGroup;
                    _shortName = info.ShortName;
                    _commonName = info.CommonName;
                }
                return _commonName;
            }
        }

        public string StatusGroup
        {
            get
            {
                if (!string.IsNullOrEmpty(Code) && string.IsNullOrEmpty(_statusGroup))
                {
                    StatusInfoRespDto info = Decoders.GetStatusInfo(Code, Type.ToString());
                    _name = info.LongName;
                    _statusGroup = info.CodeGroup;
                    _shortName = info.ShortName;
                    _commonName = info.CommonName;
                }
                return _statusGroup;
            }
            // A group set here is overwritten if a later read of Name, ShortName or CommonName
            // triggers a lookup.
            set { _statusGroup = value; }
        }

        public StatusType Type { get; set; }
    }
}
