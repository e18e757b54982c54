// Stand-in for the live-comment service: the entry point for a manual try. Starts the service on
// 127.0.0.1:64240 (HTTP) and its message server on 127.0.0.1:64241 (TCP) and runs until Enter.
using System;

namespace Obrinix.Stubs.CommentService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (CommentServer.Start())
            {
                Console.WriteLine("Comment service stand-in on http://127.0.0.1:64240/v1/jikkyo-channels.json, message server on 127.0.0.1:64241; Enter stops it.");
                Console.ReadLine();
            }
        }
    }
}
