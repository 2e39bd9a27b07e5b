// Stand-in for the vendor's sync web service (replacement server), started as:
//   mono SyncService.exe --port N --data DIR
// Serves the SOAP contract SyncSvcSoap at http://127.0.0.1:N/v3/syncsvc.asmx (point the client's
// SyncServiceAddress setting there) and the data files listed in DIR/catalogue.xml (see SyncCatalogue).

using System;
using System.Threading;
using log4net.Config;

namespace SyncService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            string dataDir = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") { int.TryParse(args[i + 1], out port); }
                else if (args[i] == "--data") { dataDir = args[i + 1]; }
            }
            if (port <= 0 || dataDir == null)
            {
                Console.Error.WriteLine("Usage: mono SyncService.exe --port N --data DIR");
                return 2;
            }

            BasicConfigurator.Configure();

            var host = new SyncServiceHost();
            host.Start(port, dataDir);
            Console.WriteLine("Sync service at {0} (Ctrl+C to stop)", host.ServiceAddress);

            var stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped.Set(); };
            stopped.WaitOne();

            host.Stop();
            return 0;
        }
    }
}
