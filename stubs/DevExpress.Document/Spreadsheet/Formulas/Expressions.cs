// Stand-in for the DevExpress library (DevExpress.Spreadsheet.Formulas): the parsed form of a cell formula.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace DevExpress.Spreadsheet.Formulas
{
    /// <summary>One node of a parsed formula; ToString gives its formula text.</summary>
    public interface IExpression
    {
        IExpression Clone();
    }

    public abstract class ExpressionBase : IExpression
    {
        public virtual IExpression Clone() => (IExpression)MemberwiseClone();
        internal abstract void Write(StringBuilder sb);
        public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }
    }

    /// <summary>A number, text, boolean or error constant.</summary>
    public class ConstantExpression : ExpressionBase
    {
        public ConstantExpression(CellValue value) { Value = value; }
        public CellValue Value { get; set; }
        internal override void Write(StringBuilder sb)
        {
            if (Value.IsText) sb.Append('"').Append(Value.TextValue.Replace("\"", "\"\"")).Append('"');
            else if (Value.IsNumeric) sb.Append(Value.NumericValue.ToString("R", CultureInfo.InvariantCulture));
            else sb.Append(Value.ToString());
        }
    }

    /// <summary>A rectangle of cells by zero-based indexes.</summary>
    public class CellArea
    {
        public CellArea(int leftColumnIndex, int topRowIndex, int rightColumnIndex, int bottomRowIndex)
        {
            LeftColumnIndex = leftColumnIndex; TopRowIndex = topRowIndex; RightColumnIndex = rightColumnIndex; BottomRowIndex = bottomRowIndex;
        }
        public int LeftColumnIndex { get; set; }
        public int TopRowIndex { get; set; }
        public int RightColumnIndex { get; set; }
        public int BottomRowIndex { get; set; }
        public bool IsAbsoluteTop { get; set; }
        public bool IsAbsoluteLeft { get; set; }
        public bool IsAbsoluteBottom { get; set; }
        public bool IsAbsoluteRight { get; set; }
    }

    public enum SheetReferenceType { SameSheet, CurrentSheet, External, Sheet, SheetRange }

    /// <summary>The sheet part of a reference: none (same sheet), one sheet, or a 3-D span Start:End.</summary>
    public class SheetReference
    {
        public SheetReference(IWorkbook workbook, string sheetName) : this(workbook, sheetName, null) { }
        public SheetReference(IWorkbook workbook, string startSheetName, string endSheetName)
        {
            Workbook = workbook; StartSheetName = startSheetName; EndSheetName = endSheetName;
        }
        internal SheetReference() { }

        public IWorkbook Workbook { get; private set; }
        public string StartSheetName { get; set; }
        public string EndSheetName { get; set; }
        public SheetReferenceType Type =>
            string.IsNullOrEmpty(StartSheetName) ? SheetReferenceType.SameSheet
            : string.IsNullOrEmpty(EndSheetName) ? SheetReferenceType.Sheet : SheetReferenceType.SheetRange;
        public SheetReference Clone() => (SheetReference)MemberwiseClone();

        public override string ToString()
        {
            if (Type == SheetReferenceType.SameSheet) return string.Empty;
            string text = Type == SheetReferenceType.SheetRange ? StartSheetName + ":" + EndSheetName : StartSheetName;
            // This stub quotes a sheet name only when it holds a character other than a letter,
            // digit, '_', '.' or ':'. Excel formula text also quotes a sheet name that starts with
            // a digit or reads as a cell reference, as in '2020'!A1, but this stub writes such
            // names without quotes.
            bool quote = text.Any(c => !char.IsLetterOrDigit(c) && c != '_' && c != '.' && c != ':');
            return (quote ? "'" + text.Replace("'", "''") + "'" : text) + "!";
        }
    }

    /// <summary>A reference to a cell or range, with an optional sheet part.</summary>
    public class CellReferenceExpression : ExpressionBase
    {
        public CellReferenceExpression(CellArea cellArea, SheetReference sheetReference) { CellArea = cellArea; SheetReference = sheetReference; }
        public CellArea CellArea { get; set; }
        public SheetReference SheetReference { get; set; }
        public override IExpression Clone()
        {
            var a = CellArea;
            return new CellReferenceExpression(a == null ? null : new CellArea(a.LeftColumnIndex, a.TopRowIndex, a.RightColumnIndex, a.BottomRowIndex)
            { IsAbsoluteTop = a.IsAbsoluteTop, IsAbsoluteLeft = a.IsAbsoluteLeft, IsAbsoluteBottom = a.IsAbsoluteBottom, IsAbsoluteRight = a.IsAbsoluteRight },
                SheetReference?.Clone());
        }

        internal override void Write(StringBuilder sb)
        {
            if (SheetReference != null) sb.Append(SheetReference);
            var a = CellArea;
            string P(int row, int col, bool rAbs, bool cAbs) => (cAbs ? "$" : "") + CellReference.ColumnName(col) + (rAbs ? "$" : "") + (row + 1);
            if (a.TopRowIndex == 0 && a.BottomRowIndex == CellReference.MaxRows - 1)
                sb.Append((a.IsAbsoluteLeft ? "$" : "") + CellReference.ColumnName(a.LeftColumnIndex) + ":" + (a.IsAbsoluteRight ? "$" : "") + CellReference.ColumnName(a.RightColumnIndex));
            else if (a.LeftColumnIndex == 0 && a.RightColumnIndex == CellReference.MaxColumns - 1)
                sb.Append((a.IsAbsoluteTop ? "$" : "") + (a.TopRowIndex + 1) + ":" + (a.IsAbsoluteBottom ? "$" : "") + (a.BottomRowIndex + 1));
            else
            {
                sb.Append(P(a.TopRowIndex, a.LeftColumnIndex, a.IsAbsoluteTop, a.IsAbsoluteLeft));
                if (a.TopRowIndex != a.BottomRowIndex || a.LeftColumnIndex != a.RightColumnIndex)
                    sb.Append(':').Append(P(a.BottomRowIndex, a.RightColumnIndex, a.IsAbsoluteBottom, a.IsAbsoluteRight));
            }
        }
    }

    /// <summary>A reference that no longer points anywhere (#REF!).</summary>
    public class CellErrorReferenceExpression : ExpressionBase
    {
        public SheetReference SheetReference { get; set; }
        internal override void Write(StringBuilder sb) { if (SheetReference != null) sb.Append(SheetReference); sb.Append("#REF!"); }
    }

    /// <summary>A reference to a defined name.</summary>
    public class DefinedNameReferenceExpression : ExpressionBase
    {
        public DefinedNameReferenceExpression(string definedName, SheetReference sheetReference) { DefinedName = definedName; SheetReference = sheetReference; }
        public string DefinedName { get; set; }
        public SheetReference SheetReference { get; set; }
        internal override void Write(StringBuilder sb) { if (SheetReference != null) sb.Append(SheetReference); sb.Append(DefinedName); }
    }

    public enum BinaryOperatorType { Add, Subtract, Multiply, Divide, Power, Concat, Equal, NotEqual, Less, LessOrEqual, Greater, GreaterOrEqual, Range }

    public class BinaryOperatorExpression : ExpressionBase
    {
        internal static readonly Dictionary<BinaryOperatorType, string> Symbols = new Dictionary<BinaryOperatorType, string>
        {
            { BinaryOperatorType.Add, "+" }, { BinaryOperatorType.Subtract, "-" }, { BinaryOperatorType.Multiply, "*" },
            { BinaryOperatorType.Divide, "/" }, { BinaryOperatorType.Power, "^" }, { BinaryOperatorType.Concat, "&" },
            { BinaryOperatorType.Equal, "=" }, { BinaryOperatorType.NotEqual, "<>" }, { BinaryOperatorType.Less, "<" },
            { BinaryOperatorType.LessOrEqual, "<=" }, { BinaryOperatorType.Greater, ">" }, { BinaryOperatorType.GreaterOrEqual, ">=" },
            { BinaryOperatorType.Range, ":" },
        };

        public BinaryOperatorExpression(BinaryOperatorType operatorType, IExpression left, IExpression right)
        {
            OperatorType = operatorType; LeftExpression = left; RightExpression = right;
        }
        public BinaryOperatorType OperatorType { get; set; }
        public IExpression LeftExpression { get; set; }
        public IExpression RightExpression { get; set; }
        public override IExpression Clone() => new BinaryOperatorExpression(OperatorType, LeftExpression?.Clone(), RightExpression?.Clone());
        internal override void Write(StringBuilder sb) => sb.Append(LeftExpression).Append(Symbols[OperatorType]).Append(RightExpression);
    }

    public enum UnaryOperatorType { Minus, Plus, Percent }

    public class UnaryOperatorExpression : ExpressionBase
    {
        public UnaryOperatorExpression(UnaryOperatorType operatorType, IExpression inner) { OperatorType = operatorType; InnerExpression = inner; }
        public UnaryOperatorType OperatorType { get; set; }
        public IExpression InnerExpression { get; set; }
        public override IExpression Clone() => new UnaryOperatorExpression(OperatorType, InnerExpression?.Clone());
        internal override void Write(StringBuilder sb)
        {
            if (OperatorType == UnaryOperatorType.Percent) sb.Append(InnerExpression).Append('%');
            else sb.Append(OperatorType == UnaryOperatorType.Minus ? '-' : '+').Append(InnerExpression);
        }
    }

    /// <summary>An expression in parentheses.</summary>
    public class ParenthesesExpression : ExpressionBase
    {
        public ParenthesesExpression(IExpression inner) { InnerExpression = inner; }
        public IExpression InnerExpression { get; set; }
        public override IExpression Clone() => new ParenthesesExpression(InnerExpression?.Clone());
        internal override void Write(StringBuilder sb) => sb.Append('(').Append(InnerExpression).Append(')');
    }

    /// <summary>A function call with its argument expressions.</summary>
    public abstract class FunctionExpressionBase : ExpressionBase
    {
        protected FunctionExpressionBase(IEnumerable<IExpression> innerExpressions) { InnerExpressions = innerExpressions.ToList(); }
        public IList<IExpression> InnerExpressions { get; }
        public abstract string FunctionName { get; }
        internal override void Write(StringBuilder sb)
        {
            sb.Append(FunctionName).Append('(');
            for (int i = 0; i < InnerExpressions.Count; i++) { if (i > 0) sb.Append(','); sb.Append(InnerExpressions[i]); }
            sb.Append(')');
        }
    }

    public class FunctionExpression : FunctionExpressionBase
    {
        private readonly string _name;
        public FunctionExpression(string name, IEnumerable<IExpression> innerExpressions) : base(innerExpressions) { _name = name; }
        public override string FunctionName => _name;
        public override IExpression Clone() => new FunctionExpression(_name, InnerExpressions.Select(e => e?.Clone()));
    }

    /// <summary>The parsed formula of a cell: its expression tree and the worksheet it is read against.</summary>
    public class ParsedExpression
    {
        private readonly Worksheet _context;
        internal ParsedExpression(IExpression expression, Worksheet context) { Expression = expression; _context = context; }

        public IExpression Expression { get; set; }

        /// <summary>Parses formula text (with or without a leading '=').</summary>
        public static ParsedExpression FromFormula(string formula, Worksheet context) =>
            new ParsedExpression(FormulaParser.Parse(formula.StartsWith("=") ? formula.Substring(1) : formula), context);

        /// <summary>The ranges of the cell references in the formula, in the order they appear.</summary>
        public IList<CellRange> GetRanges()
        {
            var result = new List<CellRange>();
            Collect(Expression, result);
            return result;
        }

        private void Collect(IExpression e, List<CellRange> result)
        {
            switch (e)
            {
                case CellReferenceExpression r:
                    var range = Resolve(r, _context);
                    if (range != null) result.Add(range);
                    break;
                case BinaryOperatorExpression b: Collect(b.LeftExpression, result); Collect(b.RightExpression, result); break;
                case UnaryOperatorExpression u: Collect(u.InnerExpression, result); break;
                case ParenthesesExpression p: Collect(p.InnerExpression, result); break;
                case FunctionExpressionBase f: foreach (var a in f.InnerExpressions) Collect(a, result); break;
            }
        }

        internal static CellRange Resolve(CellReferenceExpression r, Worksheet context)
        {
            var sheet = r.SheetReference == null || r.SheetReference.Type == SheetReferenceType.SameSheet
                ? context : context.Workbook.Worksheets.Find(r.SheetReference.StartSheetName);
            var a = r.CellArea;
            return sheet?.Range.FromLTRB(a.LeftColumnIndex, a.TopRowIndex, a.RightColumnIndex, a.BottomRowIndex);
        }

        public override string ToString() => "=" + Expression;
    }

    /// <summary>Turns formula text into an expression tree.</summary>
    internal sealed class FormulaParser
    {
        private readonly string _s;
        private int _p;

        private FormulaParser(string text) { _s = text; }

        public static IExpression Parse(string text)
        {
            var parser = new FormulaParser(text);
            var e = parser.Comparison();
            parser.Skip();
            if (parser._p != text.Length) throw new FormatException("Unexpected text in formula at " + parser._p + ": " + text);
            return e;
        }

        private void Skip() { while (_p < _s.Length && char.IsWhiteSpace(_s[_p])) _p++; }
        private bool Eat(string token)
        {
            Skip();
            if (string.CompareOrdinal(_s, _p, token, 0, token.Length) != 0) return false;
            _p += token.Length;
            return true;
        }

        private IExpression Comparison()
        {
            var left = Concat();
            while (true)
            {
                BinaryOperatorType? op = Eat("<=") ? BinaryOperatorType.LessOrEqual : Eat(">=") ? BinaryOperatorType.GreaterOrEqual
                    : Eat("<>") ? BinaryOperatorType.NotEqual : Eat("=") ? BinaryOperatorType.Equal
                    : Eat("<") ? BinaryOperatorType.Less : Eat(">") ? BinaryOperatorType.Greater : (BinaryOperatorType?)null;
                if (op == null) return left;
                left = new BinaryOperatorExpression(op.Value, left, Concat());
            }
        }

        private IExpression Concat()
        {
            var left = Additive();
            while (Eat("&")) left = new BinaryOperatorExpression(BinaryOperatorType.Concat, left, Additive());
            return left;
        }

        private IExpression Additive()
        {
            var left = Term();
            while (true)
            {
                if (Eat("+")) left = new BinaryOperatorExpression(BinaryOperatorType.Add, left, Term());
                else if (Eat("-")) left = new BinaryOperatorExpression(BinaryOperatorType.Subtract, left, Term());
                else return left;
            }
        }

        private IExpression Term()
        {
            var left = Power();
            while (true)
            {
                if (Eat("*")) left = new BinaryOperatorExpression(BinaryOperatorType.Multiply, left, Power());
                else if (Eat("/")) left = new BinaryOperatorExpression(BinaryOperatorType.Divide, left, Power());
                else return left;
            }
        }

        private IExpression Power()
        {
            var left = Unary();
            while (Eat("^")) left = new BinaryOperatorExpression(BinaryOperatorType.Power, left, Unary());
            return left;
        }

        private IExpression Unary()
        {
            if (Eat("-")) return new UnaryOperatorExpression(UnaryOperatorType.Minus, Unary());
            if (Eat("+")) return new UnaryOperatorExpression(UnaryOperatorType.Plus, Unary());
            var e = Primary();
            while (Eat("%")) e = new UnaryOperatorExpression(UnaryOperatorType.Percent, e);
            return e;
        }

        private IExpression Primary()
        {
            Skip();
            if (_p >= _s.Length) throw new FormatException("Unexpected end of formula: " + _s);
            char c = _s[_p];
            if (c == '(')
            {
                _p++;
                var inner = Comparison();
                if (!Eat(")")) throw new FormatException("Missing ')' in formula: " + _s);
                return new ParenthesesExpression(inner);
            }
            if (c == '"')
            {
                var sb = new StringBuilder();
                _p++;
                while (true)
                {
                    if (_p >= _s.Length) throw new FormatException("Unclosed text in formula: " + _s);
                    if (_s[_p] == '"') { if (_p + 1 < _s.Length && _s[_p + 1] == '"') { sb.Append('"'); _p += 2; continue; } _p++; break; }
                    sb.Append(_s[_p++]);
                }
                return new ConstantExpression(CellValue.FromText(sb.ToString()));
            }
            if (char.IsDigit(c) || c == '.')
            {
                int start = _p;
                while (_p < _s.Length && (char.IsDigit(_s[_p]) || _s[_p] == '.')) _p++;
                // a whole-row reference such as 2:5
                if (_p < _s.Length && _s[_p] == ':' && !_s.Substring(start, _p - start).Contains("."))
                    return ReferenceOrName(null, start);
                if (_p < _s.Length && (_s[_p] == 'E' || _s[_p] == 'e'))
                {
                    _p++;
                    if (_p < _s.Length && (_s[_p] == '+' || _s[_p] == '-')) _p++;
                    while (_p < _s.Length && char.IsDigit(_s[_p])) _p++;
                }
                return new ConstantExpression(double.Parse(_s.Substring(start, _p - start), CultureInfo.InvariantCulture));
            }
            if (c == '#') return new ConstantExpressionOrRefError(this).Read();
            SheetReference sheet = null;
            int tokenStart = _p;
            if (c == '\'')
            {
                int end = _s.IndexOf("'!", _p + 1, StringComparison.Ordinal);
                if (end < 0) throw new FormatException("Unclosed sheet name in formula: " + _s);
                sheet = SheetFromText(_s.Substring(_p + 1, end - _p - 1).Replace("''", "'"));
                _p = end + 2;
                return ReferenceOrName(sheet, _p);
            }
            string word = Word();
            Skip();
            if (_p < _s.Length && _s[_p] == '(')
            {
                _p++;
                var args = new List<IExpression>();
                if (!Eat(")"))
                {
                    do args.Add(Eat(",") ? null : Comparison()); while (Eat(","));
                    if (!Eat(")")) throw new FormatException("Missing ')' after arguments in formula: " + _s);
                }
                return new FunctionExpression(word.ToUpperInvariant(), args);
            }
            // Sheet!Ref or Sheet1:Sheet2!Ref
            int save = _p;
            if (_p < _s.Length && _s[_p] == ':')
            {
                _p++;
                if (_p < _s.Length && (char.IsLetterOrDigit(_s[_p]) || _s[_p] == '_' || _s[_p] == '$'))
                {
                    string second = Word();
                    if (_p < _s.Length && _s[_p] == '!') { _p++; return ReferenceOrName(new SheetReference(null, word, second), _p); }
                }
                _p = save;
            }
            if (_p < _s.Length && _s[_p] == '!') { _p++; return ReferenceOrName(SheetFromText(word), _p); }
            _p = tokenStart;
            return ReferenceOrName(null, _p);
        }

        private static SheetReference SheetFromText(string text)
        {
            int colon = text.IndexOf(':');
            return colon > 0 ? new SheetReference(null, text.Substring(0, colon), text.Substring(colon + 1)) : new SheetReference(null, text);
        }

        /// <summary>Reads a cell/range reference, a boolean or a defined name starting at <paramref name="start"/>.</summary>
        private IExpression ReferenceOrName(SheetReference sheet, int start)
        {
            _p = start;
            if (_p < _s.Length && _s[_p] == '#')
            {
                if (!Eat("#REF!")) throw new FormatException("Bad reference in formula: " + _s);
                return new CellErrorReferenceExpression { SheetReference = sheet };
            }
            string first = Word();
            string text = first;
            int save = _p;
            if (_p < _s.Length && _s[_p] == ':')
            {
                _p++;
                if (_p < _s.Length && (char.IsLetterOrDigit(_s[_p]) || _s[_p] == '$'))
                {
                    string second = Word();
                    if (CellReference.TryParseArea(first + ":" + second, out _)) text = first + ":" + second;
                    else _p = save;
                }
                else _p = save;
            }
            bool isArea = text.Contains(":") || (text.Any(char.IsDigit) && text.Any(char.IsLetter));
            if (isArea && CellReference.TryParseArea(text, out var area))
            {
                return new CellReferenceExpression(new CellArea(area.Left, area.Top, area.Right, area.Bottom)
                { IsAbsoluteTop = area.TopAbs, IsAbsoluteLeft = area.LeftAbs, IsAbsoluteBottom = area.BottomAbs, IsAbsoluteRight = area.RightAbs }, sheet);
            }
            if (sheet == null && string.Equals(first, "TRUE", StringComparison.OrdinalIgnoreCase)) return new ConstantExpression(true);
            if (sheet == null && string.Equals(first, "FALSE", StringComparison.OrdinalIgnoreCase)) return new ConstantExpression(false);
            _p = save;
            return new DefinedNameReferenceExpression(first, sheet);
        }

        private string Word()
        {
            int start = _p;
            while (_p < _s.Length && (char.IsLetterOrDigit(_s[_p]) || _s[_p] == '_' || _s[_p] == '$' || _s[_p] == '.' || _s[_p] == '\\')) _p++;
            if (_p == start) throw new FormatException("Unexpected character in formula at " + _p + ": " + _s);
            return _s.Substring(start, _p - start);
        }

        /// <summary>Reads an error constant such as #N/A, or #REF! as a broken reference.</summary>
        private sealed class ConstantExpressionOrRefError
        {
            private readonly FormulaParser _parser;
            public ConstantExpressionOrRefError(FormulaParser parser) { _parser = parser; }
            public IExpression Read()
            {
                if (_parser.Eat("#REF!")) return new CellErrorReferenceExpression();
                foreach (var name in new[] { "#N/A", "#DIV/0!", "#VALUE!", "#NAME?", "#NUM!", "#NULL!" })
                    if (_parser.Eat(name)) return new ConstantExpression(CellValue.ErrorFromName(name));
                throw new FormatException("Unknown error constant in formula: " + _parser._s);
            }
        }
    }
}
