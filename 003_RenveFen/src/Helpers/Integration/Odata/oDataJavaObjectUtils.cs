/*
 * Sends an authenticated GET to a stored address and reads the body as text, and separately turns
 * text made of brace-delimited records into a DataTable. DeserializeJavaObjectString drives the
 * parse: ExtractRecords cuts out each record between braces, ExtractRecord splits each record into
 * trimmed key/value pairs through SplitOutsideQuotes, and ExtractRecordValues drops the keys so
 * the values can go in as one row. Columns are fixed from the first record, and later rows are
 * matched to them by position, not by key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.IO;


namespace RenveFen.Helpers.Integration.Odata
{
    public class oDataJavaObjectUtils
    {
        private string URL;
        private string UserName;
        private string Password;

        /// <summary>
        /// Address and credentials are only stored here; nothing checks them, so a malformed
        /// address fails only when GetData creates the request.
        /// </summary>
        public oDataJavaObjectUtils(string url, string username, string password)
        {
            URL = "";
            UserName = "";
            Password = "";
            URL = url;
            UserName = username;
            Password = password;
        }

        public DataTable GetData()
        {
            try{
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(URL);
                request.Method = "GET";
                // The credentials are offered when the server asks for authentication, and the
                // fixed browser user agent goes with the request.
                request.Credentials = new NetworkCredential(UserName, Password);
                request.UserAgent = "Mozilla/5.0 (Windows NT 6.1; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/58.0.3029.110 Safari/537.36";
                // Gzip or deflate bodies are unpacked before reading, so the reader below sees
                // plain text.
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                // GetResponse throws a WebException for error status codes, and the catch below
                // passes it on unchanged.
                HttpWebResponse responseObj = (HttpWebResponse)request.GetResponse();
                string responseStr = string.Empty;
                DataTable result = new DataTable();
                using (Stream stream = responseObj.GetResponseStream())
                {
                    using (StreamReader sr = new StreamReader(stream))
                    {
                        // ReadToEnd collects the whole body into one string; StreamReader decodes
                        // UTF-8 unless a byte order mark says otherwise.
                        responseStr = sr.ReadToEnd();
                    }
                }

                return result;
            }
            catch(Exception exception)
            {
                // A bare throw rethrows the caught exception with its original stack trace, so
                // this try/catch, like the others here, leaves what callers see unchanged.
                throw;
            }
        }

        public DataTable DeserializeJavaObjectString(string jo)
        {
            try{
                string[] jArray = ExtractRecords(jo);
                if (jArray.Length == 0)
                {
                    return new DataTable();
                }

                // Column names come from the first record only.
                List<KeyValuePair<string, string>> res = ExtractRecord(jArray[0]);
                
                DataTable dt = new DataTable();

                foreach (KeyValuePair<string, string> a in res)
                {
                    // Every column is added as a string column, and a key repeated in the first
                    // record makes Columns.Add throw, stopping the parse.
                    dt.Columns.Add(a.Key);
                }

                // Values are placed by position, so a record "b":"2","a":"1" under columns a,b
                // puts 2 in column a; a record with more fields than the first makes Rows.Add
                // throw, and one with fewer leaves its last columns DBNull.
                for (int i = 0; i < jArray.Length; i++)
                {
                    dt.Rows.Add(ExtractRecordValues(ExtractRecord(jArray[i])));
                }
                return dt;
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        public List<KeyValuePair<string, string>> ExtractRecord(string text)
        {
            try{
                List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>();

                // Fields are split on commas outside quotes and at the first colon; a field with
                // no colon throws.
                foreach (string x in SplitOutsideQuotes(text))
                {
                    // Splitting with a count of 2 keeps later colons in the value, so
                    // "time":"10:30" gives key time and value 10:30.
                    string[] temp = x.Split(new[] { ':' }, 2);
                    // Surrounding spaces and quotes are removed from keys and values.
                    KeyValuePair<string, string> record = new KeyValuePair<string, string>(temp[0].Trim().Trim('"'), temp[1].Trim().Trim('"'));
                    result.Add(record);
                }
                return result;
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        public string[] ExtractRecordValues(List<KeyValuePair<string, string>> Row)
        {
            try{
                List <string> r = new List<string>();

                // Only values are kept, in record order; the keys are dropped, which is why rows
                // depend on the first record's key order.
                foreach(KeyValuePair<string, string> x in Row)
                {
                    r.Add(x.Value);
                }
                return r.ToArray();
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Each double quote flips the quoted state, so "a":"1,2","b":"3" yields two parts with the
        /// first keeping 1,2 intact. Text after the last comma is always added, so text without
        /// commas gives one part and empty text gives one empty part.
        /// </summary>
        private static List<string> SplitOutsideQuotes(string text)
        {
            List<string> parts = new List<string>();
            bool quoted = false;
            int start = 0;
            for (int j = 0; j < text.Length; j++)
            {
                if (text[j] == '"')
                {
                    quoted = !quoted;
                }
                else if (text[j] == ',' && !quoted)
                {
                    parts.Add(text.Substring(start, j - start));
                    start = j + 1;
                }
            }
            parts.Add(text.Substring(start));
            return parts;
        }

        public string[] ExtractRecords(string text)
        {
            try{
                int i = 0;
                int k = 0;
                int c = 0;
                List<string> records = new List<string>();

                // i moves just past each closing brace; IndexOf with i equal to the length returns
                // -1, so the loop ends through the break.
                while (i <= text.Length)
                {
                    // Both searches restart at i, so nesting is not matched: {"a":{"b":"1"}} gives
                    // the record "a":{"b":"1" and the last closing brace is left over.
                    k = text.IndexOf("{", i);
                    c = text.IndexOf("}", i);

                    if (k == -1 || c == -1)
                    {
                        break;
                    }

                    // Takes the text strictly between the braces, so {"a":"1"} gives "a":"1" and
                    // an empty brace pair gives an empty record.
                    records.Add(text.Substring(k + 1, c - k - 1));

                    i = c + 1;
                }

                return records.ToArray();
            }
            catch (Exception exception)
            {
                throw;
            }
        }
    }
}
