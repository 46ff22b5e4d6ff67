/*
 * Checks, against the fake database context, how CommentsLogic.CheckValueChange treats a stored
 * comment's workflow checklist for one tax period and calculation type. Period seeds the three
 * rows the check reads, and the theory runs the check once per case and reads back the stored JSON
 * log.
 */
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Comments;
using Xunit;

namespace RenveFen.Tests.Logic
{
    public class CommentChecklistTests
    {
        /// <summary>
        /// Builds tax period 3 with a calculation header in the given state, CTC item 11 holding
        /// valueNow, and one comment on item 11 recorded when the item held commentedValue.
        /// </summary>
        private static FakeRenveFenDbContext Period(int stateId, decimal commentedValue, decimal valueNow)
        {
            var db = new FakeRenveFenDbContext();
            db.CalcHeader.Add(new CalcHeader { TaxPeriodId = 3, CalculationStateId = stateId, CalculationType = new CalculationType { CalculationTypeID = 1 } });
            db.CTCItem.Add(new CTCItem { CTCItemID = 11, CalculationValue = valueNow });
            // The log has a validated step (Order 1) and an unvalidated step (Order 2), so any
            // reset shows on the first step only.
            db.CommentStoreItems.Add(new CommentStoreItems
            {
                ID = 1, TaxPeriodID = 3, CalculationType = "CTC", ItemID = 11, ItemValue = commentedValue, MetaAddress = "",
                WorkflowLog = "[{\"Validated\":true,\"Order\":1},{\"Validated\":false,\"Order\":2}]"
            });
            return db;
        }

        // A validated comment checklist must be done again once the commented value changes; an unchanged
        // value, or a calculation in review, leaves it as it is.
        [Theory]
        [InlineData(1, 100, 120, false)]
        [InlineData(1, 100, 100, true)]
        [InlineData(5, 100, 120, true)]
        public async Task ChecklistIsResetWhenTheCommentedValueChanges(int stateId, decimal commentedValue, decimal valueNow, bool stillValidated)
        {
            var db = Period(stateId, commentedValue, valueNow);

            await CommentsLogic.CheckValueChange(db, 3, "CTC");

            var checks = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JArray>(db.CommentStoreItems.Single().WorkflowLog);
            // Rows traced: state 1 with 100 becoming 120 expects false; state 1 with 100 unchanged
            // expects true; state 5 with 100 becoming 120 still expects true.
            Assert.Equal(stillValidated, (bool)checks[0]["Validated"]);
            // The second step starts unvalidated, so every case expects false here.
            Assert.False((bool)checks[1]["Validated"]);
        }
    }
}
