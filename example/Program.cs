// Example host: `dotnet run --project example [Scene]`, then one typed command a line (see README).
using System;

var host = new Host(Console.Out);
host.Start(args.Length > 0 ? args[0] : "Menu");
string line;
while ((line = Console.ReadLine()) != null && host.Run(line)) { }
