/*
 * A report list whose capacity is the total number of columns across its column groups, rather
 * than the number of items it holds. Adds and sets past that capacity throw, and unsets past it
 * return default. A Column finds its item through the group list's index.
 */
using System;
using System.Linq;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic.Reporting.Base
{
    public abstract class ListObjectWithColumnGroups<T> : ListObject<T> where T : ReportObject
    {
        private ColumnGroupList columnGroups;
        public ColumnGroupList ColumnGroups
        {
            get => this.columnGroups;
            private set => this.columnGroups = value;
        }

        /// <summary>
        /// This is the capacity, not the stored item count; for example, groups with 2 and 3
        /// columns give 5.
        /// </summary>
        public override int Count => this.ColumnGroups.Sum(cg => cg.Columns.Count);

        public T this[Column column]
        {
            // The column's position comes from ColumnGroups.IndexOf and goes to the int indexer.
            get => this[this.ColumnGroups.IndexOf(column)];
        }

        protected ListObjectWithColumnGroups()
        {
        }

        protected ListObjectWithColumnGroups(string code, string name, ColumnGroupList columnGroups, params object[] metaData) : base(code, name, metaData)
        {
            this.ColumnGroups = columnGroups;
        }

        public override void Add(T item)
        {
            // Throws when there are no columns, or when the last key in Items already equals Count
            // - 1, as key 4 does with 5 columns.
            if (this.Count == 0 || (this.Items.Count > 0 && this.Items.Keys.Last() == this.Count - 1))
            {
                throw new IndexOutOfRangeException("Cannot add more items than the number of columns");
            }
            else
            {
                base.Add(item);
            }
        }


        public override void Set(int index, T item)
        {
            if (index >= this.Count)
            {
                throw new IndexOutOfRangeException("Cannot add more items than the number of columns");
            }
            else
            {
                base.Set(index, item);
            }
        }


        public override T Unset(int index)
        {
            // An index at or past the capacity returns default without reaching the base list.
            if (index < this.Count)
            {
                return base.Unset(index);
            }
            else
            {
                return default(T);
            }
        }


        public void ChangeColumnGroupList(ColumnGroupList columnGroups)
        {
            // Only the groups are replaced here, so Count changes while stored items stay as they
            // are.
            this.ColumnGroups = columnGroups;
        }
    }
}
