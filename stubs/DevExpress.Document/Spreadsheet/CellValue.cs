// Stand-in for the DevExpress library (DevExpress.Spreadsheet): a cell value with its kind and conversions.
using System;
using System.Globalization;

namespace DevExpress.Spreadsheet
{
    public enum CellValueType { None, Boolean, Error, Numeric, DateTime, Text, Unknown }

    public enum ErrorType { None, Null, DivisionByZero, InvalidValueInFunction, Reference, Name, Number, NotAvailable }

    /// <summary>An error value such as #N/A; Name is the text shown in the cell.</summary>
    public sealed class ErrorValueInfo
    {
        internal ErrorValueInfo(ErrorType type, string name) { Type = type; Name = name; }
        public ErrorType Type { get; }
        public string Name { get; }
        public override string ToString() => Name;
    }

    /// <summary>The value held by a cell: empty, number, text, boolean, date/time or error.</summary>
    public sealed class CellValue : IEquatable<CellValue>
    {
        private readonly double _number;
        private readonly string _text;
        private readonly bool _bool;
        private readonly ErrorValueInfo _error;

        private CellValue(CellValueType type, double number = 0, string text = null, bool b = false, ErrorValueInfo error = null)
        {
            Type = type; _number = number; _text = text; _bool = b; _error = error;
        }

        public static readonly CellValue Empty = new CellValue(CellValueType.None);
        public static readonly CellValue ErrorNullIntersection = Err(ErrorType.Null, "#NULL!");
        public static readonly CellValue ErrorDivisionByZero = Err(ErrorType.DivisionByZero, "#DIV/0!");
        public static readonly CellValue ErrorInvalidValueInFunction = Err(ErrorType.InvalidValueInFunction, "#VALUE!");
        public static readonly CellValue ErrorReference = Err(ErrorType.Reference, "#REF!");
        public static readonly CellValue ErrorName = Err(ErrorType.Name, "#NAME?");
        public static readonly CellValue ErrorNumber = Err(ErrorType.Number, "#NUM!");
        public static readonly CellValue ErrorValueNotAvailable = Err(ErrorType.NotAvailable, "#N/A");

        private static CellValue Err(ErrorType t, string name) => new CellValue(CellValueType.Error, error: new ErrorValueInfo(t, name));

        /// <summary>The error value whose text is <paramref name="name"/> (e.g. "#N/A"), or null.</summary>
        internal static CellValue ErrorFromName(string name)
        {
            foreach (var e in new[] { ErrorNullIntersection, ErrorDivisionByZero, ErrorInvalidValueInFunction, ErrorReference, ErrorName, ErrorNumber, ErrorValueNotAvailable })
                if (string.Equals(e._error.Name, name, StringComparison.OrdinalIgnoreCase)) return e;
            return null;
        }

        public CellValueType Type { get; }
        public bool IsEmpty => Type == CellValueType.None;
        public bool IsNumeric => Type == CellValueType.Numeric || Type == CellValueType.DateTime;
        public bool IsText => Type == CellValueType.Text;
        public bool IsBoolean => Type == CellValueType.Boolean;
        public bool IsError => Type == CellValueType.Error;
        public bool IsDateTime => Type == CellValueType.DateTime;

        public double NumericValue => IsNumeric ? _number : 0d;
        public string TextValue => IsText ? _text : null;
        public bool BooleanValue => IsBoolean && _bool;
        public ErrorValueInfo ErrorValue => _error;
        public DateTime DateTimeValue => IsNumeric ? DateTime.FromOADate(_number) : DateTime.MinValue;

        public static CellValue FromNumber(double value) => new CellValue(CellValueType.Numeric, number: value);
        public static CellValue FromText(string value) => value == null ? Empty : new CellValue(CellValueType.Text, text: value);
        public static CellValue FromBoolean(bool value) => new CellValue(CellValueType.Boolean, b: value);
        public static CellValue FromDateTime(DateTime value) => new CellValue(CellValueType.DateTime, number: value.ToOADate());

        /// <summary>Converts a .NET value (number, string, bool, DateTime, CellValue, null) to a cell value.</summary>
        public static CellValue FromObject(object value)
        {
            switch (value)
            {
                case null: return Empty;
                case DBNull _: return Empty;
                case CellValue cv: return cv;
                case string s: return FromText(s);
                case bool b: return FromBoolean(b);
                case DateTime d: return FromDateTime(d);
                case char c: return FromText(c.ToString());
                case IConvertible conv when IsNumberType(value):
                    return FromNumber(conv.ToDouble(CultureInfo.InvariantCulture));
                default: return FromText(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }

        private static bool IsNumberType(object v) =>
            v is double || v is float || v is decimal || v is int || v is long || v is short || v is byte
            || v is uint || v is ulong || v is ushort || v is sbyte;

        /// <summary>The value as a .NET object: double, string, bool, DateTime, the error text, or null.</summary>
        public object ToObject()
        {
            switch (Type)
            {
                case CellValueType.Numeric: return _number;
                case CellValueType.DateTime: return DateTimeValue;
                case CellValueType.Text: return _text;
                case CellValueType.Boolean: return _bool;
                case CellValueType.Error: return _error.Name;
                default: return null;
            }
        }

        public static implicit operator CellValue(double value) => FromNumber(value);
        public static implicit operator CellValue(int value) => FromNumber(value);
        public static implicit operator CellValue(long value) => FromNumber(value);
        public static implicit operator CellValue(float value) => FromNumber(value);
        public static implicit operator CellValue(decimal value) => FromNumber((double)value);
        public static implicit operator CellValue(string value) => FromText(value);
        public static implicit operator CellValue(bool value) => FromBoolean(value);
        public static implicit operator CellValue(DateTime value) => FromDateTime(value);

        public override string ToString()
        {
            switch (Type)
            {
                case CellValueType.Numeric: return _number.ToString(CultureInfo.CurrentCulture);
                case CellValueType.DateTime: return DateTimeValue.ToString(CultureInfo.CurrentCulture);
                case CellValueType.Text: return _text;
                case CellValueType.Boolean: return _bool ? "TRUE" : "FALSE";
                case CellValueType.Error: return _error.Name;
                default: return string.Empty;
            }
        }

        public bool Equals(CellValue other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (IsNumeric && other.IsNumeric) return _number.Equals(other._number);
            if (Type != other.Type) return false;
            switch (Type)
            {
                case CellValueType.Text: return string.Equals(_text, other._text, StringComparison.Ordinal);
                case CellValueType.Boolean: return _bool == other._bool;
                case CellValueType.Error: return _error.Type == other._error.Type;
                default: return true;
            }
        }

        public override bool Equals(object obj) => obj is CellValue cv && Equals(cv);
        public override int GetHashCode() => IsNumeric ? _number.GetHashCode() : (Type, _text, _bool, _error?.Type).GetHashCode();
        public static bool operator ==(CellValue a, CellValue b) => ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && a.Equals(b));
        public static bool operator !=(CellValue a, CellValue b) => !(a == b);
    }
}
