using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using PELMEVEL.Healthcare.ELicense;

namespace PELMEVEL.Healthcare.ELicense.Example
{
    /// <summary>
    /// Logs one message into the given folder, then lists the network adapters with their
    /// priority for the given low-priority words and prints a sample port entry.
    /// Usage: Example.exe LOGFOLDER [LOWPRIOWORD...]
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Log into the folder from the first argument.
            LogFile.ApplicationName = "ELicense Example";
            LogFile.LogDirectory = args[0];
            LogFile.Out("Example started");
            Console.WriteLine("Log file: " + LogFile.LogFileName);

            // Every adapter with its priority for the remaining arguments.
            List<string> lowPrio = args.Skip(1).ToList();
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                NetworkAdapter adapter = new NetworkAdapter(ni);
                Console.WriteLine(adapter + " HighPrio=" + adapter.HighPrio(lowPrio));
            }

            PortInfo port = new PortInfo { DisplayName = "License server", PortNumber = 27000, Protocol = Protocol.Udp };
            Console.WriteLine("Port: " + port.DisplayName + " " + port.PortNumber + " " + port.Protocol);
        }
    }
}
