using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer;
using Company = RenveFen.Framework.Model.Entities.Company;
using ProvTaxYear = RenveFen.Framework.Model.Entities.ProvTaxYear;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        /// <summary>
        /// Kullanılan EVF ile tutarsız bir girişim varsa onu kategorize et
        /// </summary>
        public static async Task<DivisionMismatchType> CheckDivisionMismatch(IRenveFenDbContext db, int groupId, TaxPeriod taxPeriod, int userId)
        {
            return await CheckDivisionMismatch(db, groupId, taxPeriod.EndDate, userId,
                                        company =>
                                        company.IsCompanyDivision(taxPeriod));
        }

#if OTHER_VERSION // CheckDivisionMismatch(ProvTaxYear): the copy built is CalculationLogic.CTLTaxYearListAndDivisionChecks.cs; this one is another program (TRYear.GetEndDateForYear, ProvTaxYear.Year/TaxPeriod, Company.TaxPeriodId)
        /// <summary>
        /// Kullanılan EVF ile tutarsız bir girişim varsa onu kategorize et
        /// </summary>
        public static async Task<DivisionMismatchType> CheckDivisionMismatch(IRenveFenDbContext db, int groupId, ProvTaxYear provTaxYear, int userId)
        {
            return await CheckDivisionMismatch(db, groupId, TRYear.GetEndDateForYear(provTaxYear.Year), userId,
                                        company =>
                                        company.TaxPeriodId != provTaxYear.TaxPeriod.ID);
        }
#endif

#if OTHER_VERSION // CheckDivisionMismatch(TRYear): the copy built is CalculationLogic.CTLTaxYearListAndDivisionChecks.cs; this one is another program (TRYear.GetEndDateForYear, TRYear.Year/TaxPeriod, Company.TaxPeriodId)
        /// <summary>
        /// Kullanılan EVF ile tutarsız bir girişim varsa onu kategorize et
        /// </summary>
        public static async Task<DivisionMismatchType> CheckDivisionMismatch(IRenveFenDbContext db, int groupId, TRYear trYear, int userId)
        {
            return await CheckDivisionMismatch(db, groupId, TRYear.GetEndDateForYear(trYear.Year), userId,
                                        company =>
                                        company.TaxPeriodId != trYear.TaxPeriod.ID);
        }
#endif

#if OTHER_VERSION // CheckDivisionMismatch(endDate, isCompanyDivision): the copy built is CalculationLogic.DivisionAndGroupMismatch.cs; this one is written for another program (db.Groups, CalculationBO, TaxPeriod.Phase/ClosedStatus, Error/Errors/StaticVariables)
        /// <summary>
        /// Kullanılan EVF ile tutarsız bir girişim varsa onu kategorize et
        /// </summary>
		private static async Task<DivisionMismatchType> CheckDivisionMismatch(IRenveFenDbContext db, int groupId, DateTime endDate, int userId, Func<Company, bool> isCompanyDivision)
        {

            var group = await db.Groups.FindAsync(groupId);

            // The predicate passed by each public overload is true for a company whose TaxPeriodId
            // differs from the period being calculated, so the first such company is the
            // divisional assignment that is out of step with this period.
            var companyDivision = group.Companies.FirstOrDefault(isCompanyDivision);
			if (companyDivision == null)

			{
				if (group.GroupDivision != null)
				{
					// Grup ile div eşlemesi kalkt?ysa g?ncellenmesi gerekiyor.
					var correctGroup = await CalculationBO.GroupMismatch(db, groupId, group.GroupDivision.ID, endDate,
						endDate, userId);
					// Only a positive result from GroupMismatch counts as a corrected group link;
					// zero or a negative value leaves the group division unmatched for the end
					// date.
					if (correctGroup <= 0)
					{
						return DivisionMismatchType.NoDivision_NullGroupDiv;
					}
				}

				// No mismatching company was found, or the group division link was corrected, so
				// there is nothing to classify.
				return DivisionMismatchType.Correct;
			}

            // Bu grubun testi Evf kapal?yd?.
            if (!(db.TaxPeriods.FirstOrDefault(x => x.ID == companyDivision.TaxPeriodId) is TaxPeriod divisionTaxPeriod))
            {
                // The company points at a tax period that is not in TaxPeriods, which is reported
                // as a separate correct outcome rather than a failure.
                return DivisionMismatchType.CorrectNull;
            }

            var divisionTaxPeriodEnd = divisionTaxPeriod.EndDate;
            // Girişim periyotlarından biri kapalıysa
            if (!divisionTaxPeriod.ClosedStatus.TaxProcessesPermitted ||
                !divisionTaxPeriod.ParentTaxPeriod.CalculationInfo.TaxProcessesPermitted)
            {
                // Either the division's own period or its parent period no longer permits tax
                // processes, so the assignment is corrected up to that period's end date instead
                // of being reported.
                CorrectDivisionMismatch(db, groupId, userId, group, divisionTaxPeriodEnd);
                return DivisionMismatchType.CorrectionMade;
            }
            // Girişim bölüm hesaplamasıyla grup hesaplamasının evresi aynı mı
            if (!divisionTaxPeriod.Phase.CanCalculate)
            {
                // The division period is still open but its phase forbids calculation, so the
                // mismatch is logged as error 5378 for the user and group and the caller gets a
                // classification instead of an exception.
                Error.Insert(db, userId, groupId, "Uygun olmayan Evre",
                            "Kullanılan mükellef-dönemi bölüm hesaplamalarında " +
                            divisionTaxPeriod.Phase.Name + " evresinde olduğundan karma " +
                            "hesaplamaya uygun değildir. İlgili bölüm hesaplamasını uygun Evreye alınız",
                            "5378", StaticVariables.SourceListesi.Sistemsel,
                            "", Errors.GetLogBridge(null, db, taxPeriod: divisionTaxPeriod, groupLog: true, muhLog: true, areaLog: true, muhBeyanLog: true, beyanLog: true));
                return DivisionMismatchType.CorrectPhaseIsn;
            }

            return DivisionMismatchType.Correct;
        }
