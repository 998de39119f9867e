// Stand-in for the game's web servers (content and score), not the servers themselves: it answers the
// addresses that the game's scripts name, from data.json beside it, and keeps scores and install counts in
// memory. Usage: dotnet run --project stubs/Server [port]   (127.0.0.1, port 8080 by default)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
    public class Score { public string level_number, total_coins, fb_status = "0"; }

    public static class ContentServer
    {
        public static Dictionary<string, Score> scores = new Dictionary<string, Score>();
        public static int installs;
        static readonly JsonSerializerOptions withFields = new JsonSerializerOptions { IncludeFields = true };

        public static void Main(string[] args)
        {
            var app = Start(args.Length > 0 ? int.Parse(args[0]) : 8080);
            Console.WriteLine("Server stand-in on " + app.Urls.First());
            app.WaitForShutdown();
        }

        /// <summary>Starts on 127.0.0.1 (port 0: a free one), with the scores that data.json seeds.</summary>
        public static WebApplication Start(int port)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            lock (scores)
            {
                scores.Clear(); installs = 0;
                foreach (var s in data["scores"].AsObject()) scores[s.Key] = s.Value.Deserialize<Score>(withFields);
            }
            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            var app = builder.Build();
            app.Urls.Add($"http://127.0.0.1:{port}");
            var levels = data["levels"].AsArray();
            var packs = data["packs"].AsArray();

            app.MapGet("/WC/get_levels.php", () => Results.Json(levels.Select(l => new { seq = (string)l["seq"], characters = (string)l["characters"] })));
            app.MapGet("/WC/get_level_details.php", (string level_seq) =>
                Results.Json(levels.Where(l => (string)l["seq"] == level_seq).Select(l => l["words"].AsArray().Select(w => (string)w))));
            app.MapGet("/wordchocolates/get_packs.php", () => Results.Json(packs.Select(p => new { seq = (string)p["seq"], name = (string)p["name"] })));
            app.MapGet("/wordchocolates/get_sections.php", (string pack_seq) =>
                Results.Json(packs.Where(p => (string)p["seq"] == pack_seq).SelectMany(p => p["sections"].AsArray()).Select(s => new { name = (string)s })));
            app.MapGet("/spellings/index.php", (string char_id) =>
                string.Join("", (data["spellings"][char_id]?.AsArray() ?? new JsonArray()).Select(w => (string)w + ";")));
            app.MapGet("/wikparser/index.php", () => Results.Text(data["dictionary"].ToJsonString(), "application/json"));

            app.MapGet("/sdata/get_score.php", (string user_id) =>
            {
                lock (scores) return scores.TryGetValue(user_id ?? "", out var s) ? Results.Json(new[] { s }, withFields) : Results.Text("[]\n", "application/json");
            });
            app.MapPost("/sdata/set_score.php", (HttpRequest r) =>
            {
                var f = r.Form;
                lock (scores)
                {
                    var s = scores.TryGetValue(f["user_id"], out var old) ? old : scores[f["user_id"]] = new Score();
                    s.level_number = f["level_number"]; s.total_coins = f["total_coins"];
                }
                return "OK";
            });
            app.MapPost("/sdata/update_fb_status.php", (HttpRequest r) =>
            {
                lock (scores) if (scores.TryGetValue(r.Form["user_id"], out var s)) s.fb_status = r.Form["fb_status"]; else return Results.NotFound();
                return Results.Ok();
            });
            app.MapPost("/sdata/add_install_count.php", () => { lock (scores) installs++; return "OK"; });
            app.Start();
            return app;
        }
    }
}
