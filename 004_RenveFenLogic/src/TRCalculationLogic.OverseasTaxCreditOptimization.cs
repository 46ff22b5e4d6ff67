/*
 * Runs the overseas tax credit calculation for one TRYear. It locks the TRYear table and loads
 * that year's tax period target and foreign tax tab rows into the context before working on them.
 * The guarded entry point returns null without running when the caller already holds the lock, the
 * id is zero, validation reports an error or the year is logically locked; otherwise it hands off
 * to the inner method. The inner method finalizes and aggregates the year, filling in a missing
 * income tax conversion rate on a first calculation. It then revalidates and returns the string
 * from the SI max save.
 */
namespace RenveFen.Logic
{
	using AutoMapper;
	using MoreLinq;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using RenveFen.Framework;
	using RenveFen.Framework.Model;
	using RenveFen.Framework.Model.Entities;
	using RenveFen.Tracer.Serilog.Adapters;
	using RenveFen.Utilities;
	using RenveFen.Utilities.Extensions;
	using RenveFen.Data;
	using System.Data.Entity;

	using EnumsNET;
	public static partial class TRCalculationLogic
	{
		/// <summary>
		/// Static field of the partial class, so one logger is shared by every part of
		/// TRCalculationLogic.
		/// </summary>
		private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(TRCalculationLogic));

		/// <summary>
		/// Public entry to the SI max save; the inner calculation ends by calling it and passes its
		/// string result back to its own caller.
		/// </summary>
		public static Task<string> SaveSIMax(int trYearID, IRenveFenDbContext db, LockInfo? lockInfo = null)
			=> SaveSIMaxInner(trYearID, db, lockInfo);

		/// <param name="locked">
		/// true indicates that the method will try to lock the whole database, which is not likely. 
		/// If this is the case, client code should provide a specific lockInfo with its own list of tables to acquire a lock.
		/// 
		/// This parameter is a workaround/hack to avoid the unvoidable pitfal of LockInfo.AcquireLock(), which resets the entire tran's dbcontext.
		/// </param>
		[TransactionalLogicNotSafe("table names, db")]
		public static async Task<string> Calculate_OptimizingOverseasTaxCreditAsync(int trYearID, IRenveFenDbContext db, bool locked = false, LockInfo? lockInfo = null)
		{
			lockInfo ??= LockInfo.Null;
			if (!locked && trYearID != 0)
			{
				// The tax period target and foreign tax tab rows are loaded only after the lock is
				// taken, so they are read while TRYear is held.
				string[]? tableNames = await lockInfo.AcquireLock($"Lock TRYear Id:{trYearID} for calculation.", new string[1] { "TRYear" });
				await db.LoadTable<PATaxPeriodTarget>(PATaxPeriodTargetRepository.GetByTRYearID(trYearID, lockInfo));
				await db.LoadTables(TREntity.Types.ForeignTaxTabTypes, TRForeignTaxTabRepository.GetByTRYearID(trYearID, lockInfo));


				string validate = TRYearValidation(trYearID, lockInfo);
				bool hasBeenCalculated = CalculationIsLogicallyLocked<RenveFen.Framework.Model.Entities.PersonalAccountingEntities.PATaxPeriodTarget>(trYearID);
				bool hasError = !validate.IsNullOrEmpty();
				// Reaching the inner method requires that the year has no validation error and is
				// not already logically locked; every other case falls through to return null.
				if (!hasBeenCalculated && !hasError)
				{
					// The inner method receives locked as false, so it acquires the lock and loads
					// the tables itself as well.
					return await Calculate_OptimizingOverseasTaxCreditAsyncInner(trYearID, db, locked, lockInfo);
				}
			}
			return null;
		}

