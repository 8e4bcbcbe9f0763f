// A stand-in for the Galileo host behind Travelport's XML Select web service (not the real host): it speaks
// SOAP 1.1 on the address given by --urls and answers from the bookings and data files in --data.
using System.Text;
using System.Xml.Linq;
using GalileoHost;

var builder = WebApplication.CreateBuilder(args);
var host = new HostData(builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "Data"),
    builder.Configuration["user"], builder.Configuration["password"]);
var app = builder.Build();

app.MapPost("/{**path}", async (HttpContext http) =>
{
    if (!host.Authorised(http.Request.Headers.Authorization.ToString()))
    {
        http.Response.StatusCode = 401;
        http.Response.Headers.WWWAuthenticate = "Basic realm=\"XmlSelect\"";
        return;
    }
    string body = await new StreamReader(http.Request.Body, Encoding.UTF8).ReadToEndAsync();
    XElement operation;
    try
    {
        operation = XDocument.Parse(body).Descendants(Soap.Env + "Body").Elements().First();
    }
    catch (Exception ex)
    {
        await Soap.Write(http, 500, Soap.Fault("soap:Client", "Bad request: " + ex.Message));
        return;
    }
    try
    {
        XElement result = Soap.Dispatch(host, operation);
        await Soap.Write(http, 200, result);
    }
    catch (HostFault fault)
    {
        await Soap.Write(http, 500, Soap.Fault("soap:Server", fault.Message));
    }
});

app.Run();
