/*
 * Converts byte arrays to and from Base64 text cut into chunks of at most LINE_LENGTH characters,
 * and reads and writes CSV data with CsvHelper under the invariant culture. SplitFile and JoinFile
 * are inverses: joining the chunks in their original order and decoding gives back the same bytes.
 * Both ParseCsv overloads build a configuration and a TextReader, then pass them to one shared
 * loop that collects each record as a string array.
 */
using CsvHelper;
using CsvHelper.Configuration;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace RenveFen.Utilities
{
    public static class FileUtils
    {
        /// <summary>
        /// Chunk size counted in Base64 characters, not in source bytes.
        /// </summary>
        public const int LINE_LENGTH = 2048;

        /// <summary>
        /// For example, 3000 bytes encode to 4000 Base64 characters, which become two chunks of
        /// 2048 and 1952. An empty array yields an empty result, and null yields null.
        /// </summary>
        public static String[] SplitFile(this Byte[] file)
        {
            if (file == null)
            {
                return null;
            }
            List<String> resp = new List<String>();
            String encodedDataAsString = Convert.ToBase64String(file);
            // i is the read offset and toTake is the number of characters not yet taken, so the
            // final chunk is whatever remains after all the full chunks.
            int i = 0, toTake = encodedDataAsString.Length;
            while (i < encodedDataAsString.Length)
            {
                if (toTake >= LINE_LENGTH)
                {
                    resp.Add(encodedDataAsString.Substring(i, LINE_LENGTH));

                    i += LINE_LENGTH;
                    toTake -= LINE_LENGTH;
                }
                else
                {
                    resp.Add(encodedDataAsString.Substring(i, toTake));

                    i += toTake;
                    toTake = 0;
                }
            }
            var res = resp.ToArray();
            return res;
        }

        /// <summary>
        /// Chunks are concatenated with no separator before decoding, so their order must match
        /// SplitFile's output; malformed Base64 makes FromBase64String throw FormatException.
        /// </summary>
        public static Byte[] JoinFile(this String[] file)
        {
            if (file == null)
            {
                return null;
            }
            return Convert.FromBase64String(StringBuilderExtensions
                .AppendSequence(new StringBuilder(), file, (sb2, line) =>
                {
                    return sb2.Append(line);
                })
                .ToString());
        }
        public static List<String[]> ParseCsv(
           String data,
           CsvConfiguration configuration = null
       )
        {
            using (var textReader = new StringReader(data))
            {
                // When no configuration is given, CsvHelper's defaults are used with the invariant
                // culture.
                return ParseCsvInternal(textReader, configuration ?? new CsvConfiguration(CultureInfo.InvariantCulture));
            }
        }

        public static List<String[]> ParseCsv(
            Byte[] data,
            Boolean firstRowIsHeaders = false,
            Boolean errorIfColumnCountDiffers = false,
            String delimiter = null
        )
        {
            // Setting MissingFieldFound to null lets rows with fewer fields be read without an
            // exception.
            var configuration = new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                HasHeaderRecord = firstRowIsHeaders,
                DetectColumnCountChanges = errorIfColumnCountDiffers,
                MissingFieldFound = null,
            };

            // A null or empty delimiter keeps CsvHelper's default delimiter.
            if (!string.IsNullOrEmpty(delimiter))
            {
                configuration.Delimiter = delimiter;
            }

            using (var stream = new MemoryStream(data))
            {
                using (var textReader = new StreamReader(stream))
                {
                    return ParseCsvInternal(textReader, configuration);
                }
            }
        }

        private static List<String[]> ParseCsvInternal(TextReader textReader, CsvConfiguration configuration)
        {
            List<String[]> csvLines = new List<String[]>();
            using (var csv = new CsvReader(textReader, configuration))
            {
                while (csv.Read())
                {
                    // Parser.Record holds the fields of the row just read.
                    csvLines.Add(csv.Parser.Record);
                }
            }
            return csvLines;
        }

        /// <summary>
        /// Each inner array becomes one row, and no header row is written.
        /// </summary>
        public static Byte[] WriteCSV(List<String[]> lines)
        {
            var configuration = new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                HasHeaderRecord = false,
                DetectColumnCountChanges = false,
                MissingFieldFound = null
               
            };
            using (var stream = new MemoryStream())
            {
                using (var writer = new StreamWriter(stream))
                {
                    using (var csvWriter = new CsvHelper.CsvWriter(writer, configuration, false))
                    {

                        foreach (var line in lines)
                        {
                            for (int i = 0; i < line.Length; i++)
                            {
                                csvWriter.WriteField(line[i]);
                            }

                            csvWriter.NextRecord();
                        }

                        csvWriter.Flush();
                        // Both writers must be flushed before ToArray, or buffered text would be
                        // missing from the returned bytes.
                        writer.Flush(); // ensure everything goes to the stream
                        return stream.ToArray();
                    }
                }
            }
        }
    }
}
