// Stand-in for SpreadsheetGear: workbook undo history switch, external-link options, custom XML parts and
// defined names (IRange.Name). Only the members RenveFen calls (Client WorkbookControl.PropertiesAndWorkbookEvents.cs / WorkbookControl.DataSheetMenuHandlers.cs), written
// from those callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SpreadsheetGear
{
    public interface IWorkbookHistory
    {
        /// <summary>Whether changes to the workbook are recorded for undo.</summary>
        bool IsEnabled { get; set; }
    }

    public interface IExternalWorkbooksOptions
    {
        /// <summary>True: workbooks referenced by external links are not loaded.</summary>
        bool SkipLoad { get; set; }
    }

    public interface IExternalOptions
    {
        IExternalWorkbooksOptions Workbooks { get; }
    }

    public interface IWorkbookOptions
    {
        IExternalOptions External { get; }
    }

    public interface ICustomXmlPart
    {
        string Name { get; }
        /// <summary>The text the part holds.</summary>
        string CustomXml { get; set; }
    }

    public interface ICustomXmlParts
    {
        int Count { get; }
        ICustomXmlPart this[int index] { get; }
        /// <summary>Adds an empty part with the name at the end, removing an earlier part of that name.</summary>
        ICustomXmlPart AddOrReplaceXmlPart(string name);
    }

    public partial interface IWorkbook
    {
        IWorkbookHistory History { get; }
        IWorkbookOptions Options { get; }
        ICustomXmlParts CustomXmlParts { get; }
    }

    public partial interface IRange
    {
        /// <summary>The defined name whose range is exactly this range (null if none).</summary>
        string Name { get; }
    }

    internal sealed partial class Workbook
    {
        private readonly WorkbookHistory history = new WorkbookHistory();
        private readonly WorkbookOptions options = new WorkbookOptions();
        private readonly CustomXmlPartList customXmlParts = new CustomXmlPartList();

        /// <summary>Defined names and the sheet and cell block each refers to.</summary>
        internal readonly Dictionary<string, (Worksheet Sheet, int Row, int Column, int RowCount, int ColumnCount)> DefinedNames =
            new Dictionary<string, (Worksheet, int, int, int, int)>(StringComparer.OrdinalIgnoreCase);

        public IWorkbookHistory History => history;
        public IWorkbookOptions Options => options;
        public ICustomXmlParts CustomXmlParts => customXmlParts;

        private sealed class WorkbookHistory : IWorkbookHistory
        {
            public bool IsEnabled { get; set; } = true;
        }

        private sealed class WorkbookOptions : IWorkbookOptions, IExternalOptions, IExternalWorkbooksOptions
        {
            public IExternalOptions External => this;
            public IExternalWorkbooksOptions Workbooks => this;
            public bool SkipLoad { get; set; }
        }

        private sealed class CustomXmlPart : ICustomXmlPart
        {
            public string Name { get; set; }
            public string CustomXml { get; set; }
        }

        private sealed class CustomXmlPartList : ICustomXmlParts
        {
            private readonly List<CustomXmlPart> parts = new List<CustomXmlPart>();
            public int Count => parts.Count;
            public ICustomXmlPart this[int index] => parts[index];

            public ICustomXmlPart AddOrReplaceXmlPart(string name)
            {
                parts.RemoveAll(p => p.Name == name);
                var part = new CustomXmlPart { Name = name, CustomXml = string.Empty };
                parts.Add(part);
                return part;
            }
        }
    }

    internal sealed partial class Range
    {
        public string Name => (sheet.Workbook as Workbook)?.DefinedNames
            .Where(n => n.Value.Sheet == sheet && n.Value.Row == Row && n.Value.Column == Column && n.Value.RowCount == RowCount && n.Value.ColumnCount == ColumnCount)
            .Select(n => n.Key).FirstOrDefault();
    }
}
