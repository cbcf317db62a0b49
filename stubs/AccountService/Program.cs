// Runs the account-service stand-in (AccountService.cs) as a console program for tries:
//   mono AccountService.exe [port] [mail password]...
// Point the library's ServiceAddress setting at the address it prints.
using System;
using System.Threading;

namespace Garsatra.Stubs
{
    static class Program
    {
        static void Main(string[] args)
        {
            int first = args.Length % 2;
            var service = new AccountService(first == 1 ? int.Parse(args[0]) : 0);
            for (int i = first; i < args.Length; i += 2)
                service.AddUser(args[i], args[i + 1]);
            Console.WriteLine("Account service at {0} (Ctrl+C stops it)", service.BaseAddress);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
