using System.Diagnostics;

namespace RALMEDEX.Utilities.Logging
{
    /// <summary>
    /// Writes the library's log lines to System.Diagnostics.Trace; a caller sees them by adding a trace listener.
    /// </summary>
    public static class APILogger
    {
        public static void LogString(string line)
        {
            Trace.WriteLine(line);
        }
    }
}
