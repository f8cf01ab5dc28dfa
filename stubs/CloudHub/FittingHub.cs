// Stands in for the fitting cloud's hub ("fittinghub", the hubName of a remote-fitting push) and the fitting software
// behind it (the sender, e.g. "cxx"): prints every call the app makes, answers RegisterClientWithNotification with
// AckRegister, and turns console commands into the hub's calls to the app, with the DTOs of src/FitAppBase.
using DORVINIX.SAT.FittingApps.FitAppBaseContracts;
using FitAppBaseShared.CloudPro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudHub;

public sealed class FittingHub
{
    private readonly SignalR2Server _server;
    private readonly Dictionary<string, int> _calls = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, int> _awaited = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
    private static readonly object OutputLock = new object();

    public string Sender { get; init; } = "cxx";
    public Guid? Session { get; private set; }
    public bool WaitTimedOut { get; private set; }
    /// <summary>Ends a wait or waitfor early (the server stopping).</summary>
    public CancellationToken Stopping { get; init; }

    public FittingHub(SignalR2Server server)
    {
        _server = server;
        server.Invoked = OnInvoked;
        server.Log = Print;
    }

    public static void Print(string line)
    {
        lock (OutputLock)
        {
            Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {line}");
        }
    }

    // A hub method the app invoked.
    private JToken OnInvoked(Connection connection, string method, JArray arguments)
    {
        Print($"app> {method} {arguments.ToString(Formatting.None)}{Notes(arguments)}");
        lock (_calls)
        {
            _calls[method] = _calls.GetValueOrDefault(method) + 1;
        }
        if (string.Equals(method, "RegisterClientWithNotification", StringComparison.OrdinalIgnoreCase))
        {
            Call(connection, "AckRegister", $"registered patient app {arguments.ElementAtOrDefault(1)} for {arguments.ElementAtOrDefault(0)}");
        }
        return null;
    }

    // What the JSON leaves hard to read: answer bytes as hex, error codes and results by name.
    private static string Notes(JArray arguments)
    {
        var notes = new List<string>();
        foreach (var dto in arguments.OfType<JObject>())
        {
            if (dto["AnswerData"]?.Type == JTokenType.String)
            {
                notes.Add("AnswerData " + BitConverter.ToString(Convert.FromBase64String((string)dto["AnswerData"])));
            }
            if (dto["ErrorCode"]?.Type == JTokenType.Integer && (int)dto["ErrorCode"] != 0)
            {
                notes.Add("ErrorCode " + (CloudProErrorCode)(int)dto["ErrorCode"]);
            }
            if (dto["Result"]?.Type == JTokenType.Integer)
            {
                notes.Add("Result " + (ConfirmationResult)(int)dto["Result"]);
            }
        }
        return notes.Count == 0 ? "" : "   (" + string.Join(", ", notes) + ")";
    }

    private void Call(Connection connection, string method, params object[] arguments)
    {
        var json = JArray.FromObject(arguments);
        connection.Send(method, json);
        Print($"hub> {method} {json.ToString(Formatting.None)}");
    }

    // A hub call to every connected app. A later waitfor waits for the app's calls from here on.
    private void Broadcast(string method, params object[] arguments)
    {
        var connections = _server.Started;
        if (connections.Count == 0)
        {
            Print($"no app connected: {method} not sent");
            return;
        }
        lock (_calls)
        {
            foreach (var call in _calls)
            {
                _awaited[call.Key] = call.Value;
            }
        }
        foreach (var connection in connections)
        {
            Call(connection, method, arguments);
        }
    }

    private T InSession<T>(T dto) where T : CloudBaseDto
    {
        if (Session == null)
        {
            Print("note: no session confirmed yet (confirm first); the app ignores requests outside it");
        }
        dto.SessionId = Session ?? Guid.Empty;
        dto.MessageId = Guid.NewGuid();
        return dto;
    }

    public const string Help =
        "commands:\n" +
        "  confirm <hcpName> [timeoutMs]             ConfirmationRequestReceived (a new session; default 30000)\n" +
        "  iic <left|right> <hexbytes> <answerLen>   IICSendFrameReceived in the current session\n" +
        "  rssi                                      GetRssiRequestReceived\n" +
        "  connect [retries] [timeoutMs]             ConnectToHearingAidsReceived (default 3 10000)\n" +
        "  reconnect | end                           SignalReceived ReconnectToHearingAids | EndFittingSession\n" +
        "  ping                                      PingAnswerReceived\n" +
        "  drop                                      cut the app's transport (a network loss; the app reconnects)\n" +
        "  status                                    connections and session\n" +
        "  wait <ms>                                 pause (for scripts)\n" +
        "  waitfor <appMethod> [seconds]             wait for the app's call of a method since the last command sent,\n" +
        "                                            one call per waitfor (default 60 s; a timeout makes the exit code 1)\n" +
        "  quit";

