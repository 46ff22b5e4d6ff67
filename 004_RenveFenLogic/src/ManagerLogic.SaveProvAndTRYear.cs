using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Entity;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Logic.Licencing;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using ProvTaxYear = RenveFen.Framework.Model.Entities.ProvTaxYear;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;

namespace RenveFen.Logic
{
    public static partial class ManagerLogic
    {
#if OTHER_VERSION // another copy of this member is built from ManagerLogic.DeleteUsersAndGroups.cs
        public static async Task<string> GetBusinessActivityListXML(IRenveFenDbContext db)
        {
            var results = await db.ReferenceCode.Where(r => r.ListType == ReferenceCodeTypeEnum.BusinessActivity).ToListAsync();

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("<items>");
            results.ToList().ForEach(bc => {
                sb.Append("<item id='" + bc.Value + "'>");
                // Value is an int, so it needs no escaping; Description is escaped because it is
                // free text.
                sb.Append("<cell>" + bc.Value + "</cell>"); // x.Value is int
                sb.Append("<cell>" + bc.Description.XmlEscape() + "</cell>");
                sb.Append("</item>");
            });
            sb.Append("</items>");
            return sb.ToString();
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.CurrencyAndExchangeRateXml.cs
        public static async Task<string> GetCountryCodeListXML(IRenveFenDbContext db)
        {
            var results = await db.ReferenceCode.Where(r => r.ListType == ReferenceCodeTypeEnum.CountryCode).ToListAsync();

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("<items>");
            results.ToList().ForEach(bc => {
                sb.Append("<item id='" + bc.Value + "'>");
                sb.Append("<cell>" + bc.Value + "</cell>"); // x.Value is int
                sb.Append("<cell>" + bc.Description.XmlEscape() + "</cell>");
                sb.Append("</item>");
            });
            sb.Append("</items>");
            return sb.ToString();
        }
#endif

		private static string GetProvisionalPaymentName(int paymentNumber)
		{
			return $"{MiscUtils.GetOrdinalString(paymentNumber)} Provisional payment";
		}

		/// <summary>
		/// Saves the details of a provisional tax year together with its provisional tax periods.
		/// </summary>
		public static async Task SaveProvTaxYear(IRenveFenDbContext db, int companyId, RenveFen.Data.ProvTaxYear provTaxYear, List<RenveFen.Data.ProvTaxPeriod> provTaxPeriods, LockInfo lockInfo)
		{
				{
					var x = DatabaseSelector.TrackProvTaxYear(db, provTaxYear.ID);
					// A CreatedByUserID of 0 marks a year not yet stored; it is added and given
					// its owner and creator only in that case.
					if (x.CreatedByUserID == 0)
					{
						db.ProvTaxYear.Add(x);
						x.CompanyID = companyId;
						x.CreatedByUserID = lockInfo.UserID;
					}

					// The description always comes from the end date, for example an end date in
					// March 2024 gives "Mar 2024", so any description that was sent in is
					// replaced.
					x.Description = provTaxYear.EndDate.ToString("MMM yyyy");
					x.StartDate = provTaxYear.StartDate;
					x.EndDate = provTaxYear.EndDate;
					x.NumberOfPayments = provTaxYear.NumberOfPayments;
					x.UseCurrentYear = provTaxYear.UseCurrentYear;
					x.ModifiedByUserID = lockInfo.UserID;
					// Saves at once, so the lookup by end date below can find a newly added year.
					db.SaveChanges();
				}

			// Re-reads the saved year by company and end date, so the ProvTaxYearID exists before
			// any period is linked to it; this needs the save above to have run and at most one
			// year per company and end date.
			var pty = db.ProvTaxYear.First(py => py.CompanyID == companyId && py.EndDate == provTaxYear.EndDate);
			var index = 0;
			var lastEndDate = DateTime.MinValue;
			// Finds the latest year ending before this one; index becomes the count of its
			// Provisional headers and lastEndDate its end date, so new period names go on from
			// there. With no earlier year, index stays 0 and lastEndDate stays DateTime.MinValue.
			// Each earlier year's header count is counted in the query rather than loading its
			// periods and headers.
			foreach (var earlierYear in from py in db.ProvTaxYear where py.EndDate < provTaxYear.EndDate select new { py.EndDate, HeaderCount = py.ProvTaxPeriod.SelectMany(p => p.ProvHeader).Count() })
			{
				// Uses >= rather than relying on query order, so the year with the largest end
				// date wins whatever order the rows come back in.
				if (earlierYear.EndDate >= lastEndDate)
				{
					lastEndDate = earlierYear.EndDate;
					// The other version counted the year's Provisional-type headers; the model's
					// ProvHeader hangs off a provisional period, so all headers of its periods count.
					index = earlierYear.HeaderCount;
				}
			}
			foreach (var provTaxPeriod in provTaxPeriods ?? Enumerable.Empty<RenveFen.Data.ProvTaxPeriod>())
			{
				// An ID of -1 marks a period that does not exist yet; it is read
				// before merging, while the incoming value is still untouched.
				var newProvisionalTaxPeriod = provTaxPeriod.ID == -1;

					{
						var x = DatabaseSelector.TrackProvTaxPeriod(db, provTaxPeriod.ID);
						if (newProvisionalTaxPeriod)
						{
							db.ProvTaxPeriod.Add(x);
							x.ProvTaxYearID = pty.ProvTaxYearID;
							x.CreatedByUserID = lockInfo.UserID;
						}

						// Pre-increment numbers the periods on from the earlier year, one per
						// period in list order: with index 2 and three periods, the names run from
						// the 3rd to the 5th ordinal. index is also read by the header query
						// below, so the numbering and that query move together.
						x.Description = GetProvisionalPaymentName(++index);
						// Every period gets the same start date, the day after the latest earlier
						// year's end. With no earlier year, DateTime.MinValue.AddDays(1) is used.
						x.StartDate = lastEndDate.AddDays(1);
						x.PaymentDate = provTaxPeriod.PaymentDate;
						x.DisplayDate = provTaxPeriod.DisplayDate;
						x.Percentage = provTaxPeriod.Percentage;
						x.HasUnderestimatePenalty = provTaxPeriod.HasUnderestimatePenalty;
						x.PenaltyRange = provTaxPeriod.PenaltyRange;
						x.ModifiedByUserID = lockInfo.UserID;
						db.SaveChanges();
					}

#if NOT_YET_COMPILING // ProvHeader.ERDateType/ApproxFincYearEnd/FincYearEnd/ExCalc, ProvTaxYear.ProvHeader and ERDateTypeEnum/TaxPeriodTypeEnum have no home in the 005 model; the loop only calls SaveChanges again
				// Walks the Provisional headers of later UseCurrentYear years for this company
				// whose period number matches the current index; when index + 1 equals that year's
				// NumberOfPayments, the match uses this year's NumberOfPayments. Each match
				// triggers a SaveChanges call.
				foreach (var ph in
					from py in db.ProvTaxYear
					where py.EndDate > provTaxYear.EndDate
						  && py.CompanyID == companyId
						  && py.UseCurrentYear == true
					from ph in py.ProvHeader
					where ph.ERDateType == (int)ERDateTypeEnum.Provisional
						&& ph.ApproxFincYearEnd == ph.FincYearEnd
						&& ph.ExCalc.Select(a => a.CalcPeriod).FirstOrDefault().TaxPeriodID == (int)TaxPeriodTypeEnum.Provisional
						&& ph.ExCalc.Select(a => a.CalcPeriod).FirstOrDefault().TaxPeriod == ((index + 1) == py.NumberOfPayments ? provTaxYear.NumberOfPayments : (index + 1))
					select ph)
				{
					db.SaveChanges();
				}
#endif
			}
		}

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.DeleteSetupRecords.cs
		public static async Task DeleteProvTaxYear(IRenveFenDbContext db, int provTaxYearId, LockInfo lockInfo)
		{
			// SingleOrDefaultAsync gives null for an unknown id, and Entry then receives that
			// null; it also throws if the id matches more than one row.
			var provTaxYear = await db.ProvTaxYear.SingleOrDefaultAsync(t => t.ProvTaxYearID == provTaxYearId).ConfigureAwait(false);
			db.Entry<ProvTaxYear>(provTaxYear).State = System.Data.Entity.EntityState.Deleted;
			await db.SaveChangesAsync().ConfigureAwait(false);
		}
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.WinForm.cs
		internal static async Task<GridResult> CreateProvTaxYearListXML(IRenveFenDbContext db, int currentUserID)
		{
			var results = await db.ProvTaxYear.Include(a => a.ProvHeader).ToListAsync();
			GridResult gridResult = new GridResult() { ColumnNames = "Provisional Tax Year,User Logged In,Created By,Time/Date Created,Modified By,Time/Date Modified" };

			var releventProvTaxYears = (from company in results
									   select company).ToList();
			foreach (ProvTaxYear provTaxYear in releventProvTaxYears)
			{
				// Created and modified info are quoted, with inner quotes doubled, so commas
				// inside them do not break the comma-joined row.
				gridResult.RowData.Add(String.Join(",", provTaxYear.ProvTaxYearID,
													provTaxYear.Description,
													currentUserID.ToString(),
													"\"" + (await LogLogic.GetCreatedInfo(provTaxYear.ProvTaxYearID, "ProvTaxYear", currentUserID).ConfigureAwait(true)).Replace("\"", "\"\"") + "\"",
													"\"" + (await LogLogic.GetModifiedInfo(provTaxYear.ProvTaxYearID, "ProvTaxYear", currentUserID).ConfigureAwait(true)).Replace("\"", "\"\"") + "\"")
									   );
			}
			return gridResult;
		}
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.UserAndProvTaxYearQueries.cs
		public static async Task<string> GetProvTaxYearListXML(IRenveFenDbContext db, int currentUserID)
		{
			var results = await db.ProvTaxYear.Include(a => a.ProvHeader).OrderByDescending(x => x.CreatedDate).ToListAsync();

			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("<items>");

			var releventProvTaxYears = (from company in results
									   select company).ToList();
			foreach (ProvTaxYear provTaxYear in releventProvTaxYears)
			{
				sb.Append("<item id='" + provTaxYear.ProvTaxYearID + "'>");
				sb.Append("<cell>" + provTaxYear.Description + "</cell>");
				sb.Append("<cell>" + currentUserID + "</cell>");
				sb.Append("<cell>" + (await LogLogic.GetCreatedInfo(provTaxYear.ProvTaxYearID, "ProvTaxYear", currentUserID).ConfigureAwait(true)).XmlEscape() + "</cell>");
				sb.Append("<cell>" + (await LogLogic.GetModifiedInfo(provTaxYear.ProvTaxYearID, "ProvTaxYear", currentUserID).ConfigureAwait(true)).XmlEscape() + "</cell>");
				sb.Append("<cell>" + ManagerLogic.GetCanDelete<ProvTaxYear>(db, provTaxYear.ProvTaxYearID)  + "</cell>"); // bool
				sb.Append("</item>");

			}
			sb.Append("</items>");
			return sb.ToString();
		}
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.CreateProvTaxYearXML.cs
		internal static async Task<GridResult> CreateProvTaxYearXML(IRenveFenDbContext db, int companyID, RenveFen.Data.ProvTaxYear pTaxYear, RenveFen.Data.ProvTaxPeriod[] pTaxPeriods)
		{
			GridResult gridResult = new GridResult() { ColumnNames = "Name" };
			if (pTaxPeriods != null)
			{
				var ptps = (from period in pTaxPeriods
							select period).AsQueryable().OrderBy(x => x.StartDate);
				foreach (RenveFen.Data.ProvTaxPeriod eri in ptps)
				{
					gridResult.RowData.Add(String.Join(",", eri.ProvTaxPeriodID,
															eri.Description,
															eri.StartDate.ToShortDateString(),
															eri.DueDate.Length >= 10 ? eri.DueDate.Substring(0, 10) : eri.DueDate,
															eri.Percentage
															));
				}
			}
			return gridResult;
		}
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.UserAndProvTaxYearQueries.cs
		public static async Task<string> GetProvTaxYearXML(IRenveFenDbContext db, int companyID, RenveFen.Data.ProvTaxYear pTaxYear, RenveFen.Data.ProvTaxPeriod[] pTaxPeriods)
		{

            StringBuilder sb = new StringBuilder();
			sb.Append("<items>");
			if (pTaxPeriods != null)
			{
				var ptps = (from period in pTaxPeriods
							select period).AsQueryable().OrderBy(x => x.StartDate);
				foreach (RenveFen.Data.ProvTaxPeriod eri in ptps)
				{
					sb.Append("<item id='" + eri.ProvTaxPeriodID + "' ERItemID='" + eri.ProvTaxPeriodID + "'>");
					sb.Append("<cell>" + eri.Description + "</cell>");
					sb.Append("<cell>" + eri.StartDate.ToShortDateString() + "</cell>");
					sb.Append("<cell>" + eri.DueDate.XmlEscape() + "</cell>");
					sb.Append("<cell>" + eri.Percentage + "</cell>");
					sb.Append("</item>");
				}
			}
			sb.Append("</items>");
			return sb.ToString();
		}
#endif

		public static async Task SaveTRYear(IRenveFenDbContext db, int companyID, RenveFen.Data.TRYear trYear, LockInfo lockInfo)
		{
			// Update the Tax Return Year
				{
					var x = DatabaseSelector.TrackTRYear(db, trYear.ID);
					// A year is also added as new when it belongs to another company, so saving it
					// under companyID adds a row rather than changing the other company's year.
					if (x.CreatedByUserID == 0 || x.CompanyID != companyID)
					{
						db.TRYear.Add(x);
						x.CompanyID = companyID;
						x.CreatedByUserID = lockInfo.UserID;
					}

					x.Description = trYear.EndDate.ToString("MMM yyyy");
					x.StartDate = trYear.StartDate;
					x.EndDate = trYear.EndDate;
					x.ModifiedByUserID = lockInfo.UserID;
					db.SaveChanges();
				}
		}

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.DeleteTRYear.cs
		public static async Task DeleteTRYear(IRenveFenDbContext db, int trYearID, LockInfo lockInfo)
		{
			// SingleOrDefaultAsync gives null for an unknown id, and Entry then receives that
			// null.
			var trYear = await db.TRYear.SingleOrDefaultAsync(t => t.TRYearID == trYearID).ConfigureAwait(false);
			db.Entry<TRYear>(trYear).State = System.Data.Entity.EntityState.Deleted;
			await db.SaveChangesAsync().ConfigureAwait(false);
		}
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.CreateTrYearList.cs
		public static async Task<GridResult> CreateTRYearListXML(IRenveFenDbContext db, int currentUserID)
		{
			// Lists only years that include reconciliation details and have at least one usage
			// with ER rates implemented.
			var results = await db.TRYear.Include(i => i.TaxYear).Where(x => x.IncludeReconciliationDetails && x.TaxYear.ERTaxYearUsage.Any(e => e.ERRatesImplemented)).ToListAsync();
			GridResult gridResult = new GridResult() { ColumnNames = "Tax Return Created,User Logged In,Created By,Time/Date Created,Modified By,Time/Date Modified" };

			var releventTRYears = (from trYear in results
								   orderby trYear.Description descending
								   select trYear).ToList();
			foreach (TRYear trYear in releventTRYears)
			{
				gridResult.RowData.Add(String.Join(",", trYear.TRYearID,
													trYear.Description,
													currentUserID.ToString(),
													"\"" + (await LogLogic.GetCreatedInfo(trYear.TRYearID, "TRYear", currentUserID).ConfigureAwait(true)).Replace("\"", "\"\"") + "\"",
													"\"" + (await LogLogic.GetModifiedInfo(trYear.TRYearID, "TRYear", currentUserID).ConfigureAwait(true)).Replace("\"", "\"\"") + "\"")
									   );
			}
			return gridResult;
		}
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.ReferenceAndTRYearXml.cs
		public static async Task<string> GetTRYearListXML(IRenveFenDbContext db, int currentUserID)
		{
			var user = db.User.Find(currentUserID);
			var results = await db.TRYear.Include(x => x.ERRateHeader).Include(x => x.User).Include(x => x.User1).Include(i => i.Company).Include(i => i.TaxYear).Include(i => i.TaxYear.ERTaxYearUsage).Where(x => x.IncludeReconciliationDetails && x.TaxYear.ERTaxYearUsage.Any(e => e.ERRatesImplemented)).ToListAsync();

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("<items>");

			var releventTRYears = (from trYear in results
								   orderby trYear.Description descending
								   select trYear).ToList();
			foreach (TRYear trYear in releventTRYears)
			{
				sb.Append("<item id='" + trYear.TRYearID + "'>");
				sb.Append("<cell>" + trYear.Description + "</cell>");
				sb.Append("<cell>" + currentUserID + "</cell>");
				sb.Append("<cell>" + (await LogLogic.GetCreatedInfo(trYear.TRYearID, "TRYear", currentUserID).ConfigureAwait(true)).XmlEscape() + "</cell>");
				sb.Append("<cell>" + (await LogLogic.GetModifiedInfo(trYear.TRYearID, "TRYear", currentUserID).ConfigureAwait(true)).XmlEscape() + "</cell>");
				// The last cell is 0 when the year ended before the user's EffectiveFrom date,
				// else 1. user is null for an unknown id, and this line then fails.
				sb.Append("<cell>" + (trYear.EndDate < user.EffectiveFrom ? 0 : 1) + "</cell>");
				sb.Append("</item>");

			}
			sb.Append("</items>");
			return sb.ToString();
		}
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.CreateTRYearXML.cs
		internal static async Task<GridResult> CreateTRYearXML(IRenveFenDbContext db, int companyID, RenveFen.Data.TRYear trYear, bool ForcePreviousDate)
		{
			bool isReadOnly = true;
			DateTime cutoffAt = default(DateTime);
			if (ForcePreviousDate)
			{
				// Cutoff example: an end date later than today moves back one day, to the day
				// before the end date, and the grid becomes editable. An end date of today or
				// earlier stays as it is and the grid stays read-only. Without ForcePreviousDate
				// the cutoff stays at DateTime.MinValue, so only states dated at that minimum can
				// match.
				cutoffAt = ((trYear.EndDate > DateTime.Today) ? trYear.EndDate.AddDays(-1) : trYear.EndDate);
				isReadOnly = trYear.EndDate == cutoffAt;
			}

			// Takes the latest Accrual period of the tax year. It is used below without a null
			// check, so a trYear with no Accrual period fails there.
			var relevantAccrualTaxPeriod = trYear != null ? trYear.TaxYear.TaxPeriod.Where(tp => tp.TaxPeriodID == (int)TaxPeriodTypeEnum.Accrual).OrderByDescending(x => x.EndDate).FirstOrDefault() : null;


			GridResult gridResult = new GridResult() { ColumnNames = "Name", ReadOnly = isReadOnly };

			XmlDocument xml = new XmlDocument();

			// write out the single calculation line
			if (trYear != null)
			{
				/* Generate a temporary calculation header relevant to the tax return. */
				CalcHeader temporaryCalculation = await GetTemporaryCalculationForTaxReturn(db, companyID, trYear, relevantAccrualTaxPeriod.TaxPeriodID);
				gridResult.RowData.Add(string.Join(",", temporaryCalculation.CalcHeaderID,
						   trYear.Description,
						   relevantAccrualTaxPeriod.StartDate.ToShortDateString(),
						   relevantAccrualTaxPeriod.DueDate.ToShortDateString()));

                var calcTypes = db.ReferenceCode.Where(r => r.ListType == ReferenceCodeTypeEnum.CalcType);
                var calcTypesObj = new List<ReferenceCode>(calcTypes);
                // Uses the most recent state dated on or before the cutoff; with none, only the
                // header row is returned.
                CalculationState state = db.CalculationState.OrderByDescending(cs => cs.Date).FirstOrDefault(cs => (cs.Date <= cutoffAt) && (cs.CalcHeaderID == temporaryCalculation.CalcHeaderID));
				if (state == null) { return gridResult; }

				StringBuilder colNames = new StringBuilder();
				CalcHeader calculation = db.CalcHeader.First(x => x.CalcHeaderID == temporaryCalculation.CalcHeaderID);
				// Adds a ReferenceCode that exists only in memory, so the reconciled position is
				// always offered as a final row, whatever the CalcType table holds.
				calcTypesObj.Add(new ReferenceCode() { Value = (int)CalcTypeEnum.ReconciledTaxPosition });

				StringBuilder sb = new StringBuilder();
				sb.Append("<items>");

				foreach (var e in calcTypesObj)
				{
                    // Case order matters because the first match wins. TaxTopUpRequired rows are
                    // always skipped, since both cases cover false TaxTopUpRequired and nothing
                    // matches when it is true. The financial cost row shows only when
                    // TaxTopUpRequired is false and FinancialCostForPerson is true. The reconciled
                    // position row shows only when FinancialCostForPerson is true, and all other
                    // types pass through.
                    switch (state.TaxTopUpRequired, state.FinancialCostForPerson, e.Value)
					{
						case (false, false, (int)CalcTypeEnum.TaxTopUpRequired): continue;
						case (true, _, (int)CalcTypeEnum.FinancialCostOfTaxReconciliations): continue;
						case (false, true, (int)CalcTypeEnum.TaxTopUpRequired): continue;
						case (_, true, (int)CalcTypeEnum.FinancialCostOfTaxReconciliations): break;
						case (_, false, (int)CalcTypeEnum.ReconciledTaxPosition): continue;
					}

					List<string> cellValues = new List<string>();
					sb.Append("<item id='" + e.Value + "'>");
					sb.Append("<cell>" + e.Value + "</cell>");
					sb.Append("<cell>" + e.Value + "</cell>");

					/* Generate a temporary ER Rate Header relevant to the tax return that can be used for the summary report. Only populate
					 * the PreviousYear [current year at the time of the tax return] ERRateHeader. */
					ERRateHeader erRateHeader = temporaryCalculation.GetTemporaryERRateHeaderForTaxReturn(db, companyID, trYear);
					var glossary = CreateDataSet(calculation, state, erRateHeader, e.Value.ToEnum<CalcTypeEnum>());

                    if (glossary == null)
					{
						// cellValues is still empty here, so this loop writes no cells.
						foreach (var c in cellValues)
						{
							sb.Append("<cell></cell>");
						}
					}
					else
					{

						foreach (var code in glossary)
						{
							StringBuilder sb2 = new StringBuilder(code.Value);
							sb2.Insert(0, "<r id=\"" + code.Key + "\">");
							sb2.Append("</r>");
							// Wraps each fragment in an r element tagged with its key, so it
							// parses as a single XML root; a fragment that is not well formed
							// makes LoadXml throw.
							xml.LoadXml(sb2.ToString());
							// Column names build up across every calc type, so a key returned for
							// more than one type appears more than once.
							colNames.Append(code.Key + ",");
							cellValues.Add(xml.XmlOutput());
						}

						foreach (var c in cellValues)
						{
							sb.Append("<cell>" + c + "</cell>");
						}

					}
					sb.Append("</item>");
				}
				sb.Append("</items>");
				// Runs the calculation on the temporary header with DoNotPersist set, so nothing
				// from it is stored.
				temporaryCalculation.Calculate(tryDoNotTriggerCalculation: true, finalCalculationStep: true, DoNotPersist: true);
				gridResult.ColumnNames += "," + colNames.ToString();
			}

			return gridResult;
		}
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.ReferenceAndTRYearXml.cs
		public static async Task<string> GetTRYearXML(IRenveFenDbContext db, int companyID, RenveFen.Data.TRYear trYear, bool ForcePrevious)
		{
			bool isReadOnly = true;
			DateTime cutoffAt = default(DateTime);
			if (ForcePrevious)
			{
				cutoffAt = ((trYear.EndDate > DateTime.Today) ? trYear.EndDate.AddDays(-1) : trYear.EndDate);
				isReadOnly = trYear.EndDate == cutoffAt;
			}

			var relevantAccrualTaxPeriod = trYear.TaxYear.TaxPeriod.Where(tp => tp.TaxPeriodID == (int)TaxPeriodTypeEnum.Accrual).OrderByDescending(x => x.EndDate).FirstOrDefault();


            XmlDocument xml = new XmlDocument();
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("<items>");

            /* Generate a temporary calculation header relevant to the tax return. */
            CalcHeader temporaryCalculation = await GetTemporaryCalculationForTaxReturn(db, companyID, trYear, relevantAccrualTaxPeriod.TaxPeriodID);

            /* Starting with the most recent, find the calc state for this Tax Year that is before the cutoffAt date. */
            CalculationState state = db.CalculationState.OrderByDescending(cs => cs.Date).FirstOrDefault(cs => (cs.Date <= cutoffAt) && (cs.CalcHeaderID == temporaryCalculation.CalcHeaderID));
			if (state == null) { return sb.ToString(); }

			// Unlike the grid version, this takes every CalcType row with no filtering by state
			// and no added reconciled position row, and it runs CreateDataSet with isAccountant
			// set.
			foreach (var e in db.ReferenceCode.Where(r => r.ListType == ReferenceCodeTypeEnum.CalcType))
			{
				List<string> cellValues = new List<string>();
				sb.Append("<item id='" + e.Value + "'>");
				sb.Append("<cell>" + e.Value + "</cell>");
				sb.Append("<cell>" + e.Value + "</cell>");

				/* Generate a temporary ER Rate Header relevant to the tax return that can be used for the summary report. Only populate
				 * the PreviousYear [current year at the time of the tax return] ERRateHeader. */
				ERRateHeader erRateHeader = temporaryCalculation.GetTemporaryERRateHeaderForTaxReturn(db, companyID, trYear);
				var glossary = CreateDataSet(temporaryCalculation, state, erRateHeader, e.Value.ToEnum<CalcTypeEnum>(), isAccountant: true);

				if (glossary == null)
				{
					foreach (var c in cellValues)
					{
						sb.Append("<cell></cell>");
					}
				}
				else
				{
					foreach (var code in glossary)
					{
						StringBuilder sb2 = new StringBuilder(code.Value);
						sb2.Insert(0, "<r id=\"" + code.Key + "\">");
						sb2.Append("</r>");
						xml.LoadXml(sb2.ToString());
						cellValues.Add(xml.XmlOutput());
					}

					foreach (var c in cellValues)
					{
						// Cells are escaped here, so the markup from XmlOutput reaches the client
						// as text, not as nested elements.
						sb.Append("<cell>" + c.XmlEscape() + "</cell>");
					}
				}

				sb.Append("</item>");
			}
			sb.Append("</items>");
			return sb.ToString();
		}
#endif
    }
}
