// Stand-in for the DevExpress library (DevExpress.Spreadsheet): xlsx load/save of the in-memory model through ClosedXML.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using ClosedXML.Excel;
using DocumentFormat.OpenXml.Packaging;

namespace DevExpress.Spreadsheet
{
    internal static class XlsxIO
    {
        public static void Load(Workbook workbook, byte[] bytes)
        {
            workbook.Reset();
            using (var ms = new MemoryStream(bytes))
            using (var xl = new XLWorkbook(ms))
            {
                foreach (var xs in xl.Worksheets)
                {
                    var sheet = workbook.Worksheets.Add(xs.Name);
                    sheet.VisibilityType = xs.Visibility == XLWorksheetVisibility.Visible ? WorksheetVisibilityType.Visible
                        : xs.Visibility == XLWorksheetVisibility.Hidden ? WorksheetVisibilityType.Hidden : WorksheetVisibilityType.VeryHidden;
                    foreach (var xc in xs.CellsUsed(XLCellsUsedOptions.All))
                    {
                        var cell = sheet.GetCell(xc.Address.RowNumber - 1, xc.Address.ColumnNumber - 1);
                        ReadFormat(xc.Style, cell.WritableFormat);
                        cell.SetContent(ReadValue(xc), xc.HasFormula ? "=" + xc.FormulaA1 : null);
                    }
                    foreach (var row in xs.RowsUsed(XLCellsUsedOptions.All))
                    {
                        if (row.IsHidden) sheet.HiddenRows.Add(row.RowNumber() - 1);
                        if (Math.Abs(row.Height - xs.RowHeight) > 0.01) sheet.RowHeights[row.RowNumber() - 1] = row.Height;
                    }
                    foreach (var col in xs.ColumnsUsed(XLCellsUsedOptions.All))
                    {
                        if (col.IsHidden) sheet.HiddenColumns.Add(col.ColumnNumber() - 1);
                        if (Math.Abs(col.Width - xs.ColumnWidth) > 0.01) sheet.ColumnWidths[col.ColumnNumber() - 1] = col.Width;
                    }
                    if (xs.Protection.IsProtected) sheet.LoadedProtection = (IXLSheetProtection)xs.Protection.Clone();
                    foreach (var nr in xs.NamedRanges)
                        if (!sheet.DefinedNames.Contains(nr.Name)) { var dn = sheet.DefinedNames.Add(nr.Name, nr.RefersTo); dn.Comment = nr.Comment; dn.Hidden = !nr.Visible; }
                }
                if (workbook.Worksheets.Count == 0) workbook.Worksheets.Add();
                int active = xl.Worksheets.Where(w => w.TabActive).Select(w => w.Position - 1).DefaultIfEmpty(0).First();
                if (active < workbook.Worksheets.Count) workbook.Worksheets.ActiveWorksheet = workbook.Worksheets[active];
                foreach (var nr in xl.NamedRanges)
                    if (!workbook.DefinedNames.Contains(nr.Name)) { var dn = workbook.DefinedNames.Add(nr.Name, nr.RefersTo); dn.Comment = nr.Comment; dn.Hidden = !nr.Visible; }
                foreach (var p in xl.CustomProperties)
                    workbook.DocumentProperties.Custom[p.Name] = CellValue.FromObject(p.Value);
                workbook.DocumentProperties.Title = xl.Properties.Title;
                workbook.DocumentProperties.Author = xl.Properties.Author;
            }
            using (var ms = new MemoryStream(bytes))
            using (var doc = SpreadsheetDocument.Open(ms, false))
            {
                foreach (var part in doc.WorkbookPart.CustomXmlParts)
                {
                    var xml = new XmlDocument();
                    using (var s = part.GetStream()) xml.Load(s);
                    workbook.CustomXmlParts.Add(xml);
                }
                var protection = doc.WorkbookPart.Workbook.WorkbookProtection;
                if (protection != null && ((protection.LockStructure?.Value ?? false) || (protection.LockWindows?.Value ?? false)))
                {
                    workbook.Protect(null, protection.LockStructure?.Value ?? false, protection.LockWindows?.Value ?? false);
                    workbook.PasswordCheck = pw => PasswordHash.Matches(pw, protection.WorkbookPassword?.Value,
                        protection.WorkbookAlgorithmName?.Value, protection.WorkbookHashValue?.Value, protection.WorkbookSaltValue?.Value,
                        protection.WorkbookSpinCount?.Value ?? 0);
                }
            }
        }

