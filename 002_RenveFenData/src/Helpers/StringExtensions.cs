/*
 * String extension helpers that check text for JSON or URI syntax and read a file's bytes, with
 * the string taken as JSON text, URI text or a file path.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.Helpers
{
    public static class StringExtensions
    {
        public static bool IsValidJson(this string json)
        {
            if (string.IsNullOrEmpty(json))
                return false;

            // Any parse failure is caught by the bare catch and becomes false; the parsed result
            // is thrown away.
            try
            {
                JsonConvert.DeserializeObject(json);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool IsValidURL(this string url)
        {
            // RelativeOrAbsolute accepts relative references, so a plain word such as "abc"
            // passes; only null or empty text is rejected up front.
            return !string.IsNullOrEmpty(url) &&
                     Uri.TryCreate(url,
                     UriKind.RelativeOrAbsolute,
                     out _);
        }

        public static byte[] RealAllBytesFileCanBeOpen(this string path)
        {
            byte[] bytes = null;

            // FileShare.ReadWrite lets the open succeed while other handles hold the file for
            // reading or writing.
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // The buffer size is fixed at the length seen at open time, and the int cast
                // limits it to files under 2 GB.
                bytes = new byte[fs.Length];

                fs.Read(bytes, 0, (int)fs.Length);

                fs.Close();
                fs.Dispose();
            }

            return bytes;
        }
    }
}
