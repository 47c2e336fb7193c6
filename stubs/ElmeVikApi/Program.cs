// Stands in for the ElmeVik web server that the VELNENIX app talks to; the real one cannot be had here.
// An ASP.NET Core minimal API bound to 127.0.0.1 that serves the /account/... and /order/... routes the
// app calls, with the ElmeVik.ApiService classes for every request and response (JSON with PascalCase
// names and enums as numbers, as Newtonsoft.Json writes and reads them). The data lives in memory in a
// Store seeded from a JSON data file; every answer is computed from that data and the request.
//   dotnet run --project stubs/ElmeVikApi [--urls http://127.0.0.1:5080] [--data <file.json>]
// Tests: await using var server = await ElmeVikApi.Server.StartAsync(dataFile); then server.Url and
// server.Store (lock it while reading).
using System.ComponentModel.DataAnnotations;
using System.Text;
using System.Text.Json;
using ElmeVik.ApiService;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace ElmeVikApi
{
    /// <summary>
    /// Main reads --urls and --data as flag-value pairs, returning 2 on anything else, and hands
    /// both to Server.StartAsync, which loads the Store, maps the routes, starts listening and
    /// reads back the bound address, so port 0 yields the port actually chosen. Route closures
    /// share one Store and lock it while touching it; Authed finds the caller from the user part of
    /// a Basic Authorization header via Store.Tokens, else answers 401. AuthenticateUser and
    /// Register add a fresh token, and LogOut removes it. Replies are serialised with Store.Json
    /// inside the lock, and most validation failures come back as 400 with a JSON array of
    /// messages.
    /// </summary>
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            string url = "http://127.0.0.1:5080";
            string data = Path.Combine(AppContext.BaseDirectory, "seed.json");
            for (int i = 0; i < args.Length; i += 2)
            {
                if (i + 1 < args.Length && args[i] == "--urls") url = args[i + 1];
                else if (i + 1 < args.Length && args[i] == "--data") data = args[i + 1];
                else
                {
                    Console.Error.WriteLine("usage: ElmeVikApi [--urls http://127.0.0.1:PORT] [--data FILE.json]");
                    return 2;
                }
            }
            await using var server = await Server.StartAsync(data, url);
            Console.WriteLine($"ElmeVik API stand-in listening on {server.Url} (data {Path.GetFullPath(data)}); Ctrl+C stops it");
            await server.WaitForShutdownAsync();
            return 0;
        }
    }

    public sealed class Server : IAsyncDisposable
    {
        readonly WebApplication app;

        /// <summary>The bound address, port included, e.g. http://127.0.0.1:5080.</summary>
        public string Url { get; }

        /// <summary>The server's data; lock it while reading or changing it.</summary>
        public Store Store { get; }

        Server(WebApplication app, Store store, string url)
        {
            this.app = app;
            Store = store;
            Url = url;
        }

        /// <summary>Loads the data file and returns once the server listens. Port 0 picks a free port.</summary>
        public static async Task<Server> StartAsync(string dataFile, string url = "http://127.0.0.1:0")
        {
            if (new Uri(url).Host != "127.0.0.1")
                throw new ArgumentException("The ElmeVik API stand-in binds to 127.0.0.1 only, not " + url);
            var store = Store.Load(dataFile);
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(o =>
            {
                o.SerializerOptions.PropertyNamingPolicy = null;
                o.SerializerOptions.PropertyNameCaseInsensitive = true;
            });
            var app = builder.Build();
            app.Urls.Clear();
            app.Urls.Add(url);
            Routes.Map(app, store);
            await app.StartAsync();
            var bound = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return new Server(app, store, bound);
        }

        public Task WaitForShutdownAsync() => app.WaitForShutdownAsync();

        public Task StopAsync() => app.StopAsync();

        public async ValueTask DisposeAsync()
        {
            await app.StopAsync();
            await app.DisposeAsync();
        }
    }

    static class Routes
    {
        public static void Map(WebApplication app, Store store)
        {
            // Runs f for the account whose token is in "Authorization: Basic base64(token:)", else 401.
            IResult Authed(HttpContext ctx, Func<Account, IResult> f)
            {
                lock (store)
                {
                    var account = Caller(ctx, store);
                    return account == null ? Results.Unauthorized() : f(account);
                }
            }

            string NewToken(Account a)
            {
                var token = Guid.NewGuid().ToString("N");
                store.Tokens[token] = a;
                return token;
            }

            int PointsFor(BonusType type) => store.BonusPoints.FirstOrDefault(b => b.Type == type)?.Points ?? 0;

            // ---- account ----

            app.MapPost("/account/AuthenticateUser", async (HttpContext ctx) =>
            {
                if (!ctx.Request.HasFormContentType)
                    return BadRequest("Expected an application/x-www-form-urlencoded body");
                var form = await ctx.Request.ReadFormAsync();
                if (!int.TryParse(form["mobileos"], out _))
                    return BadRequest("mobileos must be a number");
                lock (store)
                {
                    var a = store.FindByEmail(form["email"]);
                    if (a == null || a.Password != form["password"])
                        return Results.Unauthorized();
                    return Json(new LoginResponse { LoginToken = NewToken(a) });
                }
            });

            // The app's IRegisterUser posts deviceid=..&email=..&fullname=..&mobileos=Android&password=..
            // &reasonforusingus=3&subscribetonewsletter=True& as a form body.
            app.MapPost("/account/Register", async (HttpContext ctx) =>
            {
                if (!ctx.Request.HasFormContentType)
                    return BadRequest("Expected an application/x-www-form-urlencoded body");
                var form = await ctx.Request.ReadFormAsync();
                var errors = new List<string>();
                var req = new RegisterRequest
                {
                    DeviceId = form["deviceid"],
                    Email = form["email"],
                    FullName = form["fullname"],
                    Password = form["password"],
                };
                if (int.TryParse(form["reasonforusingus"], out var reason)) req.ReasonForUsingUs = reason;
                else errors.Add("reasonforusingus must be a number");
                if (Enum.TryParse<MobileOS>(form["mobileos"], true, out var os) && Enum.IsDefined(os)) req.MobileOS = os;
                else errors.Add("mobileos must be IOS, Android or Windows");
                req.SubsribeToNewsletter = bool.TryParse(form["subscribetonewsletter"], out var subscribe) && subscribe;
                errors.AddRange(Validate(req));
                if (errors.Count > 0)
                    return BadRequest(errors.ToArray());
                lock (store)
                {
                    if (store.FindByEmail(req.Email) != null)
                        return BadRequest("An account with this email already exists");
                    var a = new Account
                    {
                        Id = store.Accounts.Select(x => x.Id).DefaultIfEmpty(0).Max() + 1,
                        Email = req.Email,
                        FullName = req.FullName,
                        Password = req.Password,
                        ReasonForUsingUs = req.ReasonForUsingUs,
                        SubscribeToNewsletter = req.SubsribeToNewsletter,
                        DeviceId = req.DeviceId,
                        MobileOS = req.MobileOS,
                    };
                    store.Accounts.Add(a);
                    return Json(new LoginResponse { LoginToken = NewToken(a) });
                }
            });

            app.MapPost("/account/LogOut", (HttpContext ctx) => Authed(ctx, a =>
            {
                store.Tokens.Remove(TokenOf(ctx));
                return Json(true);
            }));

            app.MapGet("/account/ReasonsForUsingUs", () =>
            {
                lock (store) return Json(new ReasonsForUsingUsResponse { Reasons = store.Reasons });
            });

            app.MapGet("/account/appdata", () =>
            {
                lock (store) return Json(store.AppData);
            });

            app.MapPost("/account/FogottenPassword", (FogottenPasswordRequest req) => Json(new FogottenPasswordResponse
            {
                Successful = true,
                Message = $"If {req?.Email} belongs to an account, a password reset email has been sent to it.",
            }));

            app.MapGet("/account/GetAccount", (HttpContext ctx) => Authed(ctx, a =>
                Json(new GetAccountResponse { Email = a.Email, FullName = a.FullName })));

            app.MapPut("/account/UpdateAccount", (HttpContext ctx, UpdateAccountRequest req) => Authed(ctx, a =>
            {
                if (req == null)
                    return BadRequest("An UpdateAccountRequest body is required");
                var errors = Validate(req);
                var other = req.UpdateEmail && req.Email != null ? store.FindByEmail(req.Email) : null;
                if (other != null && other != a)
                    errors.Add("An account with this email already exists");
                if (errors.Count > 0)
                    return Json(new UpdateAccountResponse { Successful = false, Message = string.Join(" ", errors) });
                // Only fields whose Update flag is true are applied; a null field never clears a value.
                if (req.UpdateEmail && req.Email != null) a.Email = req.Email;
                if (req.UpdateFullName && req.FullName != null) a.FullName = req.FullName;
                if (req.UpdatePassword && req.NewPassword != null) a.Password = req.NewPassword;
                return Json(new UpdateAccountResponse { Successful = true, Message = "Your account details have been updated." });
            }));

            // The app sends the GetRewardsRequest type name as apiversion; it is passed on as it arrives.
            app.MapGet("/account/Rewards", (HttpContext ctx) => Authed(ctx, a =>
            {
                var valid = Bonus.GetValidTypesForVersion(ctx.Request.Query["apiversion"]);
                var points = a.AppliedBonuses.Sum(PointsFor);
                return Json(new GetRewardsResponse
                {
                    TotalPointsAvailable = points,
                    AvailablePointsValue = points * store.PointValue,
                    Currency = store.Currency,
                    AvailableBonuses = valid.Where(t => !a.AppliedBonuses.Contains(t))
                        .Select(t => new Bonus { Type = t, Points = PointsFor(t) }).ToList(),
                    AffiliateUrl = store.AffiliateBaseUrl + a.Id,
                });
            }));

            app.MapPost("/account/ApplyBonus", (HttpContext ctx, ApplyBonusRequest req) => Authed(ctx, a =>
            {
                var ok = req != null && Validate(req).Count == 0
                    && Bonus.GetValidTypesForVersion(new GetRewardsRequest().ApiVersion).Contains(req.BonusType)
                    && !a.AppliedBonuses.Contains(req.BonusType);
                if (ok) a.AppliedBonuses.Add(req.BonusType);
                return Json(ok);
            }));

            // ---- order ----

            app.MapGet("/order/CurrentOrders", (HttpContext ctx) => Authed(ctx, a =>
                Json(new CurrentOrdersResponse { Journeys = a.CurrentJourneys })));

            app.MapGet("/order/OrderHistory", (HttpContext ctx) => Authed(ctx, a =>
                Json(new OrderHistoryResponse { Journeys = a.PastJourneys })));

            app.MapGet("/order/Tracking", (HttpContext ctx) => Authed(ctx, a =>
            {
                if (!int.TryParse(ctx.Request.Query["journeyid"], out var id))
                    return BadRequest("journeyid must be a number");
                if (a.FindJourney(id) == null)
                    return Results.NotFound();
                return Json(new TrackingResponse
                {
                    TrackingItems = a.Tracking.TryGetValue(id, out var items) ? items : new List<TrackingItem>(),
                });
            }));

            app.MapPost("/order/Review", (HttpContext ctx, ReviewRequest req) => Authed(ctx, a =>
            {
                if (req == null)
                    return BadRequest("A ReviewRequest body is required");
                var errors = Validate(req);
                if (errors.Count > 0)
                    return BadRequest(errors.ToArray());
                var journeys = a.CurrentJourneys.Cast<JourneySummary>().Concat(a.PastJourneys)
                    .Where(j => j.JourneyId == req.JourneyId && j.RequestReview).ToList();
                if (journeys.Count == 0)
                    return BadRequest($"No review is requested for journey {req.JourneyId}");
                foreach (var j in journeys) j.RequestReview = false;
                a.Reviews.Add(req);
                return Json(true);
            }));

            // Each document completes the open document or bag upload action whose AdditionalInfo is its name.
            app.MapPost("/order/UploadDocuments", (HttpContext ctx, UploadDocumentsRequest req) => Authed(ctx, a =>
            {
                if (req == null)
                    return BadRequest("An UploadDocumentsRequest body is required");
                var errors = Validate(req);
                foreach (var d in req.Documents ?? new List<UploadDocument>())
                    errors.AddRange(d == null ? new List<string> { "A document is missing" } : Validate(d));
                if (errors.Count > 0)
                    return BadRequest(errors.ToArray());
                var journey = a.CurrentJourneys.FirstOrDefault(j => j.JourneyId == req.JourneyId);
                if (journey == null)
                    return BadRequest($"Journey {req.JourneyId} is not a current order of this account");
                var open = journey.Actions.ToList();
                var done = new List<JourneyAction>();
                foreach (var d in req.Documents)
                {
                    var action = open.FirstOrDefault(x =>
                        (x.ActionType == (int)JourneyActionType.DocumentImageUpload || x.ActionType == (int)JourneyActionType.BagImageUpload)
                        && x.AdditionalInfo == d.DocumentName);
                    if (action == null)
                        return BadRequest($"Journey {req.JourneyId} has no open upload named \"{d.DocumentName}\"");
                    open.Remove(action);
                    done.Add(action);
                }
                foreach (var action in done)
                {
                    journey.Actions.Remove(action);
                    journey.CompletedActions.Add(action);
                }
                a.Uploads.Add(req);
                return Json(true);
            }));
        }

        static string TokenOf(HttpContext ctx)
        {
            var header = ctx.Request.Headers.Authorization.ToString();
            if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                return null;
            try
            {
                var userPass = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
                return userPass.Split(':')[0];
            }
            catch (FormatException)
            {
                return null;
            }
        }

        static Account Caller(HttpContext ctx, Store store)
        {
            var token = TokenOf(ctx);
            return token != null && store.Tokens.TryGetValue(token, out var a) ? a : null;
        }

        static List<string> Validate(object o)
        {
            var results = new List<ValidationResult>();
            Validator.TryValidateObject(o, new ValidationContext(o), results, validateAllProperties: true);
            return results.Select(r => r.ErrorMessage).ToList();
        }

        // Serialised at once (under the caller's lock) with PascalCase names and enums as numbers.
        static IResult Json(object value, int status = 200) =>
            Results.Text(JsonSerializer.Serialize(value, Store.Json), "application/json", Encoding.UTF8, status);

        static IResult BadRequest(params string[] messages) => Json(messages, 400);
    }
}
