/*
 * Describes one grid column: its index, type, name, widths, value type, display settings and
 * attached data, under the "c" tag. Columns sort by ColumnIndex. The static Create<T> factory
 * fills the fields in one call and appends any child generators. It takes ValueType from T except
 * for image columns and raises Width to MinimumWidth when the minimum is larger.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.XtraEditors.Controls;
using RenveFen.Utilities;

namespace RenveFen.Data.Grid {
  public class Column : XmlObject, IComparable<Column> {
    public int ColumnIndex;
    public ColumnTypes ColumnType; // Must be a non-nullable value type!
    public string ColumnName;
    public string HeaderText; // May be null
    public string Image; // May be null
    public StyleName? DefaultColumnStyle; // May be null
    public bool? Visible; // May be null
    public bool? ReadOnly; // May be null
    public bool? Frozen; // May be null
    public int Width;
    public int BaseWidth;
    public int MinimumWidth;
    public DataGridViewColumnSortMode? SortMode; // May be null
    public Type ValueType;
    public string Data;
    public Dictionary<string, object> LocalData;
    public string SystemInfoMetaData;

    public enum ColumnTypes {
      Text, Image,
      String, Normal, Label, Decimal, Standard, Spacer, Blank, None, Boolean, List, Data, Currency, CheckBox, Common,
      Advanced, BlankHeading, HeaderBlank, TextBox, Split
    }

    public Column() : base("c") {
      
    }

    public int CompareTo(Column other) {
      // The sign of the difference gives the order; for example, indexes 2 and 5 give -3, so index
      // 2 sorts first.
      return this.ColumnIndex - other.ColumnIndex;
    }

    /// <summary>
    /// T only sets ValueType, and for ColumnTypes.Image ValueType stays null. SortMode defaults to
    /// NotSortable rather than null.
    /// </summary>
    public static Column Create<T>(int index, string name, int width, ColumnTypes type = ColumnTypes.Text,
      int baseWidth = 0, int minWidth = 0, string headerText = null, string image = null,
      StyleName? defaultStyle = null, bool? visible = null, bool? readOnly = null, bool? frozen = null,
      DataGridViewColumnSortMode? sortMode = DataGridViewColumnSortMode.NotSortable,
      IEnumerable<IXmlGenerator> children = null, string sysInfoMeta = null) {
      Column col = new Column {
        ColumnIndex = index,
        ColumnType = type,
        ColumnName = name,
        Width = width,
        ValueType = type == ColumnTypes.Image ? null : typeof(T),
        BaseWidth = baseWidth,
        MinimumWidth = minWidth,
        HeaderText = headerText,
        Image = image,
        DefaultColumnStyle = defaultStyle,
        Visible = visible,
        ReadOnly = readOnly,
        Frozen = frozen,
        SortMode = sortMode,
        SystemInfoMetaData = sysInfoMeta
      };
      // A null children sequence adds nothing to the Children inherited from the base.
      if (children != null) {
        col.Children.AddRange(children);
      }
      // Width never ends below the minimum: width 40 with minWidth 60 gives Width 60, while
      // BaseWidth keeps its passed value.
      if (minWidth > width) {
        col.Width = col.MinimumWidth;
      }

      return col;
    }

  }
}
