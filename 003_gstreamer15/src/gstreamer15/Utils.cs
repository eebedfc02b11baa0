using System;

namespace gstreamer15
{
    /// <summary>
    /// Coloured console lines for the pipelines' bus messages.
    /// </summary>
    public static class Utils
    {
        private static readonly object _lock = new object();

        public static void PrintErr(string msg) => Print(msg, ConsoleColor.Red);

        public static void PrintYellow(string msg) => Print(msg, ConsoleColor.Yellow);

        public static void PrintMagenta(string msg) => Print(msg, ConsoleColor.Magenta);

        private static void Print(string msg, ConsoleColor color)
        {
            lock (_lock)
            {
                ConsoleColor old = Console.ForegroundColor;
                Console.ForegroundColor = color;
                Console.WriteLine(msg);
                Console.ForegroundColor = old;
            }
        }
    }
}
