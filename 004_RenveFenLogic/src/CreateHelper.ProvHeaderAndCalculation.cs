using System;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CalculationTemplate = RenveFen.Framework.Model.Entities.CalculationTemplate;
using ProvHeader = RenveFen.Framework.Model.Entities.ProvHeader;
using ProvHeaderCol = RenveFen.Framework.Model.Entities.ProvHeaderCol;
using ProvHeaderColValue = RenveFen.Framework.Model.Entities.ProvHeaderColValue;
using ProvHeaderValue = RenveFen.Framework.Model.Entities.ProvHeaderValue;

namespace RenveFen.Logic
{
    internal static partial class CreateHelper
    {
        /// <summary>
        /// Builds a provisional tax header and sets its fields through LogLogic.LogChange under the
        /// current transaction and lock user. The entity is added to its set; the save flag is never
        /// read here, so the caller must save it.
        /// </summary>
        public static ProvHeader CreateProvHeader(IRenveFenDbContext db, int provTaxPeriodID, int calculationStateID, DateTime? taxPeriodEndDate, int sequence, int? groupID, decimal estimatedTaxPayable, LockInfo lockInfo, bool save = false)
        {
            // The entity comes from the DbSet's Create and is added to the context at once, and
            // its key still holds the default value when it is passed to LogChange below.
            ProvHeader newProvHeader = db.ProvHeader.Create();
            db.ProvHeader.Add(newProvHeader);

            // The ID argument is read before the setter lambda runs and before any save. A
            // generated key is therefore not yet assigned when LogChange receives it.
            LogLogic.LogChange(
                db.TransactionID,
                newProvHeader.ProvHeaderID,
                lockInfo.UserID,
                newProvHeader,
                provHeader =>
                {
                    provHeader.ProvTaxPeriodID = provTaxPeriodID;
                    provHeader.CalculationStateID = calculationStateID;
                    provHeader.TaxPeriodEndDate = taxPeriodEndDate;
                    provHeader.Sequence = sequence;
                    provHeader.GroupID = groupID;
                    provHeader.EstimatedTaxPayable = estimatedTaxPayable;
                    // LockID always comes from lockInfo, never from a parameter. The lock that
                    // owns the record and the user written to the change log are therefore always
                    // the same LockInfo.
#if NOT_YET_COMPILING // the 005 entities have no LockID column
                    provHeader.LockID = lockInfo.LockID;
#endif
                });

            // The header is returned unsaved. Child rows that take provHeaderID need the saved
            // key, so the header must be saved before they are built.
            return newProvHeader;
        }


        /// <summary>
        /// Builds one estimate value row for a header. The accrual, provisional and rebate amounts
        /// are copied unchanged, and zero or negative values are not rejected.
        /// </summary>
        public static ProvHeaderValue CreateProvHeaderValue(IRenveFenDbContext db, int provHeaderID, int provEstimationTypeID, decimal accrualValue, decimal provisionalValue, decimal rebateValue, bool useInEstimate, LockInfo lockInfo, bool save = false)
        {
            ProvHeaderValue newProvHeaderValue = db.ProvHeaderValue.Create();
            db.ProvHeaderValue.Add(newProvHeaderValue);

            LogLogic.LogChange(
                db.TransactionID,
                newProvHeaderValue.ProvHeaderValueID,
                lockInfo.UserID,
                newProvHeaderValue,
                provHeaderValue =>
                {
                    provHeaderValue.ProvHeaderID = provHeaderID;
                    provHeaderValue.ProvEstimationTypeID = provEstimationTypeID;
                    provHeaderValue.AccrualValue = accrualValue;
                    provHeaderValue.ProvisionalValue = provisionalValue;
                    provHeaderValue.RebateValue = rebateValue;
                    provHeaderValue.UseInEstimate = useInEstimate;
#if NOT_YET_COMPILING // the 005 entities have no LockID column
                    provHeaderValue.LockID = lockInfo.LockID;
#endif
                });

            return newProvHeaderValue;
        }


