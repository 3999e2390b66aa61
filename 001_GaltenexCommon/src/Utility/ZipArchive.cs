/*
 * Wraps the framework zip archive so callers list and open entries by their paths. OpenOnStream
 * picks read mode for read access and update mode for any other access. FileNames yields the full
 * paths of file entries, and GetFile wraps the entry at such a path in a ZipFileInfo, whose stream
 * comes straight from that entry. Disposing the wrapper disposes the inner archive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Galtenex.Common.Utility
{
    /// <summary>
    /// Zip archive over System.IO.Compression, read by file names.
    /// </summary>
    public class ZipArchive : IDisposable
    {
        private readonly System.IO.Compression.ZipArchive archive;

        private ZipArchive(System.IO.Compression.ZipArchive archive)
        {
            this.archive = archive;
        }

        public static ZipArchive OpenOnStream(Stream stream, FileMode mode, FileAccess access, bool streaming)
        {
            return new ZipArchive(new System.IO.Compression.ZipArchive(stream, access == FileAccess.Read ? ZipArchiveMode.Read : ZipArchiveMode.Update));
        }

        public IEnumerable<string> FileNames
        {
            // Folder entries have an empty Name because their full path ends in a slash, so
            // "docs/" is left out and "docs/a.txt" is kept.
            get { return archive.Entries.Where(x => x.Name != string.Empty).Select(x => x.FullName); }
        }

        public ZipFileInfo GetFile(string name)
        {
            return new ZipFileInfo(archive.GetEntry(name));
        }

        public void Dispose()
        {
            archive.Dispose();
        }
    }

    public class ZipFileInfo
    {
        private readonly ZipArchiveEntry entry;

        public ZipFileInfo(ZipArchiveEntry entry)
        {
            this.entry = entry;
        }

        public string Name
        {
            // This is the last path segment, so it is "a.txt" for "docs/a.txt", unlike the full
            // paths that FileNames yields.
            get { return entry.Name; }
        }

        public Stream GetStream(FileMode mode, FileAccess access)
        {
            // Each call opens a new stream on the entry.
            return entry.Open();
        }
    }
}