        private static CellValue ReadValue(IXLCell xc)
        {
            object raw = xc.HasFormula ? xc.CachedValue : xc.Value;
            if (raw == null) return CellValue.Empty;
            if (raw is string s)
            {
                if (s.Length == 0) return CellValue.Empty;
                if (xc.DataType == XLDataType.Text) return CellValue.ErrorFromName(s) is CellValue e && xc.HasFormula ? e : CellValue.FromText(s);
                if (xc.DataType == XLDataType.Number && double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d)) return d;
                if (xc.DataType == XLDataType.Boolean) return s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
                return CellValue.ErrorFromName(s) ?? CellValue.FromText(s);
            }
            if (raw is TimeSpan ts) return ts.TotalDays;
            return CellValue.FromObject(raw);
        }

        private static void ReadFormat(IXLStyle style, FormatData f)
        {
            f.Bold = style.Font.Bold; f.Italic = style.Font.Italic; f.Strikethrough = style.Font.Strikethrough;
            // Any underline other than none loads as single, and the save path only ever writes
            // single, so double and accounting underlines come back as single; DevExpress keeps
            // the underline kind.
            f.Underline = style.Font.Underline == XLFontUnderlineValues.None ? UnderlineType.None : UnderlineType.Single;
            f.FontSize = style.Font.FontSize; f.FontName = style.Font.FontName;
            f.FontColor = ToColor(style.Font.FontColor);
            // Any fill pattern other than none loads as a solid fill. A solid pattern takes the
            // background colour and any other pattern takes the pattern colour. DevExpress keeps
            // the pattern style itself.
            if (style.Fill.PatternType != XLFillPatternValues.None)
            {
                f.Pattern = PatternType.Solid;
                f.BackgroundColor = ToColor(style.Fill.PatternType == XLFillPatternValues.Solid ? style.Fill.BackgroundColor : style.Fill.PatternColor);
            }
            f.NumberFormat = !string.IsNullOrEmpty(style.NumberFormat.Format) ? style.NumberFormat.Format : BuiltInFormat(style.NumberFormat.NumberFormatId);
            f.Horizontal = (SpreadsheetHorizontalAlignment)Enum.Parse(typeof(SpreadsheetHorizontalAlignment), style.Alignment.Horizontal.ToString());
            // Only top and center are told apart here; justify and distributed vertical alignment
            // load as bottom, unlike DevExpress, which keeps them.
            f.Vertical = style.Alignment.Vertical == XLAlignmentVerticalValues.Top ? SpreadsheetVerticalAlignment.Top
                : style.Alignment.Vertical == XLAlignmentVerticalValues.Center ? SpreadsheetVerticalAlignment.Center : SpreadsheetVerticalAlignment.Bottom;
            f.WrapText = style.Alignment.WrapText; f.Indent = style.Alignment.Indent; f.ShrinkToFit = style.Alignment.ShrinkToFit;
            f.Locked = style.Protection.Locked; f.Hidden = style.Protection.Hidden;
            ReadBorder(f, BorderIndex.Left, style.Border.LeftBorder, style.Border.LeftBorderColor);
            ReadBorder(f, BorderIndex.Top, style.Border.TopBorder, style.Border.TopBorderColor);
            ReadBorder(f, BorderIndex.Right, style.Border.RightBorder, style.Border.RightBorderColor);
            ReadBorder(f, BorderIndex.Bottom, style.Border.BottomBorder, style.Border.BottomBorderColor);
        }

