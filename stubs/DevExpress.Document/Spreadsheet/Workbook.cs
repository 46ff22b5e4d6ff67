// Stand-in for the DevExpress library (DevExpress.Spreadsheet): an in-memory workbook with xlsx/csv load and save.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;

namespace DevExpress.Spreadsheet
{
    public enum DocumentFormat { Undefined, Xlsx, Xlsm, Xls, Xltx, Xltm, Csv, Text, OpenXml = Xlsx, OpenXmlWithMacros = Xlsm, Xlam, Xlt, Xlsb, XmlSpreadsheet2003 }

    public interface IWorkbook : IDisposable
    {
        WorksheetCollection Worksheets { get; }
        DefinedNameCollection DefinedNames { get; }
        StyleCollection Styles { get; }
        CustomXmlPartCollection CustomXmlParts { get; }
        DocumentProperties DocumentProperties { get; }
        bool IsProtected { get; }
        SheetCollection Sheets { get; }
        WorkbookRangeProvider Range { get; }
        WorkbookOptions Options { get; }
        WorkbookHistory History { get; }
        Worksheet ActiveWorksheet { get; set; }
        void BeginUpdate();
        void EndUpdate();
        bool LoadDocument(byte[] data);
        bool LoadDocument(byte[] data, DocumentFormat format);
        bool LoadDocument(Stream stream);
        bool LoadDocument(Stream stream, DocumentFormat format);
        bool LoadDocument(string fileName);
        bool LoadDocument(string fileName, DocumentFormat format);
        byte[] SaveDocument(DocumentFormat format);
        void SaveDocument(Stream stream, DocumentFormat format);
        void SaveDocument(string fileName);
        void SaveDocument(string fileName, DocumentFormat format);
        Task<bool> LoadDocumentAsync(byte[] data);
        Task<byte[]> SaveDocumentAsync(DocumentFormat format);
        void Protect(string password, bool lockStructure, bool lockWindows);
        bool Unprotect(string password);
        void Calculate();
        void CalculateFull();
    }

    public class Workbook : IWorkbook, DevExpress.Utils.IBatchUpdateable
    {
        private int _updateLevel;
        /// <summary>Goes up with every change of a cell value or formula; formula values older than it are recalculated when read.</summary>
        internal long ContentVersion;
        internal bool AutomaticDependencyChainUpdate = true;

        public Workbook()
        {
            Worksheets = new WorksheetCollection(this);
            DefinedNames = new DefinedNameCollection(this, null);
            Worksheets.Add();
        }

        public WorksheetCollection Worksheets { get; }
        public DefinedNameCollection DefinedNames { get; }
        public StyleCollection Styles { get; private set; } = new StyleCollection();
        public CustomXmlPartCollection CustomXmlParts { get; } = new CustomXmlPartCollection();
        public DocumentProperties DocumentProperties { get; } = new DocumentProperties();
        public DocumentFormat DocumentFormat { get; private set; } = DocumentFormat.Xlsx;
        public SheetCollection Sheets => new SheetCollection(Worksheets);
        public WorkbookRangeProvider Range => new WorkbookRangeProvider(this);
        public WorkbookOptions Options { get; } = new WorkbookOptions();
        public WorkbookHistory History { get; } = new WorkbookHistory();
        public Worksheet ActiveWorksheet { get => Worksheets.ActiveWorksheet; set => Worksheets.ActiveWorksheet = value; }

        internal string ProtectionPassword;
        /// <summary>Checks a password against the hash read from a file, when the protection came from a file.</summary>
        internal Func<string, bool> PasswordCheck;
        public bool IsProtected { get; private set; }

        /// <summary>
        /// In this stub BeginUpdate and EndUpdate only count the nesting level and hold no change
        /// back, unlike DevExpress, where updates are deferred until the matching EndUpdate.
        /// </summary>
        public void BeginUpdate() => _updateLevel++;
        public void EndUpdate() { if (_updateLevel > 0) _updateLevel--; }

        public void Protect(string password, bool lockStructure, bool lockWindows)
        {
            IsProtected = lockStructure || lockWindows;
            ProtectionPassword = password ?? string.Empty;
            PasswordCheck = null;
        }