#endif

#if OTHER_VERSION // CheckGroupMismatch: the copy built is CalculationLogic.DivisionAndGroupMismatch.cs; this one is written for another program (db.Groups, CenterGroup, GroupOrganization_Kurumsal, CalculationBO)
        public static async Task<GroupMismatchType> CheckGroupMismatch(IRenveFenDbContext db, int groupID, DateTime startDate, DateTime endDate, int userId)
        {
            var group = await db.Groups.FindAsync(groupID);
            var centerGroup = group.CenterGroup;
            // KMB kontrolü?
            if (centerGroup != null)
            {
                // A missing start or end on the central group's organisation is treated as
                // open-ended, so only a bounded side can stop the overlap.
                if (group.GroupOrganization_Kurumsal.DateTimeRangeOverlapsWith(
                    centerGroup.GroupOrganization_Kurumsal.StartDate ?? DateTime.MinValue,
                    centerGroup.GroupOrganization_Kurumsal.EndDate ?? DateTime.MaxValue))
                {
                    var groupCompanies = centerGroup.GetCompaniesForYear(startDate.Year);
                    foreach (var currGroupCompanyId in groupCompanies.Select(x => x.CustomerTaxPeriodId ?? -1).ToList())
                    {
                        // The call arguments do not depend on the loop variable, so the same group
                        // check runs once per company of the start year and stops at the first
                        // positive result.
                        var correctGroup = await CalculationBO.GroupMismatch(db, groupID, centerGroup.ID, startDate,
                            endDate, userId);

                        if (correctGroup > 0)
                        {
                            return GroupMismatchType.CorrectionMade;
                        }
                    }
                }
            }
            return GroupMismatchType.Correct;
        }
#endif

        /// <summary>
        /// Kullanılan EVF ile tutarsız bir girişim varsa onu kategorize et
        /// </summary>
        public static async Task<DivisionMismatchType> CheckDivisionMismatch(IRenveFenDbContext db, int groupId, int taxPeriodId, int userId)
        {
            // FirstAsync throws when no tax period has this ID, so an unknown ID fails here rather
            // than being classified.
            var taxPeriod = await db.TaxPeriod.FirstAsync(x => x.TaxPeriodID == taxPeriodId);

            return await CheckDivisionMismatch(db, groupId, taxPeriod, userId);
        }
    }
}