        private static void ReadBorder(FormatData f, BorderIndex i, XLBorderStyleValues style, XLColor color)
        {
            if (style == XLBorderStyleValues.None) return;
            var s = Enum.TryParse<BorderLineStyle>(style.ToString(), out var parsed) ? parsed : BorderLineStyle.Thin;
            f.Borders[i] = (s, ToColor(color));
        }

        /// <summary>
        /// Only these built-in format ids get a format code. Any other id on a style with no code
        /// of its own, such as 11 or 13, reads as General, unlike DevExpress, which knows every
        /// built-in number format.
        /// </summary>
        private static string BuiltInFormat(int id)
        {
            switch (id)
            {
                case 1: return "0";
                case 2: return "0.00";
                case 3: return "#,##0";
                case 4: return "#,##0.00";
                case 9: return "0%";
                case 10: return "0.00%";
                case 14: return "m/d/yyyy";
                case 22: return "m/d/yyyy h:mm";
                case 49: return "@";
                default: return "General";
            }
        }

        private static System.Drawing.Color ToColor(XLColor color)
        {
            try { return color != null && color.ColorType == XLColorType.Color ? color.Color : System.Drawing.Color.Empty; }
            catch { return System.Drawing.Color.Empty; }
        }

        public static byte[] Save(Workbook workbook)
        {
            byte[] bytes;
            using (var xl = new XLWorkbook())
            {
                foreach (var sheet in workbook.Worksheets)
                {
                    var xs = xl.Worksheets.Add(sheet.Name);
                    xs.Visibility = sheet.VisibilityType == WorksheetVisibilityType.Visible ? XLWorksheetVisibility.Visible
                        : sheet.VisibilityType == WorksheetVisibilityType.Hidden ? XLWorksheetVisibility.Hidden : XLWorksheetVisibility.VeryHidden;
                    foreach (var kv in sheet.ColumnFormats) WriteFormat(kv.Value, xs.Column(kv.Key + 1).Style);
                    foreach (var kv in sheet.RowFormats) WriteFormat(kv.Value, xs.Row(kv.Key + 1).Style);
                    foreach (var cell in sheet.UsedCells)
                    {
                        var xc = xs.Cell(cell.RowIndex + 1, cell.ColumnIndex + 1);
                        if (!ReferenceEquals(cell.Format, sheet.DefaultFormat)) WriteFormat(cell.Format, xc.Style);
                        if (cell.HasFormula) xc.FormulaA1 = cell.RawFormula.Substring(1);
                        else WriteValue(xc, cell.RawValue);
                    }
                    foreach (var kv in sheet.RowHeights) xs.Row(kv.Key + 1).Height = kv.Value;
                    foreach (var kv in sheet.ColumnWidths) xs.Column(kv.Key + 1).Width = kv.Value;
                    foreach (var r in sheet.HiddenRows) xs.Row(r + 1).Hide();
                    foreach (var c in sheet.HiddenColumns) xs.Column(c + 1).Hide();
                    if (sheet.IsProtected)
                    {
                        if (sheet.LoadedProtection != null && sheet.ProtectionPassword == null) xs.Protection.CopyFrom(sheet.LoadedProtection);
                        else xs.Protect(sheet.ProtectionPassword ?? string.Empty);
                    }
                }
                if (workbook.Worksheets.ActiveWorksheet != null) xl.Worksheet(workbook.Worksheets.ActiveWorksheet.Name).SetTabActive();
                foreach (var sheet in workbook.Worksheets)
                    foreach (var dn in sheet.DefinedNames)
                        TryAddName(xl.Worksheet(sheet.Name).NamedRanges, dn);
                foreach (var dn in workbook.DefinedNames) TryAddName(xl.NamedRanges, dn);
                foreach (var name in workbook.DocumentProperties.Custom.Names)
                    xl.CustomProperties.Add(name, workbook.DocumentProperties.Custom[name].ToObject());
                xl.Properties.Title = workbook.DocumentProperties.Title;
                xl.Properties.Author = workbook.DocumentProperties.Author;
                using (var ms = new MemoryStream())
                {
                    xl.SaveAs(ms);
                    bytes = ms.ToArray();
                }
            }
            using (var ms = new MemoryStream())
            {
                ms.Write(bytes, 0, bytes.Length);
                using (var doc = SpreadsheetDocument.Open(ms, true))
                {
                    WriteCachedValues(workbook, doc);
                    foreach (var part in workbook.CustomXmlParts.Where(p => p.CustomXmlPartDocument != null))
                    {
                        var xmlPart = doc.WorkbookPart.AddCustomXmlPart(CustomXmlPartType.CustomXml);
                        using (var s = xmlPart.GetStream(FileMode.Create)) part.CustomXmlPartDocument.Save(s);
                    }
                    if (workbook.IsProtected)
                    {
                        var wbEl = doc.WorkbookPart.Workbook;
                        // The stub writes the structure lock only, even for a workbook protected
                        // with the windows lock, and stores a password only as the legacy hash;
                        // DevExpress also writes the windows lock it was given.
                        var protection = new global::DocumentFormat.OpenXml.Spreadsheet.WorkbookProtection { LockStructure = true };
                        if (!string.IsNullOrEmpty(workbook.ProtectionPassword))
                            protection.WorkbookPassword = PasswordHash.Legacy(workbook.ProtectionPassword);
                        var sheets = wbEl.GetFirstChild<global::DocumentFormat.OpenXml.Spreadsheet.Sheets>();
                        wbEl.InsertBefore(protection, wbEl.GetFirstChild<global::DocumentFormat.OpenXml.Spreadsheet.BookViews>() ?? (global::DocumentFormat.OpenXml.OpenXmlElement)sheets);
                        wbEl.Save();
                    }
                }
                return ms.ToArray();
            }
        }

