/*
 * Writes log messages to standard output through System.Console, prefixing warnings and errors
 * with a marker so they stand out among plain info lines.
 */
using System.Runtime.CompilerServices;

namespace TorriVo.Droid
{
    public static class Dlog
    {
        /// <summary>
        /// Muestra un string en el log.
        /// </summary>
        public static void Info(object obj)
        {
            // A null object prints the text NULL, so the log still shows that a call was made.
            if (obj == null) { System.Console.WriteLine("NULL"); return; }
            System.Console.WriteLine(obj);
        }

        public static void Warning(object obj)
        {
            if (obj == null) { System.Console.WriteLine("🔸 NULL"); return; }
            System.Console.WriteLine("🔸 " + obj);
        }

        public static void Error(object obj)
        {
            // Errors use the same null handling as warnings, with a different marker.
            if (obj == null) { System.Console.WriteLine("🔻 NULL"); return; }
            System.Console.WriteLine("🔻 " + obj);
        }
    }
}
