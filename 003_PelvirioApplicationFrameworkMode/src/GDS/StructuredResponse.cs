/*
 * Holds the reply to the last structured request as XML or JSON text, with its error flag and
 * messages. The constructor calls Clear, so the document and lists start non-null. Clear resets
 * every field except SecurityToken.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.Models.GDS
{
    /// <summary>
    /// The answer to the last structured (XML or JSON) request.
    /// </summary>
    public class StructuredResponse : BaseModel
    {
        public StructuredResponse()
        {
            Clear();
        }

        #region Properties

        public XDocument RawResponse { get; set; }
        public string JSONResponse { get; set; }
        public bool ErrorReturned { get; set; }
        public List<string> ErrorMessages { get; set; }
        public string LastEntrySent { get; set; }
        public string SecurityToken { get; set; }

        #endregion

        public void Clear()
        {
            RawResponse = new XDocument();
            JSONResponse = string.Empty;
            ErrorReturned = false;
            ErrorMessages = new List<string>();
            LastEntrySent = string.Empty;
        }

        public override string ToString()
        {
            // After Clear, RawResponse is an empty XDocument rather than null. Its text is then
            // empty, so a JSON-only reply comes back as an empty string unless RawResponse is set
            // to null.
            return RawResponse?.ToString() ?? JSONResponse ?? string.Empty;
        }
    }
}
