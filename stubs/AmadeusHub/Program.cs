// A stand-in for the agent's desktop hub ("Pelvirio Hub", which drives the Amadeus terminal) and for
// Amadeus Web Services: not the real programs. One host serves both:
//   - the SignalR hub at /nafhub (the seven methods the connector invokes), and
//   - a SOAP endpoint (POST to any other path) for the connector's web services mode.
// It holds the bookings and screens of a data folder (--data) and answers from them; see HostState.
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Linq;
using AmadeusHub;

var builder = WebApplication.CreateBuilder(args);
string dataDir = Path.GetFullPath(builder.Configuration["data"] ?? "Data");
string certDir = builder.Configuration["cert"] ?? Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "cert");
string certFile = Path.Combine(certDir, "localhost.crt");
builder.WebHost.ConfigureKestrel(k => k.ConfigureHttpsDefaults(h =>
{
    // The certificate made by make-cert.sh: its CA is in Mono's store, so the connector trusts it.
    if (File.Exists(certFile))
        h.ServerCertificate = X509Certificate2.CreateFromPemFile(certFile, Path.Combine(certDir, "localhost.key"));
}));
builder.Services.AddSignalR();
builder.Services.AddSingleton(new HostState(dataDir));

var app = builder.Build();
app.MapHub<NafHub>("/nafhub");
app.MapPost("/{**path}", async (HttpContext context, HostState host) =>
{
    XDocument request = await XDocument.LoadAsync(context.Request.Body, LoadOptions.None, context.RequestAborted);
    string reply;
    lock (host) reply = SoapEndpoint.Answer(request, host);
    return Results.Content(reply, "text/xml", Encoding.UTF8);
});
app.Run();