        /// <summary>
        /// Builds a column for a header. Sequence and description are stored as given, so duplicate
        /// sequences and a null description are not checked here.
        /// </summary>
        public static ProvHeaderCol CreateProvHeaderCol(IRenveFenDbContext db, int provHeaderID, int sequence, string description, LockInfo lockInfo, bool save = false)
        {
            ProvHeaderCol newProvHeaderCol = db.ProvHeaderCol.Create();
            db.ProvHeaderCol.Add(newProvHeaderCol);

            LogLogic.LogChange(
                db.TransactionID,
                newProvHeaderCol.ProvHeaderColID,
                lockInfo.UserID,
                newProvHeaderCol,
                provHeaderCol =>
                {
                    provHeaderCol.ProvHeaderID = provHeaderID;
                    provHeaderCol.Sequence = sequence;
                    provHeaderCol.Description = description;
#if NOT_YET_COMPILING // the 005 entities have no LockID column
                    provHeaderCol.LockID = lockInfo.LockID;
#endif
                });

            if (save) db.SaveChanges();
            return newProvHeaderCol;
        }

        /// <summary>
        /// Builds a value for a header column and estimation type. The save flag is not used
        /// here.
        /// </summary>
        public static ProvHeaderColValue CreateProvHeaderColValue(IRenveFenDbContext db, int provHeaderColID, int provEstimationTypeID, decimal value, LockInfo lockInfo, bool save = false)
        {
            ProvHeaderColValue newProvHeaderColValue = db.ProvHeaderColValue.Create();
            db.ProvHeaderColValue.Add(newProvHeaderColValue);

            LogLogic.LogChange(
                db.TransactionID,
                newProvHeaderColValue.ProvHeaderColValueID,
                lockInfo.UserID,
                newProvHeaderColValue,
                provHeaderColValue =>
                {
                    provHeaderColValue.ProvHeaderColID = provHeaderColID;
                    provHeaderColValue.ProvEstimationTypeID = provEstimationTypeID;
                    provHeaderColValue.Value = value;
#if NOT_YET_COMPILING // the 005 entities have no LockID column
                    provHeaderColValue.LockID = lockInfo.LockID;
#endif
                });

            return newProvHeaderColValue;
        }


        /// <summary>
        /// This overload takes a Section argument but never uses it. Apart from that it sets
        /// exactly the same fields as the overload above.
        /// </summary>
        public static ProvHeaderColValue CreateProvHeaderColValue(IRenveFenDbContext db, int provHeaderColID, int provEstimationTypeID, decimal value, LockInfo lockInfo, string Section, bool save = false)
        {
            ProvHeaderColValue newProvHeaderColValue = db.ProvHeaderColValue.Create();
            db.ProvHeaderColValue.Add(newProvHeaderColValue);

            LogLogic.LogChange(
                db.TransactionID,
                newProvHeaderColValue.ProvHeaderColValueID,
                lockInfo.UserID,
                newProvHeaderColValue,
                provHeaderColValue =>
                {
                    provHeaderColValue.ProvHeaderColID = provHeaderColID;
                    provHeaderColValue.ProvEstimationTypeID = provEstimationTypeID;
                    provHeaderColValue.Value = value;
#if NOT_YET_COMPILING // the 005 entities have no LockID column
                    provHeaderColValue.LockID = lockInfo.LockID;
#endif
                });

            return newProvHeaderColValue;
        }
        

        // Logic to create Calc Templates

        public static CalculationTemplate CreateCalculationTemplate
        (
            IRenveFenDbContext db,
            int companyID,
            string templateName,
            bool hidden,
            LockInfo lockInfo,
            bool save = false
        )
        {
            // Every builder follows the same order: create the entity, then set its fields inside
            // LogChange. Setting the fields outside the lambda would keep those assignments out of
            // the change-logging step.
            CalculationTemplate newCalculationTemplate = db.CalculationTemplate.Create();
            db.CalculationTemplate.Add(newCalculationTemplate);

            LogLogic.LogChange(
                db.TransactionID,
                newCalculationTemplate.CalculationTemplateID,
                lockInfo.UserID,
                newCalculationTemplate,
                calculationTemplate =>
                {
                    calculationTemplate.CompanyID = companyID;
                    calculationTemplate.TemplateName = templateName;
                    calculationTemplate.Hidden = hidden;
#if NOT_YET_COMPILING // the 005 entities have no LockID column
                    calculationTemplate.LockID = lockInfo.LockID;
#endif

                });

            if (save) db.SaveChanges();
            return newCalculationTemplate;
        }



