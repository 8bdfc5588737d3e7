// Stand-in for SQL Server (stubs/SqlServerStandIn), for machines where none runs: a TDS 7.4 server
// that Mono's SqlClient connects to. It accepts the login of its settings, translates each T-SQL
// construct the program uses into PostgreSQL and runs it there, and answers in SQL Server's types
// and error numbers. Settings: standin.conf beside the program, or the file named as the argument.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    public sealed class Settings
    {
        public int Port = 14330;
        public string Login, Password, PostgreSql, SchemaScript;

        public static Settings Load(string path)
        {
            var values = File.ReadAllLines(path)
                .Where(l => l.Contains('=') && !l.TrimStart().StartsWith("#"))
                .ToDictionary(l => l.Substring(0, l.IndexOf('=')).Trim(), l => l.Substring(l.IndexOf('=') + 1).Trim(), StringComparer.OrdinalIgnoreCase);
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            return new Settings
            {
                Port = int.Parse(values["Port"]),
                Login = values["Login"],
                Password = values["Password"],
                PostgreSql = values["PostgreSQL"],
                SchemaScript = values.TryGetValue("SchemaScript", out string script) ? Path.GetFullPath(Path.Combine(dir, script)) : null
            };
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            Settings settings = Settings.Load(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "standin.conf"));
            var listener = new TcpListener(IPAddress.Loopback, settings.Port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on port " + settings.Port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => new Session(client, settings).Run()) { IsBackground = true }.Start();
            }
        }
    }
}
