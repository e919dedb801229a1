// Stand-in for the game's server at https://www.studio.example/: not that server. It takes its users
// from the command line (USER:PASSWORD), keeps the best times in memory and listens on 127.0.0.1 only.
using System.Collections.Specialized;
using System.Globalization;
using System.Net;
using System.Text;
using System.Web;

new StudioServer(int.Parse(args[0]), args.Skip(1));
Thread.Sleep(Timeout.Infinite);

public class StudioServer
{
    readonly Dictionary<string, string> passwords;
    readonly Dictionary<string, (float raw, string sent, string line)> best = new();

    public StudioServer(int port, IEnumerable<string> users)
    {
        passwords = users.Select(u => u.Split(':', 2)).ToDictionary(u => u[0], u => u[1]);
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        Task.Run(() =>
        {
            while (true)
            {
                var context = listener.GetContext();
                var form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
                context.Response.Close(Encoding.UTF8.GetBytes(Answer(context.Request.Url.Query, form)), false);
            }
        });
    }

    string Answer(string query, NameValueCollection form)
    {
        if (query == "?getGeomLeaderboard")
            return string.Join("\n", best.Values.OrderByDescending(b => b.raw).Select((b, i) => $"{i + 1}. {b.line}"));
        if (form["geomUserBestTimer"] is string player)
            return best.TryGetValue(player, out var own) ? own.sent : "";
        var user = form["geomUser"] ?? form["geomUsername"] ?? "";
        if (!passwords.TryGetValue(user, out var password) || password != form["geomPassword"])
            return "Wrong username or password";
        if (form["geomUser"] == null)
            return "ok";
        if (!float.TryParse(form["geomRawtimer"], CultureInfo.InvariantCulture, out var raw))
            return "Bad time";
        if (!best.TryGetValue(user, out var old) || raw > old.raw)
            best[user] = (raw, form["geomRawtimer"], $"{user} {form["geomTimer"]} Level {form["geomLevel"]}");
        return "ok";
    }
}