        /// <summary>
        /// Builds a group within a calculation template. The flags are stored exactly as given, and
        /// no combination of them is checked against any other here.
        /// </summary>
        public static CalculationGroup CreateCalculationGroup
        (
            IRenveFenDbContext db,
            int calculationTemplateID,
            int sequence,
            string groupCode,
            bool hidden,
            string displayText,
            bool allowChildren,
            bool allowEdit,
            bool allowSpecialIncome,
            bool allowDTCMap,
            bool linkedItems,
            bool negativeNumbers,
            bool enforceSign,
            bool forTemplate,
            LockInfo lockInfo,
            bool save = false
        )
        {
            CalculationGroup newCalculationGroup = db.CalculationGroup.Create();
            db.CalculationGroup.Add(newCalculationGroup);

            LogLogic.LogChange(
                db.TransactionID, 
                newCalculationGroup.CalculationGroupID,
                lockInfo.UserID, 
                newCalculationGroup, 
                calculationGroup =>
                {
                    calculationGroup.CalculationTemplateID = calculationTemplateID;
                    calculationGroup.Sequence = sequence;
                    calculationGroup.GroupCode = groupCode;
                    calculationGroup.Hidden = hidden;
                    calculationGroup.DisplayText = displayText;
                    calculationGroup.AllowChildren = allowChildren;
                    calculationGroup.AllowEdit = allowEdit;
                    calculationGroup.AllowSpecialIncome = allowSpecialIncome;
                    calculationGroup.AllowDTCMap = allowDTCMap;
                    calculationGroup.LinkedItems = linkedItems;
                    calculationGroup.NegativeNumbers = negativeNumbers;
                    calculationGroup.EnforceSign = enforceSign;
                    calculationGroup.ForTemplate = forTemplate;
#if NOT_YET_COMPILING // the 005 entities have no LockID column
                    calculationGroup.LockID = lockInfo.LockID;
#endif
                });

            if (save) db.SaveChanges();
            return newCalculationGroup;
        }



        /// <summary>
        /// Builds an item within a group. A null linkedCalculationItemID leaves the item unlinked,
        /// and a null taxYearID leaves it without a tax year.
        /// </summary>
        public static CalculationItem CreateCalculationItem
        (
            IRenveFenDbContext db,
            int calculationGroupID,
            long? linkedCalculationItemID,
            string displayText,
            int sequence,
            bool forTemplate,
            int? taxYearID,
            LockInfo lockInfo,
            bool save = false
        )
        {
            CalculationItem newCalculationItem = db.CalculationItem.Create();
            db.CalculationItem.Add(newCalculationItem);

            LogLogic.LogChange(
                db.TransactionID,
                newCalculationItem.CalculationItemID,
                lockInfo.UserID,
                newCalculationItem,
                calculationItem =>
                {
                    calculationItem.CalculationGroupID = calculationGroupID;
                    // The linked item ID is a long while the other keys here are int, so a value
                    // above int range can be stored in this field.
                    calculationItem.LinkedCalculationItemID = linkedCalculationItemID;
                    calculationItem.DisplayText = displayText;
                    calculationItem.Sequence = sequence;
                    calculationItem.ForTemplate = forTemplate;
                    calculationItem.TaxYearID = taxYearID;
#if NOT_YET_COMPILING // the 005 entities have no LockID column
                    calculationItem.LockID = lockInfo.LockID;
#endif
                });

            if (save) db.SaveChanges();
            return newCalculationItem;
        }
    }
}
