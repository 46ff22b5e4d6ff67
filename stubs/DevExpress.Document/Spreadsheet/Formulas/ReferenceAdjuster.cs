// Stand-in for the DevExpress library (DevExpress.Spreadsheet.Formulas): keeps formulas and defined names pointing
// at the same cells when rows or columns are inserted or deleted.
using System;
using System.Linq;

namespace DevExpress.Spreadsheet.Formulas
{
    internal static class ReferenceAdjuster
    {
        /// <summary>Rows (or columns) from <paramref name="index"/> moved by <paramref name="delta"/> on <paramref name="sheet"/>;
        /// a negative delta deleted -delta rows (or columns) starting at index.</summary>
        public static void Adjust(Worksheet sheet, bool rows, int index, int delta)
        {
            var workbook = sheet.Workbook;
            foreach (var ws in workbook.Worksheets)
                foreach (var cell in ws.UsedCells.Where(c => c.HasFormula).ToList())
                {
                    // a formula on another sheet can only point here through the sheet's name
                    if (ws != sheet && cell.RawFormula.IndexOf(sheet.Name, StringComparison.OrdinalIgnoreCase) < 0) continue;
                    string rewritten = Rewrite(cell.RawFormula.Substring(1), ws, sheet, rows, index, delta);
                    if (rewritten != null) cell.SetFormulaText("=" + rewritten);
                }
            foreach (var dn in workbook.DefinedNames.Concat(workbook.Worksheets.SelectMany(w => w.DefinedNames)).ToList())
            {
                string text = (dn.RefersTo ?? string.Empty).TrimStart('=');
                string rewritten = Rewrite(text, dn.Scope ?? workbook.Worksheets.ActiveWorksheet, sheet, rows, index, delta);
                if (rewritten != null) dn.RefersTo = rewritten;
            }
        }

        /// <summary>The formula with its references to <paramref name="target"/> moved, or null when nothing changed or it cannot be read.</summary>
        private static string Rewrite(string formula, Worksheet home, Worksheet target, bool rows, int index, int delta)
        {
            IExpression tree;
            try { tree = FormulaParser.Parse(formula); }
            catch (FormatException) { return null; }
            bool changed = false;
            tree = Walk(tree, home, target, rows, index, delta, ref changed);
            return changed ? tree.ToString() : null;
        }

        private static IExpression Walk(IExpression e, Worksheet home, Worksheet target, bool rows, int index, int delta, ref bool changed)
        {
            switch (e)
            {
                case CellReferenceExpression r:
                {
                    var sheetName = r.SheetReference == null || r.SheetReference.Type == SheetReferenceType.SameSheet ? home.Name : r.SheetReference.StartSheetName;
                    if (!string.Equals(sheetName, target.Name, StringComparison.OrdinalIgnoreCase) || r.SheetReference?.Type == SheetReferenceType.SheetRange) return r;
                    var a = r.CellArea;
                    int lo = rows ? a.TopRowIndex : a.LeftColumnIndex, hi = rows ? a.BottomRowIndex : a.RightColumnIndex;
                    int max = rows ? CellReference.MaxRows - 1 : CellReference.MaxColumns - 1;
                    if (lo == 0 && hi == max) return r;             // whole rows/columns along the moved direction stay
                    int newLo = lo, newHi = hi;
                    if (delta > 0)
                    {
                        if (lo >= index) newLo = lo + delta;
                        if (hi >= index) newHi = hi + delta;
                    }
                    else
                    {
                        int n = -delta;
                        newLo = lo >= index + n ? lo - n : lo >= index ? index : lo;
                        newHi = hi >= index + n ? hi - n : hi >= index ? index - 1 : hi;
                        if (newLo > newHi) { changed = true; return new CellErrorReferenceExpression { SheetReference = r.SheetReference }; }
                    }
                    if (newLo == lo && newHi == hi) return r;
                    changed = true;
                    if (rows) { a.TopRowIndex = newLo; a.BottomRowIndex = newHi; } else { a.LeftColumnIndex = newLo; a.RightColumnIndex = newHi; }
                    return r;
                }
                case BinaryOperatorExpression b:
                    b.LeftExpression = Walk(b.LeftExpression, home, target, rows, index, delta, ref changed);
                    b.RightExpression = Walk(b.RightExpression, home, target, rows, index, delta, ref changed);
                    return b;
                case UnaryOperatorExpression u:
                    u.InnerExpression = Walk(u.InnerExpression, home, target, rows, index, delta, ref changed);
                    return u;
                case ParenthesesExpression p:
                    p.InnerExpression = Walk(p.InnerExpression, home, target, rows, index, delta, ref changed);
                    return p;
                case FunctionExpressionBase f:
                    for (int i = 0; i < f.InnerExpressions.Count; i++)
                        if (f.InnerExpressions[i] != null) f.InnerExpressions[i] = Walk(f.InnerExpressions[i], home, target, rows, index, delta, ref changed);
                    return f;
                default:
                    return e;
            }
        }
    }
}
