// Part of the stand-in for the SYTERIA Web API / GIS service: runs the server alone (`-- --maintenance` starts it in maintenance) until the process is stopped (Ctrl+C).
using DalvoVel.ApiServer;

var server = StubServer.Start(args.Contains("--maintenance"));
Console.WriteLine(server.BaseUrl);
await Task.Delay(Timeout.Infinite);
