/*
 * Holds items keyed by index, with the number of allowed items set by the total column count of
 * its column groups; Add, Set and Unset check indexes against that count.
 */
using System.Linq;

namespace RenveFen.Logic.Reporting.Base
{
	public abstract class KeyedObjectWithColumnGroups<T> : KeyedObject<T>
		where T : CodedReportObject
	{
		#region Properties

		private ColumnGroupList columnGroups;
		public ColumnGroupList ColumnGroups
		{
			get => columnGroups;
			private set => columnGroups = value;
		}

		/// <summary>
		/// Sums columns over every group, so groups of 2 and 3 columns give a capacity of 5.
		/// </summary>
		public override int Count => ColumnGroups.Sum(cg => cg.Columns.Count);

		#endregion
		#region Constructors

		protected KeyedObjectWithColumnGroups()
		{
		}

		protected KeyedObjectWithColumnGroups(string code, string name, ColumnGroupList columnGroups, params object[] metaData)
			: base(code, name, metaData)
		{
			ColumnGroups = columnGroups;
		}

		#endregion
		#region Items manipulation

		public override void Add(T item)
		{
			int count = Count;
			// Refuses when there are no columns, or when the last key already equals count - 1
			// (with 5 columns, a last key of 4 throws).
			if (count == 0 || Items.Count > 0 && Items.Keys.Last() == count - 1) throw new System.IndexOutOfRangeException("Cannot add more items than the number of columns");
			base.Add(item);
		}

		public override void Set(int index, T item)
		{
			if (index >= Count) throw new System.IndexOutOfRangeException("Cannot add more items than the number of columns");
			base.Set(index, item);
		}

		public override T Unset(int index)
		{
			// Out-of-range indexes return default instead of throwing, unlike Set.
			return index < Count ? base.Unset(index) : default;
		}

		#endregion
		#region Methods

		public T this[Column column] => this[ColumnGroups.IndexOf(column)];

		/// <summary>
		/// Existing items are not rechecked, so keys may now exceed the new Count.
		/// </summary>
		public void ChangeColumnGroupList(ColumnGroupList columnGroups)
		{
			ColumnGroups = columnGroups;
		}

		#endregion
	}
}
