/*
 * Maps records between the Framework.Model.Entities types and the Data types through extension
 * methods. Each CopyFrom overwrites the listed fields of an existing Data object with values from
 * a framework entity and returns that same object, so the call can be used inline, for example
 * right after construction. Fields it does not assign keep their prior values.
 * ToProvTaxYearFrameworkModel runs the other way and builds a new framework object from a Data
 * record. No method checks its arguments, so a null source or target throws at the first member
 * access.
 */
namespace RenveFen.Logic
{
    public static partial class InitHelper
    {
        /// <summary>
        /// Builds a new object on each call and leaves the source untouched. Only the key is
        /// renamed, from ID to ProvTaxYearID; the other five properties carry over under the same
        /// names.
        /// </summary>
        public static Framework.Model.Entities.ProvTaxYear ToProvTaxYearFrameworkModel(this Data.ProvTaxYear item)
        {
            return new Framework.Model.Entities.ProvTaxYear
            {
                ProvTaxYearID = item.ID,
                Description = item.Description,
                StartDate = item.StartDate,
                EndDate = item.EndDate,
                NumberOfPayments = item.NumberOfPayments,
                UseCurrentYear = item.UseCurrentYear
            };
        }

        /// <summary>
        /// The key comes from ReferenceCodeID, and the other five assigned fields keep their names,
        /// IsHidden included.
        /// </summary>
        public static Data.ReferenceCode CopyFrom(this Data.ReferenceCode self, Framework.Model.Entities.ReferenceCode item)
        {
            self.ID = item.ReferenceCodeID;
            self.Code = item.Code;
            self.Description = item.Description;
            self.Value = item.Value;
            self.ReferenceTypeID = item.ReferenceTypeID;
            self.IsHidden = item.IsHidden;
            return self;
        }

        /// <summary>
        /// This overload and the TRReviewComment one fill the same four Data.ReviewComment fields.
        /// They differ only in the source of ID, which here is Id and there is TRReviewCommentID.
        /// </summary>
        public static Data.ReviewComment CopyFrom(this Data.ReviewComment self, Framework.Model.Entities.CalcReviewComment item)
        {
            self.ID = item.Id;
            self.CalculationGroupID = item.CalculationGroupID;
            self.CalculationItemID = item.CalculationItemID;
            self.IsClosed = item.IsClosed;
            return self;
        }

        /// <summary>
        /// Same mapping as the CalcReviewComment overload, with the key taken from
        /// TRReviewCommentID.
        /// </summary>
        public static Data.ReviewComment CopyFrom(this Data.ReviewComment self, Framework.Model.Entities.TRReviewComment item)
        {
            self.ID = item.TRReviewCommentID;
            self.CalculationGroupID = item.CalculationGroupID;
            self.CalculationItemID = item.CalculationItemID;
            self.IsClosed = item.IsClosed;
            return self;
        }

        /// <summary>
        /// UserID takes the creator (CreatedByUserID), while CommentTime takes DateModified. An
        /// edited comment therefore keeps its original author but carries the time of its last
        /// change.
        /// </summary>
        public static Data.ReviewCommentItem CopyFrom(this Data.ReviewCommentItem self, Framework.Model.Entities.CalcReviewCommentItem item)
        {
            self.ID = item.Id;
            self.Comment = item.Comment;
            self.UserID = item.CreatedByUserID;
            self.CommentTime = item.DateModified;
            return self;
        }

        /// <summary>
        /// Mirrors the CalcReviewCommentItem overload field for field; only the key source differs
        /// (TRReviewCommentItemID).
        /// </summary>
        public static Data.ReviewCommentItem CopyFrom(this Data.ReviewCommentItem self, Framework.Model.Entities.TRReviewCommentItem item)
        {
            self.ID = item.TRReviewCommentItemID;
            self.Comment = item.Comment;
            self.UserID = item.CreatedByUserID;
            self.CommentTime = item.DateModified;
            return self;
        }

