// Stand-in for the application server: listens on the port given as its first argument and
// runs until stopped.
using System;
using System.Threading;

namespace AppServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            AppServerService.Start(args[0]);
            Console.WriteLine("Listening on net.tcp://localhost:" + args[0] + "/IKNmMcmacWCF");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