		public static async Task<string> Calculate_OptimizingOverseasTaxCreditAsyncInner(int trYearID, IRenveFenDbContext db, bool locked = false, LockInfo? lockInfo = null)
		{
			long diagSw = PerfUtil.DiagStart();
			lockInfo ??= LockInfo.Null;
			string[]? tableNamesLock = new string[1] { "TRYear" };
			// When locked is true the caller must already have loaded the TRYear rows, because the
			// lookup below reads only loaded tables.
			if (!locked && trYearID != 0)
			{
				tableNamesLock = await lockInfo.AcquireLock($"Lock TRYear Id:{trYearID} for calculation.", tableNamesLock);
				await db.LoadTable<PATaxPeriodTarget>(PATaxPeriodTargetRepository.GetByTRYearID(trYearID, lockInfo));
				await db.LoadTables(TREntity.Types.ForeignTaxTabTypes, TRForeignTaxTabRepository.GetByTRYearID(trYearID, lockInfo));
			}
			TRYear trYear = db.LoadedTables<TRYear>().SingleOrDefault(x => x.Oid == trYearID);
			// A null IsLocked counts as unlocked; a locked year skips straight to the final
			// validation and save.
			bool canCalculateTrSI = !trYear.IsLocked.ValueOrFalse();
			string error = string.Empty;
			if (canCalculateTrSI)
			{
				error = TRYearValidation(trYearID, lockInfo);
				bool num = CalculationIsLogicallyLocked<RenveFen.Framework.Model.Entities.PersonalAccountingEntities.PATaxPeriodTarget>(trYearID);
				bool hasCalcError = !error.IsNullOrEmpty();
				// An already logically locked year is refinalized without setting the lock flag
				// and re-aggregated, with no rate lookup.
				if (num && !hasCalcError)
				{
					trYear.FinalizeFT(setIsLocked: false);
					await AggregateCalculateAndSaveFT(trYearID, db);
				}
				else if (!num && !hasCalcError)
				{
					TaxPeriod? taxPeriod = await PATaxPeriodTargetRepository.GetByTRYearID(trYearID, lockInfo).SingleOrDefaultAsync();
					if (taxPeriod != null)
					{
						// Rates are looked up both for the tax start year and for the company's
						// latest SI calculation year.
						int siCalcYear = taxPeriod.TaxStartDate.Year;
						int siSeriesMaxYear = CompanyIncomeCategoryRepository.GetMaxSICalcYear(trYear.CompanyFK);
						ExchangeRate sedExchangeRate = CompanyExchangeRateRepository.GetRate(taxPeriod.CurrencyFK, trYear.SEDCurrencyFK, siCalcYear);
						ExchangeRate siMaxSedExchangeRate = CompanyExchangeRateRepository.GetRate(taxPeriod.CurrencyFK, trYear.SEDCurrencyFK, siSeriesMaxYear);
						// The conversion rate is derived only when neither period rate exists, tax
						// was paid in a currency other than MYR, and no conversion rate is set
						// yet.
						if (sedExchangeRate == null && siMaxSedExchangeRate == null && trYear.IncomeTaxPaidCurrencyFK != (int)Currencies.MYR && trYear.IncomeTaxConversionRate == 0m)
						{
							List<CompanyCurrency> companyCurrencies = CompanyCurrencyRepository.GetForCompany(trYear.CompanyFK).ToList();
							CompanyCurrency taxPaidCurrency = companyCurrencies.SingleOrDefault((CompanyCurrency x) => x.CurrencyFK == trYear.IncomeTaxPaidCurrencyFK);
							CompanyCurrency taxPeriodCurrency = companyCurrencies.SingleOrDefault((CompanyCurrency x) => x.CurrencyFK == taxPeriod.CurrencyFK);
							CalcHeader sourceObject = await CalcHeaderRepository.GetByCompanyFK(trYear.CompanyFK, taxPeriod.TaxStartDate.Year).SingleOrDefaultAsync();
							if (sourceObject != null)
							{
								ExchangeRate taxPaidExchangeRate = CompanyExchangeRateRepository.GetRate(trYear.IncomeTaxPaidCurrencyFK, sourceObject.CurrencyFK, taxPeriod.TaxStartDate.Year);
								if (trYear.IncomeTaxPaidCurrencyFK != (int)Currencies.MYR)
								{
									TaxPeriod? taxPeriodForeign;
									if (taxPaidExchangeRate == null && taxPaidCurrency != null)
									{
										// Stores the MYR value of one unit of the tax-paid
										// currency with a timestamp, then repeats the rate lookup
										// once.
										taxPaidCurrency.RateToMYR = await MainLogic.ConvertToMYRAsync(trYear.IncomeTaxPaidCurrencyFK, 1m, taxPeriod.TaxStartDate.Year);
										taxPaidCurrency.ToMYRDate = DateTime.Now;
										taxPaidExchangeRate = CompanyExchangeRateRepository.GetRate(trYear.IncomeTaxPaidCurrencyFK, sourceObject.CurrencyFK, taxPeriod.TaxStartDate.Year);
									}
									if (taxPaidExchangeRate == null)
									{
										taxPeriodForeign = await BIRTaxPeriodRepository.GetByTaxStartDate(trYear.IncomeTaxPaidCurrencyFK, taxPeriod.TaxStartDate).SingleOrDefaultAsync();
										if (taxPeriodForeign != null && taxPeriodForeign.ToMYRRateCalc > 0m)
										{
											// Fallback to the foreign tax period's MYR rate,
											// inverted: a ToMYRRateCalc of 4 gives a conversion
											// rate of 0.25.
											trYear.IncomeTaxConversionRate = 1m / taxPeriodForeign.ToMYRRateCalc;
										}
									}
									else
									{
										// Inverts the exchange rate, so a rate of 5 gives 0.2.
										trYear.IncomeTaxConversionRate = 1m / taxPaidExchangeRate.Rate;
									}
								}
								else
								{
									trYear.IncomeTaxConversionRate = 1m;
								}
							}
							// A rate still at 0 means the year-specific calc header was missing or
							// no rate was found, so the same steps are retried with the company's
							// calc header fetched without a year.
							if (trYear.IncomeTaxConversionRate == 0m)
							{
								CalcHeader sourceObjectSecond = await CalcHeaderRepository.GetByCompanyFK(trYear.CompanyFK).SingleOrDefaultAsync();
								if (sourceObjectSecond != null)
								{
									ExchangeRate taxPaidExchangeRateSecond = CompanyExchangeRateRepository.GetRate(trYear.IncomeTaxPaidCurrencyFK, sourceObjectSecond.CurrencyFK, taxPeriod.TaxStartDate.Year);
									if (trYear.IncomeTaxPaidCurrencyFK != (int)Currencies.MYR)
									{
										TaxPeriod? taxPeriodForeign;
										if (taxPaidExchangeRateSecond == null && taxPaidCurrency != null)
										{
											taxPaidCurrency.RateToMYR = await MainLogic.ConvertToMYRAsync(trYear.IncomeTaxPaidCurrencyFK, 1m, taxPeriod.TaxStartDate.Year);
											taxPaidCurrency.ToMYRDate = DateTime.Now;
											taxPaidExchangeRateSecond = CompanyExchangeRateRepository.GetRate(trYear.IncomeTaxPaidCurrencyFK, sourceObjectSecond.CurrencyFK, taxPeriod.TaxStartDate.Year);
										}
										if (taxPaidExchangeRateSecond == null)
										{
											taxPeriodForeign = await BIRTaxPeriodRepository.GetByTaxStartDate(trYear.IncomeTaxPaidCurrencyFK, taxPeriod.TaxStartDate).SingleOrDefaultAsync();
											if (taxPeriodForeign != null && taxPeriodForeign.ToMYRRateCalc > 0m)
											{
												trYear.IncomeTaxConversionRate = 1m / taxPeriodForeign.ToMYRRateCalc;
											}
										}
										else
										{
											trYear.IncomeTaxConversionRate = 1m / taxPaidExchangeRateSecond.Rate;
										}
									}
									else
									{
										trYear.IncomeTaxConversionRate = 1m;
									}
								}
							}
						}
					}
					// A first calculation finalizes with the lock flag set, then aggregates and
					// saves.
					trYear.FinalizeFT(setIsLocked: true);
					await AggregateCalculateAndSaveFT(trYearID, db);
				}
				else
				{
					// Validation errors are recorded on the year rather than thrown here.
					trYear.Error = error;
				}
			}
			// Validation runs again after every branch; any error aborts with an exception before
			// the SI max save.
			error = TRYearValidation(trYearID, lockInfo);
			if (!error.IsNullOrEmpty())
			{
				throw new Exception(error);
			}
			return await SaveSIMax(trYearID, db, lockInfo);
		}
	}
}