    /// <summary>Runs one command line; false on quit.</summary>
    public bool Execute(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (words.Length == 0 || words[0].StartsWith('#'))
        {
            return true;
        }
        try
        {
            switch (words[0].ToLowerInvariant())
            {
                case "confirm":
                    Confirm(words);
                    break;
                case "iic":
                    Iic(words);
                    break;
                case "rssi":
                    Broadcast("GetRssiRequestReceived", Sender, InSession(new RssiStrengthRequestDto()));
                    break;
                case "connect":
                    Broadcast("ConnectToHearingAidsReceived", Sender, InSession(new ConnectToHearingAidsRequestDto
                    {
                        ConnectionRetries = words.Length > 1 ? int.Parse(words[1]) : 3,
                        ConnectionTimeout = words.Length > 2 ? int.Parse(words[2]) : 10000
                    }));
                    break;
                case "reconnect":
                    Broadcast("SignalReceived", Sender, InSession(new CloudProSignalDto { SignalToExecute = CloudProSignal.ReconnectToHearingAids }));
                    break;
                case "end":
                    Broadcast("SignalReceived", Sender, InSession(new CloudProSignalDto { SignalToExecute = CloudProSignal.EndFittingSession }));
                    break;
                case "ping":
                    Broadcast("PingAnswerReceived", Sender, InSession(new PingMessageDto()));
                    break;
                case "drop":
                    foreach (var connection in _server.Started)
                    {
                        connection.Drop();
                        Print($"connection {connection.Id}: transport cut");
                    }
                    break;
                case "status":
                    foreach (var connection in _server.Started)
                    {
                        Print($"connection {connection.Id} hub '{connection.HubName}' over {connection.Transport}");
                    }
                    Print($"{_server.Started.Count} app(s) connected; session {Session?.ToString() ?? "none"}; sender {Sender}");
                    break;
                case "wait":
                    Stopping.WaitHandle.WaitOne(int.Parse(words[1]));
                    break;
                case "waitfor":
                    WaitFor(words[1], words.Length > 2 ? int.Parse(words[2]) : 60);
                    break;
                case "quit":
                case "exit":
                    return false;
                case "help":
                    Console.WriteLine(Help);
                    break;
                default:
                    Print($"unknown command '{words[0]}' (help lists them)");
                    break;
            }
        }
        catch (Exception exception) when (exception is FormatException || exception is IndexOutOfRangeException || exception is OverflowException)
        {
            Print($"cannot read '{line}': {exception.Message} (help lists the commands)");
        }
        return true;
    }

    // confirm <hcpName…> [timeout]: the name may have spaces; a last number is the timeout in ms, the time the app's
    // dialog waits for the user (RemoteFittingService waits that long; default 30000).
    private void Confirm(string[] words)
    {
        var timeout = 30000;
        var nameWords = words.Skip(1).ToList();
        if (nameWords.Count > 1 && int.TryParse(nameWords[^1], out var given))
        {
            timeout = given;
            nameWords.RemoveAt(nameWords.Count - 1);
        }
        if (nameWords.Count == 0)
        {
            throw new FormatException("confirm needs the HCP's name");
        }
        Session = Guid.NewGuid();
        Print($"session {Session}");
        Broadcast("ConfirmationRequestReceived", Sender, new ConfirmationRequestDto
        {
            SessionId = Session.Value, MessageId = Guid.NewGuid(), HcpName = string.Join(' ', nameWords), Timeout = timeout
        });
    }

    // iic <left|right> <hex bytes, spaces - or : allowed> <expectedAnswerLength>
    private void Iic(string[] words)
    {
        if (words.Length < 4)
        {
            throw new FormatException("iic needs a side, the bytes and the expected answer length");
        }
        var side = words[1].ToLowerInvariant() switch
        {
            "left" or "l" => Side.Left,
            "right" or "r" => Side.Right,
            _ => throw new FormatException($"side '{words[1]}' is not left or right")
        };
        var hex = string.Concat(words.Skip(2).Take(words.Length - 3)).Replace("-", "").Replace(":", "");
        Broadcast("IICSendFrameReceived", Sender, InSession(new IICSendFrameRequestDto
        {
            Side = side, RequestData = Convert.FromHexString(hex), ExpectedAnswerLength = int.Parse(words[^1])
        }));
    }

    // Waits for a call of the method made since the last command sent to the app that no earlier waitfor took, so an
    // answer that came before the waitfor is not missed.
    private void WaitFor(string method, int seconds)
    {
        var until = DateTime.UtcNow.AddSeconds(seconds);
        while (DateTime.UtcNow < until && !Stopping.IsCancellationRequested)
        {
            lock (_calls)
            {
                if (_calls.GetValueOrDefault(method) > _awaited.GetValueOrDefault(method))
                {
                    _awaited[method] = _awaited.GetValueOrDefault(method) + 1;
                    return;
                }
            }
            Stopping.WaitHandle.WaitOne(50);
        }
        if (Stopping.IsCancellationRequested)
        {
            return;
        }
        WaitTimedOut = true;
        Print($"waitfor {method}: timed out after {seconds} s");
    }
}
