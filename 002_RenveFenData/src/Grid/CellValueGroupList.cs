/*
 * Keeps CellValueGroup items under the "cvgl" tag of its XmlList base and adds an indexer by group
 * name. Getting a name returns the first group whose Name matches exactly. Setting a name
 * overwrites that group in place. Both throw ArgumentException when no group matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Utilities;

namespace RenveFen.Data.Grid {
  public class CellValueGroupList : XmlList<CellValueGroup> {

    public CellValueGroupList() : base ("cvgl") {
    }

    public CellValueGroupList(IList<CellValueGroup> cellValueGroups) : base ("cvgl", cellValueGroups) {
    }

    /// <summary>
    /// Matching uses ==, so it is ordinal and case-sensitive: "Totals" does not find "totals".
    /// </summary>
    public new CellValueGroup this[string index] {
      get {
        CellValueGroup item = this.FirstOrDefault(i => i.Name == index);
        if (item == null) { // item not found
          throw new ArgumentException($"Invalid value group name: {index}");
        }
        return item;
      }
      set {
        // Find and replace matching element in the base list
        bool found = false;
        for (int i = 0; i < this.Count; i++) {
          if (this[i].Name == index) {
            // Replacing by position keeps list order, and because of the break only the first
            // match is replaced.
            this[i] = value;
            found = true;
            break;
          }
        }
        if (!found) { // item not found in base list
          throw new ArgumentException($"Invalid value group name: {index}");
        }
      }
    }

  }
}
