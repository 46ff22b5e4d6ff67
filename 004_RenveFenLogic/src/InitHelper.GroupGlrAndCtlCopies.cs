/*
 * Copies field values from business entity objects onto data-model objects, with one extension
 * method for each source and target pair. Each CopyFrom overload writes onto the instance it
 * extends and returns that same instance, so a caller can chain it onto a constructor, as the
 * Group mapping does with new Company().CopyFrom(...). ToGroupDataModel is the exception: it
 * builds and returns a new Group. Every method runs its body inside an InitHelperTracer trace
 * scope that receives the method's arguments and is disposed when the method returns.
 */
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using System.Diagnostics.Tracing;
using Serilog.Events; 
using RenveFen.Tracer.Serilog.Adapters; 

namespace RenveFen.Logic
{
    //This class holds all the extension methods that converts from business entity object to datamodel obejct.
    public static partial class InitHelper
    {

        #region DataAccess
        /// <summary>
        /// Only the ID, calculation item and percentage are written; any other members of self keep
        /// whatever values they already had.
        /// </summary>
        public static RenveFen.Data.FixedRebate CopyFrom(this RenveFen.Data.FixedRebate self, RenveFen.Framework.Model.Entities.FixedRebate item)
        {
            // The using block disposes the trace scope on every exit, including the return inside
            // it and any exception thrown by a null item.
            using (InitHelperTracer.TraceScope(new object[] { self, item}))
            {

                self.ID = item.FixedRebateID;
                self.CalculationItemID = item.CalculationItemID;
                self.Percentage = item.Percentage;
                return self;
            }
        }

        /// <summary>
        /// The target type is the same as in the overload above, but the ID comes from
        /// TRFixedRebateID, so the resulting ID refers to a TRFixedRebate row rather than a
        /// FixedRebate row.
        /// </summary>
        public static RenveFen.Data.FixedRebate CopyFrom(this RenveFen.Data.FixedRebate self, RenveFen.Framework.Model.Entities.TRFixedRebate item)
        {
            using (InitHelperTracer.TraceScope(new object[] { self, item}))
            {

            self.ID = item.TRFixedRebateID;
            self.CalculationItemID = item.CalculationItemID;
            self.Percentage = item.Percentage;
            return self;
        }
    }

        /// <summary>
        /// GroupName becomes Name and ShowForeignTax becomes ForeignCompanyTax; the remaining
        /// scalar fields keep their names.
        /// </summary>
        public static RenveFen.Data.Group CopyFrom(this RenveFen.Data.Group self, RenveFen.Framework.Model.Entities.Group item)
        {
            using (InitHelperTracer.TraceScope(new object[] { self, item}))
            {

                self.ID = item.GroupID;
                self.Name = item.GroupName;
                self.ForeignCompanyTax = item.ShowForeignTax;
                self.StartingRate = item.StartingRate;
                self.ExcludeFromAllCompaniesList = item.ExcludeFromAllCompaniesList;
                // The source enum is turned into its name text and parsed into GroupSortMode, so
                // the value is matched by member name, not by numeric value.
                self.SortMode = MiscUtils.ParseAsEnum<GroupSortMode>(item.SortMode.ToString());
                self.IsTaxPayer = item.IsTaxPayer;
                // Added CBC Designated Entity
                self.IsCBCGroup = item.IsCBCGroup;
                self.DesignatedEntityCompanyID = item.DesignatedEntityCompanyID;
                // The designated entity is built only when item.Company is set, but
                // DesignatedEntityCompanyID is copied regardless, so the result can have an ID
                // with a null DesignatedEntity.
                self.DesignatedEntity = item.Company != null ? new RenveFen.Data.Company().CopyFrom(item.Company) : null;

                return self;
            }
        }

        /// <summary>
        /// This uses the same field mapping as the Group CopyFrom above, written out separately, so
        /// a change to one mapping has to be repeated in the other.
        /// </summary>
        public static RenveFen.Data.Group ToGroupDataModel(this RenveFen.Framework.Model.Entities.Group item)
        {
            using (InitHelperTracer.TraceScope(new object[] { item }))
            {

                return new Data.Group()
                    {
                        ID = item.GroupID,
                        Name = item.GroupName,
                        ForeignCompanyTax = item.ShowForeignTax,
                        StartingRate = item.StartingRate,
                        ExcludeFromAllCompaniesList = item.ExcludeFromAllCompaniesList,
                        SortMode = MiscUtils.ParseAsEnum<GroupSortMode>(item.SortMode.ToString()),
                        IsTaxPayer = item.IsTaxPayer,
                        // Added CBC Designated Entity
                        IsCBCGroup = item.IsCBCGroup,
                        DesignatedEntityCompanyID = item.DesignatedEntityCompanyID,
                        DesignatedEntity = item.Company != null ? new RenveFen.Data.Company().CopyFrom(item.Company) : null,
                    };
            }
        }

        /// <summary>
        /// Only the header's ID, tax period and split flag are set; no GLR items are copied here.
        /// </summary>
        public static GLR CopyFrom(this GLR self, GLRHeader item)
        {
            using (InitHelperTracer.TraceScope(new object[] { self, item}))
            {

                self.ID = item.GLRHeaderID;
                self.TaxPeriodID = item.TaxPeriodID;
                self.SplitDeferredTaxMappings = item.SplitDeferredTaxMappings;
                return self;
            }
        }

