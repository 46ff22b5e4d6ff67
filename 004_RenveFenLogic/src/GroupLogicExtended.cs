using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Linq;

using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;

using Newtonsoft.Json.Linq;

using DevExpress.Spreadsheet;
using RenveFen.Logic.Reporting;
using System.Threading.Tasks;
using static RenveFen.Logic.RTCLogic;
using System.Security.Cryptography;
using Serilog;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;

namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
        #region DDT Missing Exchange Rate
#if OTHER_VERSION // another copy of this member is chosen: GroupLogic.CreateDDTMissingGroupExchangeRateXML.cs (this copy is of another program version: GridResult.Success/.Data, CreateMissingExchangeRateModel / Create*Workbook declared nowhere)
        internal async static Task<GridResult> CreateDDTMissingGroupExchangeRateXML(IRenveFenDbContext db, int groupID, DateTime startDate, DateTime endDate, LockInfo lockInfo)
        {
            // The template and the name selector pick the DDT variant of the shared missing-rate
            // model. The other missing-rate methods differ only in these two arguments.
            var wbk = await CreateMissingExchangeRateModel(db, groupID, startDate, endDate, lockInfo, () => HtmlMissingExchangeRateTemplates.TemplateDDT, nm => nm.DDTMissingExchangeRate);
            GridResult result = GridResult.CreateMissingExchangeRateSuccessResult(wbk);
            return result;
        }
#endif
#if OTHER_VERSION // another copy of this member is chosen: GroupLogic.GetDDTMissingGroupExchangeRateXML.cs (this copy is of another program version: GridResult.Success/.Data, CreateMissingExchangeRateModel / Create*Workbook declared nowhere)
        public async static Task<string> GetDDTMissingGroupExchangeRateXML(IRenveFenDbContext db, int groupID, DateTime startDate, DateTime endDate, LockInfo lockInfo)
        {
            GridResult result = await CreateDDTMissingGroupExchangeRateXML(db, groupID, startDate, endDate, lockInfo);
            string xml = result.Data;
            return xml;
        }
#endif
        #endregion

        #region DISBS Missing Exchange Rate
#if OTHER_VERSION // another copy of this member is chosen: GroupLogic.DivisionAndGroupXmlGetters.cs (this copy is of another program version: GridResult.Success/.Data, CreateMissingExchangeRateModel / Create*Workbook declared nowhere)
        public async static Task<string> GetDISBSMissingGroupExchangeRateXML(IRenveFenDbContext db, int groupID, DateTime startDate, DateTime endDate, LockInfo lockInfo)
        {
            // Unlike DDT and CTL, DISBS has no internal Create method returning the GridResult.
            // The workbook is wrapped and unwrapped here directly.
            var wbk = await CreateMissingExchangeRateModel(db, groupID, startDate, endDate, lockInfo, () => HtmlMissingExchangeRateTemplates.TemplateDISBS, nm => nm.DisbsMissingExchangeRate);
            GridResult result = GridResult.CreateMissingExchangeRateSuccessResult(wbk);
            string xml = result.Data;
            return xml;
        }
#endif
        #endregion

        #region CTL Missing Exchange Rate
#if OTHER_VERSION // another copy of this member is chosen: GroupLogic.CreateCTLMissingGroupExchangeRateXML.cs (this copy is of another program version: GridResult.Success/.Data, CreateMissingExchangeRateModel / Create*Workbook declared nowhere)
        internal async static Task<GridResult> CreateCTLMissingGroupExchangeRateXML(IRenveFenDbContext db, int groupID, DateTime startDate, DateTime endDate, LockInfo lockInfo)
        {
            var wbk = await CreateMissingExchangeRateModel(db, groupID, startDate, endDate, lockInfo, () => HtmlMissingExchangeRateTemplates.TemplateCTL, nm => nm.CTLMissingExchangeRate);
            GridResult result = GridResult.CreateMissingExchangeRateSuccessResult(wbk);
            return result;
        }
#endif
#if OTHER_VERSION // another copy of this member is chosen: GroupLogic.GetCTLGroupDataForCompany.cs (this copy is of another program version: GridResult.Success/.Data, CreateMissingExchangeRateModel / Create*Workbook declared nowhere)
        public async static Task<string> GetCTLMissingGroupExchangeRateXML(IRenveFenDbContext db, int groupID, DateTime startDate, DateTime endDate, LockInfo lockInfo)
        {
            GridResult result = await CreateCTLMissingGroupExchangeRateXML(db, groupID, startDate, endDate, lockInfo);
            string xml = result.Data;
            return xml;
        }