        /// <summary>Stores the last calculated value of each formula cell in the file, as a spreadsheet application does.</summary>
        private static void WriteCachedValues(Workbook workbook, SpreadsheetDocument doc)
        {
            var wbPart = doc.WorkbookPart;
            foreach (var sheetEl in wbPart.Workbook.Descendants<global::DocumentFormat.OpenXml.Spreadsheet.Sheet>())
            {
                var sheet = workbook.Worksheets.Find(sheetEl.Name);
                if (sheet == null) continue;
                var part = (WorksheetPart)wbPart.GetPartById(sheetEl.Id);
                bool changed = false;
                foreach (var c in part.Worksheet.Descendants<global::DocumentFormat.OpenXml.Spreadsheet.Cell>())
                {
                    if (c.CellFormula == null || c.CellReference == null) continue;
                    var area = CellReference.ParseArea(c.CellReference.Value);
                    var v = sheet.TryGetExisting(area.Top, area.Left)?.Value;
                    if (v == null || v.IsEmpty) continue;
                    string text; global::DocumentFormat.OpenXml.Spreadsheet.CellValues type;
                    switch (v.Type)
                    {
                        case CellValueType.Boolean: text = v.BooleanValue ? "1" : "0"; type = global::DocumentFormat.OpenXml.Spreadsheet.CellValues.Boolean; break;
                        case CellValueType.Text: text = v.TextValue; type = global::DocumentFormat.OpenXml.Spreadsheet.CellValues.String; break;
                        case CellValueType.Error: text = v.ErrorValue.Name; type = global::DocumentFormat.OpenXml.Spreadsheet.CellValues.Error; break;
                        default: text = v.NumericValue.ToString("R", System.Globalization.CultureInfo.InvariantCulture); type = global::DocumentFormat.OpenXml.Spreadsheet.CellValues.Number; break;
                    }
                    c.CellValue = new global::DocumentFormat.OpenXml.Spreadsheet.CellValue(text);
                    c.DataType = type;
                    changed = true;
                }
                if (changed) part.Worksheet.Save();
            }
        }

