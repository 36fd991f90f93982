// The start: plays the game from commands read on standard input, one a line.
using System.IO;

namespace Host
{
    public static class Program
    {
        // optional first argument: the data folder (default ./data), so a second run finds the first run's save
        public static void Main(string[] args)
        {
            Player.Start(args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "data"));
            string line;
            while ((line = System.Console.ReadLine()) != null && line.Trim() != "quit")
            {
                try
                {
                    System.Console.Write(Player.Run(line));
                }
                catch (System.Exception e)
                {
                    System.Console.WriteLine("error: " + e.Message);
                }
            }
        }
    }
}
