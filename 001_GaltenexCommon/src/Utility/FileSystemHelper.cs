using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Galtenex.Common.Utility
{
    public static class FileSystemHelper
    {
        private const int MaxFileNameWithPathLength = 259;
        private const int MaxDirectoryNameWithPathLength = 247;

        public static void DeepCopy(this DirectoryInfo sourceDirectory, string destinationDirectory)
        {
            // The root is created first so an empty source still produces an empty destination
            // folder.
            Directory.CreateDirectory(destinationDirectory);
            //Now Create all of the directories
            foreach (string dirPath in Directory.GetDirectories(sourceDirectory.FullName, "*",
                SearchOption.AllDirectories))
            {
                // Each path is mapped by swapping the source root for the destination, e.g. source
                // C:\a and destination D:\b turn C:\a\x\y into D:\b\x\y.
                string directory = dirPath.Replace(sourceDirectory.FullName, destinationDirectory);
                Directory.CreateDirectory(directory);
            }

            //Copy all the files & Replaces any files with the same name
            foreach (string newPath in Directory.GetFiles(sourceDirectory.FullName, "*.*", SearchOption.AllDirectories))
            {
                // Existing files in the destination are overwritten.
                File.Copy(newPath, newPath.Replace(sourceDirectory.FullName, destinationDirectory), true);
            }
        }

        public static void CopyFolder(string sourcePath, string destinationPath, string directoryName, bool throwIfSourceNotExists = true)
        {
            var sourceAttachmentDirectoryPath = Path.Combine(sourcePath, directoryName);
            if (Directory.Exists(sourceAttachmentDirectoryPath))
            {
                var root = new DirectoryInfo(sourceAttachmentDirectoryPath);
                var destinationAttachmentDirectory = Path.Combine(destinationPath, directoryName);
                root.DeepCopy(destinationAttachmentDirectory);
            }
            else
            {
                // With throwing turned off, a missing source copies nothing and reports nothing.
                if (throwIfSourceNotExists)
                {
                    throw new IOException(Localization.TranslateText("Požadovaný adresář neexistuje nebo není dostupný"));
                }
            }
        }

        /// <summary>
        ///  Returns the path to a temporary Galtenex subfolder in user temporary folder
        /// </summary>
        /// <param name="categories">category sub directories</param>
        /// <returns>returns path to the folder (and created folder if missing)</returns>
        public static string GetTempPath(params string[] categories)
        {
            string tempPath = BuildTempPath(categories);

            // CreateDirectory does nothing if the folder already exists, so repeated calls return
            // the same path.
            Directory.CreateDirectory(tempPath);
            return tempPath;
        }

        /// <summary>
        /// Clears the Galtenex temporary folder with all sub folders
        /// </summary>
        /// <param name="categories">deletes only a specific subdirectory. Deletes whole Galtenex folder when empty.</param>
        public static void ClearTemp(params string[] categories)
        {
            // Cleanup is best effort. A file that is in use can leave the folder partly deleted,
            // and no error is reported.
            try
            {
                string tempPath = BuildTempPath(categories);
                if (Directory.Exists(tempPath))
                {
                    Directory.Delete(tempPath, true);
                }
            }
            catch
            {
                
            }
        }

        private static string BuildTempPath(params string[] categories)
        {
            string tempPath = Path.Combine(Path.GetTempPath(), "Galtenex");
            if (categories != null && categories.Any())
            {
                // Blank category names are dropped. If every name is blank, the result is the
                // whole Galtenex folder, so ClearTemp deletes all of it.
                var finalCategories = categories.Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
                if (finalCategories.Any())
                {
                    // The Galtenex root goes first, so categories "a" and "b" give
                    // <temp>\Galtenex\a\b.
                    finalCategories.Insert(0, tempPath);
                    tempPath = Path.Combine(finalCategories.ToArray());
                }
            }

            return tempPath;
        }

        /// <summary>
        /// Returns file size in bytes for file with given file path
        /// </summary>
        public static long GetFileSizeInBytes(string filePath)
        {
            FileInfo f = new FileInfo(filePath);
            // FileInfo.Length throws FileNotFoundException when the file does not exist.
            return f.Length;
        }

        /// <summary>
        /// Checks if full path length with filename can be copied with .NET.
        /// </summary>
        /// <param name="fullPath">target full path including filename</param>
        /// <param name="reservedFileNameLength">
        /// Reserved length for some unexpected file name longer than passed basic name. 
        /// Useful e.g. for .NET 4.8 SaveFileDialog that can add extension for non existing file.
        /// </param>
        /// <returns>true, when can be copied</returns>
        public static bool MeetsMaxFileNameLengthToCopy(string fullPath, int reservedFileNameLength = 0)
        {
            try
            {
                // Reserved length lowers the limit for the full path only, e.g. reserving 4 allows
                // at most 255 characters. The directory limit stays fixed.
                return fullPath.Length <= MaxFileNameWithPathLength - reservedFileNameLength && Path.GetDirectoryName(fullPath).Length <= MaxDirectoryNameWithPathLength;
            }
            catch (PathTooLongException)
            {
                return false;
            }
        }

        public static async Task CopyFileAsync(string sourcePath, string targetPath, int bufferSize = 81920)
        {
            using (FileStream targetStream = new FileStream(targetPath, FileMode.Create, FileAccess.Write, FileShare.Read, bufferSize, true))
            using (FileStream sourceStream = new FileStream(sourcePath, FileMode.Open, FileAccess.Read, FileShare.Read, bufferSize, true))
            {
                await sourceStream.CopyToAsync(targetStream);
            }
        }
    }
}
