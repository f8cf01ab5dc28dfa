// Stands in for the server side of ASP.NET SignalR 2 (the protocol the served Microsoft.AspNet.SignalR.Client 2.4.2
// speaks): enough of it for one hub, written from the client's behaviour and the protocol's public description.
// Endpoints under /signalr (the client appends "signalr" to the URL it is given, so any path whose last segment names the
// endpoint is served): negotiate, connect, reconnect, poll, start, send, abort, ping.
// Transports: serverSentEvents (what the client picks when the negotiation offers no WebSockets) and longPolling (its
// fallback). webSockets is not served: the negotiation answers TryWebSockets=false, so the client does not try it.
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.WebUtilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudHub;

/// <summary>One client connection: its id and token, its hub, and the hub messages sent to it, numbered by their
/// position (the "C" message id the client sends back on poll and reconnect).</summary>
public sealed class Connection
{
    private readonly List<JObject> _messages = new List<JObject>();
    private TaskCompletionSource _changed = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
    private int _activeRequests;
    private CancellationTokenSource _drop = new CancellationTokenSource();

    public string Id { get; init; }
    public string Token { get; init; }
    public string HubName { get; init; }
    public string Transport { get; set; }
    public bool Started { get; set; }
    public DateTime LastSeen { get; private set; } = DateTime.UtcNow;
    public CancellationTokenSource Closed { get; } = new CancellationTokenSource();
    public bool Idle => Volatile.Read(ref _activeRequests) == 0;

    /// <summary>Queues a hub call {"H","M","A"} for the client.</summary>
    public void Send(string method, JArray arguments)
    {
        var message = new JObject { ["H"] = HubName, ["M"] = method, ["A"] = arguments };
        lock (_messages)
        {
            _messages.Add(message);
            var changed = _changed;
            _changed = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            changed.TrySetResult();
        }
    }

    public int MessageCount
    {
        get { lock (_messages) return _messages.Count; }
    }

    /// <summary>The messages after the cursor, the new cursor, and a task that completes on the next message.</summary>
    public (int Cursor, JArray Messages, Task Changed) After(int cursor)
    {
        lock (_messages)
        {
            cursor = Math.Clamp(cursor, 0, _messages.Count);
            return (_messages.Count, new JArray(_messages.Skip(cursor)), _changed.Task);
        }
    }

    public void Close()
    {
        Closed.Cancel();
    }

    /// <summary>Fires when the hub cuts the transport (a network loss): the client reconnects to this connection.</summary>
    public CancellationToken Dropped => _drop.Token;

    public void Drop()
    {
        Interlocked.Exchange(ref _drop, new CancellationTokenSource()).Cancel();
    }

    public void Attach()
    {
        Interlocked.Increment(ref _activeRequests);
        LastSeen = DateTime.UtcNow;
    }

    public void Detach()
    {
        LastSeen = DateTime.UtcNow;
        Interlocked.Decrement(ref _activeRequests);
    }
}

public sealed class SignalR2Server
{
    public string HubName { get; init; } = "fittinghub";
    /// <summary>The ChannelToken header a client must send; null accepts any.</summary>
    public string ChannelToken { get; init; }
    public TimeSpan KeepAlive { get; init; } = TimeSpan.FromSeconds(10);
    public TimeSpan DisconnectTimeout { get; init; } = TimeSpan.FromSeconds(30);
    public TimeSpan ConnectionTimeout { get; init; } = TimeSpan.FromSeconds(110);

    /// <summary>A hub method the client invoked: (connection, method, arguments) → the result, or null.</summary>
    public Func<Connection, string, JArray, JToken> Invoked { get; set; } = (connection, method, arguments) => null;
    public Action<string> Log { get; set; } = Console.WriteLine;

    private readonly ConcurrentDictionary<string, Connection> _connections = new ConcurrentDictionary<string, Connection>();
    private Timer _sweeper;

    /// <summary>The connections whose client has called start.</summary>
    public IReadOnlyList<Connection> Started => _connections.Values.Where(c => c.Started && !c.Closed.IsCancellationRequested).ToList();

    private static readonly string[] Endpoints = { "negotiate", "connect", "reconnect", "poll", "start", "send", "abort", "ping" };

    public void Map(WebApplication app)
    {
        _sweeper = new Timer(_ => Sweep(), null, TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(2));
        app.Lifetime.ApplicationStopping.Register(CloseAll);
        app.Run(HandleAsync);
    }

    /// <summary>Ends every connection: open streams and polls end, and the client's reconnects are refused (the 2.4.2
    /// client ignores a "D" disconnect message, so it goes Reconnecting, then Disconnected after DisconnectTimeout).</summary>
    public void CloseAll()
    {
        foreach (var token in _connections.Keys)
        {
            if (_connections.TryRemove(token, out var connection))
            {
                connection.Close();
            }
        }
    }

    // A connection with no transport request for DisconnectTimeout is gone (the client lost it or went away).
    private void Sweep()
    {
        foreach (var connection in _connections.Values)
        {
            if (connection.Idle && DateTime.UtcNow - connection.LastSeen > DisconnectTimeout && _connections.TryRemove(connection.Token, out _))
            {
                connection.Close();
                Log($"connection {connection.Id} gone (no transport for {DisconnectTimeout.TotalSeconds:0} s)");
            }
        }
    }

