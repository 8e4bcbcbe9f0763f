/*
 * Sends HTTP requests with HttpWebRequest and returns the reply either parsed as XML or as text.
 * The methods share one path: build the request, write a UTF-8 body where there is one, require
 * status 200, read the response stream (unzipping it when Content-Encoding mentions gzip), and on
 * failure rethrow a plain Exception whose message carries the request data and URL. Several
 * methods also change process-wide ServicePointManager settings, which then apply to later
 * requests anywhere in the application, not just the one being sent.
 */
using RestSharp.Extensions;
using Serilog;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.Shared.Helpers
{
    public class SOAPHelper
    {
        public static XDocument Response { get; set; }

        /// <summary>
        /// This is the preferred method. This method accepts only xml so reponse needs to be xml
        /// </summary>
        /// <param name="query"></param>
        /// <param name="webServiceURL"></param>
        /// <param name="method"></param>
        /// <param name="contentType"></param>
        /// <returns></returns>
        public static XDocument SendSOAPRequest(string query, string webServiceURL, string method, string contentType)
        {
            // Encoded up front so that ContentLength below matches the exact byte count written;
            // for example, "é" counts as 2 bytes, not 1 char.
            byte[] bytes = Encoding.UTF8.GetBytes(query);
            var httpRequest = WebRequest.Create(webServiceURL) as HttpWebRequest;

            // This setting is process-wide and left in place after the call, so later connections
            // in the same process also negotiate only TLS 1.2.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            try
            {
                // Upper-cased so callers may pass "post" or "Post".
                httpRequest.Method = method.ToUpper();
                httpRequest.ContentType = contentType;
                httpRequest.ContentLength = bytes.Length;

                // The body must be written and the stream disposed before GetResponse, which sends
                // the request and waits for the reply.
                using (Stream requestStream = httpRequest.GetRequestStream())
                {
                    requestStream.Write(bytes, 0, bytes.Length);
                }

                using (var response = httpRequest.GetResponse() as HttpWebResponse)
                {
                    // GetResponse already throws WebException for error statuses, so this check
                    // only catches replies it returns without throwing, such as 201 or 204; the
                    // exception raised here is rewrapped by the general catch below as "SOAP Send
                    // Error".
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        throw new Exception("Error receiving SOAP WS Response, status is : " + response.StatusCode);
                    }

                    using (Stream stream = response.GetResponseStream())
                    {
                        using (var reader = new StreamReader(stream))
                        {
                            // The body is read as text with no gzip handling and must be
                            // well-formed XML; otherwise XDocument.Parse throws, and the failure
                            // surfaces as "SOAP Send Error" with the parse error as its inner
                            // exception.
                            return XDocument.Parse(reader.ReadToEnd());
                        }
                    }

                }
            }
            catch (WebException webex)
            {
                // Starts from the transport message and appends the server's error body when one
                // came back, so fault text from the server ends up in the thrown message.
                var sb = new StringBuilder(webex.Message);

                if (webex.Response != null)
                {
                    using (var response = webex.Response as HttpWebResponse)
                    {
                        var errorStream = response.GetResponseStream();

                        // ContentEncoding is lower-cased before the test, so "GZIP" and "gzip"
                        // both match; a value without "gzip" is read as sent.
                        if (response.ContentEncoding.ToLower().Contains("gzip"))
                        {
                            errorStream = new GZipStream(errorStream, CompressionMode.Decompress);
                        }

                        using (var mem = new StreamReader(errorStream))
                        {
                            // AppendLine puts the newline after the body, so the body follows the
                            // transport message on the same line.
                            sb.AppendLine(mem.ReadToEnd());
                        }
                        errorStream.Close();
                    }
                }

                // The message lines are: label, query, URL and details, each separated by
                // Environment.NewLine. An exception thrown inside a catch block leaves the try
                // statement, so the sibling catch below does not wrap it again.
                throw new Exception(string.Format("SOAP Send WebException {0}{1}{0}{2}{0}{3}", Environment.NewLine, query, webServiceURL, sb), webex);
            }
            catch (Exception ex)
            {
                // Covers every other failure, including the status check and XML parsing above,
                // and keeps the original exception as InnerException.
                throw new Exception(string.Format("SOAP Send Error {0}{1}{0}{2}{0}", Environment.NewLine, query, webServiceURL), ex);
            }
            finally
            {
                httpRequest = null;
                bytes = null;
            }
        }
        /// <summary>
        /// basic method for posting a message to a wcf
        /// </summary>
        /// <param name="postData"></param>
        /// <param name="webServiceUrl"></param>
        /// <returns></returns>
        public static string SimplePostRequest(string postData, string webServiceUrl, string contentType)
        {
            // A null timeout leaves HttpWebRequest's default Timeout of 100 seconds in place.
            return SimplePostRequest(postData, webServiceUrl, contentType, null);
        }

        public static string SimplePostRequest(string postData, string webServiceUrl, string contentType, int? timeOut)
        {
            var httpRequest = (HttpWebRequest)WebRequest.Create(webServiceUrl);
            // This process-wide setting makes the body go out at once instead of first waiting for
            // a 100-Continue reply from the server.
            ServicePointManager.Expect100Continue = false;
            // Advertises compressed replies; the readers below unzip a reply whose
            // Content-Encoding contains gzip.
            httpRequest.Headers.Add("Accept-Encoding", "gzip, deflate");
            httpRequest.Method = "POST";
            httpRequest.ContentType = contentType;
            // Timeout is in milliseconds, so 30000 waits up to 30 seconds; null, zero or negative
            // values keep the default.
            if (timeOut.HasValue && timeOut > 0)
            {
                httpRequest.Timeout = timeOut.Value;
            }
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(postData);
                using (Stream requestStream = httpRequest.GetRequestStream())
                {
                    requestStream.Write(bytes, 0, bytes.Length);
                }

                // The using block disposes the response once the body has been read, which
                // releases the connection.
                using (var response = httpRequest.GetResponse() as HttpWebResponse)
                {
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        throw new Exception("Error receiving POST response, status is : " + response.StatusCode);
                    }

                    StringBuilder builder = new StringBuilder();

                    var responseStream = response.GetResponseStream();

                    if (response.ContentEncoding.ToLower().Contains("gzip"))
                    {
                        responseStream = new GZipStream(responseStream, CompressionMode.Decompress);
                    }

                    // StreamReader decodes the stream as UTF-8 unless it finds a byte-order mark,
                    // whatever charset the response declares.
                    using (StreamReader reader = new StreamReader(responseStream))
                    {
                        builder.Append(reader.ReadToEnd());
                    }
                    responseStream.Close();

                    return builder.ToString();
                }
            }
            catch (WebException webex)
            {
                // Falls back to a fixed text when the exception has no message. A server error
                // body, when present, replaces this text entirely rather than being appended to it
                // as in SendSOAPRequest.
                string error = !string.IsNullOrEmpty(webex.Message) ? webex.Message : "No Error Captured";

                if (webex.Response != null)
                {
                    using (var response = webex.Response as HttpWebResponse)
                    {
                        var responseStream = response.GetResponseStream();

                        if (response.ContentEncoding.ToLower().Contains("gzip"))
                        {
                            responseStream = new GZipStream(responseStream, CompressionMode.Decompress);
                        }

                        using (StreamReader reader = new StreamReader(responseStream))
                        {
                            error = reader.ReadToEnd();
                        }
                        responseStream.Close();
                    }
                }

                // The message layout is "POST WebException", then the body sent, the URL and the
                // error text, one per line.
                throw new Exception(string.Format("POST WebException {0}{1}{0}{2}{0}{3}", Environment.NewLine, postData, webServiceUrl, error), webex);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("POST Error {0}{1}{0}{2}{0}", Environment.NewLine, postData, webServiceUrl), ex);
            }
            finally
            {
                httpRequest = null;
            }
        }

        public static string SimplePostRequestWithPragma(string postData, string webServiceUrl, string contentType, int? timeOut)
        {
            var httpRequest = (HttpWebRequest)WebRequest.Create(webServiceUrl);
            ServicePointManager.Expect100Continue = false;
            httpRequest.Headers.Add("Accept-Encoding", "gzip, deflate");
            httpRequest.Headers.Add("Pragma", "akamai-x-cache-on");
            httpRequest.Headers.Add("Pragma", "akamai-x-cache-remote-on");
            httpRequest.Headers.Add("Pragma", "akamai-x-check-cacheable");
            httpRequest.Headers.Add("Pragma", "akamai-x-get-cache-key");
            httpRequest.Headers.Add("Pragma", "akamai-x-get-extracted-values");
            httpRequest.Headers.Add("Pragma", "akamai-x-get-nonces");
            httpRequest.Headers.Add("Pragma", "akamai-x-get-ssl-client-session-id");
            httpRequest.Headers.Add("Pragma", "akamai-x-get-true-cache-key");
            httpRequest.Headers.Add("Pragma", "akamai-x-serial-no");
            httpRequest.Headers.Add("Pragma", "akamai-x-get-request-id");
            httpRequest.Headers.Add("Pragma", "akamai-x-request-trace");
            httpRequest.Headers.Add("Pragma", "akamai-x--meta-trace");
            httpRequest.Headers.Add("Pragma", "akamai-x-get-extracted-values");
            httpRequest.Method = "POST";
            httpRequest.ContentType = contentType;
            if (timeOut.HasValue && timeOut > 0)
            {
                httpRequest.Timeout = timeOut.Value;
            }
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(postData);
                using (Stream requestStream = httpRequest.GetRequestStream())
                {
                    requestStream.Write(bytes, 0, bytes.Length);
                }

                using (var response = httpRequest.GetResponse() as HttpWebResponse)
                {
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        throw new Exception("Error receiving POST response, status is : " + response.StatusCode);
                    }

                    StringBuilder builder = new StringBuilder();

                    // Each header value is split at commas and written as its own "Name: value"
                    // line. For example, "Cache-Control: no-cache, private" yields "Cache-Control:
                    // no-cache" and "Cache-Control:  private", keeping the leading space; the body
                    // follows the last header line directly.
                    for (int j = 0; j < response.Headers.Count; j++)
                        foreach (string header in response.Headers.Get(j).Split(','))
                            builder.AppendFormat("{0}: {1}{2}", response.Headers.Keys[j], header, Environment.NewLine);

                    var responseStream = response.GetResponseStream();

                    if (response.ContentEncoding.ToLower().Contains("gzip"))
                    {
                        responseStream = new GZipStream(responseStream, CompressionMode.Decompress);
                    }

                    using (StreamReader reader = new StreamReader(responseStream))
                    {
                        builder.Append(reader.ReadToEnd());
                    }
                    responseStream.Close();

                    return builder.ToString();
                }
            }
            catch (WebException webex)
            {
                string error = !string.IsNullOrEmpty(webex.Message) ? webex.Message : "No Error Captured";

                if (webex.Response != null)
                {
                    using (var response = webex.Response as HttpWebResponse)
                    {
                        var responseStream = response.GetResponseStream();

                        if (response.ContentEncoding.ToLower().Contains("gzip"))
                        {
                            responseStream = new GZipStream(responseStream, CompressionMode.Decompress);
                        }

                        using (StreamReader reader = new StreamReader(responseStream))
                        {
                            error = reader.ReadToEnd();
                        }
                        responseStream.Close();
                    }
                }

                throw new Exception(string.Format("POST WebException {0}{1}{0}{2}{0}{3}", Environment.NewLine, postData, webServiceUrl, error), webex);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("POST Error {0}{1}{0}{2}{0}", Environment.NewLine, postData, webServiceUrl), ex);
            }
            finally
            {
                httpRequest = null;
            }
        }


        /// <summary>
        /// Follows the same flow as SimplePostRequest, with network credentials and an option to
        /// switch the process to SSL 3.0 for the duration of the call. There is no timeout
        /// parameter, so the default applies.
        /// </summary>
        public static string PostRequestWithSecurity(string postData, string webServiceUrl, string contentType, string username, string password, bool downgradeSSL)
        {
            var httpRequest = (HttpWebRequest)WebRequest.Create(webServiceUrl);
            ServicePointManager.Expect100Continue = false;
            httpRequest.Headers.Add("Accept-Encoding", "gzip, deflate");
            httpRequest.Method = "POST";
            httpRequest.ContentType = contentType;
            // Set from the UTF-8 byte count, which equals the length of the bytes array written
            // below.
            httpRequest.ContentLength = Encoding.UTF8.GetByteCount(postData);
            // The credentials are offered when the server answers with an authentication
            // challenge.
            httpRequest.Credentials = new NetworkCredential(username, password);
            // Saved before any change so that the finally block can put the process-wide protocol
            // back.
            SecurityProtocolType previousProtocol = ServicePointManager.SecurityProtocol;
            if (downgradeSSL)
            {
                // ServicePointManager is shared, so any request started on another thread before
                // the restore also uses this protocol.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3;
            }
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(postData);
                using (Stream requestStream = httpRequest.GetRequestStream())
                {
                    requestStream.Write(bytes, 0, bytes.Length);
                }

                using (var response = httpRequest.GetResponse() as HttpWebResponse)
                {
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        throw new Exception("Error receiving POST response, status is : " + response.StatusCode);
                    }

                    StringBuilder builder = new StringBuilder();

                    var responseStream = response.GetResponseStream();

                    if (response.ContentEncoding.ToLower().Contains("gzip"))
                    {
                        responseStream = new GZipStream(responseStream, CompressionMode.Decompress);
                    }

                    using (StreamReader reader = new StreamReader(responseStream))
                    {
                        builder.Append(reader.ReadToEnd());
                    }
                    responseStream.Close();

                    return builder.ToString();
                }
            }
            catch (WebException webex)
            {
                string error = !string.IsNullOrEmpty(webex.Message) ? webex.Message : "No Error Captured";

                if (webex.Response != null)
                {
                    using (var response = webex.Response as HttpWebResponse)
                    {
                        var responseStream = response.GetResponseStream();

                        if (response.ContentEncoding.ToLower().Contains("gzip"))
                        {
                            responseStream = new GZipStream(responseStream, CompressionMode.Decompress);
                        }

                        using (StreamReader reader = new StreamReader(responseStream))
                        {
                            error = reader.ReadToEnd();
                        }
                        responseStream.Close();
                    }
                }

                throw new Exception(string.Format("POST WebException {0}{1}{0}{2}{0}{3}", Environment.NewLine, postData, webServiceUrl, error), webex);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("POST Error {0}{1}{0}{2}{0}", Environment.NewLine, postData, webServiceUrl), ex);
            }
            finally
            {
                httpRequest = null;
                // Restored only when it was changed; because finally runs on both paths, this
                // happens whether the call returned or threw.
                if (downgradeSSL)
                {
                    ServicePointManager.SecurityProtocol = previousProtocol;
                }
            }
        }

        /// <summary>
        /// basic method for GET a message to a wcf
        /// </summary>
        /// <param name="parameters">url encoded parameters</param>
        /// <param name="webServiceUrl"></param>
        /// <returns></returns>
        public static string SimpleGetRequest(string parameters, string webServiceUrl)
        {
            return SimpleGetRequest(parameters, webServiceUrl, null);
        }

        public static string SimpleGetRequest(string parameters, string webServiceUrl, int? timeOut)
        {
            // The parameters are appended after "?" as given; for example, "a=1&b=2" yields the
            // base URL followed by "?a=1&b=2", and an empty string leaves a trailing "?".
            var httpRequest = (HttpWebRequest)WebRequest.Create(webServiceUrl + "?" + parameters);
            ServicePointManager.Expect100Continue = false;
            httpRequest.Headers.Add("Accept-Encoding", "gzip, deflate");
            httpRequest.Method = "GET";
            if (timeOut.HasValue && timeOut > 0)
            {
                httpRequest.Timeout = timeOut.Value;
            }
            try
            {

                // No request stream is opened for GET; GetResponse alone sends the request.
                using (var response = httpRequest.GetResponse() as HttpWebResponse)
                {
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        throw new Exception("Error receiving GET response, status is : " + response.StatusCode);
                    }

                    StringBuilder builder = new StringBuilder();

                    var responseStream = response.GetResponseStream();

                    if (response.ContentEncoding.ToLower().Contains("gzip"))
                    {
                        responseStream = new GZipStream(responseStream, CompressionMode.Decompress);
                    }

                    using (StreamReader reader = new StreamReader(responseStream))
                    {
                        builder.Append(reader.ReadToEnd());
                    }
                    responseStream.Close();

                    return builder.ToString();
                }
            }
            catch (WebException webex)
            {
                string error = !string.IsNullOrEmpty(webex.Message) ? webex.Message : "No Error Captured";

                if (webex.Response != null)
                {
                    using (var response = webex.Response as HttpWebResponse)
                    {
                        var responseStream = response.GetResponseStream();

                        if (response.ContentEncoding.ToLower().Contains("gzip"))
                        {
                            responseStream = new GZipStream(responseStream, CompressionMode.Decompress);
                        }

                        using (StreamReader reader = new StreamReader(responseStream))
                        {
                            error = reader.ReadToEnd();
                        }
                        responseStream.Close();
                    }
                }

                // Uses the same message layout as the POST helpers, with the query parameters in
                // place of the request body.
                throw new Exception(string.Format("GET WebException {0}{1}{0}{2}{0}{3}", Environment.NewLine, parameters, webServiceUrl, error), webex);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GET Error {0}{1}{0}{2}{0}", Environment.NewLine, parameters, webServiceUrl), ex);
            }
            finally
            {
                httpRequest = null;
            }
        }
    }
}