        /// <summary>
        /// Copies the four royalty percentages, the two transitional credits and the two royalty
        /// amounts, each split into refined and unrefined.
        /// </summary>
        public static Data.RTCHeader CopyFrom(this Data.RTCHeader self, Framework.Model.Entities.RTCHeader item)
        {
            self.ID = item.RTCHeaderID;
            self.RoyaltyPctExclMinRefined = item.RoyaltyPctExclMinRefined;
            self.RoyaltyPctExclMinUnrefined = item.RoyaltyPctExclMinUnrefined;
            self.RoyaltyPctRefined = item.RoyaltyPctRefined;
            self.RoyaltyPctUnrefined = item.RoyaltyPctUnrefined;
            self.TransitionalCreditRefined = item.TransitionalCreditRefined;
            self.TransitionalCreditUnrefined = item.TransitionalCreditUnrefined;
            self.RoyaltyRefined = item.RoyaltyRefined;
            self.RoyaltyUnrefined = item.RoyaltyUnrefined;
            return self;
        }

        /// <summary>
        /// Draws on two sources: ID and TaxPeriodID come from the RTL header, and the acceptance
        /// state and last accepted tax year come from the OB header. The two headers are never
        /// compared, so the caller must pass a matching pair, and both must be non-null.
        /// </summary>
        public static Data.RTL CopyFrom(this Data.RTL self, Framework.Model.Entities.RTLHeader item, Framework.Model.Entities.RTLOBHeader obItem)
        {
            self.ID = item.RTLHeaderID;
            self.TaxPeriodID = item.TaxPeriodID;
            self.Accepted = obItem.IsAccepted;
            self.LastAcceptedTaxYearID = obItem.LastAcceptedTaxYearID;
            return self;
        }

        /// <summary>
        /// RTLItem and RTLOBItem both map into RTLInfo. Each takes ID from its own key, so the
        /// RTLInfo keeps no mark of which kind it came from.
        /// </summary>
        public static Data.RTLInfo CopyFrom(this Data.RTLInfo self, Framework.Model.Entities.RTLItem item)
        {
            self.ID = item.RTLItemID;
            self.TaxYearID = item.TaxYearID;
            self.Value = item.Value;
            return self;
        }

        public static Data.RTLInfo CopyFrom(this Data.RTLInfo self, Framework.Model.Entities.RTLOBItem item)
        {
            self.ID = item.RTLOBItemID;
            self.TaxYearID = item.TaxYearID;
            self.Value = item.Value;
            return self;
        }

        /// <summary>
        /// Copies all ten task fields as they are, including completion state and dates; the key
        /// comes from TaskHeaderID.
        /// </summary>
        public static Data.TaskHeader CopyFrom(this Data.TaskHeader self, Framework.Model.Entities.TaskHeader item)
        {
            self.ID = item.TaskHeaderID;
            self.TaskType = item.TaskType;
            self.SenderID = item.SenderID;
            self.RecipientID = item.RecipientID;
            self.AssociatedHeaderID = item.AssociatedHeaderID;
            self.AssociatedCalculation = item.AssociatedCalculation;
            self.DueDate = item.DueDate;
            self.IsDone = item.IsDone;
            self.DateCompleted = item.DateCompleted;
            self.DateCreated = item.DateCreated;
            return self;
        }

        /// <summary>
        /// Read state and DateRead are overwritten along with the message text, so copying onto an
        /// existing message replaces its read status.
        /// </summary>
        public static Data.TaskMessage CopyFrom(this Data.TaskMessage self, Framework.Model.Entities.TaskMessage item)
        {
            self.ID = item.TaskMessageID;
            self.RecipientID = item.RecipientID;
            self.IsAutoGenerated = item.IsAutoGenerated;
            self.Subject = item.Subject;
            self.Text = item.Text;
            self.ResponseTo = item.ResponseTo;
            self.IsRead = item.IsRead;
            self.DateRead = item.DateRead;
            self.DateCreated = item.DateCreated;
            return self;
        }

        /// <summary>
        /// Copies attachment metadata only: sequence, name, size and the two dates. No content
        /// field is assigned here.
        /// </summary>
        public static Data.TaskMessageAttachment CopyFrom(this Data.TaskMessageAttachment self, Framework.Model.Entities.TaskMessageAttachment item)
        {
            self.ID = item.TaskMessageAttachmentID;
            self.Sequence = item.Sequence;
            self.Name = item.Name;
            self.Size = item.Size;
            self.CreationDate = item.CreationDate;
            self.ModificationDate = item.ModificationDate;
            return self;
        }
    }
}
