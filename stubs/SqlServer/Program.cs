// Stand-in for SQL Server (see TdsServer and SqlEngine): serves the site's database on
// 127.0.0.1, loaded from the T-SQL scripts it is given.
// Usage: SqlServer [--port 14330] Database/*.sql
using System;
using System.Collections.Generic;
using System.Threading;

namespace SqlServerStub
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 14330;
            var scripts = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port")
                {
                    port = int.Parse(args[++i]);
                }
                else
                {
                    scripts.Add(args[i]);
                }
            }
            var server = new TdsServer(port, scripts);
            server.Start();
            Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{server.Port} with {scripts.Count} script(s)");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
