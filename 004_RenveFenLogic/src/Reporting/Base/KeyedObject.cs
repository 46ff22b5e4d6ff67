/*
 * Keeps the base list of coded items together with a dictionary from each item's code to the item,
 * so items can be found by code as well as by position. Add, Set and Unset each change the
 * dictionary before calling the base list, which keeps codes unique. IndexOf by item goes through
 * the code lookup.
 */
using System;
using System.Collections.Generic;

namespace RenveFen.Logic.Reporting.Base
{
    public abstract class KeyedObject<T> : ListObject<T> where T : CodedReportObject
    {

        private readonly Dictionary<String, T> _KeyedData;

        public T this[String code]
        {
            get
            {
                // An unknown code returns default(T), which is null here, instead of throwing.
                return _KeyedData.ContainsKey(code) ? _KeyedData[code] : default(T);
            }
        }

        protected KeyedObject()
            : base()
        {
            _KeyedData = new Dictionary<String, T>();
        }

        public KeyedObject(String code, String name, params Object[] metaData)
            : base(code, name, metaData)
        {
            _KeyedData = new Dictionary<String, T>();
        }

        public Int32 IndexOf(String code)
        {
            // Returns -1 when the code is unknown. Otherwise it returns the position the base list
            // gives for the stored item.
            return _KeyedData.ContainsKey(code) ? base.IndexOf(_KeyedData[code]) : -1;
        }

        public override String ToString()
        {
            return Code + ": " + Name;
        }

        #region Overrides

        public override void Add(T item)
        {
            // A duplicate code throws from Dictionary.Add here, before the base list sees the
            // item.
            _KeyedData.Add(item.Code, item);
            base.Add(item);
        }

        public override void Set(Int32 index, T item)
        {
            // The new item's code replaces the code of whatever was at that index; a code held by
            // another item throws here before anything changes.
            T previous = Items.ContainsKey(index) ? Items[index] : default(T);
            Boolean hasPrevious = !Equals(previous, default(T));
            // When the code is unchanged, the entry is overwritten in place, because Add would
            // throw on the existing key.
            if (hasPrevious && previous.Code == item.Code)
            {
                _KeyedData[item.Code] = item;
            }
            else
            {
                _KeyedData.Add(item.Code, item);
                if (hasPrevious)
                {
                    // The old code is removed only after the Add succeeds, so a failed Add leaves
                    // the old mapping.
                    _KeyedData.Remove(previous.Code);
                }
            }
            base.Set(index, item);
        }
        
        public override T Unset(Int32 index)
        {
            if (Items.ContainsKey(index))
            {
                T item = Items[index];

                // An empty slot has no code to drop from the dictionary. The base Unset still runs
                // for that index.
                if (Equals(item, default(T)))
                {
                    base.Unset(index);

                    return default(T);
                }

                _KeyedData.Remove(item.Code);
                return base.Unset(index);
            }

            return default(T);
        }

        public override Int32 IndexOf(T item)
        {
            // Matching is by code, so a different instance with an equal code gets the stored
            // item's position.
            return IndexOf(item.Code);
        }

        #endregion

    }
}
