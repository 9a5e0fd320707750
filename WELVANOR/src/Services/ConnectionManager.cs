/*
 * Opens a websocket, sends the subscribe frame once the socket opens, answers pings, and passes
 * each other frame's parameters to the handler registered for its Function name.
 * TryKeepConnectionAsync starts or joins a connect attempt. OnClosed schedules a retry after a
 * drop. HandleOnSleep and HandleOnResume close the socket after a long sleep and reopen it on
 * resume. Dispose sends the unsubscribe frame and closes the socket for good. The isDisposed and
 * isForceClosed flags decide whether a close leads to a reconnect.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using WebSocket4Net;
using WELVANOR.Base;
using WELVANOR.Helpers;
using Xamarin.Forms;

namespace WELVANOR.Services
{
    /// <summary>
    /// Keeps one websocket to the server: subscribes on connect, hands each frame's parameters to
    /// the handler of its function name on the UI thread, reconnects after a drop, closes after a
    /// long sleep and unsubscribes when disposed.
    /// </summary>
    public class ConnectionManager : BaseNotifier, IDisposable
    {
        readonly string url;
        /// <summary>
        /// Keyed by a frame's Function value; a frame with no matching key is logged and dropped.
        /// </summary>
        readonly Dictionary<string, Action<object>> handlers;
        readonly SubscribeResponseArgument subscribe;
        readonly SubscribeResponseArgument unsubscribe;
        readonly object gate = new object();
        readonly TimeSpan reconnectInterval = TimeSpan.FromSeconds(2);
        readonly TimeSpan openTimeout = TimeSpan.FromSeconds(10);
        readonly TimeSpan onSleepInterval = TimeSpan.FromSeconds(50);

        /// <summary>
        /// socket is the newest socket created; close events from older sockets are ignored by
        /// comparing against it.
        /// </summary>
        WebSocket socket;
        /// <summary>
        /// connecting starts completed, so the first call to TryKeepConnectionAsync begins a
        /// connect.
        /// </summary>
        Task connecting = Task.CompletedTask;
        /// <summary>
        /// sleepCancellation is replaced after each cancel, because a cancelled source cannot be
        /// used again.
        /// </summary>
        CancellationTokenSource sleepCancellation = new CancellationTokenSource();
        bool isDisposed;
        /// <summary>
        /// isForceClosed is set when a sleep closes the socket and cleared by the next connect
        /// request; while set, a close does not reconnect.
        /// </summary>
        bool isForceClosed;
        SocketConnectionState state = SocketConnectionState.Offline;

        public ConnectionManager(string wsUrl, Dictionary<string, Action<object>> handlers, SubscribeResponseArgument subscribe, SubscribeResponseArgument unsubscribe)
        {
            url = wsUrl;
            this.handlers = handlers;
            this.subscribe = subscribe;
            this.unsubscribe = unsubscribe;
        }

        public LogHelper Log { get; set; }

        public SocketConnectionState State
        {
            get => state;
            private set => SetProperty(ref state, value);
        }

        /// <summary>
        /// Connects unless connected or connecting; a call made meanwhile gets the running attempt.
        /// </summary>
        public Task TryKeepConnectionAsync()
        {
            // The lock makes checking and replacing connecting one step, so concurrent callers
            // cannot start two sockets.
            lock (gate)
            {
                if (isDisposed)
                    return Task.CompletedTask;
                isForceClosed = false;
                if (!connecting.IsCompleted || socket?.State == WebSocketState.Open)
                    return connecting;
                connecting = ConnectAsync();
                return connecting;
            }
        }

        async Task ConnectAsync()
        {
            // With no internet connection, no socket is created and no retry is scheduled here; a
            // later call has to try again.
            if (!InternetConnection.IsInternetConnected)
            {
                State = SocketConnectionState.Offline;
                return;
            }

            var ws = new WebSocket(url);
            // Opened resolves this with true, and Error or Closed resolve it with false;
            // TrySetResult keeps only the first result.
            var opened = new TaskCompletionSource<bool>();
            ws.Opened += (s, e) => opened.TrySetResult(true);
            ws.Error += (s, e) =>
            {
                Log?.Error($"Socket error on {url}", e.Exception);
                opened.TrySetResult(false);
            };
            ws.Closed += (s, e) =>
            {
                opened.TrySetResult(false);
                OnClosed(ws);
            };
            ws.MessageReceived += (s, e) => OnMessage(e.Message);
            // socket is assigned before Open, so OnClosed treats this socket as the current one.
            socket = ws;

            Log?.Info($"Connecting to {url}");
            ws.Open();
            // WebSocket4Net's engine drops a TCP connect that completes at once, and then raises
            // nothing: closing the socket ends the attempt, and Closed retries it as after a drop.
            if (await Task.WhenAny(opened.Task, Task.Delay(openTimeout)) != opened.Task)
            {
                Log?.Warn($"Connecting to {url} timed out");
                ws.Close();
            }
            // Disposal during the attempt leaves the state Failed and sends no subscribe frame.
            if (await opened.Task && !isDisposed)
            {
                State = SocketConnectionState.Connected;
                // Connected holds only while the subscribe frame is sent; Online follows at once.
                Send(ws, subscribe);
                State = SocketConnectionState.Online;
                Log?.Info($"Connected to {url}");
            }
            else
            {
                State = SocketConnectionState.Failed;
            }
        }

        void OnClosed(WebSocket ws)
        {
            // A stale socket, disposal or a close forced by sleep all end here without a
            // reconnect.
            if (ws != socket || isDisposed || isForceClosed)
                return;

            Log?.Warn($"Connection to {url} closed; reconnecting");
            State = SocketConnectionState.Offline;
            // The retry goes through TryKeepConnectionAsync, so it joins an attempt that is
            // already running instead of starting another.
            Task.Delay(reconnectInterval).ContinueWith(_ => TryKeepConnectionAsync());
        }

        void OnMessage(string message)
        {
            try
            {
                var frame = JObject.Parse(message);
                var function = (string)frame["Function"];
                // Ping is answered with Pong on the current socket and is never passed to a
                // handler.
                if (function == TextHelper.Ping)
                {
                    Send(socket, new SubscribeResponseArgument { Function = TextHelper.Pong });
                    return;
                }
                if (function == null || !handlers.TryGetValue(function, out var handler))
                {
                    Log?.Warn($"No handler for the socket function {function}");
                    return;
                }
                // A frame without a Parameters array gives its handler an empty JArray.
                var parameters = frame["Parameters"] as JArray ?? new JArray();
                // Handlers run on the UI thread; their exceptions are logged there and do not
                // reach the socket's receive path.
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        handler(parameters);
                    }
                    catch (Exception ex)
                    {
                        Log?.Error($"Handler {function} failed", ex);
                    }
                });
            }
            catch (Exception ex)
            {
                Log?.Error($"Socket frame could not be read: {message}", ex);
            }
        }

        void Send(WebSocket ws, SubscribeResponseArgument argument)
        {
            // A frame sent while the socket is not open is dropped without notice.
            if (ws?.State == WebSocketState.Open)
                ws.Send(JsonConvert.SerializeObject(argument));
        }

        void Close()
        {
            var ws = socket;
            // Only an open or connecting socket is closed, but State becomes ForceClosed in every
            // case.
            if (ws != null && (ws.State == WebSocketState.Open || ws.State == WebSocketState.Connecting))
                ws.Close();
            State = SocketConnectionState.ForceClosed;
        }

        /// <summary>
        /// Closes the connection only after the app has slept this long without a resume.
        /// </summary>
        public async void HandleOnSleep()
        {
            try
            {
                // A resume cancels this delay; the resulting OperationCanceledException is caught
                // below and leaves the socket open.
                await Task.Delay(onSleepInterval, sleepCancellation.Token);
                // The flag is set before Close, so the Closed event that follows does not schedule
                // a reconnect.
                isForceClosed = true;
                Close();
            }
            catch (OperationCanceledException)
            {
            }
        }

        public void HandleOnResume()
        {
            sleepCancellation.Cancel();
            sleepCancellation = new CancellationTokenSource();
            // A reconnect is requested only when the sleep actually closed the socket.
            if (isForceClosed)
                TryKeepConnectionAsync();
        }

        public void Dispose()
        {
            // The flag is set first, so later Closed events and connect requests do nothing.
            isDisposed = true;
            sleepCancellation.Cancel();
            // Unsubscribe is sent before Close, while the socket may still be open to carry it.
            Send(socket, unsubscribe);
            Close();
        }
    }
}
