/*
 * Reads listing links either from Trades.txt in the working directory or from a typed count
 * followed by that many lines, then hands them to bump. bump opens each link with "/bump" appended
 * and loops forever. It waits 2 to 4 seconds after each link and 31 minutes plus 1 to 60 seconds
 * after each full pass. A failure reading the file, parsing the count or starting a link prints a
 * message, waits for Enter and exits with code 0. Input other than "1" or "2" matches neither
 * branch, so Main returns and the program ends.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Threading;

namespace TF2OPAutoBump
{
    class Program
    {
        static void Main(string[] args)
        {
            // The sleeps between banner lines only pace the printing and do not affect the bump
            // cycle.
            Thread.Sleep(250);
            Console.WriteLine(@" _____ ___ ___    ___  ___     _       _         ___                          ");
            Thread.Sleep(36);
            Console.WriteLine(@"|_   _| __|_  )  / _ \| _ \   /_\ _  _| |_ ___  | _ )_  _ _ __  _ __       ");
            Thread.Sleep(36);
            Console.WriteLine(@"  | | | _| / /  | (_) |  _/  / _ \ || |  _/ _ \ | _ \ || | '  \| '_ \    ");
            Thread.Sleep(36);
            Console.WriteLine(@"  |_| |_| /___|  \___/|_|   /_/ \_\_,_|\__\___/ |___/\_,_|_|_|_| .__/   ");
            Thread.Sleep(36);
            Console.WriteLine(@"                                                               |_|            ");
            Thread.Sleep(36);
            Console.WriteLine("------------------------------------------------------------------------------");
            Thread.Sleep(500);
            Console.WriteLine();
            Console.WriteLine("> Welcome to TF2 OP Auto Bump! Please follow the instructions to get started.");
            Thread.Sleep(250);
            Console.WriteLine();

            Console.WriteLine("> Choose the input method: 1 - file | 2 - manual");

            Console.Write("> ");
            string method = Console.ReadLine();
            // The choice is compared exactly, so input with surrounding spaces such as " 1"
            // matches neither branch.
            if (method == "1")
            {
                try
                {
                    // Every line of the file becomes one link, blank lines included, so a blank
                    // line is passed on as just "/bump".
                    string[] links = File.ReadAllLines("Trades.txt");
                    bump(links);
                }
                catch
                {
                    Console.WriteLine("> Whoops! An error occured. Make sure that you have a text file named");
                    Console.WriteLine(">   Trades.txt containing the links to your trades in the same directory");
                    Console.WriteLine(">   as the application file.");
                    Console.WriteLine("> Restart the application to try again or choose a different input method.");
                    Console.WriteLine("> Press any key to exit.");
                    Console.ReadLine();
                    Environment.Exit(0);
                }
            }
            if (method == "2")
            {
                Console.WriteLine("> Input number of trades:");
                Console.Write("> ");
                string count = Console.ReadLine();
                int countParsed;
                // A negative count is rejected, but zero is accepted and gives an empty array, so
                // bump then only prints the pass message and sleeps on each cycle.
                bool success = Int32.TryParse(count, out countParsed) && countParsed >= 0;
                if (success)
                {
                    // Links are not checked here; a bad one shows up only when Process.Start fails
                    // inside bump.
                    string[] links = new string[countParsed];
                    for (int i=0; i<countParsed; i++)
                    {
                        Console.WriteLine("> Input link to trade {0}:", i+1);
                        Console.Write("> ");
                        links[i] = Console.ReadLine();
                    }
                    bump(links);
                }
                else
                {
                    Console.WriteLine("> Whoops! An error occured. Make sure that you entered your inputs correctly.");
                    Console.WriteLine("> Restart the application to try again. Press any key to exit.");
                    Console.ReadLine();
                    Environment.Exit(0);
                }
            }
            
        }
        /// <summary>
        /// Never returns. num restarts at 1 on every pass, so the printed trade number matches the
        /// link's position in the array plus one.
        /// </summary>
        public static void bump(string[] links)
        {
            Console.WriteLine();
            Console.WriteLine("------------------------------------------------------------------------------");
            Console.WriteLine();
            while (true)
            {
                int num = 1;
                foreach (string link in links)
                {
                    Console.WriteLine("[{0}]: Bumping trade {1}...", DateTime.Now.ToString("HH:mm"), num);
                    try
                    {
                        // The link string is passed to the shell, which opens a URL in the default
                        // handler. Any exception here ends the program instead of skipping that
                        // link.
                        Process.Start(new ProcessStartInfo(link + "/bump") { UseShellExecute = true });
                    }
                    catch
                    {
                        Console.WriteLine("> Whoops! An error occured. Make sure that you entered the inputs correctly.");
                        Console.WriteLine("> Restart the application to try again. Press any key to exit.");
                        Console.ReadLine();
                        Environment.Exit(0);
                    }
                    Random randInt = new Random();
                    // Next excludes its upper bound, so delay is 1000 to 2999 and the pause is
                    // 2000 to 3999 ms; for example, a delay of 1500 gives a 2.5-second wait.
                    int delay = randInt.Next(1000,3000);
                    Thread.Sleep(1000+delay);
                    num++;
                }
                Random rand = new Random();
                // sleep is 1 to 60. 1860000 ms is 31 × 60 × 1000, and the second Sleep adds sleep
                // seconds, so a value of 42 makes the wait match the printed "31 minutes 42
                // seconds".
                int sleep = rand.Next(1,61);
                Console.WriteLine("[{0}]: Trades bumped. Next bump in 31 minutes {1} seconds.", DateTime.Now.ToString("HH:mm"), sleep);
                Thread.Sleep(1860000);
                Thread.Sleep(sleep*1000);
            }
        }
    }
}
