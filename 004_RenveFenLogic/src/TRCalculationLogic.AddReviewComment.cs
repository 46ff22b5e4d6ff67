#if OTHER_VERSION // global usings naming RenveFen.Uplift.* namespaces that exist nowhere; in force they would import RenveFen.Data and the Entities into every file
global using System;
global using System.Collections.Generic;
global using System.Data;
global using System.Linq;
global using System.Text;
global using System.Threading.Tasks;
global using System.Data.Entity;
global using System.Diagnostics;
global using RenveFen.Data;
global using RenveFen.Framework.Model;
global using RenveFen.Framework.Model.Entities;
global using RenveFen.Uplift;
global using RenveFen.Utilities;
global using RenveFen.Uplift.Module;
global using RenveFen.Uplift.Item.Adjustment;
global using RenveFen.Uplift.Item.Calculation;
global using RenveFen.Uplift.ItemParameter.ValueByOtherItemClass;
#endif
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Data.Entity;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using UnitsNet;
using RenveFen.Utilities;
using RenveFen.Logic.Global;
using CalculationType = RenveFen.Framework.Model.Entities.CalculationType;

namespace RenveFen.Logic
{
    public static partial class TRCalculationLogic
    {
        /// <summary>
        /// Add Review Comment Item row.
        /// </summary>
        public static async Task AddReviewComment(IRenveFenDbContext db, int trYearID, string calculationType, int calculationGroupID, long? calculationItemID, string comment, LockInfo lockInfo)
        {
            // The lock is taken outside the try, so a failed acquire never reaches the release in
            // finally.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                CalculationType calcType = DatabaseSelector.SelectCalculationTypeByCode(db, calculationType);
                TRReviewComment reviewComment = DatabaseSelector.SelectTRReviewCommentsByTRYearAndCalcType(db, trYearID, calcType.CalculationTypeID).FilterByItem(calculationGroupID, calculationItemID);
                // A CreatedByUserID of zero marks that no header exists yet for this year,
                // calculation type, group and item, so a new one must be created.
                bool addNew = reviewComment.CreatedByUserID == 0;
                List<TRReviewCommentItem> reviewCommentItems = new List<TRReviewCommentItem>();

                // Items are loaded only for an existing header. A new header keeps the empty list,
                // so its first entry gets sequence 1.
                if (!addNew)
                {
                    reviewCommentItems = DatabaseSelector.SelectTRReviewCommentItems(db, reviewComment.TRReviewCommentID);
                }

                if (addNew)
                {
                    reviewComment = db.TRReviewComment.Create();
                    db.TRReviewComment.Add(reviewComment);
                    LogLogic.LogChange(db.TransactionID, reviewComment.TRReviewCommentID, lockInfo.UserID, reviewComment,
                        c =>
                        {
                            c.TRYearID = trYearID;
                            c.CalculationTypeID = calcType.CalculationTypeID;
                            c.CalculationGroupID = calculationGroupID;
                            c.CalculationItemID = calculationItemID;
                        });
                    await db.SaveChangesAsync();
                }

                int sequence = 1;

                if (reviewCommentItems.Count > 0)
                {
                    // Numbering follows the highest existing Sequence rather than the count, so
                    // gaps do not cause reuse: existing 1, 2 and 5 give 6.
                    sequence = reviewCommentItems.Max(rc => rc.Sequence) + 1;
                }

                TRReviewCommentItem reviewCommentItem = db.TRReviewCommentItem.Create();
                db.TRReviewCommentItem.Add(reviewCommentItem);

                LogLogic.LogChange(db.TransactionID, reviewCommentItem.TRReviewCommentItemID, lockInfo.UserID, reviewCommentItem,
                    rci =>
                    {
                        rci.TRReviewCommentID = reviewComment.TRReviewCommentID;
                        rci.Sequence = sequence;
                        rci.Comment = comment;
                    });
                await db.SaveChangesAsync();
            }
            finally
            {
                // A single-use lock is released even when a step above throws. Other locks stay
                // with the caller.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
    }
}