        /// <summary>Removes workbook protection; a wrong password throws.</summary>
        public bool Unprotect(string password)
        {
            if (!IsProtected) return true;
            bool ok = PasswordCheck != null ? PasswordCheck(password ?? string.Empty)
                : string.IsNullOrEmpty(ProtectionPassword) || ProtectionPassword == (password ?? string.Empty);
            // A wrong password throws here, whereas the DevExpress Unprotect reports it by
            // returning false.
            if (!ok) throw new InvalidOperationException("The password is incorrect.");
            IsProtected = false;
            ProtectionPassword = null;
            PasswordCheck = null;
            return true;
        }

        /// <summary>Empties the workbook before a load.</summary>
        internal void Reset()
        {
            Worksheets.Clear();
            DefinedNames.Clear();
            Styles = new StyleCollection();
            CustomXmlParts.Clear();
            DocumentProperties.Custom.Clear();
            IsProtected = false;
            ProtectionPassword = null;
            PasswordCheck = null;
        }

        public bool LoadDocument(byte[] data) => LoadDocument(data, DocumentFormat.Undefined);
        public bool LoadDocument(byte[] data, DocumentFormat format)
        {
            using (var ms = new MemoryStream(data)) return LoadDocument(ms, format);
        }
        public bool LoadDocument(Stream stream) => LoadDocument(stream, DocumentFormat.Undefined);

        public bool LoadDocument(Stream stream, DocumentFormat format)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            byte[] bytes = ms.ToArray();
            // With no format given, only a zip signature is recognised (as xlsx) and all other
            // content is read in Options.DefaultFormat, whereas DevExpress detects the format from
            // the content.
            if (format == DocumentFormat.Undefined)
                format = bytes.Length >= 2 && bytes[0] == 'P' && bytes[1] == 'K' ? DocumentFormat.Xlsx : Options.DefaultFormat == DocumentFormat.Undefined ? DocumentFormat.Csv : Options.DefaultFormat;
            // In this stub binary .xls is refused with NotSupportedException, unlike DevExpress,
            // which loads it.
            if (format == DocumentFormat.Csv || format == DocumentFormat.Text) CsvIO.Load(this, bytes, format == DocumentFormat.Text ? '\t' : ',');
            else if (format == DocumentFormat.Xls) throw new NotSupportedException("The binary .xls format is not supported.");
            else XlsxIO.Load(this, bytes);
            DocumentFormat = format;
            return true;
        }

        public bool LoadDocument(string fileName) => LoadDocument(fileName, FormatFromExtension(fileName));
        public bool LoadDocument(string fileName, DocumentFormat format)
        {
            using (var fs = File.OpenRead(fileName)) return LoadDocument(fs, format);
        }

        public Task<bool> LoadDocumentAsync(byte[] data) => Task.Run(() => LoadDocument(data));

        public byte[] SaveDocument(DocumentFormat format)
        {
            using (var ms = new MemoryStream())
            {
                SaveDocument(ms, format);
                return ms.ToArray();
            }
        }

        public void SaveDocument(Stream stream, DocumentFormat format)
        {
            byte[] bytes;
            // In this stub saving as .xls throws in the branch below, unlike DevExpress, which
            // writes that format.
            if (format == DocumentFormat.Csv || format == DocumentFormat.Text) bytes = CsvIO.Save(Worksheets.ActiveWorksheet, format == DocumentFormat.Text ? '\t' : ',', Options.Export.Csv.UseCellNumberFormat, Options.Culture ?? System.Globalization.CultureInfo.CurrentCulture);
            else if (format == DocumentFormat.Xls) throw new NotSupportedException("The binary .xls format is not supported.");
            else bytes = XlsxIO.Save(this);
            stream.Write(bytes, 0, bytes.Length);
        }

        public void SaveDocument(string fileName) => SaveDocument(fileName, FormatFromExtension(fileName));
        public void SaveDocument(string fileName, DocumentFormat format)
        {
            using (var fs = File.Create(fileName)) SaveDocument(fs, format);
        }

        public Task<byte[]> SaveDocumentAsync(DocumentFormat format) => Task.Run(() => SaveDocument(format));

