/*
 * Keeps an ordered list of Column objects alongside a dictionary from each column name to that
 * column's ColumnIndex, so names can be tested and resolved without scanning. The protected
 * Insert, Remove, Set and Clear overrides update the dictionary together with the base list.
 * Adding a column whose name is already in the dictionary throws InvalidOperationException. The
 * string indexer scans the list itself, while ColumnIndex and ContainsColumnName read only the
 * dictionary.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.Grid
{
	public class ColumnList : XmlList<Column>
	{
		/// <summary>
		/// Keys are column names; each value is the ColumnIndex recorded when that column was
		/// inserted or set.
		/// </summary>
		private readonly Dictionary<string, int> columnNameMap;

		public ColumnList()
			: base("cl")
		{
			log.TraceEnter();
			columnNameMap = new Dictionary<string, int>();
			log.TraceLeave();
		}

		public ColumnList(IList<Column> columns)
			: base("cl", columns)
		{
			log.TraceEnter(columns);
			columnNameMap = new Dictionary<string, int>();
			foreach (var column in this)
			{
				// A duplicate name in the supplied list stops construction.
				if (columnNameMap.ContainsKey(column.ColumnName))
					throw new InvalidOperationException("There is already a column with the specified name");
				columnNameMap[column.ColumnName] = column.ColumnIndex;
			}
			log.TraceLeave();
		}

		public Column this[String index]
		{
			get
			{
				log.TraceEnter(index);
				// Names are compared exactly and the first match wins; an unknown name throws
				// ArgumentException instead of returning null.
				Column column = this.FirstOrDefault<Column>(i => i.ColumnName == index);
				if (column == null)
					throw new ArgumentException(String.Format("Invalid column name: {0}", index));
				log.TraceLeave(column);
				return column;
			}
			set
			{
				log.TraceEnter(index, value);
				var found = false;
				for (var i = 0; i < this.Count; i++)
					if (this[i].ColumnName == index)
					{
						// Assigning through the integer indexer goes through SetItem, so the name
						// dictionary is updated as well.
						this[i] = value;
						found = true;
						break;
					}
				if (!found)
					throw new ArgumentException(String.Format("Invalid column name: {0}", index));
				log.TraceLeave();
			}
		}

		protected override void ClearItems()
		{
			log.TraceEnter();
			base.ClearItems();
			columnNameMap.Clear();
			log.TraceLeave();
		}

		protected override void InsertItem(
			Int32 index,
			Column item)
		{
			log.TraceEnter(index, item);
			// The check runs before the base insert, so a rejected column leaves both the list and
			// the dictionary unchanged.
			if (columnNameMap.ContainsKey(item.ColumnName))
				throw new InvalidOperationException("There is already a column with the specified name");
			base.InsertItem(index, item);
			columnNameMap[item.ColumnName] = item.ColumnIndex;
			log.TraceLeave();
		}

		protected override void RemoveItem(Int32 index)
		{
			log.TraceEnter(index);
			// get the column, then remove its key from the name mapping
			var col = this[index];
			base.RemoveItem(index);
			columnNameMap.Remove(col.ColumnName);
			log.TraceLeave();
		}

		protected override void SetItem(Int32 index, Column item)
		{
			log.TraceEnter(index, item);
			// The old column is read first so its name can be dropped and its ColumnIndex reused;
			// replacing column "A" at position 2 with "B" maps "B" to A's ColumnIndex.
			var col = this[index];
			base.SetItem(index, item);
			columnNameMap.Remove(col.ColumnName);
			columnNameMap[item.ColumnName] = col.ColumnIndex;
			log.TraceLeave();
		}

		public Int32 ColumnIndex(String name)
		{
			log.TraceEnter(name);
			// An unknown name throws KeyNotFoundException from the dictionary.
			var result = columnNameMap[name];
			log.TraceLeave(result);
			return result;
		}

		public Boolean ContainsColumnName(String name)
		{
			log.TraceEnter(name);
			var result = columnNameMap.ContainsKey(name);
			log.TraceLeave(result);
			return result;
		}

		static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(ColumnList));
	}
}
