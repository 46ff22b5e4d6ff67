/*
 * Keeps per-mine gold mining tax data keyed by mine number, starting empty from the constructor.
 * Each mine is added once with its tax rate, then looked up by number or by a column identifier
 * its data applies to. Every public member opens a trace scope with its arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public class GoldMiningTaxCalc
    {
        static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(GoldMiningTaxCalc));
        readonly Dictionary<int, GoldMiningTaxCalcDataForMine> _dataStore;

        public void AddMine(int mineNo, decimal goldminingtaxrate)
        {
            using var _ = log.Trace(new { mineNo, goldminingtaxrate });

            // A repeated mine number is rejected instead of replacing the stored data.
            if (_dataStore.ContainsKey(mineNo))
            {
                throw new ArgumentException("Mine no already exists");
            }
            _dataStore.Add(mineNo, new GoldMiningTaxCalcDataForMine(mineNo, goldminingtaxrate));
        }

        public bool ContainsMine(int mineNo)
        {
            using var _ = log.Trace(new { mineNo });

            return _dataStore.ContainsKey(mineNo);
        }

        public GoldMiningTaxCalcDataForMine this[int mineNo]
        {
            get
            {
                using var _ = log.Trace(new { mineNo });

                // An unknown number throws KeyNotFoundException, so callers can check ContainsMine
                // first.
                return _dataStore[mineNo];
            }
        }

        public GoldMiningTaxCalcDataForMine GetByColumnIdentifier(string columnIdentifier)
        {
            using var _ = log.Trace(new { columnIdentifier });

            // This throws if two mines list the same column; if none does, the default pair's
            // Value is null, so null is returned.
            var x = _dataStore.SingleOrDefault(x => x.Value.ApplicableColumns.Contains(columnIdentifier)).Value;
            return x;
        }

        public GoldMiningTaxCalc()
        {
            using var _ = log.Trace();

            _dataStore = new Dictionary<int, GoldMiningTaxCalcDataForMine>();
        }
    }
}
