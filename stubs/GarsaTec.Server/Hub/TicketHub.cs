// Stand-in for the app's TicketHub (an ASP.NET SignalR 2 hub; no SignalR 2 server runs on .NET 10):
// the small part of the SignalR 2 wire protocol the app's .NET client uses, on plain endpoints under
// <prefix> = /signalr (and /wss/signalr): negotiate, connect / reconnect over server-sent events or long
// polling (no WebSockets offered), start, ping, send (hub calls JoinGroupTauCount(key) and LeaveGroup(key)),
// poll and abort. Seat changes reach every connection in the group "<DMTauVLId><DMToaVLId>" as the
// client method UpdateStatusFromServer(ClientTicketStatus).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GarsaTec.Server.Data;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GarsaTec.Server.Hub
{
    public class TicketHub
    {
        class Conn
        {
            public string Id, Token;
            public readonly HashSet<string> Groups = new HashSet<string>();
            public readonly List<(long seq, string json)> Queue = new List<(long, string)>();
            public long Seq;
            public int Open; public bool Closed;
            public DateTime LastSeen = DateTime.UtcNow;
            public TaskCompletionSource<bool> Signal = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        }

        const int KeepAliveSeconds = 20, DisconnectSeconds = 30, PollSeconds = 20;
        readonly ConcurrentDictionary<string, Conn> _conns = new ConcurrentDictionary<string, Conn>();
        readonly Timer _cleanup;

        public TicketHub(Store store)
        {
            store.Push = Push;
            _cleanup = new Timer(state =>
            {
                foreach (var c in _conns.Values.Where(c => c.Open == 0 && c.LastSeen < DateTime.UtcNow.AddSeconds(-(DisconnectSeconds + PollSeconds))).ToList())
                    _conns.TryRemove(c.Token, out _);
            }, null, 10000, 10000);
        }

        /// <summary>Queues a client-method call for every connection that joined the group.</summary>
        public void Push(string group, object payload)
        {
            var json = JsonConvert.SerializeObject(new { H = "TicketHub", M = "UpdateStatusFromServer", A = new[] { payload } });
            foreach (var c in _conns.Values)
                lock (c)
                    if (c.Groups.Contains(group))
                    {
                        c.Queue.Add((++c.Seq, json));
                        c.Signal.TrySetResult(true);
                        c.Signal = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                    }
        }

        static IResult Json(object o) => Results.Text(JsonConvert.SerializeObject(o), "application/json; charset=utf-8");

        /// <summary>
        /// Only connectionToken is read here, and connectionData is ignored. SignalR 2 reads the
        /// hub names in connectionData and refuses a connection that names a hub it cannot resolve.
        /// </summary>
        Conn Find(HttpContext c)
        {
            string token = c.Request.Query["connectionToken"];
            if (token != null && _conns.TryGetValue(token, out var conn)) { conn.LastSeen = DateTime.UtcNow; return conn; }
            return null;
        }

        /// <summary>Messages after the cursor the client acknowledged (older ones are dropped), and the new cursor.</summary>
        static (List<JToken> messages, long cursor, Task wait) Take(Conn c, long after)
        {
            lock (c)
            {
                c.Queue.RemoveAll(m => m.seq <= after);
                return (c.Queue.Select(m => JToken.Parse(m.json)).ToList(), c.Queue.Count > 0 ? c.Queue[^1].seq : Math.Max(after, c.Seq), c.Signal.Task);
            }
        }

        public void Map(WebApplication app, string prefix)
        {
            var both = new[] { "GET", "POST" };

            app.MapMethods(prefix + "/negotiate", both, (HttpContext c) =>
            {
                // The token is a random value looked up as it is. SignalR 2 instead issues a
                // protected token that carries the connection id, and it refuses a request whose
                // token does not unprotect or match.
                var conn = new Conn { Id = Guid.NewGuid().ToString(), Token = Guid.NewGuid().ToString("N") };
                _conns[conn.Token] = conn;
                return Json(new
                {
                    Url = prefix, ConnectionToken = conn.Token, ConnectionId = conn.Id,
                    KeepAliveTimeout = (double)KeepAliveSeconds, DisconnectTimeout = (double)DisconnectSeconds, ConnectionTimeout = 110.0,
                    TryWebSockets = false, ProtocolVersion = c.Request.Query["clientProtocol"].FirstOrDefault() ?? "1.5",
                    TransportConnectTimeout = 5.0, LongPollDelay = 0.0
                });
            });

            app.MapMethods(prefix + "/start", both, (HttpContext c) => Find(c) == null ? Results.StatusCode(404) : Json(new { Response = "started" }));
            app.MapMethods(prefix + "/ping", both, () => Json(new { Response = "pong" }));
            app.MapMethods(prefix + "/abort", both, (HttpContext c) =>
            {
                var conn = Find(c);
                if (conn != null)
                {
                    _conns.TryRemove(conn.Token, out _);
                    lock (conn) { conn.Closed = true; conn.Signal.TrySetResult(true); }
                }
                return Results.Ok();
            });

            // Hub calls: form field data = {"H":hub,"M":method,"A":[args],"I":id}; the result {"I":id} is the answer.
            app.MapPost(prefix + "/send", async (HttpContext c) =>
            {
                var conn = Find(c);
                if (conn == null) return Results.StatusCode(404);
                // The .NET client posts "data=..." url-encoded, without always naming the content type.
                string body = await new System.IO.StreamReader(c.Request.Body).ReadToEndAsync();
                string data = Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(body).TryGetValue("data", out var d) ? d.ToString() : c.Request.Query["data"].ToString();
                JObject call;
                try { call = JObject.Parse(data); } catch (JsonException) { return Results.BadRequest(); }
                string hub = (string)call["H"], method = (string)call["M"], id = (string)call["I"];
                string arg = (call["A"] as JArray)?.FirstOrDefault()?.ToString();
                if (!string.Equals(hub, "TicketHub", StringComparison.OrdinalIgnoreCase))
                    return Json(new { I = id, E = $"'{hub}' Hub could not be resolved." });
                switch (method?.ToLowerInvariant())
                {
                    case "joingrouptaucount": lock (conn) if (!string.IsNullOrEmpty(arg)) conn.Groups.Add(arg); break;
                    case "leavegroup": lock (conn) conn.Groups.Remove(arg ?? ""); break;
                    default: return Json(new { I = id, E = $"'{method}' method could not be resolved." });
                }
                return Json(new { I = id });
            });

            async Task Transport(HttpContext c, bool isConnect)
            {
                var conn = Find(c);
                if (conn == null) { c.Response.StatusCode = 404; return; }
                string transport = c.Request.Query["transport"];
                long.TryParse(c.Request.Query["messageId"], out var after);
                Interlocked.Increment(ref conn.Open);
                try
                {
                    if (transport == "serverSentEvents") await ServerSentEvents(c, conn, after);
                    else if (transport == "longPolling") await LongPoll(c, conn, after, isConnect);
                    else c.Response.StatusCode = 400;
                }
                finally { Interlocked.Decrement(ref conn.Open); conn.LastSeen = DateTime.UtcNow; }
            }
            app.MapMethods(prefix + "/connect", both, (HttpContext c) => Transport(c, true));
            app.MapMethods(prefix + "/reconnect", both, (HttpContext c) => Transport(c, false));
            app.MapMethods(prefix + "/poll", both, (HttpContext c) => Transport(c, false));
        }

        static async Task LongPoll(HttpContext c, Conn conn, long after, bool isConnect)
        {
            var (messages, cursor, wait) = Take(conn, after);
            if (!isConnect && messages.Count == 0)
            {
                await Task.WhenAny(wait, Task.Delay(TimeSpan.FromSeconds(PollSeconds), c.RequestAborted));
                if (c.RequestAborted.IsCancellationRequested) return;
                (messages, cursor, _) = Take(conn, after);
            }
            var body = new JObject { ["C"] = cursor.ToString(), ["M"] = new JArray(messages) };
            if (isConnect) body["S"] = 1;
            c.Response.ContentType = "application/json; charset=utf-8";
            await c.Response.WriteAsync(body.ToString(Formatting.None));
        }

        static async Task ServerSentEvents(HttpContext c, Conn conn, long after)
        {
            c.Response.ContentType = "text/event-stream";
            c.Response.Headers.CacheControl = "no-cache";
            async Task Write(string data) { await c.Response.WriteAsync("data: " + data + "\n\n", c.RequestAborted); await c.Response.Body.FlushAsync(c.RequestAborted); }
            try
            {
                await Write("initialized");
                var (messages, cursor, wait) = Take(conn, after);
                await Write(new JObject { ["C"] = cursor.ToString(), ["S"] = 1, ["M"] = new JArray(messages) }.ToString(Formatting.None));
                after = cursor;
                while (!c.RequestAborted.IsCancellationRequested && !conn.Closed)
                {
                    await Task.WhenAny(wait, Task.Delay(TimeSpan.FromSeconds(KeepAliveSeconds / 3.0), c.RequestAborted));
                    (messages, cursor, wait) = Take(conn, after);
                    if (messages.Count > 0) { await Write(new JObject { ["C"] = cursor.ToString(), ["M"] = new JArray(messages) }.ToString(Formatting.None)); after = cursor; }
                    else await Write("{}");
                }
            }
            catch (OperationCanceledException) { }
            catch (System.IO.IOException) { }
        }
    }
}
