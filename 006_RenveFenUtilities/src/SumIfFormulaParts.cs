using System;
using System.Collections.Generic;
using System.Linq;

namespace RenveFen.Utilities
{
    /// <summary>
    /// This class deconstructs an Excel SUMIF and SUMIFS formula and creates a parts object
    /// that can be used to execute the lookups either in SQL or LINQ
    /// </summary>
    public class SumIfFormulaParts
    {
        /// <summary>
        /// This is readonly, so it can only be set in the constructor before parsing starts.
        /// </summary>
        private readonly char _splitChar;
        private string _keyLookupSheetName;
        private string _keyLookupColumnName;
        private string _valueLookupSheetName;
        private string _valueLookupColumnName;
        private List<Tuple<string, string>> _criteriaColumnNamesWithValues;
        private string _keyToLookup;

        public string KeyLookupSheetName
        {
            get => _keyLookupSheetName;
            set => _keyLookupSheetName = value;
        }

        public string KeyLookupColumnName
        {
            get => _keyLookupColumnName;
            set => _keyLookupColumnName = value;
        }

        public string ValueLookupSheetName
        {
            get => _valueLookupSheetName;
            set => _valueLookupSheetName = value;
        }

        public string ValueLookupColumnName
        {
            get => _valueLookupColumnName;
            set => _valueLookupColumnName = value;
        }

        /// <summary>
        /// List of column names (with the values) that need to be searched for in the KeyLookup table when the key would normally be a combination of more than one column from that table
        /// </summary>
        public List<Tuple<string, string>> CriteriaColumnNamesWithValues
        {
            // The setter is private, but the list instance is returned directly, so callers can
            // still add to it or remove from it.
            get => _criteriaColumnNamesWithValues;
            private set => _criteriaColumnNamesWithValues = value;
        }

        public string KeyToLookup
        {
            get => _keyToLookup;
            set => _keyToLookup = value;
        }

        /// <summary>
        /// Parses the Excel SUMIF or SUMIFS formula and creates a parts object that can be used to execute the lookups either in SQL or LINQ
        /// </summary>
        public SumIfFormulaParts(string XLFormula, [System.Runtime.CompilerServices.CallerMemberName] string callerMemberName = "")
        {
            // default initial values
            _keyLookupSheetName = "";
            _keyLookupColumnName = "";
            _valueLookupSheetName = "";
            _valueLookupColumnName = "";
            _criteriaColumnNamesWithValues = new List<Tuple<string, string>>();
            _keyToLookup = "";

            try
            {
                // For a null or blank formula every part stays empty and _splitChar stays '\0'.
                if (!string.IsNullOrWhiteSpace(XLFormula))
                {
                    // check if this is a SUMIF or SUMIFS formula
                    if (!XLFormula.Contains("SUMIF"))
                    {
                        throw new ArgumentException($"The provided formula does not contain 'SUMIF'. Ensure that the formula is correct and intended for use in {callerMemberName}.", nameof(XLFormula));
                    }

                    // Determine the split character used in the formula (either ';' or ',')
                    _splitChar = XLFormula.Any(x => x == ';') ? ';' : ',';

                    // "SUMIFS(" does not start with "SUMIF(" because the sixth character differs,
                    // so only single-criterion formulas take this branch. Anything else containing
                    // SUMIF is handled as SUMIFS.
                    if (XLFormula.StartsWith("=SUMIF(") || XLFormula.StartsWith("SUMIF("))
                        HandleSumifSimple(XLFormula);
                    else
                        HandleSumifsComplex(XLFormula);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void HandleSumifSimple(string XLFormula)
        {
            try
            {
                // Remove the "=SUMIF" part from the formula string and split by the determined split character
                var arr = XLFormula.Replace("=SUMIF(", "").Replace("SUMIF(", "").Replace(")", "").Split(_splitChar);

                // Extract sheet and column details from the array
                var keyLookupArr = arr[0].Split('!');
                var valueLookupArr = arr[2].Split('!');

                var valueLookupColumnName = valueLookupArr[1];

                // Set the key to lookup, the sheet name and the column name
                KeyToLookup = arr[1].Replace("\"", "");
                KeyLookupSheetName = keyLookupArr[0].Replace("'", "");
                // Only the part before ':' is kept, so B2:B50 yields B2.
                KeyLookupColumnName = keyLookupArr[1].Split(':')[0];

                // Add the criteria column name and the key to lookup to the list of column names with values
                CriteriaColumnNamesWithValues.Add(new Tuple<string, string>(keyLookupArr[1].Split(':')[0], arr[1].Replace("\"", "")));

                // Set the value lookup sheet name and the column name
                ValueLookupSheetName = valueLookupArr[0].Replace("'", "");
                ValueLookupColumnName = valueLookupColumnName.Split(':')[0];
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        private void HandleSumifsComplex(string XLFormula)
        {
            try
            {
                // Remove the "=SUMIFS" part from the formula string and split by the determined split character
                var arr = XLFormula.Replace("=SUMIFS(", "").TrimEnd(')').Replace("SUMIFS(", "").Split(_splitChar);

                // Extract sheet and column details from the first array element
                var valueLookupArr = arr[0].Split('!');

                // Initialize the key to lookup
                KeyToLookup = "";

                // Set the key lookup sheet name to the sheet name extracted from the value lookup array
                KeyLookupSheetName = valueLookupArr[0].Trim(new[] { '\'' });

                // Set the value lookup column name and sheet name
                ValueLookupColumnName = valueLookupArr[1].Split(':')[0];
                KeyLookupColumnName = "";
                // Both sheet names come from the sum range. The sheet prefixes on the criteria
                // ranges are not used.
                ValueLookupSheetName = KeyLookupSheetName;

                // Loop through the remaining elements of the array
                for (int i = 1; i < arr.Length; i += 2)
                {
                    // Split the key lookup array by the '!' character
                    var keyLookupArr = arr[i].Split('!');

                    // Add the criteria column name and value to the list of column names with values
                    CriteriaColumnNamesWithValues.Add(new Tuple<string, string>(keyLookupArr[1].Split(':')[0], arr[i + 1].Trim().Trim(new[] { '"' })));

                    // Append the value to the key to lookup and the key lookup column name
                    KeyToLookup += arr[i + 1].Trim().Trim(new[] { '"' });
                    // Column names are concatenated with no separator, in the same order as their
                    // values in KeyToLookup.
                    KeyLookupColumnName += keyLookupArr[1].Split(':')[0];
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter Log = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(SumIfFormulaParts));
    }
}
