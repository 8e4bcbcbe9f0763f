// Stand-in for the Amadeus Web Services SOAP endpoint (not the real service): the body's message is turned
// into the JSON form HostState answers, and the answer is sent back as XML in a SOAP envelope with a session
// header; cryptic screens start "/$" as the service gives them. Sign-in is not checked.
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace AmadeusHub
{
    public static class SoapEndpoint
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Session = "http://xml.amadeus.com/2010/06/Session_v3";
        private static int _sessions;

        public static string Answer(XDocument request, HostState host)
        {
            XElement message = request.Root.Element(Soap + "Body").Elements().First();
            XElement session = request.Descendants(Session + "Session").FirstOrDefault();
            string status = (string)session?.Attribute("TransactionStatusCode") ?? "Start";
            string sessionId = status == "Start" ? "STANDIN" + (++_sessions).ToString("D4") : session.Element(Session + "SessionId").Value;
            int sequence = status == "Start" ? 1 : (int)session.Element(Session + "SequenceNumber") + 1;

            XElement reply;
            string name = message.Name.LocalName;
            if (name == "Command_Cryptic")
                reply = new XElement("Command_CrypticReply", new XElement("longTextString", new XElement("textStringDetails", "/$" + host.Cryptic(Text(message, "textStringDetails")))));
            else if (name == "Security_SignOut")
                reply = new XElement("Security_SignOutReply", new XElement("processStatus", new XElement("statusCode", "P")));
            else
                reply = ToXml(host.Structured(new JsonObject { [name] = ToJson(message) }).First()).First();

            return new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soapenv", Soap),
                new XElement(Soap + "Header",
                    new XElement(Session + "Session", new XAttribute("TransactionStatusCode", status == "End" ? "End" : "InSeries"),
                        new XElement(Session + "SessionId", sessionId),
                        new XElement(Session + "SequenceNumber", sequence),
                        new XElement(Session + "SecurityToken", "TOKEN" + sessionId))),
                new XElement(Soap + "Body", reply))).ToString();
        }

        private static string Text(XElement message, string name)
        {
            return message.Descendants().First(e => e.Name.LocalName == name).Value;
        }

        private static JsonNode ToJson(XElement element)
        {
            if (!element.HasElements) return JsonValue.Create(element.Value);
            var obj = new JsonObject();
            foreach (var group in element.Elements().GroupBy(e => e.Name.LocalName))
                obj[group.Key] = group.Count() == 1 ? ToJson(group.First()) : new JsonArray(group.Select(ToJson).ToArray());
            return obj;
        }

        private static IEnumerable<XElement> ToXml(KeyValuePair<string, JsonNode> property)
        {
            foreach (var item in property.Value is JsonArray array ? array.ToArray() : new[] { property.Value })
                yield return item is JsonObject obj
                    ? new XElement(property.Key, obj.SelectMany(ToXml))
                    : new XElement(property.Key, item?.ToString() ?? "");
        }
    }
}
