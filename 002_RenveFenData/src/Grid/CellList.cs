/*
 * A list of Cell objects whose base XmlList receives "cl", created either empty or from existing
 * cells.
 */
using System.Collections.Generic;
using RenveFen.Utilities;

namespace RenveFen.Data.Grid
{
    public class CellList : XmlList<Cell>
    {
        #region Constructor

        public CellList() : base("cl")
        { }

        public CellList(IList<Cell> cells) : base("cl", cells)
        { }
        #endregion
    }
}
