// Replacement for SevenZipSharp (namespace SevenZip): only what the P5 plug-in uses,
// over SharpCompress, which reads 7z (AES too) and zip archives with a password.
using System;
using System.IO;
using System.Linq;
using SharpCompress.Archives;
using SharpCompress.Readers;

namespace SevenZip
{
    public abstract class SevenZipBase
    {
        /// <summary>
        /// Path of the native 7z library; SharpCompress needs none, so it is only kept.
        /// </summary>
        public static string LibraryPath { get; private set; }

        public static void SetLibraryPath(string libraryPath)
        {
            LibraryPath = libraryPath;
        }
    }

    public class SevenZipExtractor : SevenZipBase, IDisposable
    {
        private readonly IArchive _archive;

        public SevenZipExtractor(string archiveFullName, string password)
        {
            _archive = ArchiveFactory.Open(archiveFullName, new ReaderOptions { Password = password });
        }

        /// <summary>
        /// Writes the archive's file of that name into the stream.
        /// </summary>
        public void ExtractFile(string fileName, Stream stream)
        {
            var entry = _archive.Entries.FirstOrDefault(e => !e.IsDirectory && e.Key == fileName);
            if (entry == null)
                throw new ArgumentOutOfRangeException(nameof(fileName), $"The archive has no file '{fileName}'.");
            entry.WriteTo(stream);
        }

        public void Dispose()
        {
            _archive.Dispose();
        }
    }
}
