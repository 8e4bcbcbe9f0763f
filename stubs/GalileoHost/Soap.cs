// Part of the Galileo host stand-in: the SOAP envelope of the XML Select operations.
using System.Text;
using System.Xml.Linq;

namespace GalileoHost;

public class HostFault : Exception
{
    public HostFault(string message) : base(message) { }
}

public static class Soap
{
    public static readonly XNamespace Env = "http://schemas.xmlsoap.org/soap/envelope/";
    public static readonly XNamespace Ws = "http://webservices.galileo.com";

    public static XElement Dispatch(HostData host, XElement operation)
    {
        string Arg(string name) => operation.Element(Ws + name)?.Value ?? string.Empty;
        XElement XmlArg(string name) => operation.Element(Ws + name)?.Elements().FirstOrDefault();
        string op = operation.Name.LocalName;
        object result;
        switch (op)
        {
            case "BeginSession":
                result = host.BeginSession(Arg("Profile"));
                break;
            case "EndSession":
                host.EndSession(Arg("Token"));
                return new XElement(Ws + "EndSessionResponse");
            case "SubmitXml":
                result = Structured.Answer(host, host.ContextForProfile(Arg("Profile")), NoNamespace(XmlArg("Request")));
                break;
            case "SubmitXmlOnSession":
                result = Structured.Answer(host, host.ContextForToken(Arg("Token")), NoNamespace(XmlArg("Request")));
                break;
            case "SubmitTerminalTransaction":
                result = Terminal.Answer(host, host.ContextForToken(Arg("Token")), Arg("Request"));
                break;
            default:
                // Any operation other than these five ends in a SOAP fault in this stub, while the
                // live XML Select service offers further operations.
                throw new HostFault("Operation not supported: " + op);
        }
        return new XElement(Ws + op + "Response", new XElement(Ws + op + "Result", result));
    }

    private static XElement NoNamespace(XElement request)
    {
        if (request == null) throw new HostFault("Request element missing");
        foreach (var e in request.DescendantsAndSelf()) e.Name = e.Name.LocalName;
        return request;
    }

    public static XElement Fault(string code, string text) =>
        new XElement(Env + "Fault", new XElement("faultcode", code), new XElement("faultstring", text));

    public static async Task Write(HttpContext http, int status, XElement content)
    {
        var envelope = new XElement(Env + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Env.NamespaceName),
            new XElement(Env + "Body", content));
        http.Response.StatusCode = status;
        http.Response.ContentType = "text/xml; charset=utf-8";
        await http.Response.WriteAsync(envelope.ToString(SaveOptions.DisableFormatting), Encoding.UTF8);
    }
}
