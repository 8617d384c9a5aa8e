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
            Console.WriteLine("Listening on " + AppServerService.Start(args[0]).Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
