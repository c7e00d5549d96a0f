/*
 * Gives the app the path of its SQLite database file in the user's documents folder, opens
 * connections to that file and deletes it if it exists.
 */
using System;
using System.IO;
using SQLite;
using BravoLia.Runner.Commons.Abstractions;

namespace BravoLia.Runner.Android.Specific
{
    public class SQLite : ISQLitePlatformSpecific
    {
        public string Path
        {
            get
            {
                string folder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                return System.IO.Path.Combine(folder, "runnerAndroid.sqlite");
            }
        }

        public SQLiteConnection Connection
        {
            // Each read opens a new SQLiteConnection on Path, with DateTime values stored as
            // ticks. Nothing here caches or closes it, so each caller disposes its own.
            get { return new SQLiteConnection(Path, storeDateTimeAsTicks: true); }
        }

        public void DeleteFile()
        {
            if (File.Exists(Path))
            {
                File.Delete(Path);
            }
        }
    }
}
