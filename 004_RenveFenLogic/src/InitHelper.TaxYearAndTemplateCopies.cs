/*
 * Extension methods that copy values between the framework's entity classes and the data-layer
 * model classes for tax periods, tax years, templates, merged reports, TR headers and years, users
 * and user groups. The CopyFrom methods write into an existing target field by field and return
 * that same target, so a call can be chained or used inline. The To... methods build a new object
 * instead, and MapToEntity writes the other way, into a framework entity. No argument is checked,
 * so a null source or target throws at its first field access.
 */
using System;
using System.Data.SqlClient;
using System.Data.Entity;


using RenveFen.Data;
using MergedReport = RenveFen.Data.MergedReport;
using TRRTCHeader = RenveFen.Data.TRRTCHeader;
using TRYear = RenveFen.Data.TRYear;
using TaxPeriod = RenveFen.Data.TaxPeriod;
using TaxYear = RenveFen.Data.TaxYear;
using Template = RenveFen.Data.Template;
using TemplateGroup = RenveFen.Data.TemplateGroup;
using TemplateItem = RenveFen.Data.TemplateItem;
using User = RenveFen.Data.User;
using UserGroup = RenveFen.Data.UserGroup;

namespace RenveFen.Logic
{
    public static partial class InitHelper
    {
        #region "Copy Methods"

        #region "Standard TaxPeriod"

        /// <summary>
        /// Copies the period and its year key, mapping TaxPeriodID to ID and GoldMiningTaxRate to
        /// GoldminingTaxRate, then returns self.
        /// </summary>
        public static TaxPeriod CopyFrom(this TaxPeriod self, RenveFen.Framework.Model.Entities.TaxPeriod item)
        {
            #region "Body"
            self.ID = item.TaxPeriodID;
            self.TaxYearID = item.TaxYearID;
            self.Description = item.Description;
            self.StartDate = item.StartDate;
            self.EndDate = item.EndDate;
            self.GoldminingTaxRate = item.GoldMiningTaxRate;
            self.TaxRate = item.TaxRate;

            return self;
            #endregion
        }

        /// <summary>
        /// Builds a fresh model rather than filling one; unlike CopyFrom it does not set TaxYearID,
        /// so that property keeps its type's default.
        /// </summary>
        public static TaxPeriod ToTaxPeriodDataModel(this RenveFen.Framework.Model.Entities.TaxPeriod item)
        {
            #region "Body"
            return new TaxPeriod()
            {
                ID = item.TaxPeriodID,
                Description = item.Description,
                StartDate = item.StartDate,
                EndDate = item.EndDate,
                GoldminingTaxRate = item.GoldMiningTaxRate,
                TaxRate = item.TaxRate,
            };
            #endregion
        }

        #endregion

        #region "Standard TaxYear"

        /// <summary>
        /// Fills the model from a stored year; DisplayOnly becomes IsDisplayOnly.
        /// </summary>
        public static TaxYear CopyFrom(this TaxYear self, RenveFen.Framework.Model.Entities.TaxYear item)
        {
            #region "Body"
            self.ID = item.TaxYearID;
            self.Description = item.Description;
            self.StartDate = item.StartDate;
            self.EndDate = item.EndDate;
            self.TaxRate = item.TaxRate;
            self.GoldminingTaxRate = item.GoldMiningTaxRate;
            self.IsDisplayOnly = item.DisplayOnly;

            return self;
            #endregion
        }

        /// <summary>
        /// The reverse of CopyFrom for the fields the tax-year screen sends: description, dates
        /// and the tax rate, rounded to percentageDecimalPlaces. The key, the gold mining rate and
        /// the display-only flag of the stored year are left as they are.
        /// </summary>
        public static RenveFen.Framework.Model.Entities.TaxYear MapToEntity(this TaxYear self, RenveFen.Framework.Model.Entities.TaxYear entity, int percentageDecimalPlaces)
        {
            #region "Body"
            entity.Description = self.Description;
            entity.StartDate = self.StartDate;
            entity.EndDate = self.EndDate;
            // Math.Round uses round-half-to-even by default, so 28.125 with two places gives 28.12
            // and 28.135 gives 28.14; a negative place count throws.
            entity.TaxRate = Math.Round(self.TaxRate, percentageDecimalPlaces);

            return entity;
            #endregion
        }

