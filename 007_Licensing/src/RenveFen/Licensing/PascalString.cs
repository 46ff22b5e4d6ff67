using System;
using System.Text;

using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Licensing
{
    /// <summary>
    /// This class provides support for Pascal-style strings.
    /// </summary>
    internal class PascalString
    {
        /// <summary>
        /// Create a new pascal-style string object.
        /// </summary>
        internal PascalString()
        {
            using (tracer.DebugCall())
            {
                // The encoded empty string is a single character holding zero.
                _baseString = Create("");
                _string = "";
                _length = 0;
            }
        }

        /// <summary>
        /// Create a new pascal-style string object and assigns the specified value.
        /// </summary>
        internal PascalString( string s )
        {
            using (tracer.DebugCall( s ))
            {
                _baseString = Create("");
                _string = "";
                _length = 0;
                // Assigning through the property applies the length check and builds the encoded
                // form.
                this.String = s;
            }
        }


        /// <summary>
        /// Create a new pascal-style string (i.e. a string that will first contain the length, followed by the value of that string) out of a regular string.
        /// </summary>
        internal static string Create( string regularString )
        {
            using (var op = tracer.DebugCall( regularString ))
            {
                if (regularString.Length >= 65535)
                {
                    throw new Exception("The specified string is too long.");
                }

                var results = new StringBuilder();
                // Convert.ToChar stores the count as the character's code, not as decimal digits.
                results.Append(Convert.ToChar(regularString.Length));
                results.Append(regularString);
                return op.ReturnValue = results.ToString();
            }
        }

        /// <summary>
        /// Split a pascal-style string into its length and its value.
        /// </summary>
        internal static void Decode( string pascalString, ref ushort length, ref string value )
        {
            using (tracer.DebugCall( pascalString, length, value ))
            {
                if (pascalString.Length > 0)
                {
                    // The first character's code is the declared length. Only that many characters
                    // are read, so any characters after them are ignored.
                    length = Convert.ToUInt16(pascalString[0]);
                    try
                    {
                        value = pascalString.Substring(1, length);
                    }
                    catch (ArgumentOutOfRangeException e)
                    {
                        throw new Exception("The string length (" + e.ActualValue + ") is invalid.");
                    }
                }
                else
                {
                    // Empty input has no prefix, so it decodes to length zero and an empty value.
                    length = 0;
                    value = "";
                }
            }
        }


        /// <summary>
        /// Return the length of the string.
        /// </summary>
        internal ushort Length
        {
            get
            {
                using (var op = tracer.DebugCall())
                {
                    return op.ReturnValue = _length;
                }
            }
        }

        /// <summary>
        /// Read and set the value of the string (unencoded).
        /// </summary>
        internal string String
        {
            get
            {
                using (var op = tracer.DebugCall())
                {
                    return op.ReturnValue = _string;
                }
            }
            set
            {
                using (tracer.DebugCall( value ))
                {
                    // This is checked before any field is assigned, so a rejected value leaves the
                    // object unchanged. It also makes the ushort cast below lossless.
                    if (value.Length >= 65535)
                    {
                        throw new ArgumentException("The specified string is too long.");
                    }

                    _string = value;
                    _length = (ushort)value.Length;
                    // The encoded form is rebuilt on every set so that Value always matches
                    // String.
                    _baseString = Create(_string);
                }
            }
        }

        /// <summary>
        /// Sets and gets the value in pascal-string format.
        /// </summary>
        internal string Value
        {
            get
            {
                using (var op = tracer.DebugCall())
                {
                    return op.ReturnValue = _baseString;
                }
            }
            set
            {
                using (tracer.DebugCall( value ))
                {
                    // An empty string has no length character, so it cannot be a Pascal-style
                    // string.
                    if (value == null || value == "")
                    {
                        throw new ArgumentException("The specified string is not a Pascal-style string.");
                    }

                    Decode(value, ref _length, ref _string);
                    // The input is stored as given only after Decode has accepted it.
                    _baseString = value;
                }
            }
        }


        #region Private Member Variables

        private string _baseString;
        private ushort _length;
        private string _string;

        #endregion


        private static LoggerAdapter tracer = LogManagerAdapter.GetLogger(typeof(PascalString));
    }
}
