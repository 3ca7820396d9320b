// Stand-in for the EvraNex content server, run on its own: mono ContentServer.exe <port>
using System;
using System.IO;
using System.Threading;

namespace evranex.stubs.server
{
    public static class Program
    {
        #region Entry point

        /// <summary>
        /// Serves the records of data.json (beside the exe) on 127.0.0.1:<port> (a free port when none is given) until killed.
        /// </summary>
        public static void Main(string[] args)
        {
            ContentServer objServer = new ContentServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json"));
            Console.WriteLine(objServer.Start(args.Length > 0 ? int.Parse(args[0]) : 0));
            Thread.Sleep(Timeout.Infinite);
        }

        #endregion
    }
}
