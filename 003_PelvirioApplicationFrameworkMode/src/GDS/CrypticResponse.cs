using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelvirio.ApplicationFramework.Models.GDS
{
    /// <summary>
    /// The answer to the last terminal entry: the raw reply and its screen lines by number.
    /// </summary>
    public class CrypticResponse : BaseModel
    {
        public CrypticResponse()
        {
            Clear();
        }

        #region Properties

        public string RawResponse { get; set; }
        public Dictionary<int, string> ResponseLines { get; set; }
        public bool ErrorReturned { get; set; }
        public string LastEntrySent { get; set; }
        public string SecurityToken { get; set; }
        public string ConnectionNameUsed { get; set; }

        #endregion

        public void Clear()
        {
            RawResponse = string.Empty;
            ResponseLines = new Dictionary<int, string>();
            ErrorReturned = false;
            LastEntrySent = string.Empty;
        }

        /// <summary>
        /// The screen text: the response lines in order, one a line, or the raw reply when no lines
        /// were read (some connectors keep the reply's XML in RawResponse).
        /// </summary>
        public override string ToString()
        {
            if (ResponseLines != null && ResponseLines.Any())
            {
                return string.Join(Environment.NewLine, ResponseLines.OrderBy(rl => rl.Key).Select(rl => rl.Value));
            }
            return RawResponse ?? string.Empty;
        }
    }
}
