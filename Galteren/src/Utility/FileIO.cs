using System.IO;
using System.Linq;
using Xamarin.Essentials;

namespace Galteren.Utility
{
    /// <summary>
    /// Text files by bare name in the app's data folder.
    /// </summary>
    internal static class FileIO
    {
        private static string PathOf(string filename) => Path.Combine(FileSystem.AppDataDirectory, filename);

        public static void SaveText(string filename, string text) => File.WriteAllText(PathOf(filename), text);

        /// <summary>
        /// Null when the file does not exist.
        /// </summary>
        public static string LoadText(string filename)
        {
            string path = PathOf(filename);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        /// <summary>
        /// A missing file is not an error.
        /// </summary>
        public static void DeleteFile(string filename) => File.Delete(PathOf(filename));

        public static string[] GetAllFileNames() =>
            Directory.GetFiles(FileSystem.AppDataDirectory).Select(Path.GetFileName).ToArray();

        /// <summary>
        /// Writes the stream from its current position to the file at the full path given.
        /// </summary>
        public static void CopyStreamToFile(Stream stream, string path)
        {
            using (FileStream file = File.Create(path))
            {
                stream.CopyTo(file);
            }
        }
    }
}
