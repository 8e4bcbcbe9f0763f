/*
 * General remark with two qualifier codes, creation time and confidentiality and history flags.
 * When the first stored qualifier is "*", the getters swap the two qualifiers, so the starred
 * marker always reads as the second one.
 */
using Pelvirio.ApplicationFramework.Models.General;
using System;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks
{
    public class GeneralRmk : Remark
    {
        private string _qualifierFirst; //RI, H, P, etc
        private string _qualifierSecond; //RM 

        public DateTime CreationDateTime { get; set; }
        public bool IsConfidential { get; set; }
        public bool IsHistorical { get; set; }

        /// <summary>
        /// With "*" and "RM" stored, this returns "RM". With "H" and "RM" stored, it returns "H".
        /// </summary>
        public string QualifierFirst
        {
            get
            {
                if (_qualifierFirst == "*")
                {
                    return _qualifierSecond;
                }
                else
                {
                    return _qualifierFirst;
                }
            }
            set { _qualifierFirst = value; }
        }

        /// <summary>
        /// Mirror of QualifierFirst: it returns "*" when that is the stored first qualifier, and
        /// otherwise returns the stored second one.
        /// </summary>
        public string QualifierSecond
        {
            get
            {
                if (_qualifierFirst == "*")
                {
                    return _qualifierFirst;
                }
                else
                {
                    return _qualifierSecond;
                }
            }
            set { _qualifierSecond = value; }
        }

        /// <summary>
        /// Joins the swapped getters, not the raw fields. "*" with "RM" gives "RM*", and "H" with
        /// "RM" gives "HRM".
        /// </summary>
        public string QualifiersJoined
        {
            get
            {
                return this.QualifierFirst + this.QualifierSecond;
            }
        }

    }
}
