// Stands in for Xamarin.Essentials.FileSystem: the one app-data folder all stores keep their files in.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        private static string appDataDirectory;

        /// <summary>
        /// Defaults to the SELNENIX_DATA environment variable, else a folder in the temp folder;
        /// created on demand.
        /// </summary>
        public static string AppDataDirectory
        {
            get
            {
                var directory = appDataDirectory
                    ?? Environment.GetEnvironmentVariable("SELNENIX_DATA")
                    ?? Path.Combine(Path.GetTempPath(), "selnenix-data");
                Directory.CreateDirectory(directory);
                return directory;
            }
            set { appDataDirectory = value; }
        }
    }
}
