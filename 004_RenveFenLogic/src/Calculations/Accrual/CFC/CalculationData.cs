/*
 * Holds one calculation's header, groups, items and review comments, plus a growable list of value
 * records keyed by group id and item id. The constructor keeps groups, items and comments as given
 * but copies the values into a private list, so appending to it never touches the caller's
 * sequence. Each property getter opens a trace scope and returns its field.
 * FindOrCreateValueByGroupAndItemId reads that list through Values and appends a new record when
 * the key is missing, so later calls with the same key return the same object.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;



namespace RenveFen.Logic.Calculations.Accrual.CFC
{
    public class CalculationData
    {
        private static LoggerAdapter _trace = LogManagerAdapter.GetLogger(typeof(CalculationData));


        #region Properties

        private readonly CalcHeader _header;
        /// <summary>
        /// Not readonly: this list grows as FindOrCreateValueByGroupAndItemId adds missing records.
        /// </summary>
        private List<CTCItem> _values;
        private readonly IEnumerable<CalculationGroup> _groups;
        private readonly IEnumerable<CalculationItem> _items;
        private readonly IEnumerable<CalcReviewComment> _reviewComments;

        #endregion


        #region Constructors

        public CalculationData(CalcHeader header, IEnumerable<CalculationGroup> groups, IEnumerable<CalculationItem> items, IEnumerable<CTCItem> values, IEnumerable<CalcReviewComment> reviewComments)
        {
            using (_trace.Scope(header, groups, items, values, reviewComments))
            {
                // Groups, items, values and review comments must be non-null, or an
                // ArgumentNullException is thrown; the header is stored without a check and may be
                // null.
                _groups = groups ?? throw new ArgumentNullException (nameof(groups));
                _items = items ?? throw new ArgumentNullException (nameof(items));
                // Copying into a new list gives this class its own collection that later additions
                // can extend.
                _values = new List<CTCItem> (values ?? throw new ArgumentNullException (nameof(values)));
                _header = header;
                _reviewComments = reviewComments ?? throw new ArgumentNullException(nameof(reviewComments));
            }
        }
        #endregion


        #region Public Methods

        public CalcHeader Header
        {
            get
            {
                using (_trace.Scope(TraceLevel.AU))
                {
                    return _header;
                }
            }
        }

        public IEnumerable<CalculationGroup> Groups
        {
            get
            {
                using (_trace.Scope(TraceLevel.AU))
                {
                    return _groups;
                }
            }
        }

        public IEnumerable<CalculationItem> Items
        {
            get
            {
                using (_trace.Scope(TraceLevel.AU))
                {
                    return _items;
                }
            }
        }

        /// <summary>
        /// <see cref="CTCItem"/>
        /// </summary>
        public IEnumerable<CTCItem> Values
        {
            get
            {
                using (_trace.Scope(TraceLevel.AU))
                {
                    return _values;
                }
            }
        }

        public IEnumerable<CalcReviewComment> ReviewComments
        {
            get
            {
                using (_trace.Scope(TraceLevel.AU))
                {
                    return _reviewComments;
                }
            }
        }


        public CTCItem FindOrCreateValueByGroupAndItemId(int calculationGroupId, long? calculationItemId)
        {
            using (_trace.Scope(calculationGroupId, calculationItemId))
            {
                // SingleOrDefault throws if two records share a key. Lifted equality makes a null
                // item id match only records whose item id is also null, so (3, null) finds the
                // group 3 record with no item.
                var item = Values?.SingleOrDefault(x => x.CalculationGroupID == calculationGroupId &&
                                                        x.CalculationItemID == calculationItemId);

                if (item == null)
                {
                    item = new CTCItem
                    {
                        CalculationGroupID = calculationGroupId,
                        CalculationItemID = calculationItemId
                    };

                    if (_values == null)
                    {
                        _values = new List<CTCItem>();
                    }
                    // Values returns this same list, so the new record is found by the next
                    // lookup.
                    _values.Add(item);
                }

                return item;
            }
        }

        #endregion
    }
}
