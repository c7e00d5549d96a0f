// Stand-in for MvvmCross logging (not served here): the log provider and the log, writing to the console. Own
// code, written from the callers.
using System;

namespace MvvmCross.Logging
{
    public interface IMvxLog
    {
        void Trace(string message);
    }

    /// <summary>Which log a setup asks for; the console log is the one there is here.</summary>
    public enum MvxLogProviderType
    {
        Console,
    }

    public interface IMvxLogProvider
    {
        IMvxLog GetLogFor<T>();
    }

    internal class MvxConsoleLogProvider : IMvxLogProvider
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

            /// <summary>One line: time, the name of the type the log is for, message.</summary>
            public void Trace(string message)
            {
                Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {_name}: {message}");
            }
        }
    }
}
