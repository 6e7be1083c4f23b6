// A stand-in for Microsoft SQL Server that speaks enough TDS for this site's System.Data.SqlClient calls and keeps the data in SQLite.
// Usage: dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll <port> <data-file> [script.sql ...]   (or: dotnet run --project stubs/SqlServer -- ...)
//   Listens on 127.0.0.1:<port>. A <data-file> that does not exist yet is created and each script run in it, batch by batch (split at GO lines).
//   sys.databases lists master, the data file's name (CRM.db holds CRM) and each database a client has logged in to.
using System.Net;
using System.Net.Sockets;

if (args.Length < 2 || !int.TryParse(args[0], out int port))
{
    Console.Error.WriteLine("usage: SqlServer <port> <data-file> [script.sql ...]");
    return 2;
}
Db db;
try { db = new Db(args[1], args[2..]); }
catch (Exception e) { Console.Error.WriteLine("SqlServer stand-in: cannot start: " + e.Message); return 1; }
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SqlServer stand-in listening on 127.0.0.1:{port}");
while (true)
{
    var c = listener.AcceptTcpClient();
    c.NoDelay = true;
    new Thread(() => new TdsConn(c, db).Run()) { IsBackground = true }.Start();
}
