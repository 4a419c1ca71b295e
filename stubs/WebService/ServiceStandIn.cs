// Stand-in for the app's web service (the real service can't be had here); serves on 127.0.0.1 only.
//
// Every endpoint is a POST with a form body (the upload is multipart) and answers HTTP 200 with JSON
// { "resultCode": int, "resultMsg": string, "resultDetail": string, "resultContent": ... }.
//
//   resultCode  meaning
//   ----------  --------------------------------------------------------------------------
//   200         success
//   40001       a required field is missing or empty (an empty verificationCode included;
//               for the upload: no "file" part or an empty one)
//   40002       a field has a bad value (not an integer, or not a date)
//   40003       register: the user name is already taken
//   40004       login: unknown user
//   40100       missing or unknown "Authorization: Bearer <token>"
//
// Uploaded files are served back by GET /files/<id>.png (image/png); anything else answers 404.
using System.Net;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace WebService
{
    public static class ServiceStandIn
    {
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { PropertyNamingPolicy = null };

        /// <summary>Creates the app bound to 127.0.0.1:port (0 = a free port); it is not started.</summary>
        public static WebApplication Build(int port)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = Array.Empty<string>(),
                ContentRootPath = AppContext.BaseDirectory,
            });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Logging.AddFilter("Microsoft", LogLevel.Warning);
            builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, port));

            var app = builder.Build();
            var state = new ServiceState();
            app.Lifetime.ApplicationStopped.Register(state.DeleteFiles);
            MapEndpoints(app, state);
            return app;
        }

        /// <summary>The bound address, e.g. "http://127.0.0.1:5080"; valid once the app has started.</summary>
        public static string Address(WebApplication app)
        {
            var feature = ((IApplicationBuilder)app).ServerFeatures.Get<IServerAddressesFeature>();
            return feature?.Addresses.FirstOrDefault()?.TrimEnd('/');
        }

        private static void MapEndpoints(WebApplication app, ServiceState state)
        {
            app.MapPost("/api/member/register", async (HttpContext ctx) =>
            {
                var form = await ReadForm(ctx.Request);
                return ToResult(state.Register(form["username"].ToString(), form["verificationCode"].ToString()));
            });
            app.MapPost("/api/member/login", async (HttpContext ctx) =>
            {
                var form = await ReadForm(ctx.Request);
                return ToResult(state.Login(form["username"].ToString(), form["verificationCode"].ToString()));
            });
            app.MapPost("/api/member/info", (HttpContext ctx) =>
            {
                return ToResult(state.GetInfo(BearerToken(ctx.Request)));
            });
            app.MapPost("/api/member/update", async (HttpContext ctx) =>
            {
                var form = await ReadForm(ctx.Request);
                var fields = new Dictionary<string, string>();
                foreach (var key in new[] { "name", "sex", "age", "weight", "height", "img" })
                {
                    if (form.ContainsKey(key))
                    {
                        fields[key] = form[key].ToString();
                    }
                }
                return ToResult(state.Update(BearerToken(ctx.Request), fields));
            });
            app.MapPost("/api/ropeSkippingRecord/save", async (HttpContext ctx) =>
            {
                var form = await ReadForm(ctx.Request);
                return ToResult(state.SaveRecord(BearerToken(ctx.Request), form["calorie"].ToString(), form["time"].ToString(),
                    form["nums"].ToString(), form["date"].ToString()));
            });
            app.MapPost("/api/ropeSkippingRecord/list", async (HttpContext ctx) =>
            {
                var form = await ReadForm(ctx.Request);
                return ToResult(state.ListRecords(BearerToken(ctx.Request), form["beginDate"].ToString(), form["endDate"].ToString()));
            });
            app.MapPost("/api/ropeSkippingRecord/rankList", async (HttpContext ctx) =>
            {
                var form = await ReadForm(ctx.Request);
                return ToResult(state.RankList(BearerToken(ctx.Request), form["beginDate"].ToString(), form["endDate"].ToString()));
            });
            app.MapPost("/api/file/upload", async (HttpContext ctx) =>
            {
                var token = BearerToken(ctx.Request);
                if (!state.IsKnownToken(token))
                {
                    return ToResult(ServiceState.Fail(40100, "missing or invalid Bearer token"));
                }
                var form = await ReadForm(ctx.Request);
                var file = form.Files["file"];
                byte[] bytes = null;
                if (file != null)
                {
                    using var buffer = new MemoryStream();
                    await file.CopyToAsync(buffer);
                    bytes = buffer.ToArray();
                }
                var baseUrl = "http://127.0.0.1:" + ctx.Connection.LocalPort;
                return ToResult(state.StoreFile(token, bytes, baseUrl));
            });
            app.MapGet("/files/{name}", (string name) =>
            {
                var path = state.FilePath(name);
                return path == null ? Results.NotFound() : Results.File(path, "image/png");
            });
        }

        private static IResult ToResult(Reply reply)
        {
            return Results.Json(new
            {
                resultCode = reply.Code,
                resultMsg = reply.Message,
                resultDetail = "",
                resultContent = reply.Content,
            }, JsonOptions);
        }

        private static async Task<IFormCollection> ReadForm(HttpRequest request)
        {
            return request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;
        }

        private static string BearerToken(HttpRequest request)
        {
            var header = request.Headers.Authorization.ToString().Trim();
            return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : "";
        }
    }

    internal static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            var port = 5080;
            for (var i = 0; i < args.Length; i++)
            {
                var text = args[i] == "--port" && i + 1 < args.Length ? args[++i]
                    : args[i].StartsWith("--port=") ? args[i].Substring(7) : null;
                if (text != null && (!int.TryParse(text, out port) || port < 0 || port > 65535))
                {
                    Console.Error.WriteLine("usage: WebService [--port N]   (N = 0 picks a free port)");
                    return 2;
                }
            }
            var app = ServiceStandIn.Build(port);
            await app.StartAsync();
            Console.WriteLine("Listening on " + ServiceStandIn.Address(app));
            await app.WaitForShutdownAsync();
            return 0;
        }
    }
}