        private static DocumentFormat FormatFromExtension(string fileName)
        {
            switch (Path.GetExtension(fileName)?.ToLowerInvariant())
            {
                case ".xlsm": return DocumentFormat.Xlsm;
                case ".xls": return DocumentFormat.Xls;
                case ".csv": return DocumentFormat.Csv;
                case ".txt": return DocumentFormat.Text;
                case ".xltx": return DocumentFormat.Xltx;
                // In this stub .xlsb, .xlt, .xltm and any other unlisted extension fall to Xlsx,
                // while DevExpress recognises those formats.
                default: return DocumentFormat.Xlsx;
            }
        }

        /// <summary>Recalculates the formula cells of every worksheet.</summary>
        public void Calculate()
        {
            var evaluator = new FormulaEvaluator(this, force: true);
            foreach (var s in Worksheets) evaluator.CalculateAll(s.UsedCells.Where(c => c.HasFormula).ToList());
        }
        public void CalculateFull() => Calculate();

        internal void CalculateSheet(Worksheet sheet) => new FormulaEvaluator(this, force: true).CalculateAll(sheet.UsedCells.Where(c => c.HasFormula).ToList());
        internal void CalculateCell(Cell cell) => new FormulaEvaluator(this).CalculateAll(new List<Cell> { cell });

        /// <summary>
        /// Dispose does nothing in this stub, unlike DevExpress, which releases the workbook's
        /// resources.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>Ranges of a workbook by "Sheet!A1:B2" reference or by defined name.</summary>
    public class WorkbookRangeProvider
    {
        private readonly Workbook _workbook;
        internal WorkbookRangeProvider(Workbook workbook) { _workbook = workbook; }

        public CellRange this[string reference]
        {
            get
            {
                var dn = _workbook.DefinedNames.GetDefinedName(reference);
                if (dn?.Range != null) return dn.Range;
                var area = CellReference.ParseArea(reference);
                var sheet = area.Sheet == null ? _workbook.Worksheets.ActiveWorksheet : _workbook.Worksheets[area.Sheet];
                return sheet.Range.FromLTRB(area.Left, area.Top, area.Right, area.Bottom);
            }
        }
    }

    /// <summary>Undo history switch of a workbook.</summary>
    public class WorkbookHistory
    {
        public bool IsEnabled { get; set; } = true;
    }

    /// <summary>A custom XML part stored in the workbook package.</summary>
    public interface ICustomXmlPart
    {
        XmlDocument CustomXmlPartDocument { get; }
    }

    internal sealed class CustomXmlPart : ICustomXmlPart
    {
        internal CustomXmlPart(XmlDocument document) { CustomXmlPartDocument = document; }
        public XmlDocument CustomXmlPartDocument { get; }
    }

    public class CustomXmlPartCollection : IEnumerable<ICustomXmlPart>
    {
        private readonly List<ICustomXmlPart> _parts = new List<ICustomXmlPart>();
        public int Count => _parts.Count;
        public ICustomXmlPart this[int index] => _parts[index];
        public ICustomXmlPart Add() => Add(new XmlDocument());
        public ICustomXmlPart Add(XmlDocument document) { var p = new CustomXmlPart(document); _parts.Add(p); return p; }
        public ICustomXmlPart Add(string xml) { var d = new XmlDocument(); d.LoadXml(xml); return Add(d); }
        public void Remove(ICustomXmlPart part) => _parts.Remove(part);
        public void RemoveAt(int index) => _parts.RemoveAt(index);
        public void Clear() => _parts.Clear();
        public IEnumerator<ICustomXmlPart> GetEnumerator() => _parts.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DocumentProperties
    {
        public string Title { get; set; }
        public string Author { get; set; }
        public string Description { get; set; }
        public CustomDocumentProperties Custom { get; } = new CustomDocumentProperties();
    }

    /// <summary>Custom document properties by name.</summary>
    public class CustomDocumentProperties
    {
        private readonly Dictionary<string, CellValue> _values = new Dictionary<string, CellValue>(StringComparer.OrdinalIgnoreCase);
        public IEnumerable<string> Names => _values.Keys.ToList();
        public int Count => _values.Count;
        public CellValue this[string name]
        {
            get => _values.TryGetValue(name, out var v) ? v : CellValue.Empty;
            set { if (value == null || value.IsEmpty) _values.Remove(name); else _values[name] = value; }
        }
        public void Remove(string name) => _values.Remove(name);
        public void Clear() => _values.Clear();
    }
}
