/*
 * Remark carrying a keyword and a flag marking it as a Sabre form-of-payment remark.
 */
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks
{
    public class InvoiceRmk : Remark
    {
        public string Keyword { get; set; }
        public bool IsSabreFOPRmk { get; set; }
    }
}
