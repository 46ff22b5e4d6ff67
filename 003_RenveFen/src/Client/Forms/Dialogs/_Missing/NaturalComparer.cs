/*
 * Walks both strings with separate indices, because matching digit runs may differ in length
 * between the two strings. Equal-looking strings fall back to remaining length, then an ordinal
 * comparison.
 */
using System;
using System.Collections.Generic;

namespace RenveFen.Client.Helpers
{
    /// <summary>
    /// Orders strings the way a person reads them: runs of digits compare by their number value
    /// ("Row2" before "Row10"), other characters compare case-insensitively; null sorts first.
    /// </summary>
    public class NaturalComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            if (ReferenceEquals(x, y)) return 0;
            if (x == null) return -1;
            if (y == null) return 1;

            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                {
                    int si = i, sj = j;
                    while (i < x.Length && char.IsDigit(x[i])) i++;
                    while (j < y.Length && char.IsDigit(y[j])) j++;
                    // Leading zeros are dropped so "007" and "7" compare as equal numbers; an
                    // all-zero run becomes empty and sorts below any nonzero run.
                    var a = x.Substring(si, i - si).TrimStart('0');
                    var b = y.Substring(sj, j - sj).TrimStart('0');
                    // A longer trimmed run is a larger number: "Row10" beats "Row2" because 2
                    // digits beat 1, without parsing, so very long runs cannot overflow.
                    if (a.Length != b.Length) return a.Length.CompareTo(b.Length);
                    var digits = string.CompareOrdinal(a, b);
                    if (digits != 0) return digits;
                }
                else
                {
                    var c = char.ToUpperInvariant(x[i]).CompareTo(char.ToUpperInvariant(y[j]));
                    if (c != 0) return c;
                    i++;
                    j++;
                }
            }
            var rest = (x.Length - i).CompareTo(y.Length - j);
            // The ordinal tie-break keeps distinct strings such as "a7" and "a007", or "A" and
            // "a", from comparing equal.
            return rest != 0 ? rest : string.CompareOrdinal(x, y);
        }
    }
}
