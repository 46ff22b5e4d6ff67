/*
 * Collects unrelated static helpers that share no state: type and enum reflection, dotted version
 * comparison, ordinal and base-26 formatting, DataRow cell reading, compact integer sequence
 * strings, timing of an action and email validation. The only stateful member is a static logger
 * created when the class is first used. ParseIntSequenceString and GenerateIntSequenceString are
 * rough inverses over the same comma and dash format. GetCellValueOrDefault is built on
 * GetCellValue, and Time returns the nested TimeResult struct.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Tracer.Serilog.Adapters;
using System.Data;

namespace RenveFen.Utilities
{
    public static class MiscUtils
    {
        /// <summary>
        /// Checks if a type is derived from a generic type
        /// </summary>
        /// <param name="toCheck"></param>
        /// <param name="generic"></param>
        /// <returns></returns>
        public static bool IsSubclassOfRawGeneric(this Type toCheck, Type generic)
        {
            // Walks the BaseType chain from the type itself upward, so List<int> checked against
            // typeof(List<>) matches at the first step; interfaces are not on this chain, and the
            // walk ends at object or at a null base type.
            while (toCheck != null && toCheck != typeof(object))
            {
                // A generic type is reduced to its open definition before comparing, so the
                // generic argument should be an open definition such as typeof(List<>).
                var cur = toCheck.IsGenericType ? toCheck.GetGenericTypeDefinition() : toCheck;
                if (generic == cur)
                {
                    return true;
                }

                toCheck = toCheck.BaseType;
            }
            return false;
        }

        /// <summary>
        /// Returns 1 when serverVersion is newer, -1 when thisVersion is newer and 0 when they are
        /// equal. An empty thisVersion is checked first, so two empty strings give 1.
        /// </summary>
        public static int IsNewerVersion(string serverVersion, string thisVersion)
        {
            if (string.IsNullOrEmpty(thisVersion))
            {
                return 1;
            }

            if (string.IsNullOrEmpty(serverVersion))
            {
                return -1;
            }

            // divide version numbers
            string[] serverVersionArr = serverVersion.Split('.');
            string[] thisVersionArr = thisVersion.Split('.');
            if (serverVersionArr.Length < 1)
            {
                return -1;
            }

            int sMajor = 0, sMinor = 0, sBuild = 0, sRevision = 0, tMajor = 0, tMinor = 0, tBuild = 0, tRevision = 0;

            // compare server version vs. this version

            // read server version
            if (serverVersionArr.Length > 0)
            {
                sMajor = Int32.Parse(serverVersionArr[0]);
            }

            if (serverVersionArr.Length > 1)
            {
                sMinor = Int32.Parse(serverVersionArr[1]);
            }

            if (serverVersionArr.Length > 2)
            {
                sBuild = Int32.Parse(serverVersionArr[2]);
            }

            if (serverVersionArr.Length > 3)
            {
                sRevision = Int32.Parse(serverVersionArr[3]);
            }

            // read this version
            if (thisVersionArr.Length > 0)
            {
                tMajor = Int32.Parse(thisVersionArr[0]);
            }

            if (thisVersionArr.Length > 1)
            {
                tMinor = Int32.Parse(thisVersionArr[1]);
            }

            if (thisVersionArr.Length > 2)
            {
                tBuild = Int32.Parse(thisVersionArr[2]);
            }

            if (thisVersionArr.Length > 3)
            {
                tRevision = Int32.Parse(thisVersionArr[3]);
            }

            // Components are compared numerically in order major, minor, build, revision, and the
            // first difference decides: server "1.2" against this "1.10" gives -1 because 2 < 10.
            if (sMajor < tMajor)
            {
                return -1;
            }
            else if (sMajor > tMajor)
            {
                return 1;
            }

            if (sMinor < tMinor)
            {
                return -1;
            }
            else if (sMinor > tMinor)
            {
                return 1;
            }

            if (sBuild < tBuild)
            {
                return -1;
            }
            else if (sBuild > tBuild)
            {
                return 1;
            }

            if (sRevision < tRevision)
            {
                return -1;
            }
            else if (sRevision > tRevision)
            {
                return 1;
            }

            return 0;
        }

        public static IEnumerable<T> GetEnumEnumerable<T>()
        {
            // The base type of every enum is System.Enum, so any other T yields an empty sequence;
            // being an iterator, the check runs only when enumeration starts.
            if (typeof(T).BaseType != typeof(Enum))
            {
                yield break;
            }

            foreach (var val in Enum.GetValues(typeof(T)))
            {
                yield return (T)val;
            }
        }

        public static T ParseAsEnum<T>(this string value)
        {
            // Enum.Parse matches names case-sensitively, also accepts numeric strings, and throws
            // ArgumentException for an unknown name.
            return (T)Enum.Parse(typeof(T), value);
        }

        /// <summary>
        /// Converts a whole number into a string like '1st', '42nd', '103rd'
        /// </summary>
        /// <param name="number">the whole number to convert</param>
        /// <returns></returns>
        public static string GetOrdinalString(int number)
        {
            // Math.Abs keeps negative numbers working: -1 gives "-1st". Endings 11 to 13 take "th"
            // before the last digit is looked at, so 112 gives "112th" while 22 gives "22nd".
            var lastTwoDigits = Math.Abs(number % 100);
            if (lastTwoDigits >= 11 && lastTwoDigits <= 13)
            {
                return string.Format("{0}th", number);
            }

            switch(Math.Abs(number % 10))
            {
                case 1:
                    return string.Format("{0}st", number);
                case 2:
                    return string.Format("{0}nd", number);
                case 3:
                    return string.Format("{0}rd", number);
                default:
                    return string.Format("{0}th", number);
            }
        }

        public static int MonthDiff(DateTime startDate, DateTime endDate)
        {
            var yearDiff = (endDate.Year - startDate.Year);
            // The day is ignored and the +1 counts both end months: 15 Jan to 1 Jan of the same
            // year gives 1, and Nov 2020 to Feb 2021 gives 12*1 + (2-11) + 1 = 4.
            return 12 * yearDiff + (endDate.Month - startDate.Month) + 1;
        }

        public static string GetLineModeCharacter(string mode)
        {            
            // Maps a one-letter mode to a single-character string; any other value, including
            // null, takes the default branch.
            switch (mode)
            {
                case "C":
                    // convert to readable char
                    return new string((char)252, 1);  // Character for non-mandatory credit - ü
                case "M":
                    // convert to readable char
                    return new string((char)63, 1); // character for Manual - ?
                case "P":
                    // convert to readable char
                    return new string((char)223, 1); // Character for Predefined - ß
                default:
                    return new string((char)214, 1); // Character for unknown - Ö
            }
        }

        public static void Round(ref decimal x, int decimalPlaces)
        {
            // Math.Round on a decimal rounds midpoints to even by default, so 2.345 at 2 places
            // becomes 2.34; the caller's variable is updated in place through ref.
            x = Math.Round(x, decimalPlaces);
        }

        public static T? GetCellValue<T>(this DataRow row, string columnName) where T : struct
        {
            try
            {
                object val;
                try
                {
                    // The DataRow indexer throws ArgumentException when the column does not exist,
                    // which is turned into a null result instead of an error.
                    val = row[columnName];
                }
                catch (ArgumentException)
                {
                    // if columnName does not exists
                    // return null
                    return null;
                }

                if (val == null)
                {
                    return null;
                }
                
                // A database null is stored as DBNull.Value, whose ToString is empty, so it
                // returns null here along with empty strings.
                if (string.IsNullOrEmpty(val.ToString()))
                {
                    return null;
                }

                // Unboxing needs the stored type to be exactly T, so reading an int column as long
                // throws InvalidCastException.
                return (T?)row[columnName];
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public static T GetCellValueOrDefault<T>(this DataRow row, string columnName) where T : struct
        {
            try
            {
                var value = row.GetCellValue<T>(columnName);
                // A missing, null or empty cell becomes default(T), such as 0 for int.
                return value.GetValueOrDefault();
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        
        /// <summary>
        /// Splits a mapping item tag such as "PH:PH_AA" into its calculation item kind ("PH") and the tag passed on to the
        /// item's screen ("PH_AA"); a tag without ':' is all kind, with an empty second part.
        /// </summary>
        public static Tuple<string, string> DecodeTag(this string tag)
        {
            if (tag == null) return Tuple.Create(string.Empty, string.Empty);
            var separator = tag.IndexOf(':');
            // Only the first ':' splits the tag, so "A:B:C" gives ("A", "B:C").
            return separator < 0 ? Tuple.Create(tag, string.Empty) : Tuple.Create(tag.Substring(0, separator), tag.Substring(separator + 1));
        }

        public static List<int> ParseIntSequenceString(this string sequence)
        {
            try
            {

                var parsed = new List<int>();

                if (string.IsNullOrEmpty(sequence))
                {
                    return parsed;
                }

                // Accepts entries such as "1,3-5,8-6": single numbers are added as they are, and
                // each range is expanded inclusively in either direction, giving 1,3,4,5,8,7,6.
                // Empty entries from ",," are skipped.
                foreach (var seq in sequence.Split(','))
                {
                    if (string.IsNullOrEmpty(seq))
                    {
                        continue;
                    }

                    if (!seq.Contains('-'))
                    {
                        parsed.Add(int.Parse(seq));
                    }
                    else
                    {
                        // Any entry containing '-' is read as a range, and only the first two
                        // pieces are used as its ends.
                        var range = seq.Split('-');

                        var start = int.Parse(range[0]);
                        var end = int.Parse(range[1]);

                        // Steps start toward end by one until they meet, and the line after the
                        // loop adds the end value, so "5-5" yields just 5.
                        while (start != end)
                        {
                            parsed.Add(start);
                            if (start < end)
                            {
                                start += 1;
                            }
                            else if (end < start)
                            {
                                start -= 1;
                            }
                        }

                        parsed.Add(start);
                    }
                }

                // Distinct keeps the first occurrence of each value in input order, so overlapping
                // ranges do not repeat numbers.
                return parsed.Distinct().ToList();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Compresses consecutive runs into dash ranges. Trace of [1,2,3,5,6,8]: the run 1..3 is
        /// written as "1-3", the two-item run 5,6 as ",5,6", and 8 alone as ",8", giving
        /// "1-3,5,6,8".
        /// </summary>
        public static string GenerateIntSequenceString(List<int> range)
        {
            try
            {
                if (range.Count == 0)
                {
                    return string.Empty;
                }

                var first = range[0];
                var last = range[0];

                var result = new System.Text.StringBuilder(first.ToString());

                for (int i = 1; i < range.Count; i++)
                {
                    var val = range[i];

                    // Math.Abs lets descending runs collapse too, so [5,4,3] becomes "5-3", which
                    // ParseIntSequenceString expands back in descending order.
                    if (Math.Abs(val - last) == 1)
                    {
                        last = val;
                    }
                    else
                    {
                        // A run is written with a dash only when it spans three or more values; a
                        // run of two is written as two separate items.
                        if (Math.Abs(first - last) > 1)
                        {
                            result.AppendFormat("-{0},{1}", last, val);
                        }
                        else if (Math.Abs(first - last) == 1)
                        {
                            result.AppendFormat(",{0},{1}", last, val);
                        }
                        else
                        {
                            result.AppendFormat(",{0}", val);
                        }

                        first = val;
                        last = val;
                    }
                }

                // The run still open after the loop is closed here, because the loop only writes a
                // run when it meets a break.
                if (Math.Abs(first - last) > 1)
                {
                    result.AppendFormat("-{0}", last);
                }
                else if (Math.Abs(first - last) == 1)
                {
                    result.AppendFormat(",{0}", last);
                }

                return result.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// inspired from 
        /// from https://stackoverflow.com/questions/5617361/how-can-scalable-excel-column-names-like-aa-ab-ac-ad-be-generated-in-c-sharp
        /// Converst a base 10 int to a base 26 string representation
        /// </summary>
        /// <param name="value">the value to convert</param>
        /// <returns></returns>
        public static string ToBase26(this int value)
        {
            // Index 0 holds 'Z' because a remainder of 0 means the last letter. The value is
            // treated as 1-based: 1 gives "A", 26 gives "Z" and 27 gives "AA".
            char[] base26Lookup = new char[] { 'Z', 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y' };
            var str = new System.Text.StringBuilder();
            var current = value;
            do
            {
                var remander = current % 26;
                current /= 26;
                str.Insert(0, base26Lookup[remander]);
                if (remander == 0)
                {
                    // After a 'Z' the quotient is reduced by one: 26 gives remainder 0 and
                    // quotient 1, which becomes 0, so the result is "Z" and not "AZ".
                    current--;
                }
            } while (current > 0);

            return str.ToString();
        }

        /// <summary>
        /// Times how long it takes to execute a function
        /// </summary>
        /// <param name="action">the action to execute</param>
        /// <returns>The time it took to execute, formatted in XX:XX:XX.XX</returns>
        public static TimeResult Time(Action action)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            // Any exception from the action propagates, and no TimeResult is returned.
            action();
            sw.Stop();

            return new TimeResult(sw.Elapsed);
        }

        public struct TimeResult
        {
            /// <summary>
            /// These properties have no access modifier, so they are private; callers read them
            /// only through ToString or Deconstruct.
            /// </summary>
            TimeSpan Span { get; }
            string FormattedSpan { get; }

            public TimeResult(TimeSpan span)
            {
                Span = span;
                // Only the Hours component is shown, so days are dropped from spans of 24 hours or
                // more. Milliseconds / 10 gives hundredths: 1 min 5.237 s becomes "00:01:05.23".
                FormattedSpan = string.Format("{0:00}:{1:00}:{2:00}.{3:00}", span.Hours, span.Minutes, span.Seconds, span.Milliseconds / 10);
            }

            public override string ToString()
            {
                return FormattedSpan;
            }

            public void Deconstruct(out TimeSpan span, out string formattedSpan)
            {
                span = Span;
                formattedSpan = FormattedSpan;
            }
        }

        /// <summary>
        /// Tries to retrieve an item in an array by index, otherwise returns the default value
        /// </summary>
        /// <param name="collection">the array to search</param>
        /// <param name="index">the index to search for</param>
        /// <param name="defaultValue">the default value to return</param>
        /// <returns></returns>
        public static string GetItemAtIndexOrDefaultValue(this string[] collection, int index, string defaultValue = "")
        {
            // A null or empty element also gives defaultValue, so callers cannot tell an empty
            // entry from a missing one.
            if (collection.Length > index)
            {
                return string.IsNullOrEmpty(collection[index]) ? defaultValue : collection[index];
            }

            return defaultValue;
        }

        /// <summary>
        /// Validates an email and return true or false
        /// </summary>
        /// <param name="emailToValidate"></param>
        /// <returns></returns>
        public static bool isValidEmail(string emailToValidate)
        {
            try
            {
                var input = new System.ComponentModel.DataAnnotations.EmailAddressAttribute();
                // EmailAddressAttribute treats null as valid and any non-string value as invalid.
                bool isValid = input.IsValid(emailToValidate);

                return isValid;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Created once, when the class is first initialized, and named after MiscUtils.
        /// </summary>
        static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(MiscUtils));

    }

}
