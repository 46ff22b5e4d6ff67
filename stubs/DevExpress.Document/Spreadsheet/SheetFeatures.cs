// Stand-in for the DevExpress library (DevExpress.Spreadsheet): auto filter, tables, data validations and
// conditional formatting rules kept with a worksheet.
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.Spreadsheet
{
    public class SheetAutoFilter
    {
        public CellRange Range { get; private set; }
        public bool Enabled => Range != null;
        public void Apply(CellRange range) => Range = range;
        /// <summary>Removes the filter criteria; the filter range stays.</summary>
        public void Clear() { }
        public void Disable() => Range = null;
    }

    public class Table
    {
        internal Table(CellRange range, string name) { Range = range; Name = name; }
        public CellRange Range { get; }
        public string Name { get; set; }
    }

    public class TableCollection : IEnumerable<Table>
    {
        private readonly List<Table> _items = new List<Table>();
        public int Count => _items.Count;
        public Table this[int index] => _items[index];
        public Table Add(CellRange range, string name) { var t = new Table(range, name); _items.Add(t); return t; }
        public void Clear() => _items.Clear();
        public IEnumerator<Table> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A value given to a data validation: here a reference to a range of cells.</summary>
    public class ValueObject
    {
        private ValueObject(CellRange range) { Range = range; }
        public CellRange Range { get; }
        public bool IsRange => Range != null;
        /// <summary>A value standing for the cells of the range (its absolute reference with the sheet name).</summary>
        public static ValueObject FromRange(CellRange range) => new ValueObject(range);
        public override string ToString() => Range == null ? string.Empty : "=" + Range.GetReferenceA1(ReferenceElement.IncludeSheetName | ReferenceElement.RowAbsolute | ReferenceElement.ColumnAbsolute);
    }

    public enum DataValidationType { AnyValue, WholeNumber, Decimal, List, Date, Time, TextLength, Custom }

    public class DataValidation
    {
        internal DataValidation(CellRange range, DataValidationType type, string criteria) { Range = range; ValidationType = type; Criteria = criteria; }
        public CellRange Range { get; }
        public DataValidationType ValidationType { get; }
        /// <summary>For a list: the comma-separated items or a reference.</summary>
        public string Criteria { get; set; }
    }

    public class DataValidationCollection : IEnumerable<DataValidation>
    {
        private readonly List<DataValidation> _items = new List<DataValidation>();
        public int Count => _items.Count;
        public DataValidation this[int index] => _items[index];
        public DataValidation Add(CellRange range, DataValidationType type, string criteria)
        {
            var v = new DataValidation(range, type, criteria);
            _items.Add(v);
            return v;
        }
        /// <summary>Adds a validation whose criteria come from a value object (for a list: a reference to the cells holding the items).</summary>
        public DataValidation Add(CellRange range, DataValidationType type, ValueObject criteria) => Add(range, type, criteria?.ToString());
        public void Clear() => _items.Clear();
        public IEnumerator<DataValidation> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public enum ConditionalFormattingSpecialCondition { ContainBlanks, ContainNonBlanks, ContainErrors, ContainNonErrors }

    /// <summary>A conditional formatting rule: the cells, the condition and the formatting applied when it holds.</summary>
    public class SpecialConditionalFormatting
    {
        internal SpecialConditionalFormatting(CellRange range, ConditionalFormattingSpecialCondition condition, FormatData start)
        {
            Range = range; Condition = condition; Formatting = new Formatting(start);
        }
        public CellRange Range { get; }
        public ConditionalFormattingSpecialCondition Condition { get; }
        public Formatting Formatting { get; }
    }

    public class ConditionalFormattingCollection : IEnumerable<SpecialConditionalFormatting>
    {
        private readonly List<SpecialConditionalFormatting> _items = new List<SpecialConditionalFormatting>();
        public int Count => _items.Count;
        public SpecialConditionalFormatting AddSpecialConditionalFormatting(CellRange range, ConditionalFormattingSpecialCondition condition)
        {
            var f = new SpecialConditionalFormatting(range, condition, new FormatData());
            _items.Add(f);
            return f;
        }
        public void Clear() => _items.Clear();
        public IEnumerator<SpecialConditionalFormatting> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public enum CustomCellInplaceEditorType { Custom, ComboBox, CheckBox, DateEdit }

    /// <summary>An in-place editor the spreadsheet control shows for cells of a range (e.g. a combo box with comma-separated items).</summary>
    public class CustomCellInplaceEditor
    {
        internal CustomCellInplaceEditor(CellRange range, CustomCellInplaceEditorType editorType, string value)
        {
            Range = range; EditorType = editorType; Value = value;
        }
        public CellRange Range { get; }
        public CustomCellInplaceEditorType EditorType { get; }
        public string Value { get; }
    }

    public class CustomCellInplaceEditorCollection : IEnumerable<CustomCellInplaceEditor>
    {
        private readonly List<CustomCellInplaceEditor> _items = new List<CustomCellInplaceEditor>();
        public int Count => _items.Count;
        public CustomCellInplaceEditor Add(CellRange range, CustomCellInplaceEditorType editorType, string value)
        {
            var e = new CustomCellInplaceEditor(range, editorType, value);
            _items.Add(e);
            return e;
        }
        public void Clear() => _items.Clear();
        public IEnumerator<CustomCellInplaceEditor> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
