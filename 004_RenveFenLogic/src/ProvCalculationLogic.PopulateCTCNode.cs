using System;
using System.Data.Entity;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using NJsonSchema.Annotations;

using RenveFen.Utilities;
using ProvEstimationType = RenveFen.Framework.Model.Entities.ProvEstimationType;

namespace RenveFen.Logic
{
   /// <summary>
    /// Contains logic for calculating the price tax components
    /// </summary>
    public static partial class ProvCalculationLogic
    {
        #region Private Methods

        /// <summary>
        /// Updates the values of the specified CTCItem and logs the change
        /// </summary>
        /// <param name="item">The CTCItem whose values are to be updated</param>
        /// <param name="estimationType">The RTC CTC estimation type</param>
        /// <param name="value">The CTC value</param>
        /// <param name="provValue">The provisional CTC value</param>
        /// <param name="db">The database context</param>
        /// <param name="lockInfo">The lock information of the current user</param>
        /// <returns>True if the item's values changed</returns>
        private static bool populateCTCNode(ProvCTCItem item, ProvEstimationType estimationType, decimal value, decimal provValue, IRenveFenDbContext db, LockInfo lockInfo)
        {
            bool retVal = false;

            // The change test is made against the raw value and provValue, not the estimation-type
            // adjusted ones, so an item can be logged and rewritten even when the stored values
            // end up zero.
            if (ProvCalculationLogic.provCTCItemChange(item 
                                , value
                                , null
                                , provValue
                                , null))
            {
                retVal = true;
                // The write happens inside LogChange so the change is recorded against the current
                // transaction, item and user.
                LogLogic.LogChange(db.TransactionID, item.ProvCTCItemID, lockInfo.UserID, item, x => {
                    // When the estimation type does not use accrual, the stored value is forced to
                    // 0 rather than left as it was; e.g. value 120 with UseAccrual false stores 0.
                    x.CalculationValue = estimationType.UseAccrual ? value : 0; //unbudgeted makes no change to CTC value
                    x.ProvCalculationValue = estimationType.UseEstimate ? provValue : 0; //unbudgeted makes no change to CTC value
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });
            }

            // False means the item was left untouched and nothing was logged.
            return retVal;
        }

        #endregion Private Methods
    }
}
