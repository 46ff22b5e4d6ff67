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
                request.UserAgent = "Mozilla/5.0 (Windows NT 6.1; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/58.0.3029.110 Safari/537.36";
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                HttpWebResponse responseObj = (HttpWebResponse)request.GetResponse();
                string responseStr = string.Empty;
                // The response body is read but never parsed into this table, so the result always
                // has no columns.
                DataTable result = new DataTable();
                using (Stream stream = responseObj.GetResponseStream())
                {
                    using (StreamReader sr = new StreamReader(stream))
                    {
                        responseStr = sr.ReadToEnd();
                    }
                }

                return result;
            }
            catch(Exception exception)
            {
                throw;
            }
        }

        public DataTable DeserializeJavaObjectString(string jo)
        {
            try{
                string[] jArray = ExtractRecords(jo);

                // Column names come from the first record only; an empty record array throws here.
                List<KeyValuePair<string, string>> res = ExtractRecord(jArray[0]);
                
                DataTable dt = new DataTable();

                foreach (KeyValuePair<string, string> a in res)
                {
                    dt.Columns.Add(a.Key);
                }

                for (int i = 0; i < jArray.Length; i++)
                {
                    // Values are placed by position, so every record must list its fields in the
                    // first record's order and count.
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

                // Splitting on commas and colons means any value containing either character is
                // cut short or misaligned; a field with no colon throws.
                foreach (string x in text.Split(','))
                {
                    string[] temp = x.Split(':');
                    // Quotes become spaces rather than being removed, so values keep padding; keys
                    // keep their quotes.
                    KeyValuePair<string, string> record = new KeyValuePair<string, string>(temp[0], temp[1].Replace('"', ' '));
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

        public string[] ExtractRecords(string text)
        {
            try{
                int i = 0;
                int k = 0;
                int c = 0;
                List<string> records = new List<string>();

                while (i <= text.Length)
                {
                    // Both searches start from the same position, so a nested or stray brace pairs
                    // with the wrong partner.
                    k = text.IndexOf("{", i);
                    c = text.IndexOf("}", i);

                    // Stops at the first unmatched brace; text with no braces yields an empty
                    // array.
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
