// Stand-in for the update and notice web servers: the entry point for a manual try. Starts the
// server on 127.0.0.1:64250 with its seed state and runs until Enter.
using System;

namespace Obrinix.Stubs.UpdateServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (UpdateServer.Start())
            {
                Console.WriteLine("Update stand-in on " + UpdateServer.BaseUrl + "/ (app/updateinfo.dat, vu5/updatelist.txt, NOCTURN/information.dat, device/updateInfo.txt); Enter stops it.");
                Console.ReadLine();
            }
        }
    }
}
