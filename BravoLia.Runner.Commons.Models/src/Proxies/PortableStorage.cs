/*
 * Persists strings and JSON-serialized objects as text files under a PortableSettings folder in
 * the user's documents directory, one file per name with a .txt suffix. The generic class converts
 * values with Json.NET and hands the text to the non-generic class, which does all the file work.
 * Loading swallows failures and returns a caller-supplied default, while saving lets exceptions
 * reach the caller.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace BravoLia.Runner.Commons.Models.Proxies
{
    public static class PortableStorage<T>
    {
        /// <summary>
        /// Any failure, including a malformed file, yields defaultValue, as does a null
        /// deserialization result; an empty or missing file reaches here as an empty string and so
        /// also ends in defaultValue.
        /// </summary>
        public static T LoadObject(string fileName, T defaultValue = default)
        {
            try
            {
                var json = PortableStorage.LoadString(fileName);
                var value = JsonConvert.DeserializeObject<T>(json);
                return value ?? defaultValue;
            }
            catch
            {
                return defaultValue;
            }
        }

        public static bool SaveObject(string fileName, T value)
        {
            var json = JsonConvert.SerializeObject(value);
            return PortableStorage.SaveString(fileName, json);
        }
    }

    public static class PortableStorage
    {
        private const string DEFAULT_FOLDER = "PortableSettings";
        private const string EXTENSION = ".txt";

        /// <summary>
        /// Also creates the folder when reading; a missing file throws inside the try and an empty
        /// file is caught by the emptiness check, so both return defaultString.
        /// </summary>
        public static string LoadString(string fileName, string defaultString = "")
        {
            try
            {
                var outputFolder = System.
                    IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), DEFAULT_FOLDER);
                System.IO.Directory.CreateDirectory(outputFolder);
                var local = System.IO.Path.Combine(outputFolder, fileName + EXTENSION);
                using (var r = System.IO.File.OpenText(local))
                {
                    var result = r.ReadToEnd();

                    if (string.IsNullOrEmpty(result))
                    {
                        return defaultString;
                    }

                    return result;
                }
            }
            catch
            {
                return defaultString;
            }
        }
        /// <summary>
        /// Deleting a file that does not exist does not throw, so first saves work; exceptions from
        /// any step propagate, and true is returned whenever the method completes.
        /// </summary>
        public static bool SaveString(string fileName, string content)
        {
            var outputFolder = System.
            IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), DEFAULT_FOLDER);
            System.IO.Directory.CreateDirectory(outputFolder);
            var local = System.IO.Path.Combine(outputFolder, fileName + EXTENSION);
            System.IO.File.Delete(local);
            using (var w = System.IO.File.CreateText(local))
            {
                w.Write(content);
                w.Flush();
                w.Close();
            }
            return true;
        }
    }
}