    private async Task HandleAsync(HttpContext context)
    {
        var path = context.Request.Path.Value ?? "";
        var slash = path.LastIndexOf('/');
        var endpoint = path.Substring(slash + 1).ToLowerInvariant();
        if (!path.StartsWith("/signalr", StringComparison.OrdinalIgnoreCase) || !Endpoints.Contains(endpoint))
        {
            await Plain(context, 404, $"No SignalR endpoint at {path}");
            return;
        }
        if (endpoint == "ping")
        {
            await Json(context, new JObject { ["Response"] = "pong" });
            return;
        }

        var query = context.Request.Query;
        var channelToken = context.Request.Headers["ChannelToken"].ToString();
        if (ChannelToken != null && channelToken != ChannelToken)
        {
            Log($"refused {endpoint}: ChannelToken '{channelToken}' (expected '{ChannelToken}')");
            await Plain(context, 403, "Forbidden: wrong or missing ChannelToken");
            return;
        }

        var hubError = CheckHubs(query["connectionData"]);
        if (endpoint == "negotiate")
        {
            if (hubError != null)
            {
                Log($"refused negotiate: {hubError}");
                await Plain(context, 500, hubError);
                return;
            }
            await Negotiate(context, path.Substring(0, slash), channelToken);
            return;
        }

        var token = query["connectionToken"].ToString();
        if (!_connections.TryGetValue(token, out var connection))
        {
            await Plain(context, 400, $"Unrecognized connection token '{token}'");
            return;
        }
        if (endpoint == "abort")
        {
            if (_connections.TryRemove(token, out _))
            {
                connection.Close();
                Log($"connection {connection.Id} closed by the app (abort)");
            }
            context.Response.StatusCode = 200;
            return;
        }
        if (hubError != null)
        {
            await Plain(context, 500, hubError);
            return;
        }

        var transport = query["transport"].ToString();
        switch (endpoint)
        {
            case "send":
                await SendAsync(context, connection);
                return;
            case "start":
                connection.Started = true;
                connection.Transport = transport;
                Log($"app connected: connection {connection.Id} over {transport}");
                await Json(context, new JObject { ["Response"] = "started" });
                return;
        }

        var messageId = int.TryParse(query["messageId"], out var cursor) ? cursor : 0;
        var connect = endpoint == "connect";
        if (connect)
        {
            connection.Transport = transport;
        }
        else if (endpoint == "reconnect")
        {
            Log($"connection {connection.Id} reconnects over {transport} (message id {messageId})");
        }

        if (transport == "serverSentEvents" && endpoint != "poll")
        {
            await ServerSentEvents(context, connection, connect, messageId);
        }
        else if (transport == "longPolling")
        {
            await LongPoll(context, connection, connect, messageId);
        }
        else
        {
            await Plain(context, 400, $"Transport '{transport}' is not supported here (serverSentEvents, longPolling)");
        }
    }

    // connectionData=[{"name":"fittinghub"}]: every hub named must be this hub (names compare case-insensitively).
    private string CheckHubs(string connectionData)
    {
        if (string.IsNullOrEmpty(connectionData))
        {
            return null;
        }
        try
        {
            foreach (var hub in JArray.Parse(connectionData))
            {
                var name = (string)hub["name"] ?? (string)hub["Name"];
                if (!string.Equals(name, HubName, StringComparison.OrdinalIgnoreCase))
                {
                    return $"'{name}' Hub could not be resolved.";
                }
            }
            return null;
        }
        catch (JsonException)
        {
            return $"Malformed connectionData: {connectionData}";
        }
    }

    private string HubNameIn(string connectionData)
    {
        try
        {
            var first = JArray.Parse(connectionData).FirstOrDefault();
            return (string)first?["name"] ?? (string)first?["Name"] ?? HubName;
        }
        catch (Exception)
        {
            return HubName;
        }
    }

    private async Task Negotiate(HttpContext context, string url, string channelToken)
    {
        var protocol = context.Request.Query["clientProtocol"].ToString();
        if (string.IsNullOrEmpty(protocol))
        {
            protocol = "1.2";
        }
        var id = Guid.NewGuid().ToString();
        var connection = new Connection
        {
            Id = id,
            Token = id + ":" + Convert.ToHexString(Guid.NewGuid().ToByteArray()),
            HubName = HubNameIn(context.Request.Query["connectionData"])
        };
        _connections[connection.Token] = connection;
        Log($"negotiate: connection {id}, hub '{connection.HubName}', protocol {protocol}, ChannelToken '{channelToken}'");
        await Json(context, new JObject
        {
            ["Url"] = url,
            ["ConnectionToken"] = connection.Token,
            ["ConnectionId"] = id,
            ["KeepAliveTimeout"] = KeepAlive.TotalSeconds * 2,
            ["DisconnectTimeout"] = DisconnectTimeout.TotalSeconds,
            ["ConnectionTimeout"] = ConnectionTimeout.TotalSeconds,
            ["TryWebSockets"] = false,
            ["ProtocolVersion"] = protocol,
            ["TransportConnectTimeout"] = 5.0,
            ["LongPollDelay"] = 0.0
        });
    }

