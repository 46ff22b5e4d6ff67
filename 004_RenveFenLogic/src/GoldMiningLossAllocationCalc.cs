/*
 * Keeps one item per mine number, created by AddMine, and finds items either by number or by a
 * column identifier listed in their ApplicableColumns.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenveFen.Logic
{
    /// <summary>
    /// ex ref XBKS sheet 
    /// </summary>
    public class GoldMiningLossAllocationCalc
    {
        private readonly Dictionary<int, GoldMiningLossAllocationCalcItem> _dataStore = new Dictionary<int, GoldMiningLossAllocationCalcItem>();

        public void AddMine(int mineNo) {
            // Checking first gives a clear message for a duplicate mine number.
            if (_dataStore.ContainsKey(mineNo))
            {
                throw new ArgumentException("Mine no already exists");
            }
            _dataStore.Add(mineNo, new GoldMiningLossAllocationCalcItem(mineNo));
        }

        public bool ContainsMine(int mineNo) {
            return _dataStore.ContainsKey(mineNo);
        }

        public GoldMiningLossAllocationCalcItem this[int mineNo]
        {
            get
            {
                // An unknown mine number throws KeyNotFoundException.
                return _dataStore[mineNo];
            }
        }

        // es: column id: "DH5:DH12" 
        public GoldMiningLossAllocationCalcItem GetByColumnIdentifier(string columnIdentifier)
        {
            // More than one matching item throws InvalidOperationException; with no match the
            // default pair's Value is null, so null is returned.
            var res = _dataStore
                .SingleOrDefault(x => x.Value.ApplicableColumns.Contains(columnIdentifier));
            return res.Value;
        }
    }
}
