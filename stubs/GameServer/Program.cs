// Stand-in for the game's sign-in and leaderboard server (not the real server): HttpListener on
// loopback, its data in memory. Every answer has HTTP status 200 and the outcome in "code".
// It checks that the signing headers are there; the sign's value it cannot check, since the keys
// are strings that the game's code hides.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;

namespace GameServer
{
    public class Program
    {
        private readonly Dictionary<string, long> appidByDevice = new Dictionary<string, long>();
        private readonly Dictionary<string, long> appidByToken = new Dictionary<string, long>();
        private readonly Dictionary<string, Dictionary<long, long>> scoresByPackage = new Dictionary<string, Dictionary<long, long>>();
        private readonly Random random = new Random();

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
            Serve(prefix);
            Console.WriteLine("Game server stand-in on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Answers on the prefix, one request at a time, until the listener is closed.</summary>
        public static HttpListener Serve(string prefix)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            var server = new Program();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        server.Handle(listener.GetContext());
                    }
                    catch (Exception e) when (listener.IsListening)
                    {
                        Console.WriteLine(e.Message);
                    }
                    catch (Exception)
                    {
                    }
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            NameValueCollection fields = request.HttpMethod == "POST"
                ? HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd())
                : request.QueryString;
            object answer = Answer(request.Url.AbsolutePath, fields, request.Headers);
            string json = JsonSerializer.Serialize(answer);
            Console.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery + " -> " + json);
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(json));
            context.Response.Close();
        }

        private object Answer(string path, NameValueCollection fields, NameValueCollection headers)
        {
            if (new[] { "secretid", "timespan", "nonce", "sign" }.Any(h => string.IsNullOrEmpty(headers[h])))
                return Error(403, "unsigned request");
            if (path.EndsWith("/api/secret/loginToAndroidid"))
            {
                string device = fields["androidid"];
                if (string.IsNullOrEmpty(device))
                    return Error(400, "androidid is required");
                if (!appidByDevice.TryGetValue(device, out long appid))
                {
                    do
                        appid = random.Next(10000000, 100000000);
                    while (appidByDevice.ContainsValue(appid));
                    appidByDevice[device] = appid;
                }
                string token = Guid.NewGuid().ToString("N");
                appidByToken[token] = appid;
                return new { code = 200, data = new { token, appid } };
            }
            string authorization = (headers["Authorization"] ?? "").Trim();
            if (!authorization.StartsWith("Bearer ") || !appidByToken.TryGetValue(authorization.Substring(7).Trim(), out long caller))
                return Error(401, "invalid token");
            string package = fields["packagename"] ?? "";
            if (!scoresByPackage.TryGetValue(package, out var scores))
                scoresByPackage[package] = scores = new Dictionary<long, long>();
            if (path.EndsWith("/drabevex/editdrabevex"))
            {
                if (!long.TryParse(fields["amount"], out long amount))
                    return Error(400, "amount must be a number");
                scores[caller] = amount;
                return new { code = 200, message = "ok" };
            }
            if (path.EndsWith("/drabevex/getlistdrabevex"))
            {
                if (!int.TryParse(fields["currentPage"], out int page) || !int.TryParse(fields["pageSize"], out int size) || page < 1 || size < 1)
                    return Error(400, "currentPage and pageSize must be positive numbers");
                var ranked = scores.OrderByDescending(s => s.Value)
                    .Select((s, i) => new { orderid = i + 1, appid = s.Key, amount = s.Value }).ToList();
                var list = ranked.Skip((page - 1) * size).Take(size).ToList();
                int currentSize = list.Count;
                // The caller's own entry follows the page; without a score it ranks after the others.
                list.Add(ranked.FirstOrDefault(e => e.appid == caller) ?? new { orderid = ranked.Count + 1, appid = caller, amount = 0L });
                return new { code = 200, data = new { currentSize, mlist = list } };
            }
            return Error(404, "no such address");
        }

        private static object Error(int code, string message) => new { code, message };
    }
}
