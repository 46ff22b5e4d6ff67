/*
 * Fetches text over HTTP with stored credentials, and turns loosely JSON-like text into a
 * DataTable. DeserializeJavaObjectString drives the parsing. ExtractRecords cuts out each
 * brace-delimited record, ExtractRecord splits it into key and value pairs with
 * SplitOutsideQuotes, and ExtractRecordValues reduces those pairs to a row. Column names come from
 * the first record's keys, and later rows fill the columns by position, not by key. GetData uses
 * the URL and credentials given to the constructor.
 */
namespace RenveFen.Client.Helpers.Integration.Odata {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Net;
    
    
    public class oDataJavaObjectUtils {
        
        /// <summary>
        /// URL, user name and password are set only by the constructor and are read by GetData to
        /// build the request.
        /// </summary>
        private string URL = "";
        
        private string UserName = "";
        
        private string Password = "";
        
        public oDataJavaObjectUtils(string url, string username, string password) {
            this.URL = url;
            this.UserName = username;
            this.Password = password;
        }
        
        public System.Data.DataTable GetData() {
            HttpWebRequest httpWebRequest = ((HttpWebRequest)(WebRequest.Create(this.URL)));
            httpWebRequest.Method = "GET";
            httpWebRequest.Credentials = new NetworkCredential(this.UserName, this.Password);
            httpWebRequest.UserAgent = "Mozilla/5.0 (Windows NT 6.1; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/58.0.3029.110 Safari/537.36";
            // Decompression is switched on so the body can be read as plain text even when the
            // server sends it gzipped or deflated.
            httpWebRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            // GetResponse throws a WebException for error status codes, so in that case no table
            // is returned.
            HttpWebResponse httpWebResponse = ((HttpWebResponse)(httpWebRequest.GetResponse()));
            string body = string.Empty;
            DataTable dataTable = new DataTable();
            using (System.IO.Stream stream = httpWebResponse.GetResponseStream()) {
                using (StreamReader streamReader = new StreamReader(stream)) {
                    body = streamReader.ReadToEnd();
                }
            }
            return dataTable;
        }
        
        public System.Data.DataTable DeserializeJavaObjectString(string jo) {
            string[] objStrs = this.ExtractRecords(jo);
            if ((objStrs.Length == 0)) {
                return new System.Data.DataTable();
            }
            // The first record fixes the column names and count. Later records must have the same
            // number of fields, or the row add fails.
            List<KeyValuePair<string, string>> record = this.ExtractRecord(objStrs[0]);
            System.Data.DataTable dt = new System.Data.DataTable();
            foreach (KeyValuePair<string, string> kvp in record) {
                dt.Columns.Add(kvp.Key);
            }
            // Counting from zero makes the first record a data row as well as the source of the
            // column names.
            for (int i = 0; (i < objStrs.Length); i++) {
                dt.Rows.Add(this.ExtractRecordValues(this.ExtractRecord(objStrs[i])));
            }
            return dt;
        }
        
        /// <summary>
        /// Example: the text a:1, "b":"x,y" gives the pairs (a, 1) and (b, x,y), in text order.
        /// </summary>
        public List<KeyValuePair<string, string>> ExtractRecord(string text) {
            List<KeyValuePair<string, string>> dic = new List<KeyValuePair<string, string>>();
            // Splits on commas outside quotes and at the first colon, so a value containing either
            // character stays whole. A field without a colon throws on the value index.
            List<string> recs = SplitOutsideQuotes(text);
            for (int i = 0; (i < recs.Count); i++) {
                string[] kvp = recs[i].Split(new[] { ':' }, 2);
                // Surrounding spaces and quotes are removed from keys and values.
                KeyValuePair<string, string> keyValuePair = new KeyValuePair<string, string>(kvp[0].Trim().Trim('"'), kvp[1].Trim().Trim('"'));
                dic.Add(keyValuePair);
            }
            return dic;
        }
        
        /// <summary>
        /// Keys are dropped and values keep record order, so a record that lists its fields in a
        /// different order fills the wrong columns.
        /// </summary>
        public string[] ExtractRecordValues(List<KeyValuePair<string, string>> Row) {
            List<string> values = new List<string>();
            foreach (KeyValuePair<string, string> kvp in Row) {
                values.Add(kvp.Value);
            }
            return values.ToArray();
        }
        
        /// <summary>
        /// Each double quote flips the quoted state, and only a comma seen while unquoted splits
        /// the text. The piece after the last comma is always added, so empty text gives one empty
        /// piece. Example: a,"b,c" gives a and "b,c".
        /// </summary>
        private static List<string> SplitOutsideQuotes(string text) {
            List<string> parts = new List<string>();
            bool quoted = false;
            int start = 0;
            for (int j = 0; (j < text.Length); j++) {
                if ((text[j] == '"')) {
                    quoted = !quoted;
                }
                else if (((text[j] == ',') && !quoted)) {
                    parts.Add(text.Substring(start, (j - start)));
                    start = (j + 1);
                }
            }
            parts.Add(text.Substring(start));
            return parts;
        }
        
        /// <summary>
        /// Each pass takes the next { and the next } at or after the current position, then resumes
        /// just after that }. Parsing stops when either brace is no longer found. Example:
        /// [{a:1},{b:2}] gives a:1 and b:2.
        /// </summary>
        public string[] ExtractRecords(string text) {
            int currCurlStart = 0;
            int currCurlEnd = 0;
            int currTextPos = 0;
            List<string> objStrs = new List<string>();
            while ((currTextPos <= text.Length)) {
                currCurlStart = text.IndexOf("{", currTextPos);
                currCurlEnd = text.IndexOf("}", currTextPos);
                if (((currCurlStart == -1) 
                            || (currCurlEnd == -1))) {
                    break;
                }
                // Takes the text between the brace pair. For "{a:1}" at 0 and 4 this is length 3,
                // giving "a:1", so every character before the brace is kept.
                objStrs.Add(text.Substring((currCurlStart + 1), ((currCurlEnd - currCurlStart) 
                                - 1)));
                currTextPos = (currCurlEnd + 1);
            }
            return objStrs.ToArray();
        }
    }
}