        /// <summary>
        /// Keeps a CTL_C item of the year in step with the edited year: the CTL builders create
        /// each CTL_C item with the year's description as its text (CalculationLogic.CTLTaxYearListAndDivisionChecks.cs
        /// CheckCTLTaxYearList, CalculationLogic.CreateCTLCalculation.cs CreateCTLCalculation, AcceptCTL in
        /// CalculationLogic.CTLLogic.cs).
        /// </summary>
        public static void RecalculateForTaxYear(this RenveFen.Framework.Model.Entities.CalculationItem self, TaxYear ty)
        {
            #region "Body"
            // Only the display text is overwritten; the item's value and other fields stay as they
            // were.
            self.DisplayText = ty.Description;
            #endregion
        }

        #endregion

        #endregion

        #region "Other"

        #region "DataVerification"

        /// <summary>
        /// Maps TemplateID and TemplateName onto the model's ID and Name, along with the Hidden
        /// flag.
        /// </summary>
        public static Template CopyFrom(this Template self, RenveFen.Framework.Model.Entities.Template item)
        {
            #region "Body"
            self.ID = item.TemplateID;
            self.Name = item.TemplateName;
            self.Hidden = item.Hidden;

            return self;
            #endregion
        }

        /// <summary>
        /// The group's display text, not a separate name field, becomes Name, and GroupCode becomes
        /// Code.
        /// </summary>
        public static TemplateGroup CopyFrom(this TemplateGroup self, RenveFen.Framework.Model.Entities.TemplateGroup item)
        {
            #region "Body"
            self.ID = item.TemplateGroupID;
            self.Code = item.GroupCode;
            self.Name = item.DisplayText;
            self.LinkedItems = item.LinkedItems;

            return self;
            #endregion
        }

        /// <summary>
        /// Like the group copy, Name comes from the item's display text; the owning group and the
        /// linked item keys are carried over.
        /// </summary>
        public static TemplateItem CopyFrom(this TemplateItem self, RenveFen.Framework.Model.Entities.TemplateItem item)
        {
            #region "Body"
            self.ID = item.TemplateItemID;
            self.GroupID = item.TemplateGroupID;
            self.Name = item.DisplayText;
            self.LinkedItemID = item.LinkedTemplateItemID;

            return self;
            #endregion
        }

        #endregion

        #region "Trial Balance"

        /// <summary>
        /// Shared field copy for merged reports; TrialBalance.CopyFrom passes itself here as a
        /// MergedReport. The original file goes through SetOriginalFile rather than a plain
        /// property assignment.
        /// </summary>
        static void CopyMergedReportData(MergedReport destination, RenveFen.Framework.Model.Entities.MergedReport source)
        {
            destination.ID = source.MergedReportID;
            destination.CalculationType = source.CalculationType;
            destination.CalculationID = source.CalculationID;
            destination.SetOriginalFile(source.OriginalFile);
            destination.SelectedColumns = source.SelectedColumns;
            destination.ColumnTypes = source.ColumnTypes;
            destination.Designators = source.Designators;
            destination.SelectedRows = source.SelectedRows;
            destination.KeyColumn = source.KeyColumn;
        }


        public static TrialBalance CopyFrom(this TrialBalance self, RenveFen.Framework.Model.Entities.MergedReport item)
        {
            CopyMergedReportData(self, item);
            // A null stored version becomes -1, so a report with no version reads as -1 rather
            // than 0.
            self.Version = item.Version ?? -1;

            return self;
        }

        #endregion

        #region "TR Report"

        #region "TRRTCHeader"

