/*
 * Holds a named group of cell values, with a flag for whether any value is allowed, and orders
 * groups by Name; it passes "cvg" to its XmlObject base.
 */
using System;
using System.Collections.Generic;
using RenveFen.Utilities;

namespace RenveFen.Data.Grid {
  public class CellValueGroup : XmlObject, IComparable<CellValueGroup> {

    public string Name;
    public bool AllowAnyValue;
    public List<CellValue> ValueList;

    public CellValueGroup() : base("cvg") {
      ValueList = new List<CellValue>();
    }

    public int CompareTo(CellValueGroup other) {
      // Groups are compared culture-invariantly, and a null Name sorts before any non-null name.
      return String.Compare(Name, other.Name, StringComparison.InvariantCulture);
    }
  }
}
