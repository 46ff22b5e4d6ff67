using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using RenveFen.Logic.Reporting.Base;
using static MoreLinq.Extensions.ForEachExtension;

namespace RenveFen.Logic.Reporting
{
    /// <summary>
    /// Represents a laxed-typing data item.
    /// </summary>
    public class Item : CodedReportObjectWithColumnGroups, IEquatable<Item>
    {
        private readonly Group _Parent;
        protected readonly DataList _Data;

        /// <summary>
        /// Gets the code parent of the <see cref="Item"/>.
        /// </summary>
        public Group Parent
        {
            get { return _Parent; }
        }

        /// <summary>
        /// Gets the <see cref="Logic.Reporting.Data"/> enumerator.
        /// </summary>
        public IEnumerable<Data> Data
        {
            get { return _Data; }
        }

        /// <summary>
        /// Indexes a <see cref="Data"/> instance by <see cref="Column"/>.
        /// </summary>
        /// <param name="column">The <see cref="Column"/> to index by.</param>
        /// <returns>The <see cref="Data"/> instance for the requested <see cref="Column"/>.</returns>
        [IndexerName("Index")]
        public Data this[Column column]
        {
            get { return _Data[column]; }
            // Resolves the column's position through three Parent hops to the owning column group
            // list, so the column must belong to a list reached that way; the getter instead looks
            // the column up directly in the data list.
            set { SetData(column.Parent.Parent.Parent.IndexOf(column), value); }
        }

        private Item() : base(null, null, null)
        {
        }

        /// <summary>
        /// Initialises a new <see cref="Item"/>.
        /// </summary>
        /// <param name="parent">The parent for the <see cref="Item"/>.</param>
        /// <param name="code">The code for the <see cref="Item"/>.</param>
        /// <param name="name">The name for the <see cref="Item"/>.</param>
        /// <param name="columnGroups">The <see cref="Item"/>'s owning <see cref="ColumnGroupList"/>.</param>
        /// <param name="metaData">The meta-data for the <see cref="Item"/>.</param>
        public Item(Group parent, string code, string name, ColumnGroupList columnGroups, params object[] metaData)
            : base(code, name, columnGroups, metaData)
        {
            _Parent = parent;
            // The data list takes the item's code, the name "(data)" and the same column group
            // list the item uses.
            _Data = new DataList(this, code, "(data)", columnGroups);
        }

        /// <summary>
        /// Adds a value to the <see cref="Item"/>'s internal <see cref="DataList"/>.
        /// </summary>
        /// <param name="value">The value to add.</param>
        /// <param name="valueType">The underlying <see cref="Type"/> of the value to add.</param>
        /// <param name="metaData">The metadata to use with the value (if any).</param>
        /// <returns>The added value.</returns>
        public Data AddData(object value, Type valueType, params object[] metaData)
        {
            // Uses the current count as the position, so the value goes after every existing
            // entry.
            return SetData(_Data.Count, value, valueType, metaData);
        }

        /// <summary>
        /// Sets a pre-prepared <see cref="Data"/> instance to the <see cref="Item"/>'s internal <see cref="DataList"/>. Note that this method does NOT check that the new <see cref="Data"/> instance is of the correct type.
        /// </summary>
        /// <param name="index">The index in the <see cref="DataList"/> prior to which the new <see cref="Data"/> instance should be added.</param>
        /// <param name="data">The <see cref="Data"/> instance to add.</param>
        /// <returns>The added <see cref="Data"/> instance.</returns>
        public Data SetData(int index, Data data)
        {
            // Builds a fresh Data owned by this item's list from the given instance's value, type
            // and metadata, rather than storing the passed instance itself.
            return SetData(index, data.Value, data.ValueType, data.MetaData.Cast<object>().ToArray());
        }

        /// <summary>
        /// Sets a value to the <see cref="Item"/>'s internal <see cref="DataList"/>.
        /// </summary>
        /// <param name="index">The index in the <see cref="DataList"/> prior to which the new <see cref="Data"/> instance should be added.</param>
        /// <param name="value">The value to set.</param>
        /// <param name="valueType">The underlying <see cref="Type"/> of the value to set.</param>
        /// <param name="metaData">The metadata to use with the value (if any).</param>
        /// <returns>The added value.</returns>
        public Data SetData(int index, object value, Type valueType, params object[] metaData)
        {
            // The new Data is created with this item's data list as its owner before it is placed.
            var data = new Data(_Data, value, valueType, metaData);
            _Data.Set(index, data);

            return data;
        }

        /// <summary>
        /// Initialises the <see cref="Item"/>'s underlying <see cref="DataList"/> with default <see cref="Data"/> instances for each <see cref="Column"/> in the <see cref="ColumnGroupList"/> specified.
        /// </summary>
        /// <param name="value">The initialisation value.</param>
        /// <param name="valueType">The value type.</param>
        public void InitialiseData(object value, Type valueType)
        {
            // Sets one value per column at that column's position in the layout, so each column
            // gets the same value and type.
            ColumnGroups.Columns.ForEach(col => SetData(ColumnGroups.IndexOf(col), value, valueType));
        }

        /// <summary>
        /// Changes the <see cref="Item"/>'s underlying <see cref="ColumnGroupList"/> to the one specified.
        /// </summary>
        /// <param name="columnGroups">The new <see cref="ColumnGroupList"/>.</param>
        public override void ChangeColumnGroupList(ColumnGroupList columnGroups)
        {
            // The base layout is swapped first, then the data list is switched to the same layout,
            // so the item and its data list keep the same column layout.
            base.ChangeColumnGroupList(columnGroups);

            _Data.ChangeColumnGroupList(columnGroups);
        }

        #region IEquatable implementation

        /// <summary>
        /// Determines if the <see cref="Item"/> instance is equal to another.
        /// </summary>
        /// <param name="other">The other <see cref="Item"/> instance to compare to.</param>
        /// <returns>True if equal, false if not.</returns>
        public bool Equals(Item other)
        {
            // Items are equal only when they share the very same ColumnGroupList instance and have
            // equal codes; two items with the same code under separate but identical layouts are
            // not equal, and the name and data values are ignored.
            return other is null ? false : ReferenceEquals(ColumnGroups, other.ColumnGroups) ? Code.Equals(other.Code) : false;
        }

        /// <summary>
        /// Determines if the <see cref="Item"/> instance is equal to another object.
        /// </summary>
        /// <param name="obj">The object to compare to.</param>
        /// <returns>True if equal, false if not.</returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as Item);
        }

        /// <summary>
        /// Gets the hash code for the <see cref="Item"/>.
        /// </summary>
        /// <returns>The hash code for the <see cref="Item"/>.</returns>
        public override int GetHashCode()
        {
            // Hashes the same pair that Equals compares, the column group list and the code, so
            // equal items always give equal hash codes.
            return Tuple.Create(ColumnGroups, Code).GetHashCode();
        }

        #endregion
    }
}
