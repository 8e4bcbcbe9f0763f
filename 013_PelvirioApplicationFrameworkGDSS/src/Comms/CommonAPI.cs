using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.Sabre.Comms
{
    /// <summary>
    /// The SOAP and REST transport shared by the web services and desktop links: posts a request,
    /// keeps the whole reply envelope and hands back the payload of its body.
    /// </summary>
    public class CommonAPI
    {
        private static readonly XNamespace SoapEnvelope = "http://schemas.xmlsoap.org/soap/envelope/";

        /// <summary>
        /// The whole envelope of the last SOAP reply, header included (the session token is read from it)
        /// </summary>
        public static XDocument FullSabreResponse { get; private set; } = new XDocument();

        /// <summary>
        /// Posts the envelope and returns the first element of the reply's body as the document root.
        /// A SOAP fault comes back the same way, as the Fault element.
        /// </summary>
        public static XDocument CommonSendStructuredEntry(string query, string url)
        {
            FullSabreResponse = new XDocument();
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            byte[] body = Encoding.UTF8.GetBytes(query);
            using (var stream = request.GetRequestStream())
                stream.Write(body, 0, body.Length);

            FullSabreResponse = XDocument.Parse(Read(request));
            var payload = FullSabreResponse.Descendants(SoapEnvelope + "Body").Elements().FirstOrDefault();
            return payload == null ? new XDocument() : new XDocument(payload);
        }

        /// <summary>
        /// Sends a REST request with the session token as bearer and returns the reply's text
        /// </summary>
        public static string CommonPostRestQuery(string method, string query, string body, string url, string token)
        {
            var request = (HttpWebRequest)WebRequest.Create(url.TrimEnd('/') + "/" + query.TrimStart('/'));
            request.Method = method;
            request.Accept = "application/json";
            request.Headers.Add("Authorization", "Bearer " + token);
            if (!string.IsNullOrEmpty(body))
            {
                request.ContentType = "application/json";
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                using (var stream = request.GetRequestStream())
                    stream.Write(bytes, 0, bytes.Length);
            }
            return Read(request);
        }

        // A host error status still carries the reply (a SOAP fault or an error document), so it is read as well.
        private static string Read(HttpWebRequest request)
        {
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// Flags the last structured response as an error when it is a fault, an error document, or holds
        /// errors, and lists their texts as "Message: text".
        /// </summary>
        public static void ValidateStructuredResponse()
        {
            var response = GDSCache.LastStructuredResponse;
            var root = response.RawResponse?.Root;
            var messages = new List<string>();
            if (root != null)
            {
                if (root.Name == SoapEnvelope + "Fault")
                    messages.AddRange(root.Elements().Where(e => e.Name.LocalName == "faultstring").Select(e => e.Value));
                else if (root.Name.LocalName == "Error")
                    messages.Add(root.Element("Message")?.Value ?? root.Value);
                messages.AddRange(root.Descendants().Where(e => e.Name.LocalName == "Error")
                    .SelectMany(e => e.Descendants().Where(m => m.Name.LocalName == "Message")).Select(m => m.Value));
            }
            if (messages.Any() || root?.Name == SoapEnvelope + "Fault")
            {
                response.ErrorReturned = true;
                response.ErrorMessages = messages.Select(m => "Message: " + m.Trim()).ToList();
            }
        }
    }
}
