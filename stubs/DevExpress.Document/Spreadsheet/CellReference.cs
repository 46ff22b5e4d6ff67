// Stand-in for the DevExpress library (DevExpress.Spreadsheet): A1 reference parsing and printing.
using System;
using System.Text;

namespace DevExpress.Spreadsheet
{
    [Flags]
    public enum ReferenceElement { None = 0, RowAbsolute = 1, ColumnAbsolute = 2, IncludeSheetName = 4, ThreeDReference = 8 }

    /// <summary>One parsed rectangular A1 reference, optionally with a sheet name; indexes are zero-based.</summary>
    internal struct AreaRef
    {
        public string Sheet;
        public int Top, Left, Bottom, Right;
        public bool TopAbs, LeftAbs, BottomAbs, RightAbs;
    }

    internal static class CellReference
    {
        public const int MaxRows = 1048576;
        public const int MaxColumns = 16384;

        public static string ColumnName(int column)
        {
            var sb = new StringBuilder();
            column++;
            while (column > 0)
            {
                int m = (column - 1) % 26;
                sb.Insert(0, (char)('A' + m));
                column = (column - m - 1) / 26;
            }
            return sb.ToString();
        }

        public static int ColumnIndex(string letters)
        {
            int result = 0;
            foreach (char ch in letters.ToUpperInvariant()) result = result * 26 + (ch - 'A' + 1);
            return result - 1;
        }

        public static string QuoteSheet(string name)
        {
            foreach (char c in name)
                if (!char.IsLetterOrDigit(c) && c != '_' && c != '.') return "'" + name.Replace("'", "''") + "'";
            return name;
        }

        /// <summary>Splits "Sheet!A1" or "'My Sheet'!A1:B2" into sheet name (null when absent) and the cell part.</summary>
        public static string SplitSheet(string reference, out string cellPart)
        {
            int bang = reference.LastIndexOf('!');
            if (bang < 0) { cellPart = reference; return null; }
            cellPart = reference.Substring(bang + 1);
            string sheet = reference.Substring(0, bang).Trim();
            if (sheet.Length >= 2 && sheet[0] == '\'' && sheet[sheet.Length - 1] == '\'')
                sheet = sheet.Substring(1, sheet.Length - 2).Replace("''", "'");
            return sheet;
        }

        /// <summary>Parses "A1", "$A$1", "A1:B2", "A:C", "2:5" (with optional sheet). Returns false if it is not a reference.</summary>
        public static bool TryParseArea(string reference, out AreaRef area)
        {
            area = default(AreaRef);
            if (string.IsNullOrWhiteSpace(reference)) return false;
            area.Sheet = SplitSheet(reference.Trim(), out var cells);
            var parts = cells.Split(':');
            if (parts.Length > 2) return false;
            if (!TryParsePoint(parts[0], out int r1, out int c1, out bool ra1, out bool ca1)) return false;
            int r2 = r1, c2 = c1; bool ra2 = ra1, ca2 = ca1;
            if (parts.Length == 2 && !TryParsePoint(parts[1], out r2, out c2, out ra2, out ca2)) return false;
            if ((r1 < 0) != (r2 < 0) || (c1 < 0) != (c2 < 0)) return false;
            if (r1 < 0) { r1 = 0; r2 = MaxRows - 1; }          // whole columns "A:C"
            if (c1 < 0) { c1 = 0; c2 = MaxColumns - 1; }       // whole rows "2:5"
            area.Top = Math.Min(r1, r2); area.Bottom = Math.Max(r1, r2);
            area.Left = Math.Min(c1, c2); area.Right = Math.Max(c1, c2);
            area.TopAbs = ra1; area.BottomAbs = ra2; area.LeftAbs = ca1; area.RightAbs = ca2;
            return true;
        }

        /// <summary>Parses one point; row or column is -1 when the point is a bare column ("A") or a bare row ("5").</summary>
        public static bool TryParsePoint(string text, out int row, out int col, out bool rowAbs, out bool colAbs)
        {
            row = -1; col = -1; rowAbs = false; colAbs = false;
            text = text.Trim();
            int i = 0;
            if (i < text.Length && text[i] == '$') { colAbs = true; i++; }
            int start = i;
            while (i < text.Length && char.IsLetter(text[i])) i++;
            string letters = text.Substring(start, i - start);
            if (letters.Length == 0 && colAbs) { colAbs = false; rowAbs = true; }
            if (i < text.Length && text[i] == '$') { rowAbs = true; i++; }
            start = i;
            while (i < text.Length && char.IsDigit(text[i])) i++;
            string digits = text.Substring(start, i - start);
            if (i != text.Length || (letters.Length == 0 && digits.Length == 0) || letters.Length > 3) return false;
            foreach (char ch in letters) if (ch > 'z' || !char.IsLetter(ch)) return false;
            if (letters.Length > 0) { col = ColumnIndex(letters); if (col >= MaxColumns) return false; }
            if (digits.Length > 0) { if (!int.TryParse(digits, out row) || row < 1 || row > MaxRows) return false; row--; }
            return true;
        }

        public static AreaRef ParseArea(string reference)
        {
            if (!TryParseArea(reference, out var area)) throw new ArgumentException("Invalid cell reference: " + reference);
            return area;
        }

        public static string Format(int top, int left, int bottom, int right, ReferenceElement options)
        {
            bool rAbs = (options & ReferenceElement.RowAbsolute) != 0, cAbs = (options & ReferenceElement.ColumnAbsolute) != 0;
            string r = rAbs ? "$" : "", c = cAbs ? "$" : "";
            if (top == 0 && bottom == MaxRows - 1 && !(left == right && top == bottom))
                return c + ColumnName(left) + ":" + c + ColumnName(right);
            if (left == 0 && right == MaxColumns - 1)
                return r + (top + 1) + ":" + r + (bottom + 1);
            string first = c + ColumnName(left) + r + (top + 1);
            if (top == bottom && left == right) return first;
            return first + ":" + c + ColumnName(right) + r + (bottom + 1);
        }
    }
}
