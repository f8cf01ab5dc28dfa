// Stand-in for the fitting cloud's SignalR hub that a remote-fitting push names (relayUrl, hubName, channelToken):
// an ASP.NET SignalR 2 server (SignalR2.cs) on 127.0.0.1 with one hub (FittingHub.cs), driven from the console or a
// script file.
//
//   dotnet run --project stubs/CloudHub -- [--port 5090] [--token <channelToken>] [--hub fittinghub] [--sender cxx]
//                                          [--script <file>]
using CloudHub;

var builder = WebApplication.CreateBuilder(args);
var port = int.TryParse(builder.Configuration["port"], out var portArgument) ? portArgument : 5090;
var channelToken = builder.Configuration["token"];
var script = builder.Configuration["script"];
if (builder.Configuration["urls"] == null)
{
    builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
}
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.Services.Configure<HostOptions>(options => options.ShutdownTimeout = TimeSpan.FromSeconds(3));

var server = new SignalR2Server { HubName = builder.Configuration["hub"] ?? "fittinghub", ChannelToken = channelToken };
var app = builder.Build();
var stopped = app.Lifetime.ApplicationStopping;
var hub = new FittingHub(server) { Sender = builder.Configuration["sender"] ?? "cxx", Stopping = stopped };
server.Map(app);
await app.StartAsync();

FittingHub.Print($"CloudHub stand-in: SignalR 2 hub '{server.HubName}' at {string.Join(", ", app.Urls.Select(url => url + "/signalr"))}");
FittingHub.Print($"channel token: {channelToken ?? "any"}; sender: {hub.Sender}; type help for the commands");

var running = true;
if (script != null)
{
    foreach (var line in File.ReadAllLines(script))
    {
        if (line.Trim().Length == 0 || line.TrimStart().StartsWith('#'))
        {
            continue;
        }
        if (stopped.IsCancellationRequested)
        {
            break;
        }
        FittingHub.Print("script> " + line.Trim());
        if (!(running = hub.Execute(line)))
        {
            break;
        }
    }
}

// Standard input after the script; at its end the hub serves on until stopped (Ctrl+C).
while (running && !stopped.IsCancellationRequested)
{
    var read = Task.Run(Console.ReadLine);
    if (await Task.WhenAny(read, Task.Delay(Timeout.Infinite, stopped)) != read)
    {
        break; // Ctrl+C
    }
    if (read.Result == null)
    {
        await app.WaitForShutdownAsync();
        break;
    }
    running = hub.Execute(read.Result);
}

server.CloseAll();
await app.StopAsync();
return hub.WaitTimedOut ? 1 : 0;
