/*
 * Sends trace messages to the MvvmCross log for type T and keeps the last ten, timestamped, in
 * memory for GetLastTraces. Because this is a generic static class, each T has its own list.
 */
using System;
using System.Collections.Generic;
using MvvmCross;
using MvvmCross.Logging;

namespace BravoLia.Runner.Commons.Models.Utilities
{
    public static class PrinovoLogger<T>
    {
        static readonly int MAX = 10;
        static readonly List<string> LastTraces = new List<string>();
        static void addToLastTraces(string s)
        {
            string m = $"{DateTime.Now.ToLocalTime()}: {s}";
            LastTraces.Add(m);
            // Dropping the oldest entry after each add caps the list at MAX, so the eleventh trace
            // removes the first.
            if (LastTraces.Count > MAX)
                LastTraces.RemoveAt(0);
        }

        public static string GetLastTraces()
        {
            System.Text.StringBuilder msg_out = new System.Text.StringBuilder();
            foreach (var l in LastTraces)
            {
                msg_out.AppendLine(l);
            }
            return msg_out.ToString();
        }

        public static void Trace(string s)
        {
            var log_provider = Mvx.IoCProvider.Resolve<IMvxLogProvider>();
            var log = log_provider.GetLogFor<T>();
            log.Trace(s);
            addToLastTraces(s);
        }

        /// <summary>
        /// Formats with string.Format before delegating, so the braces in s must match args.
        /// </summary>
        public static void Trace(string s, params object[] args)
        {
            Trace(string.Format(s, args));
        }
    }
}
