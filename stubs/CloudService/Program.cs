// Stand-in for the ranking and metadata cloud services: the entry point for a manual try. Starts
// the server on 127.0.0.1:64260 with its seed state and runs until Enter.
using System;

namespace Obrinix.Stubs.CloudService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (CloudServer.Start())
            {
                Console.WriteLine("Cloud stand-in on " + CloudServer.BaseUrl + "/ (ranking/future.xml, v2/rest/tv/...); Enter stops it.");
                Console.ReadLine();
            }
        }
    }
}
