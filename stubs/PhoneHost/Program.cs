// The console host: stands in for the phone's shell and touch screen (see Host.cs).
using System;
using System.Text;

namespace PhoneHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: PhoneHost APP   (AccountHelper or SolreDor.Example); commands on standard input");
                return 2;
            }
            var host = Host.Start(args[0]);
            Console.Write(host.Output);
            string line;
            while (!host.Closed && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0) continue;
                Console.Write(host.Run(line));
            }
            if (!host.Closed) Console.Write(host.Run("quit"));
            return host.ExitCode;
        }
    }
}
