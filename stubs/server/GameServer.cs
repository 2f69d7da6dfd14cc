// Stand-in for the game's web server (api/index.php and images/); it is not the real server.
// Plain: every Start() runs a Kestrel server that keeps its state in server.json in the data folder.
// The actions live in GameServer.Actions.cs, the reply objects are built in GameServer.Replies.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public partial class GameServer
{
    // A 1x1 white PNG, served for every reward picture.
    static readonly byte[] BlankPng = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");

    /// <summary>Starts a server (e.g. on "http://127.0.0.1:0") with the state saved in dataFolder, and returns its base address.</summary>
    public static string Start(string address, string dataFolder)
    {
        GameServer server = new GameServer();
        server.statePath = Path.Combine(dataFolder, "server.json");
        if (File.Exists(server.statePath)) JsonConvert.PopulateObject(File.ReadAllText(server.statePath), server);
        server.saved = JsonConvert.SerializeObject(server);
        WebApplicationBuilder builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions());
        builder.Logging.ClearProviders();
        builder.WebHost.UseKestrelCore();
        builder.WebHost.UseUrls(address);
        builder.Services.AddRoutingCore();
        WebApplication app = builder.Build();
        app.UseRouting();
        app.MapPost("/api/index.php", server.HandleApi);
        app.MapGet("/images/{file}", server.HandleImage);
        app.StartAsync().GetAwaiter().GetResult();
        server.address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First().TrimEnd('/');
        return server.address;
    }

    // ---------------------------------------------------------------- state

    class User
    {
        public int Id, Sessions, Skipped, Success, Failed, Score, Premium, Family, AchievementPoints;
        public string Email, FullName, Phone, Password, Image = "", Achievement; // Image: a file name under images/
        public int[] Options = new int[7]; // option1..option6 at index 1..6
        public List<invitedPerson> Invited = new List<invitedPerson>();
        public Dictionary<int, int> Friends = new Dictionary<int, int>(); // friend id -> accountability on this side
        public List<int> FriendRequests = new List<int>(); // ids of members asking to be friends
        public List<int> FamilyLinks = new List<int>();
        public HashSet<int> JoinedRewards = new HashSet<int>();
        public List<Track> Violations = new List<Track>(); // violations sent with session 0
    }

    class Session
    {
        public int Id, UserId, Skip, Score, Success, Failed;
        public float MaxSpeed;
        public DateTime Start;
        public DateTime? End;
        public List<Track> Tracks = new List<Track>();
    }

    class Track
    {
        public string Action, Gps;
        public float Speed;
        public int Points, Score, Flag;
        public DateTime At;
    }

    class Contest
    {
        public int Id, OwnerId, Days;
        public string Description;
        public DateTime Start, EndDate;
        public List<int> Members = new List<int>(); // owner first
        public Dictionary<int, int> Accepted = new Dictionary<int, int>();
    }

    readonly object gate = new object();
    [JsonProperty] readonly Dictionary<int, User> users = new Dictionary<int, User>();
    [JsonProperty] readonly Dictionary<int, Session> sessions = new Dictionary<int, Session>();
    [JsonProperty] readonly Dictionary<int, Contest> contests = new Dictionary<int, Contest>();
    [JsonProperty] readonly Dictionary<string, byte[]> images = new Dictionary<string, byte[]>();
    readonly List<rewardObject> rewards;
    [JsonProperty] int nextUser = 1, nextSession = 1, nextContest = 1, nextImage = 1;
    string statePath, saved, address;

    GameServer()
    {
        string path = Path.Combine(AppContext.BaseDirectory, "rewards.json");
        rewards = JsonConvert.DeserializeObject<List<rewardObject>>(File.ReadAllText(path));
    }

    // ---------------------------------------------------------------- http

    async Task HandleApi(HttpContext ctx)
    {
        Dictionary<string, StringValues> fields = new Dictionary<string, StringValues>();
        byte[] file = null;
        if (ctx.Request.HasFormContentType)
        {
            IFormCollection form = await ctx.Request.ReadFormAsync();
            foreach (KeyValuePair<string, StringValues> pair in form) fields[pair.Key] = pair.Value;
            IFormFile upload = form.Files.GetFile("file");
            if (upload != null)
            {
                MemoryStream bytes = new MemoryStream();
                await upload.CopyToAsync(bytes);
                file = bytes.ToArray();
            }
        }

        Request req = new Request { Fields = fields, File = file };
        object reply;
        lock (gate)
        {
            try { reply = Dispatch(req); }
            catch (Refusal refusal) { reply = new baseReturnObject { result = 0, message = refusal.Message }; }
            string state = JsonConvert.SerializeObject(this);
            if (state != saved) File.WriteAllText(statePath, saved = state);
        }
        ctx.Response.ContentType = "application/json";
        await ctx.Response.WriteAsync(JsonConvert.SerializeObject(reply));
    }

    async Task HandleImage(HttpContext ctx)
    {
        string name = (string)ctx.Request.RouteValues["file"];
        byte[] bytes;
        string type = "image/jpeg";
        lock (gate)
        {
            if (!images.TryGetValue(name, out bytes) && rewards.Any(r => r.image == name))
            {
                bytes = BlankPng;
                type = "image/png";
            }
        }
        if (bytes == null)
        {
            ctx.Response.StatusCode = 404;
            return;
        }
        ctx.Response.ContentType = type;
        await ctx.Response.Body.WriteAsync(bytes);
    }

    // ---------------------------------------------------------------- request fields

    class Refusal : Exception
    {
        public Refusal(string message) : base(message) { }
    }

    class Request
    {
        public Dictionary<string, StringValues> Fields;
        public byte[] File;

        public bool Has(string name) => Fields.ContainsKey(name);

        public string Str(string name) =>
            Fields.TryGetValue(name, out StringValues values) && values.Count > 0 ? values[0].Trim() : null;

        public string Need(string name)
        {
            string value = Str(name);
            if (string.IsNullOrEmpty(value)) throw new Refusal("Missing field: " + name + ".");
            return value;
        }

        public int Int(string name) => (int)Float(name);

        // The largest of the values sent under this name (the app sends some fields twice).
        public float Float(string name)
        {
            if (!Fields.TryGetValue(name, out StringValues values)) return 0;
            float best = float.MinValue;
            foreach (string value in values)
            {
                if (float.TryParse((value ?? "").Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
                    best = Math.Max(best, f);
            }
            return best == float.MinValue ? 0 : best;
        }
    }
}
