using System;
using System.Configuration;

namespace GalraNo.ServiceHost
{
    /// <summary>
    /// Starts the services at the base address of App.config and runs until standard input
    /// closes.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            using (var hosts = new ServiceHosts(new Uri(ConfigurationManager.AppSettings["BaseAddress"])))
            {
                foreach (Uri address in hosts.Addresses)
                {
                    Console.WriteLine(address);
                }

                Console.WriteLine("Running; close standard input to stop.");
                while (Console.In.ReadLine() != null)
                {
                }
            }
        }
    }
}
