// The stand-in of the telephone system's server: the two event websockets (Asterisk and
// Communicator) and the JSON shapes of the events they carry.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace WELVANOR.Server
{
    public enum SocketKind { Asterisk, Communicator }

    public sealed class SocketClient
    {
        public SocketKind Kind { get; init; }
        public WebSocket Socket { get; init; }
        /// <summary>Null until SubscribeWithCompany.</summary>
        public int? CompanyID { get; set; }
        internal readonly SemaphoreSlim SendLock = new SemaphoreSlim(1, 1);
    }

    /// <summary>Keeps the connected sockets and sends frames to the subscribers of a company.</summary>
    public sealed class SocketHub
    {
        readonly ConcurrentDictionary<SocketClient, byte> clients = new ConcurrentDictionary<SocketClient, byte>();
        readonly ConcurrentQueue<string> sent = new ConcurrentQueue<string>();

        public int ConnectedCount(SocketKind kind) => clients.Keys.Count(c => c.Kind == kind);
        public int SubscribedCount(SocketKind kind) => clients.Keys.Count(c => c.Kind == kind && c.CompanyID != null);
        /// <summary>The last frames pushed (both kinds), as "Asterisk: {json}" lines, oldest first.</summary>
        public IReadOnlyList<string> SentFrames => sent.ToArray();

        internal void Add(SocketClient c) => clients.TryAdd(c, 0);
        internal void Remove(SocketClient c) => clients.TryRemove(c, out _);
        internal void AbortAll() { foreach (var c in clients.Keys) c.Socket.Abort(); }

        public Task PublishAsync(SocketKind kind, int companyId, string function, JsonArray parameters)
        {
            var frame = Frame(function, parameters);
            return Task.WhenAll(clients.Keys.Where(c => c.Kind == kind && c.CompanyID == companyId).Select(c => SendAsync(c, frame)));
        }

        /// <summary>Asterisk PublishEvents with one batch of events.</summary>
        public Task PublishEventsAsync(int companyId, IEnumerable<JsonObject> events) =>
            events.Any() ? PublishAsync(SocketKind.Asterisk, companyId, "PublishEvents", new JsonArray(new JsonArray(events.ToArray()))) : Task.CompletedTask;

        public static string Frame(string function, JsonArray parameters) =>
            new JsonObject { ["Function"] = function, ["Parameters"] = parameters }.ToJsonString();

        internal async Task SendAsync(SocketClient c, string text, bool locked = false)
        {
            if (!locked) await c.SendLock.WaitAsync();
            try
            {
                if (c.Socket.State != WebSocketState.Open) return;
                sent.Enqueue($"{c.Kind}: {text}");
                while (sent.Count > 500) sent.TryDequeue(out _);
                await c.Socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);
            }
            catch (Exception) { /* a closed socket is removed by its read loop */ }
            finally { if (!locked) c.SendLock.Release(); }
        }

        /// <summary>Reads frames until close; answers Subscribe/Unsubscribe/Ping.</summary>
        internal async Task RunAsync(SocketClient c, Func<SocketClient, List<JsonObject>> initialBatch)
        {
            Add(c);
            var buffer = new byte[16 * 1024];
            try
            {
                while (c.Socket.State == WebSocketState.Open)
                {
                    var text = new StringBuilder();
                    WebSocketReceiveResult r;
                    do
                    {
                        r = await c.Socket.ReceiveAsync(buffer, CancellationToken.None);
                        if (r.MessageType == WebSocketMessageType.Close) break;
                        text.Append(Encoding.UTF8.GetString(buffer, 0, r.Count));
                    } while (!r.EndOfMessage);
                    if (r.MessageType == WebSocketMessageType.Close)
                    {
                        await c.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                        break;
                    }
                    await HandleAsync(c, text.ToString(), initialBatch);
                }
            }
            catch (Exception) { }
            finally { c.CompanyID = null; Remove(c); }
        }

        async Task HandleAsync(SocketClient c, string text, Func<SocketClient, List<JsonObject>> initialBatch)
        {
            string function; JsonNode parameters = null;
            try
            {
                var msg = JsonNode.Parse(text);
                function = (string)msg?["Function"];
                parameters = msg?["Parameters"];
            }
            catch (Exception) { function = text.Trim().Trim('"'); }

            switch (function?.ToLowerInvariant())
            {
                case "subscribewithcompany":
                case "subscribe":
                    int company = 0;
                    try { company = parameters is JsonArray a && a.Count > 0 ? int.Parse(a[0].ToString()) : 0; } catch (Exception) { }
                    await c.SendLock.WaitAsync();
                    try
                    {
                        c.CompanyID = company;
                        if (c.Kind == SocketKind.Asterisk)
                            await SendAsync(c, Frame("PublishEvents", new JsonArray(new JsonArray(initialBatch(c).ToArray()))), locked: true);
                    }
                    finally { c.SendLock.Release(); }
                    break;
                case "unsubscribe":
                    c.CompanyID = null;
                    break;
                case "ping":
                    await SendAsync(c, Frame("Pong", new JsonArray()));
                    break;
            }
        }
    }

    /// <summary>Builds the events as the app's Models/*Event.cs classes read them.</summary>
    public static class Events
    {
        public static JsonObject Event(int companyId, string type, params (string Key, JsonNode Value)[] fields)
        {
            var o = new JsonObject { ["Type"] = type };
            foreach (var (k, v) in fields) o[k] = v;
            o["WLOperatorID"] = 1;
            o["CompanyID"] = companyId;
            o["Timestamp"] = DateTime.Now;
            return o;
        }

        /// <summary>A serialised .NET TimeSpan, whole seconds.</summary>
        public static JsonObject Span(TimeSpan t)
        {
            t = TimeSpan.FromSeconds(Math.Max(0, Math.Floor(t.TotalSeconds)));
            return new JsonObject
            {
                ["Ticks"] = t.Ticks, ["Days"] = t.Days, ["Hours"] = t.Hours, ["Milliseconds"] = t.Milliseconds,
                ["Minutes"] = t.Minutes, ["Seconds"] = t.Seconds, ["TotalDays"] = t.TotalDays, ["TotalHours"] = t.TotalHours,
                ["TotalMilliseconds"] = t.TotalMilliseconds, ["TotalMinutes"] = t.TotalMinutes, ["TotalSeconds"] = t.TotalSeconds,
            };
        }

        public static JsonObject PhoneFlag(int companyId, string type, string extension, string value = null) =>
            value == null ? Event(companyId, type, ("Extension", extension))
                          : Event(companyId, type, ("Extension", extension), ("Value", value));

        public static JsonObject PeerState(int companyId, Phone p) => Event(companyId, "PeerStateEvent",
            ("Extension", p.Key), ("IpAddress", "127.0.0.1"), ("IpPort", 5060), ("PhoneType", p.PhoneModel ?? "SIP"),
            ("Firmware", "1.0"), ("State", p.Connected ? 2 : 0));

        public static JsonObject MemberAdded(int companyId, QueueInfo q, QueueMemberInfo m) => Event(companyId, "QueueMemberAddedEvent",
            ("Queue", q.Extension.ToString()), ("Member", m.Member), ("Iface", m.Iface), ("Paused", m.Paused),
            ("Penalty", m.Penalty), ("CallsTaken", m.CallsTaken), ("AddedOrder", m.AddedOrder),
            ("DurationSinceLastCall", Span(TimeSpan.Zero)));

        public static JsonObject MemberRemoved(int companyId, QueueInfo q, QueueMemberInfo m) => Event(companyId, "QueueMemberRemovedEvent",
            ("Queue", q.Extension.ToString()), ("Iface", m.Iface));

        public static JsonObject QueueStatus(int companyId, QueueInfo q) => Event(companyId, "QueueStatusEvent",
            ("Queue", q.Extension.ToString()), ("Calls", q.Waiting.Count), ("Completed", q.Completed), ("Abandoned", q.Abandoned),
            ("Holdtime", q.Holdtime), ("TalkTime", q.TalkTime), ("ServiceLevel", q.ServiceLevel ?? 0),
            ("ServiceLevelPerf", q.Completed + q.Abandoned == 0 ? 100.0 : Math.Round(100.0 * q.Completed / (q.Completed + q.Abandoned), 1)),
            ("Strategy", q.Strategy), ("Max", 0), ("Weight", 0));

        public static JsonObject QueueJoin(int companyId, QueueInfo q, WaitingCallInfo w) => Event(companyId, "QueueJoinEvent",
            ("Channel", w.Channel), ("Queue", q.Extension.ToString()), ("CallerID", w.CallerID), ("CallerIDName", w.CallerIDName),
            ("CallerVariables", new JsonObject()), ("Position", q.Waiting.IndexOf(w) + 1), ("Duration", Span(DateTime.Now - w.JoinedAt)));

        public static JsonObject QueueLeave(int companyId, QueueInfo q, WaitingCallInfo w) => Event(companyId, "QueueLeaveEvent",
            ("Channel", w.Channel), ("Queue", q.Extension.ToString()));

        /// <summary>The CallEvent of one leg; other* fields describe the far side (or the given one).</summary>
        public static JsonObject Call(int companyId, ActiveCall call, CallLeg leg, CallLeg other = null, int? callType = null) =>
            Event(companyId, "CallEvent",
                ("Channel", leg.Channel), ("Direction", leg.Direction), ("Extension", leg.Extension), ("Name", leg.Name),
                ("Number", leg.Number), ("Variables", new JsonObject()),
                ("OtherChannel", (other ?? call.Other(leg)).Channel), ("OtherName", (other ?? call.Other(leg)).Name),
                ("OtherNumber", (other ?? call.Other(leg)).Extension), ("CallType", callType ?? call.CallType),
                ("OtherVariables", new JsonObject()), ("Duration", Span(DateTime.Now - call.Start)), ("ForeignID", call.ForeignID));

        public static JsonObject End(int companyId, CallLeg leg, CallLeg other) => Event(companyId, "EndEvent",
            ("Channel", leg.Channel), ("Direction", leg.Direction), ("Extension", leg.Extension), ("Name", leg.Name),
            ("Number", leg.Number), ("Variables", new JsonObject()), ("OtherName", other?.Name ?? ""), ("OtherNumber", other?.Extension ?? ""));
    }
}
