// Stand-in for the phone: starts the app's launcher activity, prints its screen and reads the user's commands.
using System;

namespace CyvaZa.Device
{
    static class Program
    {
        static void Main(string[] args)
        {
            var driver = Driver.Start(args.Length > 0 ? args[0] : null);
            Console.WriteLine(driver.Screen());
            Console.WriteLine("commands: tap <n|name|text>, type <n|name> <text>, pick <n|name> <item>, back, answer <button>, file <path>, photo <path>, push <text>, swipe <n|name> [back], screen, quit");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "quit")
                    break;
                try
                {
                    driver.Run(line);
                }
                catch (Exception e)
                {
                    Console.WriteLine("! " + e.Message);
                }
                Console.WriteLine(driver.Screen());
            }
        }
    }
}
