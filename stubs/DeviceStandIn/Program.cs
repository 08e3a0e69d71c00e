// Stand-in for the measuring device (not the real device): its start.
using System;
using System.Threading;

namespace MelriNo.Hmg4k.StandIn
{
    public static class Program
    {
        /// <summary>DeviceStandIn.exe PTY: serves the device end of a pseudo-terminal pair.</summary>
        public static void Main(string[] args)
        {
            new DeviceStandInClass(args[0]).Start();
            Console.WriteLine("Device stand-in on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