    // POST send, form field data = {"H": hub, "M": method, "A": [args], "I": id}; the answer {"I": id[, "R": result]}
    // or {"I": id, "E": error}. The .NET client sends the form without a Content-Type, so the body is read as it is.
    private async Task SendAsync(HttpContext context, Connection connection)
    {
        using var reader = new StreamReader(context.Request.Body);
        var form = QueryHelpers.ParseQuery(await reader.ReadToEndAsync(context.RequestAborted));
        JObject invocation;
        try
        {
            invocation = JObject.Parse(form.TryGetValue("data", out var data) ? data.ToString() : "");
        }
        catch (JsonException)
        {
            await Plain(context, 400, "Malformed hub invocation");
            return;
        }
        var result = new JObject { ["I"] = invocation["I"] };
        var hub = (string)invocation["H"];
        var method = (string)invocation["M"];
        if (!string.Equals(hub, connection.HubName, StringComparison.OrdinalIgnoreCase))
        {
            result["E"] = $"'{hub}' Hub could not be resolved.";
        }
        else
        {
            try
            {
                var returned = Invoked(connection, method, invocation["A"] as JArray ?? new JArray());
                if (returned != null)
                {
                    result["R"] = returned;
                }
            }
            catch (Exception exception)
            {
                result["E"] = exception.Message;
            }
        }
        await Json(context, result);
    }

    private async Task ServerSentEvents(HttpContext context, Connection connection, bool connect, int cursor)
    {
        context.Response.ContentType = "text/event-stream";
        context.Response.Headers.CacheControl = "no-cache";
        context.Features.Get<IHttpResponseBodyFeature>()?.DisableBuffering();
        var dropped = connection.Dropped;
        using var stop = CancellationTokenSource.CreateLinkedTokenSource(context.RequestAborted, connection.Closed.Token, dropped);
        connection.Attach();
        try
        {
            await Event(context, "initialized");
            if (connect)
            {
                cursor = connection.MessageCount;
                await Event(context, new JObject { ["C"] = cursor.ToString(), ["S"] = 1, ["M"] = new JArray() }.ToString(Formatting.None));
            }
            while (!stop.IsCancellationRequested)
            {
                var (next, messages, changed) = connection.After(cursor);
                if (messages.Count > 0)
                {
                    cursor = next;
                    await Event(context, new JObject { ["C"] = cursor.ToString(), ["M"] = messages }.ToString(Formatting.None));
                    continue;
                }
                var woken = await Task.WhenAny(changed, Task.Delay(KeepAlive, stop.Token));
                if (woken != changed && !stop.IsCancellationRequested)
                {
                    await Event(context, "{}"); // keep-alive
                }
            }
        }
        catch (Exception exception) when (exception is OperationCanceledException || exception is IOException)
        {
        }
        finally
        {
            connection.Detach();
        }
        if (dropped.IsCancellationRequested)
        {
            context.Abort();
        }
    }

    private static async Task Event(HttpContext context, string data)
    {
        await context.Response.WriteAsync("data: " + data + "\n\n");
        await context.Response.Body.FlushAsync();
    }

    // connect answers at once with the init message; poll and reconnect wait for messages after the cursor, at most
    // ConnectionTimeout.
    private async Task LongPoll(HttpContext context, Connection connection, bool connect, int cursor)
    {
        if (connect)
        {
            connection.Attach();
            connection.Detach();
            await Json(context, new JObject { ["C"] = connection.MessageCount.ToString(), ["S"] = 1, ["M"] = new JArray() });
            return;
        }
        var dropped = connection.Dropped;
        using var stop = CancellationTokenSource.CreateLinkedTokenSource(context.RequestAborted, connection.Closed.Token, dropped);
        stop.CancelAfter(ConnectionTimeout);
        connection.Attach();
        try
        {
            var (next, messages, changed) = connection.After(cursor);
            if (messages.Count == 0)
            {
                await Task.WhenAny(changed, Task.Delay(Timeout.Infinite, stop.Token));
                (next, messages, _) = connection.After(cursor);
            }
            if (dropped.IsCancellationRequested)
            {
                context.Abort();
            }
            else if (!context.RequestAborted.IsCancellationRequested)
            {
                await Json(context, new JObject { ["C"] = next.ToString(), ["M"] = messages });
            }
        }
        catch (Exception exception) when (exception is OperationCanceledException || exception is IOException)
        {
        }
        finally
        {
            connection.Detach();
        }
    }

    private static Task Json(HttpContext context, JObject body)
    {
        context.Response.ContentType = "application/json; charset=utf-8";
        return context.Response.WriteAsync(body.ToString(Formatting.None));
    }

    private static Task Plain(HttpContext context, int status, string text)
    {
        context.Response.StatusCode = status;
        context.Response.ContentType = "text/plain; charset=utf-8";
        return context.Response.WriteAsync(text);
    }
}
