// Stand-in for the office's FenveRex Exchange server program: serves BackOffice.Office on
// 127.0.0.1 (--port, default 5151) with the data of --data (default office.json beside the program).
using System;
using System.IO;
using System.Threading;

namespace BackOffice
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = 5151;
            string data = Path.Combine(AppContext.BaseDirectory, "office.json");
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[++i]);
                else if (args[i] == "--data") data = args[++i];
            }
            var office = new Office(data);
            port = office.Start(port);
            Console.WriteLine($"BackOffice listening on 127.0.0.1:{port} with {data}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
