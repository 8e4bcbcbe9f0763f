/*
 * Holds a section label with a caught exception. ExceptionDetails is worked out again on each read
 * from ErrorException by ExceptionParser.GetInnerException.
 */
using Pelvirio.ApplicationFramework.Shared.Helpers;
using System;

namespace DecoderSuite.Models
{
    public class ErrorMessages
    {
        public string ErrorSection { get; set; }
        public Exception ErrorException { get; set; }

        public string ExceptionDetails
        {
            get { return ExceptionParser.GetInnerException(ErrorException); }
        }
    }
}
