// Stand-in for the DevExpress library (DevExpress.Spreadsheet): defined names of a workbook or a worksheet.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Spreadsheet
{
    public class DefinedName
    {
        private readonly Workbook _workbook;
        internal DefinedName(Workbook workbook, Worksheet scope, string name, string refersTo)
        {
            _workbook = workbook; Scope = scope; Name = name; RefersTo = refersTo;
        }

        private string _refersTo;
        public string Name { get; set; }
        /// <summary>The formula the name stands for, always with its leading '=', e.g. "=Sheet1!$A$1:$B$2".</summary>
        public string RefersTo
        {
            get => _refersTo;
            set => _refersTo = string.IsNullOrEmpty(value) || value.StartsWith("=") ? value : "=" + value;
        }
        public string Comment { get; set; }
        public bool Hidden { get; set; }
        /// <summary>The worksheet the name is local to, or null for a workbook-level name.</summary>
        public Worksheet Scope { get; }

        /// <summary>The range the name refers to, or null when it refers to no single range.</summary>
        public CellRange Range
        {
            get
            {
                string text = (RefersTo ?? string.Empty).TrimStart('=');
                if (!CellReference.TryParseArea(text, out var area)) return null;
                var sheet = area.Sheet != null ? _workbook.Worksheets.Find(area.Sheet) : Scope ?? _workbook.Worksheets.ActiveWorksheet;
                return sheet?.Range.FromLTRB(area.Left, area.Top, area.Right, area.Bottom);
            }
            set => RefersTo = value.GetReferenceA1(ReferenceElement.IncludeSheetName | ReferenceElement.RowAbsolute | ReferenceElement.ColumnAbsolute);
        }

        public override string ToString() => Name;
    }

    public class DefinedNameCollection : IEnumerable<DefinedName>
    {
        private readonly Workbook _workbook;
        private readonly Worksheet _scope;
        private readonly List<DefinedName> _names = new List<DefinedName>();

        internal DefinedNameCollection(Workbook workbook, Worksheet scope) { _workbook = workbook; _scope = scope; }

        public int Count => _names.Count;
        public DefinedName this[int index] => _names[index];

        public DefinedName GetDefinedName(string name) =>
            _names.FirstOrDefault(n => string.Equals(n.Name, name, StringComparison.OrdinalIgnoreCase));

        public bool Contains(string name) => GetDefinedName(name) != null;

        public DefinedName Add(string name, string refersTo)
        {
            if (Contains(name)) throw new ArgumentException("A defined name with this name already exists: " + name);
            var dn = new DefinedName(_workbook, _scope, name, refersTo);
            _names.Add(dn);
            return dn;
        }

        public bool Remove(string name)
        {
            var dn = GetDefinedName(name);
            return dn != null && _names.Remove(dn);
        }

        public bool Remove(DefinedName definedName) => _names.Remove(definedName);
        public void RemoveAt(int index) => _names.RemoveAt(index);
        public void Clear() => _names.Clear();

        public IEnumerator<DefinedName> GetEnumerator() => _names.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
