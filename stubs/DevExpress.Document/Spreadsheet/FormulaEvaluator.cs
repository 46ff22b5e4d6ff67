// Stand-in for the DevExpress library (DevExpress.Spreadsheet): calculation of simple formulas
// (arithmetic, comparison, '&', cell/range references, defined names, SUM/MIN/MAX/AVERAGE/COUNT/IF/ROUND/ABS/AND/OR/NOT/IFERROR,
// and SUMIF/SUMIFS, which the mapping sheets use).
// A formula it cannot read or a function it does not know keeps the value the cell had (e.g. the value cached in the loaded file).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DevExpress.Spreadsheet.Formulas;

namespace DevExpress.Spreadsheet
{
    internal sealed class FormulaEvaluator
    {
        private readonly Workbook _workbook;
        private readonly HashSet<Cell> _done = new HashSet<Cell>();
        private readonly HashSet<Cell> _inProgress = new HashSet<Cell>();

        private sealed class Unsupported : Exception { }

        /// <summary>Recalculate every formula reached even when it is up to date (Calculate/CalculateFull).</summary>
        private readonly bool _force;

        public FormulaEvaluator(Workbook workbook, bool force = false) { _workbook = workbook; _force = force; }

        public void CalculateAll(IList<Cell> cells) { foreach (var c in cells) Evaluate(c); }

        private CellValue Evaluate(Cell cell)
        {
            if (!cell.HasFormula || _done.Contains(cell) || (cell.IsCalculated && !_force)) return cell.RawValue;
            if (!_inProgress.Add(cell)) return cell.RawValue;        // circular reference: keep the last value
            try
            {
                var tree = FormulaParser.Parse(cell.RawFormula.Substring(1));
                cell.SetCachedValue(Scalar(Eval(tree, cell.Worksheet)));
            }
            catch (Unsupported) { }
            catch (FormatException) { }
            finally { _inProgress.Remove(cell); _done.Add(cell); cell.CalculatedVersion = _workbook.ContentVersion; }
            return cell.RawValue;
        }

        private CellValue Scalar(object v)
        {
            if (v is CellRange r) return r.RowCount == 1 && r.ColumnCount == 1 ? Evaluate(r[0, 0]) : CellValue.ErrorInvalidValueInFunction;
            return (CellValue)v;
        }

        /// <summary>Evaluates to a CellValue or, for references, a CellRange.</summary>
        private object Eval(IExpression e, Worksheet sheet)
        {
            switch (e)
            {
                case ConstantExpression c: return c.Value;
                case ParenthesesExpression p: return Eval(p.InnerExpression, sheet);
                case CellErrorReferenceExpression _: return CellValue.ErrorReference;
                case CellReferenceExpression r:
                    if (r.SheetReference?.Type == SheetReferenceType.SheetRange) throw new Unsupported();
                    return (object)ParsedExpression.Resolve(r, sheet) ?? CellValue.ErrorReference;
                case DefinedNameReferenceExpression n:
                {
                    var scope = n.SheetReference == null ? sheet : _workbook.Worksheets.Find(n.SheetReference.StartSheetName);
                    var dn = scope?.DefinedNames.GetDefinedName(n.DefinedName) ?? _workbook.DefinedNames.GetDefinedName(n.DefinedName);
                    if (dn == null) return CellValue.ErrorName;
                    return Eval(FormulaParser.Parse(dn.RefersTo.TrimStart('=')), dn.Scope ?? sheet);
                }
                case UnaryOperatorExpression u:
                {
                    var v = Scalar(Eval(u.InnerExpression, sheet));
                    if (u.OperatorType == UnaryOperatorType.Plus) return v;
                    return u.OperatorType == UnaryOperatorType.Minus ? Arith(0d, v, BinaryOperatorType.Subtract) : Arith(v, 100d, BinaryOperatorType.Divide);
                }
                case BinaryOperatorExpression b:
                {
                    if (b.OperatorType == BinaryOperatorType.Range) throw new Unsupported();
                    CellValue a = Scalar(Eval(b.LeftExpression, sheet)), c2 = Scalar(Eval(b.RightExpression, sheet));
                    switch (b.OperatorType)
                    {
                        case BinaryOperatorType.Concat: return a.IsError ? a : c2.IsError ? c2 : CellValue.FromText(Text(a) + Text(c2));
                        case BinaryOperatorType.Equal: case BinaryOperatorType.NotEqual: case BinaryOperatorType.Less:
                        case BinaryOperatorType.LessOrEqual: case BinaryOperatorType.Greater: case BinaryOperatorType.GreaterOrEqual:
                            if (a.IsError) return a;
                            if (c2.IsError) return c2;
                            int cmp = Compare(a, c2);
                            switch (b.OperatorType)
                            {
                                case BinaryOperatorType.Equal: return CellValue.FromBoolean(cmp == 0);
                                case BinaryOperatorType.NotEqual: return CellValue.FromBoolean(cmp != 0);
                                case BinaryOperatorType.Less: return CellValue.FromBoolean(cmp < 0);
                                case BinaryOperatorType.LessOrEqual: return CellValue.FromBoolean(cmp <= 0);
                                case BinaryOperatorType.Greater: return CellValue.FromBoolean(cmp > 0);
                                default: return CellValue.FromBoolean(cmp >= 0);
                            }
                        default: return Arith(a, c2, b.OperatorType);
                    }
                }
                case FunctionExpressionBase f: return Function(f.FunctionName, f.InnerExpressions, sheet);
                default: throw new Unsupported();
            }
        }

