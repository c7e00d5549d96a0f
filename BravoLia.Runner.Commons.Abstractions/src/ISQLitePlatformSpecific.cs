using SQLite;

namespace BravoLia.Runner.Commons.Abstractions
{
    /// <summary>
    /// Write operations to a specific files. On Android prefer to normal methods.
    /// </summary>
    public interface ISQLitePlatformSpecific
    {
        /// <summary>
        /// File location of the database that Connection opens.
        /// </summary>
        string Path { get; }

        SQLiteConnection Connection { get; }

        /// <summary>
        /// Delete the file only after the connection is no longer in use.
        /// </summary>
        void DeleteFile();
    }
}