        /// <summary>
        /// Amounts come in two sets of original, current and captured values, one plain and one
        /// prefixed FC, and each one maps to the field of the same name.
        /// </summary>
        public static GLRInfo CopyFrom(this GLRInfo self, RenveFen.Framework.Model.Entities.GLRItem item)
        {
            using (InitHelperTracer.TraceScope(new object[] { self, item}))
            {

            self.ID = item.GLRItemID;
            self.AccountNumber = item.AccountNumber;
            self.Description = item.Description;
            self.OriginalAmount = item.OriginalAmount;
            self.CurrentAmount = item.CurrentAmount;
            self.CapturedAmount = item.CapturedAmount;
            self.FCOriginalAmount = item.FCOriginalAmount;
            self.FCCurrentAmount = item.FCCurrentAmount;
            self.FCCapturedAmount = item.FCCapturedAmount;
            self.Sequence = item.Sequence;
           
            // To access conversion information for display
            self.AdditionalData = item.AdditionalData;

            return self;
        }
    }


        public static RenveFen.Data.IncomeCategory CopyFrom(this RenveFen.Data.IncomeCategory self, RenveFen.Framework.Model.Entities.IncomeCategory item)
        {
            using (InitHelperTracer.TraceScope(new object[] { self, item}))
            {

                // CategoryCode and CategoryDescription are shortened to Code and Description on
                // the data side.
                self.ID = item.IncomeCategoryID;
                self.Code = item.CategoryCode;
                self.Description = item.CategoryDescription;
                self.Sequence = item.Sequence;

                return self;
            }
        }

        // This method use for to combine CTLHeader and CTLOBHeader primary table structure to single CTL entity
        public static CTL CopyFrom(this CTL self, RenveFen.Framework.Model.Entities.CTLHeader item, RenveFen.Framework.Model.Entities.CTLOBHeader obItem)
        {
            // The ID and tax period come from the CTLHeader and the acceptance state from the
            // CTLOBHeader, so both must be non-null. Nothing here checks that the two headers
            // belong to the same CTL.
            using (InitHelperTracer.TraceScope(new object[] { self, item, obItem}))
            {

                self.ID = item.CTLHeaderID;
                self.TaxPeriodID = item.TaxPeriodID;
                self.IsAccepted = obItem.IsAccepted;
                self.LastAcceptedTaxYearID = obItem.LastAcceptedTaxYearID;
                return self;
            }
        }

        /// <summary>
        /// This fills the same four fields as the CTLOBItem overload below; only the source of the
        /// ID differs, so the ID's meaning depends on which overload was used.
        /// </summary>
        public static CTLInfo CopyFrom(this CTLInfo self, RenveFen.Framework.Model.Entities.CTLItem item)
        {
            using (InitHelperTracer.TraceScope(new object[] { self, item}))
            {

                self.ID = item.CTLItemID;
                self.TaxYearID = item.TaxYearID;
                self.Value = item.Value;
                self.FCValue = item.FCValue;
                return self;
            }
        }

        public static CTLInfo CopyFrom(this CTLInfo self, RenveFen.Framework.Model.Entities.CTLOBItem item)
        {
            using (InitHelperTracer.TraceScope(new object[] { self, item}))
            {

                // Here the ID is the CTLOBItemID, so after this overload the ID points to an
                // opening-balance item row rather than a CTLItem row.
                self.ID = item.CTLOBItemID;
                self.TaxYearID = item.TaxYearID;
                self.Value = item.Value;
                self.FCValue = item.FCValue;
                return self;
            }
        }

        public static Journal CopyFrom(this Journal self, RenveFen.Framework.Model.Entities.TaxJournalHeader item)
        {
            using (InitHelperTracer.TraceScope(new object[] { self, item}))
            {
                // Only the header ID is copied; nothing else on the Journal is set.
                self.ID = item.TaxJournalHeaderID;
                return self;
            }
        }

        public static RenveFen.Data.JournalTemplate CopyFrom(this RenveFen.Data.JournalTemplate self, RenveFen.Framework.Model.Entities.JournalTemplate item)
        {
            using (InitHelperTracer.TraceScope(new object[] { self, item}))
            {

                self.ID = item.JournalTemplateID;
                self.Description = item.Description;
                // The debit and credit display texts go into DRJournal and CRJournal.
                self.DRJournal = item.DRDisplayText;
                self.CRJournal = item.CRDisplayText;

                return self;
            }
        }

        public static RenveFen.Data.Lock CopyFrom(this RenveFen.Data.Lock self, RenveFen.Framework.Model.Entities.Lock item)
        {
            using (InitHelperTracer.TraceScope(new object[] { self, item}))
            {

                // An ItemID of -1 marks the lock as a dummy. For example, ItemID -1 gives
                // isDummyLock true and ItemID 42 gives false; ItemID itself is still copied below
                // in both cases.
                if (item.ItemID == -1)
                {
                    self.isDummyLock = true;
                }
                else
                {
                    self.isDummyLock = false;
                }
                self.ID = item.LockID;
                self.CalculationType = item.CalculationType;
                self.ItemID = item.ItemID;
                self.InstanceID = item.InstanceID;
                self.LockTime = item.LockTime;
                self.ScreenReferences = item.ScreenReferences;
                // The lock's UserID is taken from the entity's creator, CreatedByUserID.
                self.UserID = item.CreatedByUserID;
                return self;
            }
        }

        public static RenveFen.Data.Mapping CopyFrom(this RenveFen.Data.Mapping self, RenveFen.Framework.Model.Entities.CompanyBusinessActivity item)
        {
            using (InitHelperTracer.TraceScope(new object[] { self, item}))
            {

                // The company/business-activity link is stored as a generic pair: LeftID holds the
                // company and RightID holds the business activity.
                self.ID = item.CompanyBusinessActivityID;
                self.LeftID = item.CompanyID;
                self.RightID = item.BusinessActivityID;
                return self;
            }
        }
        #endregion
    }
}
