using System;
using System.IO;
using System.IO.Compression;

namespace TalviMex.Control
{
	/// <summary>
	/// Zip archive of a stream, handed on to System.IO.Compression; the stream stays open.
	/// </summary>
	public sealed class Archiver : IDisposable
	{
		private ZipArchive archive;

		private Archiver(Stream stream, ZipArchiveMode mode)
		{
			archive = new ZipArchive(stream, mode, true);
		}

		public static Archiver Create(Stream stream, string comment)
		{
			return new Archiver(stream, ZipArchiveMode.Create);
		}

		public static Archiver Open(Stream stream, FileAccess access)
		{
			return new Archiver(stream, access == FileAccess.Read ? ZipArchiveMode.Read : ZipArchiveMode.Update);
		}

		public void AddStream(string nameInArchive, Stream source, DateTime modified, string comment)
		{
			ZipArchiveEntry entry = archive.CreateEntry(nameInArchive);
			entry.LastWriteTime = modified;
			using (Stream target = entry.Open())
				source.CopyTo(target);
		}

		/// <summary>
		/// Writes the central directory: the archive is complete in the stream afterwards.
		/// </summary>
		public void Flush()
		{
			archive.Dispose();
		}

		public FileEntry[] ReadCentralDir()
		{
			FileEntry[] entries = new FileEntry[archive.Entries.Count];
			for (int i = 0; i < entries.Length; i++)
				entries[i] = new FileEntry(archive.Entries[i]);
			return entries;
		}

		public MemoryStream ExtractFile(FileEntry entry)
		{
			MemoryStream result = new MemoryStream();
			using (Stream source = entry.entry.Open())
				source.CopyTo(result);
			result.Position = 0;
			return result;
		}

		public void Dispose()
		{
			archive.Dispose();
		}

		public class FileEntry
		{
			internal ZipArchiveEntry entry;

			internal FileEntry(ZipArchiveEntry entry)
			{
				this.entry = entry;
			}

			public string FileName
			{
				get { return entry.FullName; }
			}
		}
	}
}
