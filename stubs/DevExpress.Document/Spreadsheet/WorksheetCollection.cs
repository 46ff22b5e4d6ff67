// Stand-in for the DevExpress library (DevExpress.Spreadsheet): the ordered worksheets of a workbook.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Spreadsheet
{
    public class WorksheetCollection : IEnumerable<Worksheet>
    {
        private readonly Workbook _workbook;
        private readonly List<Worksheet> _sheets = new List<Worksheet>();
        private Worksheet _active;

        internal WorksheetCollection(Workbook workbook) { _workbook = workbook; }

        public int Count => _sheets.Count;
        public Worksheet this[int index] => _sheets[index];

        public Worksheet this[string name] =>
            Find(name) ?? throw new ArgumentException("There is no worksheet named " + name);

        internal Worksheet Find(string name) =>
            _sheets.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));

        public bool Contains(string name) => Find(name) != null;
        public bool Contains(Worksheet worksheet) => _sheets.Contains(worksheet);
        public int IndexOf(Worksheet worksheet) => _sheets.IndexOf(worksheet);

        public Worksheet ActiveWorksheet
        {
            get => _active ?? (_sheets.Count > 0 ? _sheets[0] : null);
            set => _active = value;
        }

        public Worksheet Add() => Insert(_sheets.Count, NextName());
        public Worksheet Add(string name) => Insert(_sheets.Count, name);
        public Worksheet Insert(int index) => Insert(index, NextName());

        public Worksheet Insert(int index, string name)
        {
            if (Contains(name)) throw new ArgumentException("A worksheet with this name already exists: " + name);
            var sheet = new Worksheet(_workbook, name);
            _sheets.Insert(index, sheet);
            return sheet;
        }

        private string NextName()
        {
            int i = _sheets.Count + 1;
            while (Contains("Sheet" + i)) i++;
            return "Sheet" + i;
        }

        public void Remove(Worksheet worksheet)
        {
            if (_sheets.Count == 1 && _sheets[0] == worksheet) throw new InvalidOperationException("A workbook must contain at least one worksheet.");
            _sheets.Remove(worksheet);
            if (_active == worksheet) _active = null;
        }

        public void RemoveAt(int index) => Remove(_sheets[index]);

        internal void Move(Worksheet sheet, int position)
        {
            _sheets.Remove(sheet);
            _sheets.Insert(Math.Min(Math.Max(position, 0), _sheets.Count), sheet);
        }

        internal void Clear() { _sheets.Clear(); _active = null; }

        public IEnumerator<Worksheet> GetEnumerator() => _sheets.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