#endif
        #endregion

        #region Group DISBS Results
#if OTHER_VERSION // cannot compile as it stands: another program version (GridResult.Success/.Data, Create*Workbook declared nowhere)
        internal async static Task<GridResult> CreateGroupDISBSXML(IRenveFenDbContext db, int groupID, DateTime startDate, DateTime endDate,
                                                                bool showSplit, bool showDetail, DISBSType disbsType, int currentUserID)
        {
            var wbk = await CreateGroupDISBSWorkbook(db, groupID, startDate, endDate, showSplit, showDetail, disbsType, currentUserID);
            // Success is set without any check, so failures from the workbook builder surface only
            // as exceptions.
            GridResult result = new GridResult { Success = true, Data = wbk };
            return result;
        }
#endif
#if OTHER_VERSION // another copy of this member is chosen: GroupLogic.DivisionAndGroupXmlGetters.cs (this copy is of another program version: GridResult.Success/.Data, CreateMissingExchangeRateModel / Create*Workbook declared nowhere)
        public async static Task<string> GetGroupDISBSXML(IRenveFenDbContext db, int groupID, DateTime startDate, DateTime endDate,
                                                bool showSplit, bool showDetail, DISBSType disbsType, int currentUserID)
        {
            GridResult result = await CreateGroupDISBSXML(db, groupID, startDate, endDate, showSplit, showDetail, disbsType, currentUserID);
            string xml = result.Data;
            return xml;
        }
#endif
        #endregion

        #region Group DDT Results
        //Standard
#if OTHER_VERSION // another copy of this member is chosen: GroupLogic.CreateStandardGroupDDTXML.cs (this copy is of another program version: GridResult.Success/.Data, CreateMissingExchangeRateModel / Create*Workbook declared nowhere)
        internal async static Task<GridResult> CreateStandardGroupDDTXML(IRenveFenDbContext db, int groupID, DateTime startDate, DateTime endDate, DDTType ddtType, int currentUserID, string[] roles)
        {
            // The bool selects the standard layout. CreateRotatedGroupDDTXML passes true for the
            // rotated one.
            var wbk = await CreateGroupDDTWorkbook(db, groupID, startDate, endDate, false, ddtType, currentUserID);
            GridResult result = new GridResult { Success = true, Data = wbk };
            return result;
        }
#endif
        //Rotated
#if OTHER_VERSION // cannot compile as it stands: another program version (GridResult.Success/.Data, Create*Workbook declared nowhere)
        internal async static Task<GridResult> CreateRotatedGroupDDTXML(IRenveFenDbContext db, int groupID, DateTime startDate, DateTime endDate, DDTType ddtType, int currentUserID, string[] roles)
        {
            var wbk = await CreateGroupDDTWorkbook(db, groupID, startDate, endDate, true, ddtType, currentUserID);
            GridResult result = new GridResult { Success = true, Data = wbk };
            return result;
        }
#endif
#if OTHER_VERSION // another copy of this member is chosen: GroupLogic.DivisionAndGroupXmlGetters.cs (this copy is of another program version: GridResult.Success/.Data, CreateMissingExchangeRateModel / Create*Workbook declared nowhere)
        /// <summary>
        /// roles is passed on to CreateGroupDDTXML. The standard and rotated builders accept roles
        /// but do not use it.
        /// </summary>
        public async static Task<string> GetGroupDDTXML(IRenveFenDbContext db, int groupID, DateTime startDate, DateTime endDate, DDTType ddtType, int currentUserID, string[] roles)
        {
            // Goes through CreateGroupDDTXML rather than the standard or rotated method here, so
            // the layout is chosen there.
            GridResult result = await CreateGroupDDTXML(db, groupID, startDate, endDate, ddtType, currentUserID, roles);
            string xml = result.Data;
            return xml;
        }
#endif
        #endregion

        #region Group CTL Results
        //Standard