        private static void TryAddName(IXLNamedRanges names, DefinedName dn)
        {
            try { names.Add(dn.Name, dn.RefersTo.TrimStart('='), dn.Comment).Visible = !dn.Hidden; }
            catch (Exception) { /* a name ClosedXML cannot hold (e.g. a bad reference) is left out of the file */ }
        }

        private static void WriteValue(IXLCell xc, CellValue v)
        {
            switch (v.Type)
            {
                case CellValueType.Numeric: xc.SetValue(v.NumericValue); break;
                case CellValueType.DateTime: xc.SetValue(v.DateTimeValue); break;
                case CellValueType.Boolean: xc.SetValue(v.BooleanValue); break;
                case CellValueType.Text: xc.SetValue(v.TextValue); xc.DataType = XLDataType.Text; break;
                // An error value is saved as a formula: #N/A as NA() and any other error as its
                // bare name. DevExpress stores the error as the cell's value instead.
                case CellValueType.Error: xc.FormulaA1 = v.ErrorValue.Name == "#N/A" ? "NA()" : v.ErrorValue.Name; break;
            }
        }

        private static readonly FormatData Defaults = new FormatData();

        /// <summary>Writes the settings that differ from the defaults (each style change costs ClosedXML a style lookup).</summary>
        private static void WriteFormat(FormatData f, IXLStyle style)
        {
            var d = Defaults;
            if (f.Bold != d.Bold) style.Font.Bold = f.Bold;
            if (f.Italic != d.Italic) style.Font.Italic = f.Italic;
            if (f.Strikethrough != d.Strikethrough) style.Font.Strikethrough = f.Strikethrough;
            if (f.Underline != UnderlineType.None) style.Font.Underline = XLFontUnderlineValues.Single;
            if (f.FontSize != d.FontSize) style.Font.FontSize = f.FontSize;
            if (f.FontName != d.FontName) style.Font.FontName = f.FontName;
            if (!f.FontColor.IsEmpty) style.Font.FontColor = XLColor.FromColor(f.FontColor);
            if (f.Pattern != PatternType.None && !f.BackgroundColor.IsEmpty) style.Fill.BackgroundColor = XLColor.FromColor(f.BackgroundColor);
            if (!string.IsNullOrEmpty(f.NumberFormat) && f.NumberFormat != "General") style.NumberFormat.Format = f.NumberFormat;
            if (f.Horizontal != d.Horizontal) style.Alignment.Horizontal = (XLAlignmentHorizontalValues)Enum.Parse(typeof(XLAlignmentHorizontalValues), f.Horizontal.ToString());
            if (f.Vertical != d.Vertical)
                style.Alignment.Vertical = f.Vertical == SpreadsheetVerticalAlignment.Top ? XLAlignmentVerticalValues.Top
                    : f.Vertical == SpreadsheetVerticalAlignment.Center ? XLAlignmentVerticalValues.Center : XLAlignmentVerticalValues.Bottom;
            if (f.WrapText) style.Alignment.WrapText = true;
            if (f.Indent != 0) style.Alignment.Indent = f.Indent;
            if (f.ShrinkToFit) style.Alignment.ShrinkToFit = true;
            if (!f.Locked) style.Protection.Locked = false;
            if (f.Hidden) style.Protection.Hidden = true;
            foreach (var kv in f.Borders)
            {
                var s = Enum.TryParse<XLBorderStyleValues>(kv.Value.Style.ToString(), out var parsed) ? parsed : XLBorderStyleValues.Thin;
                var c = kv.Value.Color.IsEmpty ? XLColor.Black : XLColor.FromColor(kv.Value.Color);
                switch (kv.Key)
                {
                    case BorderIndex.Left: style.Border.LeftBorder = s; style.Border.LeftBorderColor = c; break;
                    case BorderIndex.Top: style.Border.TopBorder = s; style.Border.TopBorderColor = c; break;
                    case BorderIndex.Right: style.Border.RightBorder = s; style.Border.RightBorderColor = c; break;
                    case BorderIndex.Bottom: style.Border.BottomBorder = s; style.Border.BottomBorderColor = c; break;
                }
            }
        }
    }

    internal static class CsvIO
    {
        public static void Load(Workbook workbook, byte[] bytes, char separator)
        {
            workbook.Reset();
            var sheet = workbook.Worksheets.Add("Sheet1");
            var csv = workbook.Options.Import.Csv;
            string text;
            if (csv.DetectEncodingAutomatically)
                using (var reader = new StreamReader(new MemoryStream(bytes), System.Text.Encoding.UTF8, true)) text = reader.ReadToEnd();
            else text = System.Text.Encoding.UTF8.GetString(bytes);
            text = text.TrimStart('\uFEFF');
            bool formulas = false;
            int fileColumn = 0;
            int row = 0, col = 0, i = 0;
            var field = new System.Text.StringBuilder();
            bool quoted = false, wasQuoted = false;
            void Flush()
            {
                string s = field.ToString();
                bool excluded = csv.ExcludedColumns.Contains(fileColumn);
                if (s.Length > 0 && !excluded)
                {
                    if (!wasQuoted && !csv.ConvertFormulasToValues && s.Length > 1 && s[0] == '=') { sheet.GetCell(row, col).SetContent(CellValue.Empty, s); formulas = true; }
                    else sheet.GetCell(row, col).SetContent(wasQuoted ? CellValue.FromText(s) : Cell.ParseTyped(s), null);
                }
                field.Clear(); wasQuoted = false;
                if (!excluded) col++;
                fileColumn++;
            }
            while (i < text.Length)
            {
                char ch = text[i++];
                if (quoted)
                {
                    if (ch == '"') { if (i < text.Length && text[i] == '"') { field.Append('"'); i++; } else quoted = false; }
                    else field.Append(ch);
                }
                else if (ch == '"') { quoted = true; wasQuoted = true; }
                else if (ch == separator) Flush();
                else if (ch == '\r') { }
                else if (ch == '\n') { Flush(); row++; col = 0; fileColumn = 0; }
                else field.Append(ch);
            }
            Flush();
            if (formulas) workbook.Calculate();
        }

        public static byte[] Save(Worksheet sheet, char separator) => Save(sheet, separator, true, System.Globalization.CultureInfo.CurrentCulture);

        public static byte[] Save(Worksheet sheet, char separator, bool useNumberFormat, System.Globalization.CultureInfo culture)
        {
            var sb = new System.Text.StringBuilder();
            var used = sheet.GetUsedRange();
            for (int r = 0; r <= used.BottomRowIndex; r++)
            {
                var line = new List<string>();
                for (int c = 0; c <= used.RightColumnIndex; c++)
                {
                    var cell = sheet.TryGetExisting(r, c);
                    string s = cell == null ? string.Empty : useNumberFormat ? cell.DisplayText : cell.Value.IsNumeric ? cell.Value.NumericValue.ToString(culture) : cell.Value.ToString();
                    if (s.IndexOf(separator) >= 0 || s.IndexOf('"') >= 0 || s.IndexOf('\n') >= 0) s = "\"" + s.Replace("\"", "\"\"") + "\"";
                    line.Add(s);
                }
                sb.Append(string.Join(separator.ToString(), line)).Append("\r\n");
            }
            return System.Text.Encoding.UTF8.GetBytes(sb.ToString());
        }
    }
}
