// Starts the stand-in servers on loopback: plain HTTP on 80, TLS on 443 with the certificate stubs/setup.sh makes for stubs/hosts.txt.
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace StubServers
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var data = builder.Configuration["data"] ?? "stubs/data";
            var certs = builder.Configuration["certs"] ?? "stubs/.certs";
            var cert = X509Certificate2.CreateFromPemFile(Path.Combine(certs, "server.crt"), Path.Combine(certs, "server.key"));
            builder.WebHost.ConfigureKestrel(k =>
            {
                k.Listen(IPAddress.Loopback, 80);
                k.Listen(IPAddress.Loopback, 443, l => l.UseHttps(cert));
                Licence.Listen(k, cert);
                Crm.UcOne.Listen(k);
                Crm.UcServer.Listen(k);
                Crm.XsiCti.Listen(k);
            });

            var app = builder.Build();
            // The stores are JsonNode trees, which are not safe to use from two threads at once: one request at a time,
            // but for the WebSocket connections and the XSI event channels (/com.broadsoft.async), which stay open, and
            // Medicom's routes, which lock their own store and may hold an answer back.
            var gate = new SemaphoreSlim(1);
            app.Use(async (http, next) =>
            {
                if (http.Request.Headers.Upgrade == "websocket" || http.Request.Path.StartsWithSegments("/com.broadsoft.async") || http.Request.Path.StartsWithSegments("/medicom")) { await next(); return; }
                await gate.WaitAsync();
                try { await next(); } finally { gate.Release(); }
            });
            Discovery.Map(app, data);
            Profile.Map(app, data);
            Updates.Map(app, data);
            // Each CRM stand-in (namespace StubServers.Crm, one file per CRM) maps its own routes.
            foreach (var crm in typeof(Program).Assembly.GetTypes().Where(t => t.Namespace == "StubServers.Crm"))
                crm.GetMethod("Map", new[] { typeof(WebApplication), typeof(string) })?.Invoke(null, new object[] { app, data });
            app.Run();
        }
    }
}
