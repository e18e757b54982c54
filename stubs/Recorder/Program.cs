// Stand-in for the TV recorder device: the entry point for a manual try. Starts the server on
// 127.0.0.1:64210 and 127.0.0.1:64220 (optionally from the data file given as the first argument)
// and runs until Enter.
using System;

namespace Obrinix.Stubs.Recorder
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (RecorderServer.Start(args.Length > 0 ? args[0] : null))
            {
                Console.WriteLine("Recorder stand-in on http://127.0.0.1:64210/ and http://127.0.0.1:64230/upnp/device.xml; Enter stops it.");
                Console.ReadLine();
            }
        }
    }
}
