/*
 * Packs one byte array into an in-memory zip archive, and unpacks a zip file on disk into a
 * folder. Extraction keeps only each entry's file name, so folders inside the archive are
 * flattened and entries with the same name overwrite one another.
 */
using System;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities {
 public static class ZipUtils {
      private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(ZipUtils));

		public static byte[] ZipFile(byte[] file, string zipFileName) {
			using(MemoryStream outputMemStream = new MemoryStream()) {
				using(ZipOutputStream zipStream = new ZipOutputStream(outputMemStream)) {
					ZipEntry zipEntry = new ZipEntry(zipFileName);
					zipStream.PutNextEntry(zipEntry);
					zipStream.Write(file, 0, file.Length);
					zipStream.CloseEntry();
					// Closing the zip stream finishes the archive before ToArray reads the buffer,
					// and MemoryStream.ToArray still returns the contents after the stream is
					// closed.
					zipStream.Close();
				}

				return outputMemStream.ToArray();
			}
		}

		public static string UnzipFile(string sourceDir, string zipFileName) {
			return UnzipFile(sourceDir, zipFileName, String.Empty);
		}

		public static string UnzipFile(string sourceDir, string zipFileName, string extractPath) {
			// Paths are joined by plain concatenation, so sourceDir and extractPath must end with
			// a separator. A missing archive returns a status string instead of throwing.
			if(!File.Exists(sourceDir + zipFileName))
				return "File Not Found";

			using(ZipInputStream zipInStream = new ZipInputStream(File.OpenRead(sourceDir + zipFileName))) {

				ZipEntry zipEntry = zipInStream.GetNextEntry();

				while(zipEntry != null) {
					string entryFileName = Path.GetFileName(zipEntry.Name);

					// Folder entries have no file name after Path.GetFileName, so they are
					// skipped.
					if(!String.IsNullOrEmpty(entryFileName)) {
						// Create Directory if it is not exists.
						if(!String.IsNullOrEmpty(extractPath))
							Directory.CreateDirectory(extractPath);

						String outFileName = string.Empty;

						if(!String.IsNullOrEmpty(extractPath) && Directory.Exists(extractPath))
							outFileName = extractPath + entryFileName;
						else
							outFileName = sourceDir + entryFileName;

						using(var newFile = File.Create(outFileName)) {

							const int bufferSize = 2048;

							byte[] buffer = new byte[bufferSize];

							int bytesRead = 0;

							while((bytesRead = zipInStream.Read(buffer, 0, buffer.Length)) > 0) {
								newFile.Write(buffer, 0, bytesRead);
							}
						}
					}
					zipEntry = zipInStream.GetNextEntry();
				}
			}

			return "Operation Complete";
		}


	}
}
