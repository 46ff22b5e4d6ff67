using System.Collections.Generic;
using System.Data.Entity;
using System.Data.OleDb;
using System.Linq;
using System.Web;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Framework.Model
{
    public static partial class FetchHelper
    {
        /// <summary>
        /// DISTINCT collapses the many header values that share an estimation type into one row per
        /// type.
        /// </summary>
        const string PROVESTIMATIONTYPE_SELECT_BY_PROVHEADER =
            "SELECT DISTINCT " +
                "pet.* " +
            "FROM " +
                "dbo.tbl_ProvHeaderValue phv, " +
                "dbo.tbl_ProvEstimationType pet " +
            "WHERE " +
                "phv.ProvEstimationTypeID = pet.ProvEstimationTypeID AND " +
                "phv.ProvHeaderID = @p0";

        const string PROVHEADERVALUES_SELECT_BY_PROVTAXYEAR =
            "SELECT " +
                "phv.* " +
            "FROM " +
                "dbo.tbl_ProvHeaderValue phv, " +
                "dbo.tbl_ProvHeader ph, " +
                "dbo.tbl_ProvTaxPeriod ptp " +
            "WHERE " +
                "phv.ProvHeaderID = ph.ProvHeaderID AND " +
                "ph.ProvTaxPeriodID = ptp.ProvTaxPeriodID AND " +
                "ptp.ProvTaxYearID = @p0";

        /// <summary>
        /// The column values are ordered by column Sequence within the header.
        /// </summary>
        const string PROVHEADERCOLVALUES_SELECT_BY_PROVHEADER =
            "SELECT " +
                "phcv.* " +
            "FROM " +
                "dbo.tbl_ProvHeaderColValue phcv, " +
                "dbo.tbl_ProvHeaderCol phc " +
            "WHERE " +
                "phcv.ProvHeaderColID = phc.ProvHeaderColID AND " +
                "phc.ProvHeaderID = @p0 " +
            "ORDER BY " +
                "phc.Sequence";

        const string PROVHEADERCOLVALUES_SELECT_BY_PROVTAXYEAR =
            "SELECT " +
                "phcv.* " +
            "FROM " +
                "dbo.tbl_ProvHeaderColValue phcv, " +
                "dbo.tbl_ProvHeaderCol phc, " +
                "dbo.tbl_ProvHeader ph, " +
                "dbo.tbl_ProvTaxPeriod ptp " +
            "WHERE " +
                "phcv.ProvHeaderColID = phc.ProvHeaderColID AND " +
                "phc.ProvHeaderID = ph.ProvHeaderID AND " +
                "ph.ProvTaxPeriodID = ptp.ProvTaxPeriodID AND " +
                "ptp.ProvTaxYearID = @p0";

        /// <summary>
        /// The results are ordered by period start, so values appear in period order within the
        /// year.
        /// </summary>
        const string PROVRTCGLOBALVALUES_SELECT_BY_PROVTAXYEAR =
            "SELECT " +
                "prtcgv.* " +
            "FROM " +
                "dbo.tbl_ProvRTCGlobalValue prtcgv, " +
                "dbo.tbl_ProvHeader ph, " +
                "dbo.tbl_ProvTaxPeriod ptp " +
            "WHERE " +
                "prtcgv.ProvHeaderID = ph.ProvHeaderID AND " +
                "ph.ProvTaxPeriodID = ptp.ProvTaxPeriodID AND " +
                "ptp.ProvTaxYearID = @p0 " +
            "ORDER BY " +
                "ptp.StartDate ASC";

        const string BUSINESSACTIVITIES_SELECT_BY_COMPANY =
            "SELECT " +
                "ba.* " +
            "FROM " +
                "dbo.tbl_BusinessActivity ba, " +
                "dbo.tbl_CompanyBusinessActivity cba " +
            "WHERE " +
                "ba.BusinessActivityID = cba.BusinessActivityID AND " +
                "cba.CompanyID = @p0";

        const string CALCHEADER_SELECT_CLOSEST_PREVIOUS_APPROVED_BY_PROVHEADER =
            "SELECT " +
                "TOP 1 tch.* " +
            "FROM " +
                "dbo.tbl_CalcHeader tch, " +
                "dbo.tbl_TaxPeriod tp, " +
                "dbo.tbl_ProvTaxPeriod ptp, " +
                "dbo.tbl_ProvTaxYear pty, " +
                "dbo.tbl_ProvHeader ph, " +
                "dbo.tbl_CalculationState cs " +
            "WHERE " +
                "tch.TaxPeriodID = tp.TaxPeriodID AND " +
                "tch.CompanyID = pty.CompanyID AND " +
                "pty.ProvTaxYearID = ptp.ProvTaxYearID AND " +
                "ptp.ProvTaxPeriodID = ph.ProvTaxPeriodID AND " +
                "tp.EndDate <= ptp.DisplayDate AND " +
                "tp.EndDate > pty.StartDate AND " +
                "cs.CalculationStateID = tch.CalculationStateID AND " +
                "cs.StateName = 'Approved' AND " +
                "ph.ProvHeaderID = @p0 " +
            "ORDER BY " +
                "tp.EndDate DESC";

        /// <summary>
        /// Unlike the approved variant, this query has no lower bound on the year and no state
        /// filter, so it can reach into earlier years. Because ptp and ph are in the join, only
        /// companies that have at least one provisional header produce a row. Each matching calc
        /// header may repeat once per header, and TOP 1 makes that harmless.
        /// </summary>
        const string CALCHEADER_SELECT_CLOSEST_PREVIOUS_BY_COMPANY_ENDDATE =
            "SELECT " +
                "TOP 1 tch.* " +
            "FROM " +
                "dbo.tbl_CalcHeader tch, " +
                "dbo.tbl_TaxPeriod tp, " +
                "dbo.tbl_ProvTaxPeriod ptp, " +
                "dbo.tbl_ProvTaxYear pty, " +
                "dbo.tbl_ProvHeader ph " +
            "WHERE " +
                "tch.TaxPeriodID = tp.TaxPeriodID AND " +
                "tch.CompanyID = pty.CompanyID AND " +
                "pty.ProvTaxYearID = ptp.ProvTaxYearID AND " +
                "ptp.ProvTaxPeriodID = ph.ProvTaxPeriodID AND " +
                "pty.CompanyID = @p0 AND " +
                "tp.EndDate <= @p1 " +
            "ORDER BY " +
                "tp.EndDate DESC";

        /// <summary>
        /// This query returns only template groups (ForTemplate = 1), ordered by template and then
        /// by group sequence.
        /// </summary>
        const string CALCULATIONGROUPS_SELECT_BY_COMPANY =
            "SELECT DISTINCT " +
                "cg.* " +
            "FROM " +
                "dbo.tbl_CalculationGroup cg, " +
                "dbo.tbl_CalculationTemplate ct " +
            "WHERE " +
                "cg.CalculationTemplateID = ct.CalculationTemplateID AND " +
                "cg.ForTemplate = 1 AND " +
                "ct.CompanyID = @p0 " +
            "ORDER BY " +
                "cg.CalculationTemplateID, " +
                "cg.Sequence";

        /// <summary>
        /// This is the complement of the template-group query: it returns only groups with
        /// ForTemplate = 0.
        /// </summary>
        const string CALCULATIONGROUPS_SELECT_BY_COMPANY_WITH_NO_FOR_TEMPLATE =
            "SELECT DISTINCT " +
                "cg.* " +
            "FROM " +
                "dbo.tbl_CalculationGroup cg, " +
                "dbo.tbl_CalculationTemplate ct " +
            "WHERE " +
                "cg.CalculationTemplateID = ct.CalculationTemplateID AND " +
                "cg.ForTemplate = 0 AND " +
                "ct.CompanyID = @p0 " +
            "ORDER BY " +
                "cg.CalculationTemplateID, " +
                "cg.Sequence";

        /// <summary>
        /// This query applies no ForTemplate filter, so it returns the union of the two queries
        /// above.
        /// </summary>
        const string CALCULATIONGROUPS_SELECT_ALL_BY_COMPANY =
            "SELECT DISTINCT " +
                "cg.* " +
            "FROM " +
                "dbo.tbl_CalculationGroup cg, " +
                "dbo.tbl_CalculationTemplate ct " +
            "WHERE " +
                "cg.CalculationTemplateID = ct.CalculationTemplateID AND " +
                "ct.CompanyID = @p0 " +
            "ORDER BY " +
                "cg.CalculationTemplateID, " +
                "cg.Sequence";

        const string CALCULATIONGROUPS_SELECT_CTC_BY_CALCHEADER =
            "SELECT DISTINCT " +
                "cg.* " +
            "FROM " +
                "dbo.tbl_CalculationGroup cg, " +
                "dbo.tbl_CTCItem cti " +
            "WHERE " +
                "cg.CalculationGroupID = cti.CalculationGroupID AND " +
                "cti.CalcHeaderID = @p0 " +
            "ORDER BY " +
                "cg.Sequence";

        const string CALCULATIONGROUPS_SELECT_PROVCTC_BY_PROVHEADER =
            "SELECT DISTINCT " +
                "cg.* " +
            "FROM " +
                "dbo.tbl_CalculationGroup cg, " +
                "dbo.tbl_ProvCTCItem pcti " +
            "WHERE " +
                "cg.CalculationGroupID = pcti.CalculationGroupID AND " +
                "pcti.ProvHeaderID = @p0 " +
            "ORDER BY " +
                "cg.Sequence";

        const string CALCULATIONGROUPS_SELECT_PROVRTC_BY_PROVHEADER =
            "SELECT DISTINCT " +
                "cg.* " +
            "FROM " +
                "dbo.tbl_CalculationGroup cg, " +
                "dbo.tbl_ProvRTCItem prtci " +
            "WHERE " +
                "cg.CalculationGroupID = prtci.CalculationGroupID AND " +
                "prtci.ProvHeaderID = @p0 " +
            "ORDER BY " +
                "cg.Sequence";

        const string CALCULATIONGROUPS_SELECT_CTC_BY_TRYEAR =
            "SELECT DISTINCT " +
                "cg.* " +
            "FROM " +
                "dbo.tbl_CalculationGroup cg, " +
                "dbo.tbl_TRCTCItem trcti " +
            "WHERE " +
                "cg.CalculationGroupID = trcti.CalculationGroupID AND " +
                "trcti.TRYearID = @p0 " +
            "ORDER BY " +
                "cg.Sequence";

        const string CALCULATIONGROUPS_SELECT_TRRTC_BY_TRRTCHEADER =
            "SELECT DISTINCT " +
                "cg.* " +
            "FROM " +
                "dbo.tbl_CalculationGroup cg, " +
                "dbo.tbl_TRRTCItem trcti " +
            "WHERE " +
                "cg.CalculationGroupID = trcti.CalculationGroupID AND " +
                "trcti.TRRTCHeaderID = @p0 " +
            "ORDER BY " +
                "cg.Sequence";

        const string CALCULATIONGROUPS_SELECT_RTC_BY_RTCHEADER =
            "SELECT DISTINCT " +
                "cg.* " +
            "FROM " +
                "dbo.tbl_CalculationGroup cg, " +
                "dbo.tbl_RTCItem rti " +
            "WHERE " +
                "cg.CalculationGroupID = rti.CalculationGroupID AND " +
                "rti.RTCHeaderID = @p0 " +
            "ORDER BY " +
                "cg.Sequence";

        const string CALCULATIONGROUPS_SELECT_DTC_BY_CALCHEADER =
            "SELECT DISTINCT " +
                "cg.* " +
            "FROM " +
                "dbo.tbl_CalculationGroup cg, " +
                "dbo.tbl_DTCItem dti " +
            "WHERE " +
                "cg.CalculationGroupID = dti.CalculationGroupID AND " +
                "dti.CalcHeaderID = @p0 " +
            "ORDER BY " +
                "cg.Sequence";

        const string CALCULATIONGROUPS_SELECT_DTC_BY_TRYEAR =
            "SELECT DISTINCT " +
                "cg.* " +
            "FROM " +
                "dbo.tbl_CalculationGroup cg, " +
                "dbo.tbl_TRDTCItem trdti " +
            "WHERE " +
                "cg.CalculationGroupID = trdti.CalculationGroupID AND " +
                "trdti.TRYearID = @p0 " +
            "ORDER BY " +
                "cg.Sequence";

        const string CALCULATIONGROUPS_SELECT_DTCOB_BY_TAXYEAR =
            "SELECT DISTINCT " +
                "cg.* " +
            "FROM " +
                "dbo.tbl_CalculationGroup cg, " +
                "dbo.tbl_DTCOpeningBalance dtob " +
            "WHERE " +
                "cg.CalculationGroupID = dtob.CalculationGroupID AND " +
                "dtob.TaxYearID = @p0 " +
            "ORDER BY " +
                "cg.Sequence";

        const string CALCULATIONGROUPS_SELECT_CTLOB_BY_CTLOBHEADER =
            "SELECT DISTINCT " +
                "cg.* " +
            "FROM " +
                "dbo.tbl_CalculationGroup cg, " +
                "dbo.tbl_CTLOBItem itli " +
            "WHERE " +
                "cg.CalculationGroupID = itli.CalculationGroupID AND " +
                "itli.CTLOBHeaderID = @p0 " +
            "ORDER BY " +
                "cg.Sequence";

        /// <summary>
        /// The group code is fixed as the literal 'CTLOB_C', so at most the rows of that group come
        /// back.
        /// </summary>
        const string CALCULATIONGROUP_SELECT_CTLC_BY_CTLOBHEADER =
            "SELECT DISTINCT " +
                "cg.* " +
            "FROM " +
                "dbo.tbl_CalculationGroup cg, " +
                "dbo.tbl_CTLOBItem itli " +
            "WHERE " +
                "cg.CalculationGroupID = itli.CalculationGroupID AND " +
                "itli.CTLOBHeaderID = @p0 AND " +
                "cg.GroupCode = 'CTLOB_C' " +
            "ORDER BY " +
                "cg.Sequence";

        const string CALCULATIONGROUPS_SELECT_CTL_BY_CTLHEADER =
            "SELECT DISTINCT " +
                "cg.* " +
            "FROM " +
                "dbo.tbl_CalculationGroup cg, " +
                "dbo.tbl_CTLItem itli " +
            "WHERE " +
                "cg.CalculationGroupID = itli.CalculationGroupID AND " +
                "itli.CTLHeaderID = @p0 " +
            "ORDER BY " +
                "cg.Sequence";

        /// <summary>
        /// The group code is fixed as the literal 'CTL_C'.
        /// </summary>
        const string CALCULATIONGROUP_SELECT_CTLC_BY_CTLHEADER =
            "SELECT DISTINCT " +
                "cg.* " +
            "FROM " +
                "dbo.tbl_CalculationGroup cg, " +
                "dbo.tbl_CTLItem itli " +
            "WHERE " +
                "cg.CalculationGroupID = itli.CalculationGroupID AND " +
                "itli.CTLHeaderID = @p0 AND " +
                "cg.GroupCode = 'CTL_C' " +
            "ORDER BY " +
                "cg.Sequence";

        const string CALCULATIONGROUPS_SELECT_RTLOB_BY_RTLOBHEADER =
            "SELECT DISTINCT " +
                "cg.* " +
            "FROM " +
                "dbo.tbl_CalculationGroup cg, " +
                "dbo.tbl_RTLOBItem rtli " +
            "WHERE " +
                "cg.CalculationGroupID = rtli.CalculationGroupID AND " +
                "rtli.RTLOBHeaderID = @p0 " +
            "ORDER BY " +
                "cg.Sequence";

        /// <summary>
        /// The group code is fixed as the literal 'RTLOB_C'.
        /// </summary>
        const string CALCULATIONGROUP_SELECT_RTLC_BY_RTLOBHEADER =
            "SELECT DISTINCT " +
                "cg.* " +
            "FROM " +
                "dbo.tbl_CalculationGroup cg, " +
                "dbo.tbl_RTLOBItem rtli " +
            "WHERE " +
                "cg.CalculationGroupID = rtli.CalculationGroupID AND " +
                "rtli.RTLOBHeaderID = @p0 AND " +
                "cg.GroupCode = 'RTLOB_C' " +
            "ORDER BY " +
                "cg.Sequence";

        const string CALCULATIONGROUPS_SELECT_RTL_BY_RTLHEADER =
            "SELECT DISTINCT " +
                "cg.* " +
            "FROM " +
                "dbo.tbl_CalculationGroup cg, " +
                "dbo.tbl_RTLItem rtli " +
            "WHERE " +
                "cg.CalculationGroupID = rtli.CalculationGroupID AND " +
                "rtli.RTLHeaderID = @p0 " +
            "ORDER BY " +
                "cg.Sequence";

        /// <summary>
        /// The group code is fixed as the literal 'RTL_C'.
        /// </summary>
        const string CALCULATIONGROUP_SELECT_RTLC_BY_RTLHEADER =
            "SELECT DISTINCT " +
                "cg.* " +
            "FROM " +
                "dbo.tbl_CalculationGroup cg, " +
                "dbo.tbl_RTLItem rtli " +
            "WHERE " +
                "cg.CalculationGroupID = rtli.CalculationGroupID AND " +
                "rtli.RTLHeaderID = @p0 AND " +
                "cg.GroupCode = 'RTL_C' " +
            "ORDER BY " +
                "cg.Sequence";

        const string CALCULATIONGROUPS_SELECT_DDT_BY_DDTHEADER =
            "SELECT DISTINCT " +
                "cg.* " +
            "FROM " +
                "dbo.tbl_CalculationGroup cg, " +
                "dbo.tbl_DDTItem ddti " +
            "WHERE " +
                "cg.CalculationGroupID = ddti.CalculationGroupID AND " +
                "ddti.DDTHeaderID = @p0 " +
            "ORDER BY " +
                "cg.Sequence";

        const string CALCULATIONGROUPS_SELECT_DISBS_BY_DISBSHEADER =
            "SELECT DISTINCT " +
                "cg.* " +
            "FROM " +
                "dbo.tbl_CalculationGroup cg, " +
                "dbo.tbl_DISBSItem di " +
            "WHERE " +
                "cg.CalculationGroupID = di.CalculationGroupID AND " +
                "di.DISBSHeaderID = @p0 " +
            "ORDER BY " +
                "cg.Sequence";

        const string CALCULATIONITEMS_SELECT_BY_COMPANY =
            "SELECT DISTINCT " +
                "ci.* " +
            "FROM " +
                "dbo.tbl_CalculationItem ci, " +
                "dbo.tbl_CalculationGroup cg, " +
                "dbo.tbl_CalculationTemplate ct " +
            "WHERE " +
                "ci.CalculationGroupID = cg.CalculationGroupID AND " +
                "cg.CalculationTemplateID = ct.CalculationTemplateID AND " +
                "ct.CompanyID = @p0 " +
            "ORDER BY " +
                "ci.CalculationGroupID, " +
                "ci.Sequence";

        /// <summary>
        /// This query requires both the item and its group to be flagged ForTemplate.
        /// </summary>
        const string CALCULATIONITEMS_SELECT_FOR_TEMPLATE_BY_COMPANY =
            "SELECT DISTINCT " +
                "ci.* " +
            "FROM " +
                "dbo.tbl_CalculationItem ci, " +
                "dbo.tbl_CalculationGroup cg, " +
                "dbo.tbl_CalculationTemplate ct " +
            "WHERE " +
                "ci.CalculationGroupID = cg.CalculationGroupID AND " +
                "cg.CalculationTemplateID = ct.CalculationTemplateID AND " +
                "ci.ForTemplate = 1 AND " +
                "cg.ForTemplate = 1 AND " +
                "ct.CompanyID = @p0 " +
            "ORDER BY " +
                "ci.CalculationGroupID, " +
                "ci.Sequence";

        /// <summary>
        /// This query is keyed by template ID rather than company, with the same two ForTemplate
        /// conditions.
        /// </summary>
        const string CALCULATIONITEMS_SELECT_BY_TEMPLATE =
            "SELECT DISTINCT " +
                "ci.* " +
            "FROM " +
                "dbo.tbl_CalculationItem ci, " +
                "dbo.tbl_CalculationGroup cg " +
            "WHERE " +
                "ci.CalculationGroupID = cg.CalculationGroupID AND " +
                "cg.CalculationTemplateID = @p0 AND " +
                "ci.ForTemplate = 1 AND " +
                "cg.ForTemplate = 1 " +
            "ORDER BY " +
                "ci.CalculationGroupID, " +
                "ci.Sequence";

        const string CALCULATIONITEMS_SELECT_CTC_BY_CALCHEADER =
            "SELECT DISTINCT " +
                "ci.* " +
            "FROM " +
                "dbo.tbl_CalculationItem ci, " +
                "dbo.tbl_CTCItem cti " +
            "WHERE " +
                "ci.CalculationItemID = cti.CalculationItemID AND " +
                "cti.CalcHeaderID = @p0 " +
            "ORDER BY " +
                "ci.CalculationGroupID, " +
                "ci.Sequence";

        const string CALCULATIONITEMS_SELECT_PROVCTC_BY_PROVHEADER =
            "SELECT DISTINCT " +
                "ci.* " +
            "FROM " +
                "dbo.tbl_CalculationItem ci, " +
                "dbo.tbl_ProvCTCItem pcti " +
            "WHERE " +
                "ci.CalculationItemID = pcti.CalculationItemID AND " +
                "pcti.ProvHeaderID = @p0 " +
            "ORDER BY " +
                "ci.CalculationGroupID, " +
                "ci.Sequence";

        const string CALCULATIONITEMS_SELECT_PROVRTC_BY_PROVHEADER =
            "SELECT DISTINCT " +
                "ci.* " +
            "FROM " +
                "dbo.tbl_CalculationItem ci, " +
                "dbo.tbl_ProvRTCItem prtci " +
            "WHERE " +
                "ci.CalculationItemID = prtci.CalculationItemID AND " +
                "prtci.ProvHeaderID = @p0 " +
            "ORDER BY " +
                "ci.CalculationGroupID, " +
                "ci.Sequence";

        const string CALCULATIONITEMS_SELECT_CTC_BY_TRYEAR =
            "SELECT DISTINCT " +
                "ci.* " +
            "FROM " +
                "dbo.tbl_CalculationItem ci, " +
                "dbo.tbl_TRCTCItem trcti " +
            "WHERE " +
                "ci.CalculationItemID = trcti.CalculationItemID AND " +
                "trcti.TRYearID = @p0 " +
            "ORDER BY " +
                "ci.CalculationGroupID, " +
                "ci.Sequence";

        const string CALCULATIONITEMS_SELECT_RTC_BY_RTCHEADER =
            "SELECT DISTINCT " +
                "ci.* " +
            "FROM " +
                "dbo.tbl_CalculationItem ci, " +
                "dbo.tbl_RTCItem rti " +
            "WHERE " +
                "ci.CalculationItemID = rti.CalculationItemID AND " +
                "rti.RTCHeaderID = @p0 " +
            "ORDER BY " +
                "ci.CalculationGroupID, " +
                "ci.Sequence";

        const string CALCULATIONITEMS_SELECT_TRRTC_BY_TRRTCHEADER =
            "SELECT DISTINCT " +
                "ci.* " +
            "FROM " +
                "dbo.tbl_CalculationItem ci, " +
                "dbo.tbl_TRRTCItem rti " +
            "WHERE " +
                "ci.CalculationItemID = rti.CalculationItemID AND " +
                "rti.TRRTCHeaderID = @p0 " +
            "ORDER BY " +
                "ci.CalculationGroupID, " +
                "ci.Sequence";

        const string CALCULATIONITEMS_SELECT_DTC_BY_CALCHEADER =
            "SELECT DISTINCT " +
                "ci.* " +
            "FROM " +
                "dbo.tbl_CalculationItem ci, " +
                "dbo.tbl_DTCItem dti " +
            "WHERE " +
                "ci.CalculationItemID = dti.CalculationItemID AND " +
                "dti.CalcHeaderID = @p0 " +
            "ORDER BY " +
                "ci.CalculationGroupID, " +
                "ci.Sequence ";

        const string CALCULATIONITEMS_SELECT_DTC_BY_TRYEAR =
            "SELECT DISTINCT " +
                "ci.* " +
            "FROM " +
                "dbo.tbl_CalculationItem ci, " +
                "dbo.tbl_TRDTCItem trdti " +
            "WHERE " +
                "ci.CalculationItemID = trdti.CalculationItemID AND " +
                "trdti.TRYearID = @p0 " +
            "ORDER BY " +
                "ci.CalculationGroupID, " +
                "ci.Sequence ";

        const string CALCULATIONITEMS_SELECT_DTCOB_BY_TAXYEAR =
            "SELECT DISTINCT " +
                "ci.* " +
            "FROM " +
                "dbo.tbl_CalculationItem ci, " +
                "dbo.tbl_DTCOpeningBalance dtob " +
            "WHERE " +
                "ci.CalculationItemID = dtob.CalculationItemID AND " +
                "dtob.TaxYearID = @p0 " +
            "ORDER BY " +
                "ci.CalculationGroupID, " +
                "ci.Sequence ";

        /// <summary>
        /// The IS NOT NULL condition leaves out group-level rows. The equality join would drop them
        /// anyway, but the condition makes the intent explicit.
        /// </summary>
        const string CALCULATIONITEMS_SELECT_CTLOB_BY_CTLOBHEADER =
            "SELECT DISTINCT " +
                "ci.* " +
            "FROM " +
                "dbo.tbl_CalculationItem ci, " +
                "dbo.tbl_CTLOBItem itli " +
            "WHERE " +
                "ci.CalculationItemID = itli.CalculationItemID AND " +
                "itli.CTLOBHeaderID = @p0 AND " +
                "itli.CalculationItemID IS NOT NULL " +
            "ORDER BY " +
                "ci.CalculationGroupID, " +
                "ci.Sequence ";

        const string CALCULATIONITEMS_SELECT_CTLOB_BY_CTLOBHEADER_GROUP =
            "SELECT DISTINCT " +
                "ci.* " +
            "FROM " +
                "dbo.tbl_CalculationItem ci, " +
                "dbo.tbl_CTLOBItem itli " +
            "WHERE " +
                "ci.CalculationItemID = itli.CalculationItemID AND " +
                "itli.CTLOBHeaderID = @p0 AND " +
                "itli.CalculationGroupID = @p1 AND " +
                "itli.CalculationItemID IS NOT NULL " +
            "ORDER BY " +
                "ci.Sequence ";

        const string CALCULATIONITEMS_SELECT_CTL_BY_CTLHEADER =
            "SELECT DISTINCT " +
                "ci.* " +
            "FROM " +
                "dbo.tbl_CalculationItem ci, " +
                "dbo.tbl_CTLItem itli " +
            "WHERE " +
                "ci.CalculationItemID = itli.CalculationItemID AND " +
                "itli.CTLHeaderID = @p0 AND " +
                "itli.CalculationItemID IS NOT NULL " +
            "ORDER BY " +
                "ci.CalculationGroupID, " +
                "ci.Sequence ";

        const string CALCULATIONITEMS_SELECT_CTL_BY_CTLHEADER_GROUP =
            "SELECT DISTINCT " +
                "ci.* " +
            "FROM " +
                "dbo.tbl_CalculationItem ci, " +
                "dbo.tbl_CTLItem itli " +
            "WHERE " +
                "ci.CalculationItemID = itli.CalculationItemID AND " +
                "itli.CTLHeaderID = @p0 AND " +
                "itli.CalculationGroupID = @p1 AND " +
                "itli.CalculationItemID IS NOT NULL " +
            "ORDER BY " +
                "ci.Sequence ";

        const string CALCULATIONITEMS_SELECT_RTLOB_BY_RTLOBHEADER =
            "SELECT DISTINCT " +
                "ci.* " +
            "FROM " +
                "dbo.tbl_CalculationItem ci, " +
                "dbo.tbl_RTLOBItem rtli " +
            "WHERE " +
                "ci.CalculationItemID = rtli.CalculationItemID AND " +
                "rtli.RTLOBHeaderID = @p0 AND " +
                "rtli.CalculationItemID IS NOT NULL " +
            "ORDER BY " +
                "ci.CalculationGroupID, " +
                "ci.Sequence ";

        const string CALCULATIONITEMS_SELECT_RTLOB_BY_RTLOBHEADER_GROUP =
            "SELECT DISTINCT " +
                "ci.* " +
            "FROM " +
                "dbo.tbl_CalculationItem ci, " +
                "dbo.tbl_RTLOBItem rtli " +
            "WHERE " +
                "ci.CalculationItemID = rtli.CalculationItemID AND " +
                "rtli.RTLOBHeaderID = @p0 AND " +
                "rtli.CalculationGroupID = @p1 AND " +
                "rtli.CalculationItemID IS NOT NULL " +
            "ORDER BY " +
                "ci.Sequence ";

        const string CALCULATIONITEMS_SELECT_RTL_BY_RTLHEADER =
            "SELECT DISTINCT " +
                "ci.* " +
            "FROM " +
                "dbo.tbl_CalculationItem ci, " +
                "dbo.tbl_RTLItem rtli " +
            "WHERE " +
                "ci.CalculationItemID = rtli.CalculationItemID AND " +
                "rtli.RTLHeaderID = @p0 AND " +
                "rtli.CalculationItemID IS NOT NULL " +
            "ORDER BY " +
                "ci.CalculationGroupID, " +
                "ci.Sequence ";

        const string CALCULATIONITEMS_SELECT_RTL_BY_RTLHEADER_GROUP =
            "SELECT DISTINCT " +
                "ci.* " +
            "FROM " +
                "dbo.tbl_CalculationItem ci, " +
                "dbo.tbl_RTLItem rtli " +
            "WHERE " +
                "ci.CalculationItemID = rtli.CalculationItemID AND " +
                "rtli.RTLHeaderID = @p0 AND " +
                "rtli.CalculationGroupID = @p1 AND " +
                "rtli.CalculationItemID IS NOT NULL " +
            "ORDER BY " +
                "ci.Sequence ";

        const string CALCULATIONITEMS_SELECT_DDT_BY_DDTHEADER =
            "SELECT DISTINCT " +
                "ci.* " +
            "FROM " +
                "dbo.tbl_CalculationItem ci, " +
                "dbo.tbl_DDTItem ddti " +
            "WHERE " +
                "ci.CalculationItemID = ddti.CalculationItemID AND " +
                "ddti.DDTHeaderID = @p0 " +
            "ORDER BY " +
                "ci.CalculationGroupID, " +
                "ci.Sequence ";

        const string CALCULATIONITEMS_SELECT_DISBS_BY_DISBSHEADER =
            "SELECT DISTINCT " +
                "ci.* " +
            "FROM " +
                "dbo.tbl_CalculationItem ci, " +
                "dbo.tbl_DISBSItem di " +
            "WHERE " +
                "ci.CalculationItemID = di.CalculationItemID AND " +
                "di.DISBSHeaderID = @p0 " +
            "ORDER BY " +
                "ci.CalculationGroupID, " +
                "ci.Sequence ";

        /// <summary>
        /// COUNT(*) always returns one row. Zero means the item is not used by any DISBS line, and
        /// a count above one means it is used on several lines.
        /// </summary>
        const string CALCULATIONITEMS_SELECT_COUNT_OVER_ALL_DISBS =
            "SELECT " +
                "COUNT(*) " +
            "FROM " +
                "dbo.tbl_CalculationItem ci, " +
                "dbo.tbl_DISBSItem di " +
            "WHERE " +
                "ci.CalculationItemID = di.CalculationItemID AND " +
                "ci.CalculationItemID = @p0";

        /// <summary>
        /// DISTINCT collapses a company that the user can reach through several user groups into
        /// one row.
        /// </summary>
        const string COMPANIES_SELECT_ACCESSIBLE_BY_USER =
            "SELECT DISTINCT " +
                "c.* " +
            "FROM " +
                "dbo.tbl_Company c, " +
                "dbo.tbl_CompanyUserGroup cug, " +
                "dbo.tbl_UserUserGroup uug " +
            "WHERE " +
                "(c.CompanyID = cug.CompanyID AND " +
                 "cug.UserGroupID = uug.UserGroupID AND " +
                 "uug.UserID = @p0) " +
             "ORDER BY " +
                "c.CompanyName";

        const string COMPANIES_SELECT_ACCESSIBLE_BY_GROUP_USER =
            "SELECT DISTINCT " +
                "c.* " +
            "FROM " +
                "dbo.tbl_Company c, " +
                "dbo.tbl_CompanyUserGroup cug, " +
                "dbo.tbl_UserUserGroup uug, " +
                "dbo.tbl_CompanyGroup cg " +
            "WHERE " +
                "c.CompanyID = cug.CompanyID AND " +
                "cug.UserGroupID = uug.UserGroupID AND " +
                "uug.UserID = @p0 AND " +
                "c.CompanyID = cg.CompanyID AND " +
                "cg.GroupID = @p1 " +
            "ORDER BY " +
                "c.CompanyName";

        const string COMPANIES_SELECT_BY_GROUP =
            "SELECT " +
                "c.* " +
            "FROM " +
                "dbo.tbl_Company c, " +
                "dbo.tbl_CompanyGroup cg " +
            "WHERE " +
                "c.CompanyID = cg.CompanyID AND " +
                "cg.GroupID = @p0 " +
            "ORDER BY " +
                "c.CompanyName";

        /// <summary>
        /// The IS NOT NULL condition leaves out header lines that have no company.
        /// </summary>
        const string COMPANIES_SELECT_BY_PROVHEADER =
            "SELECT DISTINCT " +
                "co.* " +
            "FROM " +
                "dbo.tbl_Company co, " +
                "dbo.tbl_ProvCTCItem pcti " +
            "WHERE " +
                "co.CompanyID = pcti.CompanyID AND " +
                "pcti.ProvHeaderID = @p0 AND " +
                "pcti.CompanyID IS NOT NULL";

        const string COMPANIES_SELECT_BY_BUSINESSACTIVITY =
            "SELECT DISTINCT " +
                "co.* " +
            "FROM " +
                "dbo.tbl_Company co, " +
                "dbo.tbl_CompanyBusinessActivity cba " +
            "WHERE " +
                "co.CompanyID = cba.CompanyID AND " +
                "cba.BusinessActivityID = @p0";

        const string COMPANYCURRENCY_SELECT_LC_BY_COMPANY_STARTDATE =
            "SELECT TOP 1 " +
                "* " +
            "FROM " +
                "dbo.tbl_CompanyCurrency " +
            "WHERE " +
                "CompanyID = @p0 AND " +
                "ChangeLC = 1 AND " +
                "(StartDate IS NULL OR StartDate <= @p1) " +
            "ORDER BY " +
                "Sequence DESC";

        /// <summary>
        /// This is the foreign-currency counterpart of the local-currency lookup above, using
        /// ChangeFC with the same Sequence and NULL-date rules.
        /// </summary>
        const string COMPANYCURRENCY_SELECT_FC_BY_COMPANY_STARTDATE =
            "SELECT TOP 1 " +
                "* " +
            "FROM " +
                "dbo.tbl_CompanyCurrency " +
            "WHERE " +
                "CompanyID = @p0 AND " +
                "ChangeFC = 1 AND " +
                "(StartDate IS NULL OR StartDate <= @p1) " +
            "ORDER BY " +
                "Sequence DESC";

        /// <summary>
        /// This query returns company journals used by local-currency lines of the header. DISTINCT
        /// collapses a journal that is used by several lines into one row.
        /// </summary>
        const string COMPANYJOURNALS_SELECT_BY_JOURNALHEADER =
            "SELECT DISTINCT " +
                "cj.* " +
            "FROM " +
                "dbo.tbl_CompanyJournal cj, " +
                "dbo.tbl_TaxJournalItem tji " +
            "WHERE " +
                "cj.CompanyJournalID = tji.CompanyJournalID AND " +
                "tji.IsForeignCurrency = 0 AND " +
                "tji.TaxJournalHeaderID = @p0";

        const string COMPANYJOURNALS_SELECT_BY_JOURNALHEADER_CALCGROUP =
            "SELECT DISTINCT " +
                "cj.* " +
            "FROM " +
                "dbo.tbl_CompanyJournal cj, " +
                "dbo.tbl_TaxJournalItem tji " +
            "WHERE " +
                "cj.CompanyJournalID = tji.CompanyJournalID AND " +
                "tji.IsForeignCurrency = 0 AND " +
                "tji.CalculationItemID IS NULL AND " +
                "tji.TaxJournalHeaderID = @p0 AND " +
                "tji.CalculationGroupID = @p1";

        const string COMPANYJOURNALS_SELECT_BY_JOURNALHEADER_CALCITEM =
            "SELECT DISTINCT " +
                "cj.* " +
            "FROM " +
                "dbo.tbl_CompanyJournal cj, " +
                "dbo.tbl_TaxJournalItem tji " +
            "WHERE " +
                "cj.CompanyJournalID = tji.CompanyJournalID AND " +
                "tji.IsForeignCurrency = 0 AND " +
                "tji.CalculationGroupID IS NULL AND " +
                "tji.TaxJournalHeaderID = @p0 AND " +
                "tji.CalculationItemID = @p1";

        const string COMPANYJOURNALS_SELECT_BY_TRYEAR =
            "SELECT DISTINCT " +
                "cj.* " +
            "FROM " +
                "dbo.tbl_CompanyJournal cj, " +
                "dbo.tbl_TRJournalItem tji " +
            "WHERE " +
                "cj.CompanyJournalID = tji.CompanyJournalID AND " +
                "tji.IsForeignCurrency = 0 AND " +
                "tji.TRYearID = @p0";

        /// <summary>
        /// This query is scoped by return year and item, with no NULL condition on the group.
        /// </summary>
        const string COMPANYJOURNALS_SELECT_BY_TRYEAR_CALCITEM =
            "SELECT DISTINCT " +
                "cj.* " +
            "FROM " +
                "dbo.tbl_CompanyJournal cj, " +
                "dbo.tbl_TRJournalItem tji " +
            "WHERE " +
                "cj.CompanyJournalID = tji.CompanyJournalID AND " +
                "tji.IsForeignCurrency = 0 AND " +
                "tji.TRYearID = @p0 AND " +
                "tji.CalculationItemID = @p1";

        /// <summary>
        /// This query selects item-level CTC lines (an item, no income category) in groups that
        /// allow DTC mapping.
        /// </summary>
        const string CTCITEMS_SELECT_CTDTC_TO_MAP_BY_CALCHEADER =
            "SELECT DISTINCT " +
                "cti.* " +
            "FROM " +
                "dbo.tbl_CTCItem cti, " +
                "dbo.tbl_CalculationGroup cg " +
            "WHERE " +
                "cti.CalculationGroupID = cg.CalculationGroupID AND " +
                "cg.AllowDTCMap = 1 AND " +
                "cti.CompanyIncomeCategoryID IS NULL AND " +
                "cti.CalculationItemID IS NOT NULL AND " +
                "cti.CalcHeaderID = @p0";

        /// <summary>
        /// This query selects group-level lines (no item, no income category) for one group code.
        /// </summary>
        const string CTCITEMS_SELECT_CTDTC_TO_MAP_BY_CALCHEADER_GROUP =
            "SELECT DISTINCT " +
                "cti.* " +
            "FROM " +
                "dbo.tbl_CTCItem cti, " +
                "dbo.tbl_CalculationGroup cg " +
            "WHERE " +
                "cti.CalculationGroupID = cg.CalculationGroupID AND " +
                "cg.AllowDTCMap = 1 AND " +
                "cti.CompanyIncomeCategoryID IS NULL AND " +
                "cti.CalculationItemID IS NULL AND " +
                "cti.CalcHeaderID = @p0 AND " +
                "cg.GroupCode = @p1";

        /// <summary>
        /// This query selects income-category lines only: a category and no item, for one group
        /// code.
        /// </summary>
        const string CTCITEMS_SELECT_CTDTC_TO_MAP_BY_CALCHEADER_GROUP_Only_for_CICs =
            "SELECT DISTINCT " +
                "cti.* " +
            "FROM " +
                "dbo.tbl_CTCItem cti, " +
                "dbo.tbl_CalculationGroup cg " +
            "WHERE " +
                "cti.CalculationGroupID = cg.CalculationGroupID AND " +
                "cg.AllowDTCMap = 1 AND " +
                "cti.CompanyIncomeCategoryID IS NOT NULL AND " +
                "cti.CalculationItemID IS NULL AND " +
                "cti.CalcHeaderID = @p0 AND " +
                "cg.GroupCode = @p1";

        const string DISBSITEM_SELECT_BY_DISBSHEADER_CALCGROUP_SEQUENCE =
            "SELECT " +
                "di.* " +
            "FROM " +
                "dbo.tbl_DISBSItem di, " +
                "dbo.tbl_DISBSHeader dh, " +
                "dbo.tbl_CalculationGroup cg, " +
                "dbo.tbl_CalculationItem ci " +
            "WHERE " +
                "di.DISBSHeaderID = dh.DISBSHeaderID AND " +
                "di.CalculationGroupID = cg.CalculationGroupID AND " +
                "di.CalculationItemID IS NOT NULL AND " +
                "di.CalculationItemID = ci.CalculationItemID AND " +
                "dh.DISBSHeaderID = @p0 AND " +
                "cg.GroupCode = @p1 AND " +
                "ci.Sequence = @p2";

        const string DISBSSPLITMAPPINGITEM_SELECT_BY_COMPANY =
            "SELECT " +
                "dsmi.* " +
            "FROM " +
                "dbo.tbl_DISBSSplitMappingItem dsmi, " +
                "dbo.tbl_DISBSHeader dh " +
            "WHERE " +
                "dsmi.DISBSHeaderID = dh.DISBSHeaderID AND " +
                "dh.CompanyID = @p0 " +
            "ORDER BY " +
                "dsmi.Description";

        /// <summary>
        /// The results are grouped by item and then ordered by Sequence.
        /// </summary>
        const string DTCHISTORY_SELECT_BY_CALCHEADER =
            "SELECT " +
                "dth.* " +
            "FROM " +
                "dbo.tbl_DTCHistory dth, " +
                "dbo.tbl_DTCItem dti " +
            "WHERE " +
                "dth.DTCItemID = dti.DTCItemID AND " +
                "dti.CalcHeaderID = @p0 " +
            "ORDER BY " +
                "dth.DTCItemID," +
                "dth.Sequence";

        const string GROUPS_SELECT_BY_COMPANY =
            "SELECT DISTINCT " +
                "g.* " +
            "FROM " +
                "dbo.tbl_Group g, " +
                "dbo.tbl_CompanyGroup cg " +
            "WHERE " +
                "g.GroupID = cg.GroupID AND " +
                "cg.CompanyID = @p0 " +
            "ORDER BY " +
                "g.GroupName";

        const string PROVCTCITEMS_SELECT_BY_PROVTAXYEAR =
            "SELECT " +
                "pcti.* " +
            "FROM " +
                "dbo.tbl_ProvCTCItem pcti, " +
                "dbo.tbl_ProvHeader ph, " +
                "dbo.tbl_ProvTaxPeriod ptp " +
            "WHERE " +
                "pcti.ProvHeaderID = ph.ProvHeaderID AND " +
                "ph.ProvTaxPeriodID = ptp.ProvTaxPeriodID AND " +
                "ptp.ProvTaxYearID = @p0";

        const string PROVCTCLINEMODES_SELECT_BY_PROVTAXYEAR =
            "SELECT " +
                "pctlm.* " +
            "FROM " +
                "dbo.tbl_ProvCTCLineMode pctlm, " +
                "dbo.tbl_ProvHeader ph, " +
                "dbo.tbl_ProvTaxPeriod ptp " +
            "WHERE " +
                "pctlm.ProvHeaderID = ph.ProvHeaderID AND " +
                "ph.ProvTaxPeriodID = ptp.ProvTaxPeriodID AND " +
                "ptp.ProvTaxYearID = @p0";

        /// <summary>
        /// The headers are returned in order of their period's StartDate.
        /// </summary>
        const string PROVHEADERS_SELECT_BY_PROVTAXYEAR =
            "SELECT " +
                "ph.* " +
            "FROM " +
                "dbo.tbl_ProvHeader ph, " +
                "dbo.tbl_ProvTaxPeriod ptp " +
            "WHERE " +
                "ph.ProvTaxPeriodID = ptp.ProvTaxPeriodID AND " +
                "ptp.ProvTaxYearID = @p0 " +
            "ORDER BY " +
                "ptp.StartDate ASC";

        const string PROVHEADERCOLS_SELECT_BY_PROVTAXYEAR =
            "SELECT " +
                "phc.* " +
            "FROM " +
                "dbo.tbl_ProvHeaderCol phc, " +
                "dbo.tbl_ProvHeader ph, " +
                "dbo.tbl_ProvTaxPeriod ptp " +
            "WHERE " +
                "phc.ProvHeaderID = ph.ProvHeaderID AND " +
                "ph.ProvTaxPeriodID = ptp.ProvTaxPeriodID AND " +
                "ptp.ProvTaxYearID = @p0";

        const string PROVRTCITEMS_SELECT_BY_PROVTAXYEAR =
            "SELECT " +
                "prtci.* " +
            "FROM " +
                "dbo.tbl_ProvRTCItem prtci, " +
                "dbo.tbl_ProvHeader ph, " +
                "dbo.tbl_ProvTaxPeriod ptp " +
            "WHERE " +
                "prtci.ProvHeaderID = ph.ProvHeaderID AND " +
                "ph.ProvTaxPeriodID = ptp.ProvTaxPeriodID AND " +
                "ptp.ProvTaxYearID = @p0";

        const string PROVTAXPERIODS_SELECT_PREV_BY_PROVTAXPERIOD =
        "SELECT " +
            "TOP 1 ptp.* " +
        "FROM " +
            "dbo.tbl_ProvTaxPeriod ptp, " +
            "dbo.tbl_ProvTaxYear pty " +
        "WHERE " +
            "ptp.ProvTaxYearID = pty.ProvTaxYearID AND " +
            "pty.CompanyID = @p0 AND " +
            "ptp.StartDate < @p1 " +
        "ORDER BY " +
            "ptp.StartDate DESC";

        /// <summary>
        /// This is the mirror of the previous-period query. It uses a strict "&gt;" on StartDate
        /// and ascends, so TOP 1 is the next period to start. Two periods with the same StartDate
        /// would skip each other in both directions.
        /// </summary>
        const string PROVTAXPERIODS_SELECT_NEXT_BY_PROVTAXPERIOD =
        "SELECT " +
            "TOP 1 ptp.* " +
        "FROM " +
            "dbo.tbl_ProvTaxPeriod ptp, " +
            "dbo.tbl_ProvTaxYear pty " +
        "WHERE " +
            "ptp.ProvTaxYearID = pty.ProvTaxYearID AND " +
            "pty.CompanyID = @p0 AND " +
            "ptp.StartDate > @p1 " +
        "ORDER BY " +
            "ptp.StartDate";

        const string PROVTAXPERIOD_SELECT_CLOSEST_AFTER_BY_DISPLAYDATE =
        "SELECT " +
            "TOP 1 ptp.* " +
        "FROM " +
            "dbo.tbl_ProvTaxPeriod ptp, " +
            "dbo.tbl_ProvTaxYear pty " +
        "WHERE " +
            "ptp.ProvTaxYearID = pty.ProvTaxYearID AND " +
            "pty.CompanyID = @p0 AND " +
            "ptp.DisplayDate >= @p1 " +
        "ORDER BY " +
            "ptp.DisplayDate ASC";

        const string PROVTAXPERIOD_SELECT_CLOSEST_BEFORE_BY_ENDDATE =
        "SELECT " +
            "ptp.* " +
        "FROM " +
            "dbo.tbl_ProvTaxPeriod ptp, " +
            "dbo.tbl_ProvTaxYear pty " +
        "WHERE " +
            "ptp.ProvTaxYearID = pty.ProvTaxYearID AND " +
            "pty.CompanyID = @p0 AND " +
            "ptp.DisplayDate < @p1 " +
        "ORDER BY " +
            "ptp.DisplayDate DESC";

        const string PROVTAXPERIOD_SELECT_LATEST_BY_COMPANY_AND_CALCULATIONSTATE =
        "SELECT " +
            "TOP 1 ptp.* " +
        "FROM " +
            "dbo.tbl_ProvTaxPeriod ptp, " +
            "dbo.tbl_ProvTaxYear pty, " +
            "dbo.tbl_ProvHeader ph " +
        "WHERE " +
            "ptp.ProvTaxYearID = pty.ProvTaxYearID AND " +
            "ph.ProvTaxPeriodID = ptp.ProvTaxPeriodID AND " +
            "pty.CompanyID = @p0 AND " +
            "ph.CalculationStateID = @p1 " +
        "ORDER BY " +
            "ptp.DisplayDate DESC";

        /// <summary>
        /// Both codes must match, so the same code under two reference types does not clash.
        /// </summary>
        const string REFERENCECODE_SELECT_BY_TYPE_CODE =
            "SELECT " +
                "rc.* " +
            "FROM " +
                "dbo.tbl_ReferenceCode rc, " +
                "dbo.tbl_ReferenceType rt " +
            "WHERE " +
                "rc.ReferenceTypeID = rt.ReferenceTypeID AND " +
                "rt.Code = @p0 AND " +
                "rc.Code = @p1";

        /// <summary>
        /// This query returns the group-total rows (no item) across tax years, latest year first.
        /// </summary>
        const string RTLITEMS_SELECT_HISTORY_BY_RTLHEADER_GROUP =
            "SELECT " +
                "ii.* " +
            "FROM " +
                "dbo.tbl_RTLItem ii, " +
                "dbo.tbl_TaxYear ty " +
            "WHERE " +
                "ii.TaxYearID = ty.TaxYearID AND " +
                "ii.CalculationItemID IS NULL AND " +
                "ii.RTLHeaderID = @p0 AND " +
                "ii.CalculationGroupID = @p1 " +
            "ORDER BY " +
                "ty.EndDate DESC";

        /// <summary>
        /// This query returns one item's rows across tax years, latest year first.
        /// </summary>
        const string RTLITEMS_SELECT_HISTORY_BY_RTLHEADER_GROUP_ITEM =
            "SELECT " +
                "ii.* " +
            "FROM " +
                "dbo.tbl_RTLItem ii, " +
                "dbo.tbl_TaxYear ty " +
            "WHERE " +
                "ii.TaxYearID = ty.TaxYearID AND " +
                "ii.RTLHeaderID = @p0 AND " +
                "ii.CalculationGroupID = @p1 AND " +
                "ii.CalculationItemID = @p2 " +
            "ORDER BY " +
                "ty.EndDate DESC";

        /// <summary>
        /// The result is a single SUM value, so T must be a nullable numeric type. With no matching
        /// rows, SUM returns NULL and not 0.
        /// </summary>
        const string RTLITEMS_CLOSING_BALANCE_SELECT_BY_TAXPERIOD =
            "SELECT " +
                "SUM(ri.Value) " +
            "FROM " +
                "dbo.tbl_RTLItem ri, " +
                "dbo.tbl_RTLHeader rh " +
            "WHERE " +
                "ri.RTLHeaderID = rh.RTLHeaderID AND " +
                "rh.TaxPeriodID = @p0";

        const string TASKHEADERS_SELECT_ARCHIVED_BY_USER =
            "SELECT DISTINCT " +
                "th.* " +
            "FROM " +
                "dbo.tbl_TaskHeader th, " +
                "dbo.tbl_TaskArchive ta " +
            "WHERE " +
                "th.TaskHeaderID = ta.TaskHeaderID AND " +
                "ta.UserID = @p0";

        /// <summary>
        /// This query returns local-currency journal items only (IsForeignCurrency = 0) across
        /// every calc header of the company.
        /// </summary>
        const string TAXJOURNALITEMS_SELECT_BY_COMPANY =
            "SELECT DISTINCT " +
                "tji.* " +
            "FROM " +
                "dbo.tbl_TaxJournalItem tji, " +
                "dbo.tbl_TaxJournalHeader tjh, " +
                "dbo.tbl_CalcHeader tch " +
            "WHERE " +
                "tji.TaxJournalHeaderID = tjh.TaxJournalHeaderID AND " +
                "tjh.CalcHeaderID = tch.CalcHeaderID AND " +
                "tji.IsForeignCurrency = 0 AND " +
                "tch.CompanyID = @p0";

        /// <summary>
        /// Unlike the by-company query, this one does not filter on IsForeignCurrency, so both
        /// local and foreign-currency lines are returned.
        /// </summary>
        const string TAXJOURNALITEMS_SELECT_BY_TAXPERIOD =
            "SELECT DISTINCT " +
                "tji.* " +
            "FROM " +
                "dbo.tbl_TaxJournalItem tji, " +
                "dbo.tbl_TaxJournalHeader tjh, " +
                "dbo.tbl_CalcHeader tch " +
            "WHERE " +
                "tji.TaxJournalHeaderID = tjh.TaxJournalHeaderID AND " +
                "tjh.CalcHeaderID = tch.CalcHeaderID AND " +
                "tch.TaxPeriodID = @p0";

        const string TAXJOURNALITEMS_SELECT_BY_TAXPERIOD_DATE_RANGE =
            "SELECT DISTINCT " +
                "tji.* " +
            "FROM " +
                "dbo.tbl_TaxJournalItem tji, " +
                "dbo.tbl_TaxJournalHeader tjh, " +
                "dbo.tbl_CalcHeader tch, " +
                "dbo.tbl_TaxPeriod tp " +
            "WHERE " +
                "tji.TaxJournalHeaderID = tjh.TaxJournalHeaderID AND " +
                "tjh.CalcHeaderID = tch.CalcHeaderID AND " +
                "tji.TaxPeriodID = tp.TaxPeriodID AND " +
                "tch.TaxPeriodID = @p0 AND " +
                "tp.StartDate >= @p1 AND " +
                "tp.EndDate <= @p2";

        /// <summary>
        /// These codes match the four JN_15 patterns listed inline in the DTC movement queries
        /// below. The SQL text does not read from this array, so adding or removing a code here
        /// changes neither query.
        /// </summary>
        private static readonly string[] _ROYALTY_JOURNAL_CODES = new string[]
        {
            "JN_15_F",
            "JN_15_I",
            "JN_15_E",
            "JN_15_G"
        };

        /// <summary>
        /// In LIKE, the underscore is a single-character wildcard. It is escaped with '~' so that
        /// 'JN~_02~_CTC%' matches the literal text "JN_02_CTC" followed by anything, and not for
        /// example "JNx02yCTC". Each pattern is a prefix match. The results are ordered newest
        /// period first, then newest entry first.
        /// </summary>
        const string TAXJOURNALITEMS_SELECT_DTC_MOVEMENTS_BY_TAXPERIOD =
            "SELECT DISTINCT " +
                "tji.* " +
            "FROM " +
                "dbo.tbl_TaxJournalItem tji, " +
                "dbo.tbl_CompanyJournal cj, " +
                "dbo.tbl_TaxJournalHeader tjh, " +
                "dbo.tbl_CalcHeader tch " +
            "WHERE " +
                "tji.CompanyJournalID = cj.CompanyJournalID AND " +
                "tji.TaxJournalHeaderID = tjh.TaxJournalHeaderID AND " +
                "tjh.CalcHeaderID = tch.CalcHeaderID AND " +
                "tch.TaxPeriodID = @p0 AND " +
                "((cj.Code LIKE 'JN~_02~_CTC%'  ESCAPE '~') OR " +
                 "(cj.Code LIKE 'JN~_11~_CTC%'  ESCAPE '~') OR " +
                 "(cj.Code LIKE 'Reval~_CTC%'   ESCAPE '~') OR " +
                 "(cj.Code LIKE 'JN~_02~_NCTC%' ESCAPE '~') OR " +
                 "(cj.Code LIKE 'JN~_11~_NCTC%' ESCAPE '~') OR " +
                 "(cj.Code LIKE 'Reval~_NCTC%'  ESCAPE '~') OR " +
                 "(cj.Code LIKE 'JN~_15~_F%'    ESCAPE '~') OR " +
                 "(cj.Code LIKE 'JN~_15~_I%'    ESCAPE '~') OR " +
                 "(cj.Code LIKE 'JN~_15~_E%'    ESCAPE '~') OR " +
                 "(cj.Code LIKE 'JN~_15~_G%'    ESCAPE '~'))" +
            "ORDER BY " +
                "tji.TaxPeriodID DESC, " +
                "tji.DateCreated DESC";

        /// <summary>
        /// This query returns rate-change journal lines only: codes starting with the literal
        /// "JN_04". The '~' escape keeps the underscore literal.
        /// </summary>
        const string TAXJOURNALITEMS_SELECT_DTC_RATECHANGE_BY_TAXPERIOD =
            "SELECT DISTINCT " +
                "tji.* " +
            "FROM " +
                "dbo.tbl_TaxJournalItem tji, " +
                "dbo.tbl_CompanyJournal cj, " +
                "dbo.tbl_TaxJournalHeader tjh, " +
                "dbo.tbl_CalcHeader tch " +
            "WHERE " +
                "tji.CompanyJournalID = cj.CompanyJournalID AND " +
                "tji.TaxJournalHeaderID = tjh.TaxJournalHeaderID AND " +
                "tjh.CalcHeaderID = tch.CalcHeaderID AND " +
                "tch.TaxPeriodID = @p0 AND " +
                "(cj.Code LIKE 'JN~_04%' ESCAPE '~') " +
            "ORDER BY " +
                "tji.TaxPeriodID DESC, " +
                "tji.DateCreated DESC";

        /// <summary>
        /// 'Adj~_%' matches codes starting with the literal "Adj_". Without the escape, any code
        /// starting with "Adj" and at least one more character would also match.
        /// </summary>
        const string TAXJOURNALITEMS_SELECT_DTC_PYA_BY_TAXPERIOD =
            "SELECT DISTINCT " +
                "tji.* " +
            "FROM " +
                "dbo.tbl_TaxJournalItem tji, " +
                "dbo.tbl_CompanyJournal cj, " +
                "dbo.tbl_TaxJournalHeader tjh, " +
                "dbo.tbl_CalcHeader tch " +
            "WHERE " +
                "tji.CompanyJournalID = cj.CompanyJournalID AND " +
                "tji.TaxJournalHeaderID = tjh.TaxJournalHeaderID AND " +
                "tjh.CalcHeaderID = tch.CalcHeaderID AND " +
                "tch.TaxPeriodID = @p0 AND " +
                "(cj.Code LIKE 'Adj~_%' ESCAPE '~') " +
            "ORDER BY " +
                "tji.TaxPeriodID DESC, " +
                "tji.DateCreated DESC";

        /// <summary>
        /// This query returns codes starting with the literal "JN_16", using the same '~' escape
        /// for the underscore and the same ordering as the other DTC journal queries.
        /// </summary>
        const string TAXJOURNALITEMS_SELECT_DTC_FCPYA_BY_TAXPERIOD =
            "SELECT DISTINCT " +
                "tji.* " +
            "FROM " +
                "dbo.tbl_TaxJournalItem tji, " +
                "dbo.tbl_CompanyJournal cj, " +
                "dbo.tbl_TaxJournalHeader tjh, " +
                "dbo.tbl_CalcHeader tch " +
            "WHERE " +
                "tji.CompanyJournalID = cj.CompanyJournalID AND " +
                "tji.TaxJournalHeaderID = tjh.TaxJournalHeaderID AND " +
                "tjh.CalcHeaderID = tch.CalcHeaderID AND " +
                "tch.TaxPeriodID = @p0 AND " +
                "(cj.Code LIKE 'JN~_16%' ESCAPE '~') " +
            "ORDER BY " +
                "tji.TaxPeriodID DESC, " +
                "tji.DateCreated DESC";

        /// <summary>
        /// This query returns codes starting with the literal "JN_28", using the same '~' escape
        /// and ordering as the other DTC journal queries.
        /// </summary>
        const string TAXJOURNALITEMS_SELECT_DTC_INTERCOMPANY_BY_TAXPERIOD =
            "SELECT DISTINCT " +
                "tji.* " +
            "FROM " +
                "dbo.tbl_TaxJournalItem tji, " +
                "dbo.tbl_CompanyJournal cj, " +
                "dbo.tbl_TaxJournalHeader tjh, " +
                "dbo.tbl_CalcHeader tch " +
            "WHERE " +
                "tji.CompanyJournalID = cj.CompanyJournalID AND " +
                "tji.TaxJournalHeaderID = tjh.TaxJournalHeaderID AND " +
                "tjh.CalcHeaderID = tch.CalcHeaderID AND " +
                "tch.TaxPeriodID = @p0 AND " +
                "(cj.Code LIKE 'JN~_28%' ESCAPE '~') " +
            "ORDER BY " +
                "tji.TaxPeriodID DESC, " +
                "tji.DateCreated DESC";

        /// <summary>
        /// The company's periods across all years are ordered by EndDate.
        /// </summary>
        const string TAXPERIODS_SELECT_BY_COMPANY =
            "SELECT " +
                "tp.* " +
            "FROM " +
                "dbo.tbl_TaxPeriod tp, " +
                "dbo.tbl_TaxYear ty " +
            "WHERE " +
                "tp.TaxYearID = ty.TaxYearID AND " +
                "ty.CompanyID = @p0 " +
            "ORDER BY " +
                "tp.EndDate";

        /// <summary>
        /// Each year is listed once, latest first.
        /// </summary>
        const string TAXYEARS_SELECT_CTLOB_HISTORY_BY_CTLOBHEADER =
            "SELECT DISTINCT " +
                "ty.* " +
            "FROM " +
                "dbo.tbl_CTLOBItem itli, " +
                "dbo.tbl_TaxYear ty " +
            "WHERE " +
                "itli.TaxYearID = ty.TaxYearID AND " +
                "itli.CTLOBHeaderID = @p0 " +
            "ORDER BY " +
                "ty.EndDate DESC ";

        const string TAXYEARS_SELECT_CTL_HISTORY_BY_CTLHEADER =
            "SELECT DISTINCT " +
                "ty.* " +
            "FROM " +
                "dbo.tbl_CTLItem itli, " +
                "dbo.tbl_TaxYear ty " +
            "WHERE " +
                "itli.TaxYearID = ty.TaxYearID AND " +
                "itli.CTLHeaderID = @p0 " +
            "ORDER BY " +
                "ty.EndDate DESC";

        const string TAXYEARS_SELECT_RTLOB_HISTORY_BY_RTLOBHEADER =
            "SELECT DISTINCT " +
                "ty.* " +
            "FROM " +
                "dbo.tbl_RTLOBItem itli, " +
                "dbo.tbl_TaxYear ty " +
            "WHERE " +
                "itli.TaxYearID = ty.TaxYearID AND " +
                "itli.RTLOBHeaderID = @p0 " +
            "ORDER BY " +
                "ty.EndDate DESC";

        const string TAXYEARS_SELECT_RTL_HISTORY_BY_RTLHEADER =
            "SELECT DISTINCT " +
                "ty.* " +
            "FROM " +
                "dbo.tbl_RTLItem itli, " +
                "dbo.tbl_TaxYear ty " +
            "WHERE " +
                "itli.TaxYearID = ty.TaxYearID AND " +
                "itli.RTLHeaderID = @p0 " +
            "ORDER BY " +
                "ty.EndDate DESC";

        /// <summary>
        /// The results are ordered by group and then by item sequence.
        /// </summary>
        const string TEMPLATEITEMS_SELECT_BY_TEMPLATE =
            "SELECT " +
                "ti.* " +
            "FROM " +
                "dbo.tbl_TemplateItem ti, " +
                "dbo.tbl_TemplateGroup tg " +
            "WHERE " +
                "ti.TemplateGroupID = tg.TemplateGroupID AND " +
                "tg.TemplateID = @p0 " +
            "ORDER BY " +
                "ti.TemplateGroupID," +
                "ti.Sequence";

        /// <summary>
        /// This is the return-year counterpart of the item-level mapping query for calc headers.
        /// </summary>
        const string TRCTCITEM_SELECT_CTDTC_TO_MAP_BY_TRYEAR =
            "SELECT DISTINCT " +
                "trcti.* " +
            "FROM " +
                "dbo.tbl_TRCTCItem trcti, " +
                "dbo.tbl_CalculationGroup cg " +
            "WHERE " +
                "trcti.CalculationGroupID = cg.CalculationGroupID AND " +
                "cg.AllowDTCMap = 1 AND " +
                "trcti.CompanyIncomeCategoryID IS NULL AND " +
                "trcti.CalculationItemID IS NOT NULL AND " +
                "trcti.TRYearID = @p0";

        /// <summary>
        /// This is the return-year counterpart of the group-level mapping query, selected by group
        /// code.
        /// </summary>
        const string TRCTCITEM_SELECT_CTDTC_TO_MAP_BY_TRYEAR_GROUP =
            "SELECT DISTINCT " +
                "trcti.* " +
            "FROM " +
                "dbo.tbl_TRCTCItem trcti, " +
                "dbo.tbl_CalculationGroup cg " +
            "WHERE " +
                "trcti.CalculationGroupID = cg.CalculationGroupID AND " +
                "cg.AllowDTCMap = 1 AND " +
                "trcti.CompanyIncomeCategoryID IS NULL AND " +
                "trcti.CalculationItemID IS NULL AND " +
                "trcti.TRYearID = @p0 AND " +
                "cg.GroupCode = @p1";

        const string TRCTCITEMS_SELECT_CTDTC_TO_MAP_BY_CALCHEADER_GROUP_Only_for_CICs =
            "SELECT DISTINCT " +
                "cti.* " +
            "FROM " +
                "dbo.tbl_TRCTCItem cti, " +
                "dbo.tbl_CalculationGroup cg " +
            "WHERE " +
                "cti.CalculationGroupID = cg.CalculationGroupID AND " +
                "cg.AllowDTCMap = 1 AND " +
                "cti.CompanyIncomeCategoryID IS NOT NULL AND " +
                "cti.CalculationItemID IS NULL AND " +
                "cti.TRYearID = @p0 AND " +
                "cg.GroupCode = @p1";

        /// <summary>
        /// The results are grouped by return item and then ordered by Sequence.
        /// </summary>
        const string TRDTCHISTORY_SELECT_BY_TRYEAR =
            "SELECT " +
                "dth.* " +
            "FROM " +
                "dbo.tbl_TRDTCHistory dth, " +
                "dbo.tbl_TRDTCItem dti " +
            "WHERE " +
                "dth.TRDTCItemID = dti.TRDTCItemID AND " +
                "dti.TRYearID = @p0 " +
            "ORDER BY " +
                "dth.TRDTCItemID," +
                "dth.Sequence";

        /// <summary>
        /// These are the same prefix patterns as the tax-period movement query, scoped by TRYearID.
        /// There is only one year, so the results are ordered by DateCreated alone.
        /// </summary>
        const string TRJOURNALITEMS_SELECT_DTC_MOVEMENTS_BY_TRYEAR =
            "SELECT DISTINCT " +
                "tji.* " +
            "FROM " +
                "dbo.tbl_TRJournalItem tji, " +
                "dbo.tbl_CompanyJournal cj " +
            "WHERE " +
                "tji.CompanyJournalID = cj.CompanyJournalID AND " +
                "tji.TRYearID = @p0 AND " +
                "((cj.Code LIKE 'JN~_02~_CTC%'  ESCAPE '~') OR " +
                 "(cj.Code LIKE 'JN~_11~_CTC%'  ESCAPE '~') OR " +
                 "(cj.Code LIKE 'Reval~_CTC%'   ESCAPE '~') OR " +
                 "(cj.Code LIKE 'JN~_02~_NCTC%' ESCAPE '~') OR " +
                 "(cj.Code LIKE 'JN~_11~_NCTC%' ESCAPE '~') OR " +
                 "(cj.Code LIKE 'Reval~_NCTC%'  ESCAPE '~') OR " +
                 "(cj.Code LIKE 'JN~_15~_F%'    ESCAPE '~') OR " +
                 "(cj.Code LIKE 'JN~_15~_I%'    ESCAPE '~') OR " +
                 "(cj.Code LIKE 'JN~_15~_E%'    ESCAPE '~') OR " +
                 "(cj.Code LIKE 'JN~_15~_G%'    ESCAPE '~')) " +
            "ORDER BY " +
                "tji.DateCreated DESC";

        /// <summary>
        /// This query returns return-year lines whose journal code starts with the literal "JN_04".
        /// </summary>
        const string TRJOURNALITEMS_SELECT_DTC_RATECHANGE_BY_TRYEAR =
            "SELECT DISTINCT " +
                "tji.* " +
            "FROM " +
                "dbo.tbl_TRJournalItem tji, " +
                "dbo.tbl_CompanyJournal cj " +
            "WHERE " +
                "tji.CompanyJournalID = cj.CompanyJournalID AND " +
                "tji.TRYearID = @p0 AND " +
                "(cj.Code LIKE 'JN~_04%' ESCAPE '~') " +
            "ORDER BY " +
                "tji.DateCreated DESC";

        /// <summary>
        /// This query returns return-year lines whose journal code starts with the literal "Adj_".
        /// </summary>
        const string TRJOURNALITEMS_SELECT_DTC_PYA_BY_TRYEAR =
            "SELECT DISTINCT " +
                "tji.* " +
            "FROM " +
                "dbo.tbl_TRJournalItem tji, " +
                "dbo.tbl_CompanyJournal cj " +
            "WHERE " +
                "tji.CompanyJournalID = cj.CompanyJournalID AND " +
                "tji.TRYearID = @p0 AND " +
                "(cj.Code LIKE 'Adj~_%' ESCAPE '~') " +
            "ORDER BY " +
                "tji.DateCreated DESC";

        /// <summary>
        /// This query returns return-year lines whose journal code starts with the literal "JN_16".
        /// </summary>
        const string TRJOURNALITEMS_SELECT_DTC_FCPYA_BY_TRYEAR =
            "SELECT DISTINCT " +
                "tji.* " +
            "FROM " +
                "dbo.tbl_TRJournalItem tji, " +
                "dbo.tbl_CompanyJournal cj " +
            "WHERE " +
                "tji.CompanyJournalID = cj.CompanyJournalID AND " +
                "tji.TRYearID = @p0 AND " +
                "(cj.Code LIKE 'JN~_16%' ESCAPE '~') " +
            "ORDER BY " +
                "tji.DateCreated DESC";

        /// <summary>
        /// The items are grouped by comment and then ordered by Sequence.
        /// </summary>
        const string TRREVIEWCOMMENTITEMS_SELECT_BY_TRYEAR =
            "SELECT DISTINCT " +
                "trrci.* " +
            "FROM " +
                "dbo.tbl_TRReviewComment trrc, " +
                "dbo.tbl_TRReviewCommentItem trrci " +
            "WHERE " +
                "trrci.TRReviewCommentID = trrc.TRReviewCommentID AND " +
                "trrc.TRYearID = @p0 " +
            "ORDER BY " +
                "trrci.TRReviewCommentID," +
                "trrci.Sequence";

        /// <summary>
        /// This query resolves a return-header line by group code and item Sequence, with the same
        /// duplicate-Sequence behaviour as the DISBS lookup.
        /// </summary>
        const string TRRTCITEMS_SELECT_BY_TRRTCHEADER_CALCGROUP_SEQUENCE =
            "SELECT " +
                "trrtci.* " +
            "FROM " +
                "dbo.tbl_TRRTCItem trrtci, " +
                "dbo.tbl_TRRTCHeader trrtch, " +
                "dbo.tbl_CalculationGroup cg, " +
                "dbo.tbl_CalculationItem ci " +
            "WHERE " +
                "trrtci.TRRTCHeaderID = trrtch.TRRTCHeaderID AND " +
                "trrtci.CalculationGroupID = cg.CalculationGroupID AND " +
                "trrtci.CalculationItemID IS NOT NULL AND " +
                "trrtci.CalculationItemID = ci.CalculationItemID AND " +
                "trrtch.TRRTCHeaderID = @p0 AND " +
                "cg.GroupCode = @p1 AND " +
                "ci.Sequence = @p2";

        const string USERS_SELECT_FOR_USERGROUPS =
            "SELECT DISTINCT " +
                "u.* " +
            "FROM " +
                "dbo.tbl_User u, " +
                "dbo.tbl_UserUserGroup uug " +
            "WHERE " +
                "u.UserID = uug.UserID AND " +
                "uug.UserGroupID IN ({0})";

#if OTHER_VERSION // other version of FetchHelperTracer; the copy built is the initialised FetchHelperTracer field in FetchHelper.CTLAndRTLOBCalculationItems.cs
        private static LoggerAdapter FetchHelperTracer;
#endif

#if NOT_YET_COMPILING // FetchObjects: 'DbHelper' is declared nowhere
        public static List<T> FetchObjects<T>(string sql, params object[] args)
            where T : class
        {
            // The timer is keyed by the calling method's name, so every query made through this
            // helper is logged under that name. If FetchHelperTracer has not been assigned when this runs, the
            // call fails before any SQL is sent.
            return FetchHelperTracer.Timer(TickInfo.GetMethodName(), () =>
            {
                // A context is fetched for each call. How long it lives is decided by DbHelper,
                // not here, and this method never disposes it.
                var context = DbHelper.GetContext();

                // ToList runs the query and reads every row here, inside the timed lambda. The
                // logged time therefore covers both the round trip and materialisation. If the
                // result were returned as a lazy query, it would run after the timer stops and
                // outside this call.
                var result = context.Database.SqlQuery<T>(sql, args).ToList();

                return result;
            });
        }
#endif
    }
}
