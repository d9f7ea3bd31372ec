// Part of the stand-in for the Brarovo Front program (the point-of-sale host that loads plug-ins).
using System;
using Brarovo.Front.Api;

namespace Brarovo.Front.Host
{
    /// <summary>Front's log for plug-ins; it writes to standard error, so the commands' output stays apart.</summary>
    public sealed class ConsoleLog : ILog
    {
        public void Info(string message)
        {
            Write("INFO", message);
        }

        public void InfoFormat(string format, params object[] args)
        {
            Write("INFO", string.Format(format, args));
        }

        public void Warn(string message)
        {
            Write("WARN", message);
        }

        public void WarnFormat(string format, params object[] args)
        {
            Write("WARN", string.Format(format, args));
        }

        public void Error(string message)
        {
            Write("ERROR", message);
        }

        public void Error(string message, Exception exception)
        {
            Write("ERROR", message + Environment.NewLine + exception);
        }

        public void ErrorFormat(string format, params object[] args)
        {
            Write("ERROR", string.Format(format, args));
        }

        private static void Write(string level, string message)
        {
            Console.Error.WriteLine($"{DateTime.Now:HH:mm:ss.fff} [{level}] {message}");
        }
    }
}
