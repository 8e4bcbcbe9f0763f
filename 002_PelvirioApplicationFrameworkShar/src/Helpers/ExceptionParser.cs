using System;
using System.Text;


namespace Pelvirio.ApplicationFramework.Shared.Helpers
{
    public class ExceptionParser
    {
        /// <summary>
        /// Gets all Inner exception messages
        /// </summary>
        /// <param name="ex">An exception</param>
        /// <returns>A succcesive list of inner exceptions</returns>
        public static string GetInnerException(Exception ex)
        {   
            // Joins the message of the exception and of each inner exception, outermost first,
            // with a marker line before each inner one.
            StringBuilder sb = new StringBuilder();            

            sb.Append(ex.Message);
            Exception ie = ex.InnerException;
            while (ie != null)
            {
                sb.AppendFormat("{0}Inner Exception: {0}{1}", Environment.NewLine, ie.Message);
                ie = ie.InnerException;
            }
            return sb.ToString();
        }
    }
}
