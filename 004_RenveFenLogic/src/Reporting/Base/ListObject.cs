/*
 * Keeps report objects in a sparse list whose entries live in a SortedList keyed by position. Any
 * position below the highest key that has no entry reads as default(T). Count, the indexer and
 * enumeration treat the list as dense up to that highest key, while ActualCount and ActualItems
 * expose only the stored entries. Add appends after the highest key, Set and Unset place or drop
 * entries at any non-negative position, and IndexOf searches only the stored entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic.Reporting.Base
{
    public abstract class ListObject<T> : CodedReportObject, IEnumerable<T> where T : ReportObject
    {
        readonly static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(ListObject<T>));

        /// <summary>
        /// Keys are positions, and the sorted order lets Keys.Last() return the highest position
        /// directly.
        /// </summary>
        private readonly SortedList<int, T> items;

        protected SortedList<int, T> Items
        {
            get
            {
                if (logger.IsTraceEnabled()) logger.Trace();
                return this.items;
            }
        }

        public virtual int Count
        {
            get
            {
                if (logger.IsTraceEnabled()) logger.Trace();

                // always include all keys, up to the max
                if (this.Items.Count == 0) return 0;
                // For example, keys {0, 3} give a Count of 4, with positions 1 and 2 unset.
                return this.Items.Keys.Last() + 1;
            }
        }

        public int ActualCount
        {
            get
            {
                if (logger.IsTraceEnabled()) logger.Trace();
                return this.Items.Count;
            }
        }

        public IReadOnlyDictionary<int, T> ActualItems
        {
            get
            {
                if (logger.IsTraceEnabled()) logger.Trace();
                // The ReadOnlyDictionary wraps the live list instead of copying it, so later Set
                // or Unset calls show through it.
                return new ReadOnlyDictionary<int, T>(this.Items);
            }
        }

        public T this[int index]
        {
            get
            {
                if (logger.IsTraceEnabled()) logger.Trace(index);

                // check absolute range against the Count
                if (index > this.Count)
                    throw new IndexOutOfRangeException(String.Format("Index {0} is invalid", index));

                // if the index is not in the list, it is unset, and its default value is returned
                T result = this.Items.ContainsKey(index)
                    ? this.Items[index]
                    : default(T);

                if (logger.IsTraceEnabled()) logger.Trace(result);

                return result;
            }
            set
            {
                if (logger.IsTraceEnabled()) logger.Trace(index, value);
                this.Set(index, value);
            }
        }

        protected ListObject() : base()
        {
            if (logger.IsTraceEnabled()) logger.Trace();
            this.items = new SortedList<int, T>();
        }

        protected ListObject(string code, string name, params object[] metaData)
            : base(code, name, metaData)
        {
            if (logger.IsTraceEnabled()) logger.Trace(code, name, metaData);
            this.items = new SortedList<int, T>();
        }

        #region IEnumerable<T> Members

        public IEnumerator<T> GetEnumerator()
        {
            if (logger.IsTraceEnabled()) logger.Trace();
            // MUST return a copy of the enumerator
            if (this.Items.Count == 0) yield break;
            // Walks every position up to the highest key so that gaps come out as default(T) in
            // order, which matches Count.
            var max = this.Items.Keys.Last();
            for (int i = 0; i <= max; i++)
            {
                if (this.Items.ContainsKey(i))
                    yield return this.Items[i];
                else
                    yield return default(T);
            }
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            // MUST return a copy of the enumerator
            return this.GetEnumerator();
        }

        #endregion

        #region Members

        public virtual void Add(T item)
        {
            if (logger.IsTraceEnabled()) logger.Trace(item);

            // Starting at -1 makes the first Add on an empty list land at position 0. With keys
            // {0, 5}, the next Add goes to 6 and the gaps stay as they are.
            int index = -1;
            if (this.Items.Keys.Count > 0)
                index = this.Items.Keys.Last();

            this.Items[index + 1] = item;
        }

        public virtual void Set(int index, T item)
        {
            if (logger.IsTraceEnabled()) logger.Trace(index, item);

            // set should operate independently of count
            if (index < 0)
                throw new IndexOutOfRangeException(String.Format("Index {0} is invalid", index));

            // A position past the current end creates a gap and raises Count to index + 1.
            this.Items[index] = item;
        }

        public virtual T Unset(int index)
        {
            if (logger.IsTraceEnabled()) logger.Trace(index);

            // unset should operate independently of count
            if (index < 0)
                throw new IndexOutOfRangeException(String.Format("Index {0} is invalid", index));

            // The SortedList indexer throws KeyNotFoundException for an unset position, so nothing
            // is removed in that case. Removing the highest key lowers Count.
            var result = this.Items[index];
            this.Items.Remove(index);

            if (logger.IsTraceEnabled()) logger.Trace(result);

            return result;
        }

        public virtual int IndexOf(T item)
        {
            if (logger.IsTraceEnabled()) logger.Trace(item);
            var result = this.Items
                .Select(i => (KeyValuePair<int, T>?) i)
                .FirstOrDefault(i => EqualityComparer<T>.Default.Equals(i.Value.Value, item));

            if (!result.HasValue) return -1;
            var r = result.Value.Key;
            if (logger.IsTraceEnabled()) logger.Trace(r);
            return r;
        }

        #endregion
    }
}
