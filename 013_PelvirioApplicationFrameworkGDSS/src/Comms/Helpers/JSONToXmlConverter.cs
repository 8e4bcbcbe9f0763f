using System;
using System.Xml.Linq;
using Newtonsoft.Json;
using Pelvirio.ApplicationFramework.Shared.Helpers;


namespace Pelvirio.ApplicationFramework.GDS.Sabre.Comms.Helpers
{
    /// <summary>
    /// Wraps the JSON under a "ZENMETRARoot" element, which lets a top-level JSON array or several
    /// top-level properties still form one XML document.
    /// </summary>
    public class JSONToXMLConverter
    {
        public static XDocument ConvertJSONStringtoXML(string jsonString) {

            XDocument xmlDoc = new XDocument();
            try {
                // On a parse failure an empty XDocument is returned and the error is recorded in
                // the structured cache instead of being thrown.
                xmlDoc = JsonConvert.DeserializeXNode(jsonString, "ZENMETRARoot");
            } catch (Exception e) {
                if (GDSConnector.TransactionLoggingOn) {
                    FilePathUtils.SaveZENMETRATransLog(FilePathUtils.ZENMETRATransLogType.GDSPNR, jsonString, xmlDoc, e);
                }
                GDSCache.LastStructuredResponse.ErrorReturned = true;
                GDSCache.LastStructuredResponse.ErrorMessages = new System.Collections.Generic.List<string>() { e.Message };
            }
            return xmlDoc;
        }
    }
}
