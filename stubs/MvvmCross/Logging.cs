// Stand-in for MvvmCross logging (not served here): the log provider, the log and the Trace extension, writing
// to the console. Own code, written from the callers.
using System;

namespace MvvmCross.Logging
{
    public enum MvxLogLevel
    {
        Trace,
        Warn
    }

    /// <summary>The log provider a setup registers; only the console one is here.</summary>
    public enum MvxLogProviderType
    {
        Console
    }

    public interface IMvxLog
    {
        void Log(MvxLogLevel logLevel, string message);
    }

    public interface IMvxLogProvider
    {
        IMvxLog GetLogFor<T>();
    }

    public static class MvxLogExtensions
    {
        public static void Trace(this IMvxLog logger, string message)
        {
            logger.Log(MvxLogLevel.Trace, message);
        }
    }

    public class MvxConsoleLogProvider : IMvxLogProvider
    {
        public IMvxLog GetLogFor<T>()
        {
            return new MvxConsoleLog(typeof(T).Name);
        }

        private sealed class MvxConsoleLog : IMvxLog
        {
            private readonly string _name;

            public MvxConsoleLog(string name)
            {
                _name = name;
            }

            /// <summary>One line: time, level, the name of the type the log is for, message.</summary>
            public void Log(MvxLogLevel logLevel, string message)
            {
                Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {logLevel} {_name}: {message}");
            }
        }
    }
}