        /// <summary>
        /// Copies both the current royalty values and their New counterparts one to one, with no
        /// values derived.
        /// </summary>
        public static TRRTCHeader CopyFrom(this TRRTCHeader self, RenveFen.Framework.Model.Entities.TRRTCHeader item)
        {
            #region "Body"
            self.ID = item.TRRTCHeaderID;
            self.RoyaltyPctExclMinRefined = item.RoyaltyPctExclMinRefined;
            self.RoyaltyPctExclMinUnrefined = item.RoyaltyPctExclMinUnrefined;
            self.RoyaltyPctRefined = item.RoyaltyPctRefined;
            self.RoyaltyPctUnrefined = item.RoyaltyPctUnrefined;
            self.TransitionalCreditRefined = item.TransitionalCreditRefined;
            self.TransitionalCreditUnrefined = item.TransitionalCreditUnrefined;
            self.RoyaltyRefined = item.RoyaltyRefined;
            self.RoyaltyUnrefined = item.RoyaltyUnrefined;

            self.NewRoyaltyPctExclMinRefined = item.NewRoyaltyPctExclMinRefined;
            self.NewRoyaltyPctExclMinUnrefined = item.NewRoyaltyPctExclMinUnrefined;
            self.NewRoyaltyPctRefined = item.NewRoyaltyPctRefined;
            self.NewRoyaltyPctUnrefined = item.NewRoyaltyPctUnrefined;
            self.NewTransitionalCreditRefined = item.NewTransitionalCreditRefined;
            self.NewTransitionalCreditUnrefined = item.NewTransitionalCreditUnrefined;
            self.NewRoyaltyRefined = item.NewRoyaltyRefined;
            self.NewRoyaltyUnrefined = item.NewRoyaltyUnrefined;

            return self;
            #endregion
        }

        #endregion

        #region "TRYear Period"

        /// <summary>
        /// Copies the TR year's key, description, dates and tax rate onto the model.
        /// </summary>
        public static TRYear CopyFrom(this TRYear self, RenveFen.Framework.Model.Entities.TRYear item)
        {
            #region "Body"
            self.ID = item.TRYearID;
            self.Description = item.Description;
            self.StartDate = item.StartDate;
            self.EndDate = item.EndDate;
            self.TaxRate = item.TaxRate;

            return self;
            #endregion
        }

        #endregion

        #endregion

        #region "Standard TRYear"

        /// <summary>
        /// Inverse of TRYear.CopyFrom for the same five fields, but into a new framework entity.
        /// </summary>
        public static RenveFen.Framework.Model.Entities.TRYear ToFrameworkTRYear(this TRYear dataTrYear)
        {
            #region "Body"
            return new RenveFen.Framework.Model.Entities.TRYear()
            {
                TRYearID = dataTrYear.ID,
                Description = dataTrYear.Description,
                StartDate = dataTrYear.StartDate,
                EndDate = dataTrYear.EndDate,
                TaxRate = dataTrYear.TaxRate,
            };
            #endregion
        }

        #endregion

        #region "User"

        /// <summary>
        /// Generic so that a caller holding a subclass of User gets the same subclass back and can
        /// keep chaining.
        /// </summary>
        public static TUser CopyFrom<TUser>(this TUser self, RenveFen.Framework.Model.Entities.User item) where TUser : User
        {
            #region "Body"
            self.ID = item.UserID;
            self.UserName = item.UserName;
            // Email is read through MembershipUser; when that is null this line throws after ID
            // and UserName have already been written, leaving self partly filled.
            self.Email = item.MembershipUser.Email;
            self.FirstName = item.FirstName;
            self.LastName = item.LastName;
            self.CreatedByUserID = item.CreatedByUserID;
            self.DateCreated = item.DateCreated;
            self.ModifiedByUserID = item.ModifiedByUserID;
            self.DateModified = item.DateModified;
            self.AdditionalData = item.AdditionalData;
            self.AllowedAuthentication = item.AllowedAuthentication;

            return self;
            #endregion
        }

        #endregion

        #region "UserGroup"

        /// <summary>
        /// Only the key and the group name are copied.
        /// </summary>
        public static UserGroup CopyFrom(this UserGroup self, RenveFen.Framework.Model.Entities.UserGroup item)
        {
            #region "Body"
            self.ID = item.UserGroupID;
            self.Name = item.UserGroupName;

            return self;
            #endregion
        }

        #endregion

        #endregion
    }
}
