// Stand-in for the dashboard server that DashboardSuggestionService calls; it is not the real
// dashboard. It answers on 127.0.0.1 only and keeps its codes and tokens in memory.
//   dotnet run --project stubs/DashboardStandIn -- <port> <staff username> <staff password>
// Pairing codes are approved or denied on this console: "approve CODE" or "deny CODE".
using DashboardStandIn;

if (args.Length != 3 || !int.TryParse(args[0], out int port))
{
    Console.Error.WriteLine("usage: DashboardStandIn <port> <staff username> <staff password>");
    return 2;
}

using var server = new StandInServer(port, args[1], args[2], Console.Out);
Console.WriteLine($"Dashboard stand-in on http://127.0.0.1:{port}/ - type \"approve CODE\" or \"deny CODE\".");

string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 2 && (words[0] == "approve" || words[0] == "deny"))
        Console.WriteLine(server.Decide(words[1], words[0] == "approve") ? "Done." : "No pairing is waiting with that code.");
    else
        Console.WriteLine("Type \"approve CODE\" or \"deny CODE\".");
}

// With no console input left, go on answering until the process is stopped.
Thread.Sleep(Timeout.Infinite);
return 0;