#if OTHER_VERSION // cannot compile as it stands: another program version (GridResult.Success/.Data, Create*Workbook declared nowhere)
        internal async static Task<GridResult> CreateGroupCTLXML(IRenveFenDbContext db, int groupID, DateTime startDate, DateTime endDate, int currentUserID, string[] roles)
        {
            var wbk = await CreateGroupCTLWorkbook(db, groupID, startDate, endDate, currentUserID);
            GridResult result = new GridResult { Success = true, Data = wbk };
            return result;
        }
#endif
#if OTHER_VERSION // another copy of this member is chosen: GroupLogic.DivisionAndGroupXmlGetters.cs (this copy is of another program version: GridResult.Success/.Data, CreateMissingExchangeRateModel / Create*Workbook declared nowhere)
        /// <summary>
        /// roles is accepted but not passed to the workbook builder.
        /// </summary>
        public async static Task<string> GetGroupCTLXML(IRenveFenDbContext db, int groupID, DateTime startDate, DateTime endDate, int currentUserID, string[] roles)
        {
            GridResult result = await CreateGroupCTLXML(db, groupID, startDate, endDate, currentUserID, roles);
            string xml = result.Data;
            return xml;
        }
#endif

        //Combined
#if OTHER_VERSION // another copy of this member is chosen: GroupLogic.CreateCombinedCTLXML.cs (this copy is of another program version: GridResult.Success/.Data, CreateMissingExchangeRateModel / Create*Workbook declared nowhere)
        internal async static Task<GridResult> CreateCombinedCTLXML(IRenveFenDbContext db, int groupID, int taxPeriodID, int currentUserID)
        {
            var wbk = await CreateCombinedCTLWorkbook(db, groupID, taxPeriodID, currentUserID);
            GridResult result = new GridResult { Success = true, Data = wbk };
            return result;
        }
#endif
#if OTHER_VERSION // another copy of this member is chosen: GroupLogic.CombinedXmlGetters.cs (this copy is of another program version: GridResult.Success/.Data, CreateMissingExchangeRateModel / Create*Workbook declared nowhere)
        public async static Task<string> GetCombinedCTLXML(IRenveFenDbContext db, int groupID, int taxPeriodID, int currentUserID)
        {
            GridResult result = await CreateCombinedCTLXML(db, groupID, taxPeriodID, currentUserID);
            string xml = result.Data;
            return xml;
        }
#endif
        #endregion

        #region Group CTC Results
        //Combined
#if OTHER_VERSION // another copy of this member is chosen: GroupLogic.CreateCombinedCTCXML.cs (this copy is of another program version: GridResult.Success/.Data, CreateMissingExchangeRateModel / Create*Workbook declared nowhere)
        internal async static Task<GridResult> CreateCombinedCTCXML(IRenveFenDbContext db, int groupID, int taxPeriodID, bool showDetail, int currentUserID, bool returnCapexBreakdowns)
        {
            var wbk = await CreateCombinedCTCWorkbook(db, groupID, taxPeriodID, showDetail, currentUserID, returnCapexBreakdowns);
            GridResult result = new GridResult { Success = true, Data = wbk };
            return result;
        }
#endif
#if OTHER_VERSION // another copy of this member is chosen: GroupLogic.GetCTLGroupDataForCompany.cs (this copy is of another program version: GridResult.Success/.Data, CreateMissingExchangeRateModel / Create*Workbook declared nowhere)
        public async static Task<string> GetCombinedCTCXML(IRenveFenDbContext db, int groupID, int taxPeriodID, bool showDetail, int currentUserID, bool returnCapexBreakdowns)
        {
            GridResult result = await CreateCombinedCTCXML(db, groupID, taxPeriodID, showDetail, currentUserID, returnCapexBreakdowns);
            string xml = result.Data;
            return xml;
        }
#endif
        #endregion

        #region Group CBC Results
#if OTHER_VERSION // another copy of this member is chosen: GroupLogic.CreateGroupCBCXML.cs (this copy is of another program version: GridResult.Success/.Data, CreateMissingExchangeRateModel / Create*Workbook declared nowhere)
        /// <summary>
        /// roles is accepted but not passed to CreateGroupCBCWorkbook.
        /// </summary>
        internal async static Task<GridResult> CreateGroupCBCXML(IRenveFenDbContext db, int groupID, DateTime startDate, DateTime endDate, CBCType cbcType, int currentUserID, string[] roles)
        {
            var wbk = await CreateGroupCBCWorkbook(db, groupID, startDate, endDate, cbcType, currentUserID);
            GridResult result = new GridResult { Success = true, Data = wbk };
            return result;
        }