        private static bool Num(CellValue v, out double d, out CellValue error)
        {
            error = null; d = 0;
            if (v.IsError) { error = v; return false; }
            if (v.IsNumeric) { d = v.NumericValue; return true; }
            if (v.IsBoolean) { d = v.BooleanValue ? 1 : 0; return true; }
            if (v.IsEmpty) return true;
            if (double.TryParse(v.TextValue, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return true;
            error = CellValue.ErrorInvalidValueInFunction;
            return false;
        }

        private static string Text(CellValue v) => v.IsNumeric ? v.NumericValue.ToString(CultureInfo.InvariantCulture) : v.ToString();

        private static int Compare(CellValue a, CellValue b)
        {
            if (a.IsEmpty) a = b.IsText ? CellValue.FromText("") : b.IsBoolean ? CellValue.FromBoolean(false) : CellValue.FromNumber(0);
            if (b.IsEmpty) b = a.IsText ? CellValue.FromText("") : a.IsBoolean ? CellValue.FromBoolean(false) : CellValue.FromNumber(0);
            int Rank(CellValue v) => v.IsNumeric ? 0 : v.IsText ? 1 : 2;
            if (Rank(a) != Rank(b)) return Rank(a).CompareTo(Rank(b));
            if (a.IsNumeric) return a.NumericValue.CompareTo(b.NumericValue);
            if (a.IsText) return string.Compare(a.TextValue, b.TextValue, StringComparison.OrdinalIgnoreCase);
            return a.BooleanValue.CompareTo(b.BooleanValue);
        }

        private static CellValue Arith(CellValue a, CellValue b, BinaryOperatorType op)
        {
            if (!Num(a, out var x, out var e1)) return e1;
            if (!Num(b, out var y, out var e2)) return e2;
            switch (op)
            {
                case BinaryOperatorType.Add: return x + y;
                case BinaryOperatorType.Subtract: return x - y;
                case BinaryOperatorType.Multiply: return x * y;
                case BinaryOperatorType.Divide: return y == 0 ? CellValue.ErrorDivisionByZero : CellValue.FromNumber(x / y);
                // Math.Pow gives 1 for 0^0 and NaN for a negative base raised to a fractional
                // power, such as (-8)^(1/3). Excel reports #NUM! for both.
                default: return Math.Pow(x, y);
            }
        }

        /// <summary>Whether a cell value meets a SUMIF-style criterion: a value, or text such as "&gt;5", "&lt;&gt;x", "ab*" (with * and ? wildcards).</summary>
        private static bool Matches(CellValue value, CellValue criteria)
        {
            if (criteria.IsNumeric) return value.IsNumeric ? value.NumericValue == criteria.NumericValue
                : value.IsText && double.TryParse(value.TextValue, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) && d == criteria.NumericValue;
            if (criteria.IsBoolean) return value.IsBoolean && value.BooleanValue == criteria.BooleanValue;
            string text = criteria.IsText ? criteria.TextValue : string.Empty;
            string op = "=";
            foreach (var candidate in new[] { "<=", ">=", "<>", "=", "<", ">" })
                if (text.StartsWith(candidate)) { op = candidate; text = text.Substring(candidate.Length); break; }
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number) && text.Length > 0)
            {
                if (!value.IsNumeric) return op == "<>";
                int cmp = value.NumericValue.CompareTo(number);
                switch (op)
                {
                    case "=": return cmp == 0;
                    case "<>": return cmp != 0;
                    case "<": return cmp < 0;
                    case "<=": return cmp <= 0;
                    case ">": return cmp > 0;
                    default: return cmp >= 0;
                }
            }
            string actual = value.IsEmpty ? string.Empty : Text(value);
            if (op == "=" || op == "<>")
            {
                string pattern = "^" + System.Text.RegularExpressions.Regex.Escape(text).Replace("~\\*", "\u0001").Replace("~\\?", "\u0002")
                    .Replace("\\*", ".*").Replace("\\?", ".").Replace("\u0001", "\\*").Replace("\u0002", "\\?") + "$";
                bool equal = System.Text.RegularExpressions.Regex.IsMatch(actual, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
                return op == "=" ? equal : !equal;
            }
            if (value.IsNumeric || value.IsEmpty) return false;
            int c = string.Compare(actual, text, StringComparison.OrdinalIgnoreCase);
            return op == "<" ? c < 0 : op == "<=" ? c <= 0 : op == ">" ? c > 0 : c >= 0;
        }

        /// <summary>Numbers of the arguments: ranges give their numeric cells, plain values are converted.</summary>
        private IEnumerable<CellValue> Numbers(IEnumerable<IExpression> args, Worksheet sheet)
        {
            foreach (var a in args)
            {
                var v = Eval(a, sheet);
                if (v is CellRange r)
                {
                    foreach (var c in r.ExistingCells)
                    {
                        var cv = Evaluate(c);
                        if (cv.IsNumeric || cv.IsError) yield return cv;
                    }
                }
                else
                {
                    var cv = (CellValue)v;
                    yield return Num(cv, out var d, out var e) ? CellValue.FromNumber(d) : e;
                }
            }
        }

        private CellValue Function(string name, IList<IExpression> args, Worksheet sheet)
        {
            CellValue Arg(int i) => i < args.Count && args[i] != null ? Scalar(Eval(args[i], sheet)) : CellValue.Empty;
            switch (name)
            {
                case "SUM": case "MIN": case "MAX": case "AVERAGE": case "COUNT":
                {
                    var nums = Numbers(args, sheet).ToList();
                    // The first error among the arguments is returned for all five functions,
                    // COUNT included. Excel's COUNT skips error values instead. Likewise, a text
                    // argument that is not a number, as in COUNT("a"), gives #VALUE! here, whereas
                    // Excel's COUNT ignores it.
                    var err = nums.FirstOrDefault(v => v.IsError);
                    if (err != null) return err;
                    var ds = nums.Select(v => v.NumericValue).ToList();
                    switch (name)
                    {
                        case "SUM": return ds.Sum();
                        case "MIN": return ds.Count == 0 ? 0 : ds.Min();
                        case "MAX": return ds.Count == 0 ? 0 : ds.Max();
                        case "COUNT": return ds.Count;
                        default: return ds.Count == 0 ? CellValue.ErrorDivisionByZero : CellValue.FromNumber(ds.Average());
                    }
                }
                case "IF":
                {
                    var cond = Arg(0);
                    if (!Num(cond, out var d, out var e)) return e;
                    return d != 0 ? Arg(1) : args.Count > 2 ? Arg(2) : CellValue.FromBoolean(false);
                }
                case "IFERROR":
                {
                    var v = Arg(0);
                    return v.IsError ? Arg(1) : v;
                }
                case "ROUND": case "ROUNDUP": case "ROUNDDOWN":
                {
                    if (!Num(Arg(0), out var x, out var e1)) return e1;
                    if (!Num(Arg(1), out var digits, out var e2)) return e2;
                    double f = Math.Pow(10, (int)digits);
                    double scaled = x * f;
                    double r = name == "ROUND" ? Math.Round(scaled, MidpointRounding.AwayFromZero)
                        : name == "ROUNDUP" ? Math.Sign(scaled) * Math.Ceiling(Math.Abs(scaled)) : Math.Truncate(scaled);
                    return r / f;
                }
                case "ABS":
                    return Num(Arg(0), out var a0, out var ea) ? CellValue.FromNumber(Math.Abs(a0)) : ea;
                case "AND": case "OR":
                {
                    var vals = new List<double>();
                    foreach (var v in Numbers(args, sheet)) { if (v.IsError) return v; vals.Add(v.NumericValue); }
                    return CellValue.FromBoolean(name == "AND" ? vals.All(d => d != 0) : vals.Any(d => d != 0));
                }
                case "NOT":
                    return Num(Arg(0), out var n0, out var en) ? CellValue.FromBoolean(n0 == 0) : en;
                case "NA":
                    return CellValue.ErrorValueNotAvailable;
                case "SUMIF":
                {
                    if (!(Eval(args[0], sheet) is CellRange range)) return CellValue.ErrorInvalidValueInFunction;
                    var criteria = Arg(1);
                    var sumRange = args.Count > 2 ? Eval(args[2], sheet) as CellRange : range;
                    if (sumRange == null) return CellValue.ErrorInvalidValueInFunction;
                    double total = 0;
                    foreach (var c in range.ExistingCells)
                    {
                        if (!Matches(Evaluate(c), criteria)) continue;
                        var target = sumRange.Worksheet.TryGetExisting(sumRange.TopRowIndex + c.RowIndex - range.TopRowIndex, sumRange.LeftColumnIndex + c.ColumnIndex - range.LeftColumnIndex);
                        var v = target == null ? CellValue.Empty : Evaluate(target);
                        if (v.IsError) return v;
                        if (v.IsNumeric) total += v.NumericValue;
                    }
                    return total;
                }
                case "SUMIFS":
                {
                    if (!(Eval(args[0], sheet) is CellRange sumRange) || args.Count < 3 || args.Count % 2 == 0) return CellValue.ErrorInvalidValueInFunction;
                    var conditions = new List<(CellRange Range, CellValue Criteria)>();
                    for (int i = 1; i + 1 < args.Count; i += 2)
                    {
                        if (!(Eval(args[i], sheet) is CellRange cr)) return CellValue.ErrorInvalidValueInFunction;
                        conditions.Add((cr, Arg(i + 1)));
                    }
                    double total = 0;
                    foreach (var c in sumRange.ExistingCells)
                    {
                        var v = Evaluate(c);
                        if (!v.IsNumeric && !v.IsError) continue;
                        int dr = c.RowIndex - sumRange.TopRowIndex, dc = c.ColumnIndex - sumRange.LeftColumnIndex;
                        bool all = conditions.All(cond =>
                        {
                            var cell = cond.Range.Worksheet.TryGetExisting(cond.Range.TopRowIndex + dr, cond.Range.LeftColumnIndex + dc);
                            return Matches(cell == null ? CellValue.Empty : Evaluate(cell), cond.Criteria);
                        });
                        if (!all) continue;
                        if (v.IsError) return v;
                        total += v.NumericValue;
                    }
                    return total;
                }
                default:
                    throw new Unsupported();
            }
        }
    }
}