#endif
#if OTHER_VERSION // another copy of this member is chosen: GroupLogic.DivisionAndGroupXmlGetters.cs (this copy is of another program version: GridResult.Success/.Data, CreateMissingExchangeRateModel / Create*Workbook declared nowhere)
        public async static Task<string> GetGroupCBCXML(IRenveFenDbContext db, int groupID, DateTime startDate, DateTime endDate, CBCType cbcType, int currentUserID, string[] roles)
        {
            GridResult result = await CreateGroupCBCXML(db, groupID, startDate, endDate, cbcType, currentUserID, roles);
            string xml = result.Data;
            return xml;
        }
#endif
        #endregion

        /// <summary>
        /// Starts from every RTCIncomeType and drops Refined or Unrefined when no company category
        /// carries that flag. Any other enum members are always kept. With empty data, both Refined
        /// and Unrefined are removed.
        /// </summary>
        internal static List<RTCIncomeType> GetUsedIncomeTypes<T>(IEnumerable<T> data) where T : BaseCompanyRTCData
        {
            List<RTCIncomeType> usedIcTypes = MiscUtils.GetEnumEnumerable<RTCIncomeType>().ToList();
            // A null IsRefined counts as not refined here.
            if (!data.Any(cd => cd.CICs.Any(cic => cic.IsRefined ?? false)))
                usedIcTypes.Remove(RTCIncomeType.Refined);
            // A null IsRefined is not counted as unrefined here either. So categories whose flag
            // is null alone do not keep Unrefined in the list, even though GetRTCIncomeType maps
            // them to Unrefined.
            if (!data.Any(cd => cd.CICs.Any(cic => cic.IsRefined == false)))
                usedIcTypes.Remove(RTCIncomeType.Unrefined);
            return usedIcTypes;
        }

        internal static RTCIncomeType GetRTCIncomeType(CompanyIncomeCategory companyIncomeCategory)
        {
            // A null IsRefined falls through to Unrefined.
            if (companyIncomeCategory.IsRefined ?? false)
                return RTCIncomeType.Refined;
            else
                return RTCIncomeType.Unrefined;
        }

        /// <summary>
        /// Only certain rows get a zero-padded sequence prefix, e.g. sequence 3 with text "Tax"
        /// gives "003:Tax". For RTC_E only sequences below 5 are prefixed, while RTC_J and RTC_K
        /// are always prefixed.
        /// </summary>
        internal static string GetName(string groupCode, string text, int sequence)
        {
            // && binds tighter than ||, so the sequence test applies only to RTC_E.
            if (groupCode == "RTC_E" && sequence < 5 || groupCode == "RTC_J" || groupCode == "RTC_K")
                return $"{sequence:000}:{text}";
            else
                return text;
        }

        /// <summary>
        /// Returns the existing child for code, or adds one with newName and newMetaData. The name
        /// and metadata are ignored when the child already exists.
        /// </summary>
        internal static T DetermineItem<T>(ICodedObjectParent<T> parent, string code, string newName, object[] newMetaData) where T : Item
        {
            T result;
            if (parent.IndexOf(code) >= 0)
                result = parent.GetChild(code);
            else
            {
                result = parent.AddChild(code, newName, newMetaData);
                // New children start at a decimal zero so AdjustData can add to them straight
                // away.
                result.InitialiseData(0, typeof(decimal));
            }
            return result;
        }

        /// <summary>
        /// Adds only the included share of newValue to both the row cell and the total, so the two
        /// stay in step. Example: newValue 200 with inclusionPercentage 98 adds 196 to each. A
        /// percentage of 0 adds nothing, and 100 adds the full value.
        /// </summary>
        internal static void AdjustData(Reporting.Data existingData, decimal newValue, decimal inclusionPercentage, Reporting.Data totalData)
        {
            // NOTE: Inclusion percentage is expressed as a percentage, e.g. 98%.
            decimal partialValue = newValue * (inclusionPercentage / 100);

            // Both cells are read and written in place, so calling this twice for the same input
            // counts it twice. The caller must pass each amount once.
            existingData.SetValue(existingData.GetValue<decimal>() + partialValue);
            totalData.SetValue(totalData.GetValue<decimal>() + partialValue);
        }
    }
}
