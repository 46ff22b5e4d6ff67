/*
 * Creates new tax-record entities in a given context, with one public method per entity type, and
 * every method follows the same steps. The arguments are copied into a matching nested
 * initializer. An empty entity is then taken from the context's set. The transaction ID, that
 * entity's key, the lock's user, the entity and the initializer's Apply are handed to
 * LogLogic.LogChange. Apply either fills the entity, stamps it, adds it and saves only when save
 * is true, or passes every value to a method on the entity. Each method runs inside a tracing
 * wrapper that records entry, result or exception through CreateHelperTracer.
 */
using RenveFen.Data;
using RenveFen.Data.DTO;
using RenveFen.Data.Extensions;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities.Extensions;
using System;
using System.IO;
using System.Data.Entity;
using RenveFen.Utilities;
using Newtonsoft.Json;
using System.Data.Entity.Core.Objects;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.IO.Compression;
using System.Diagnostics;
using Z.EntityFramework.Plus;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Tracer.Serilog.Extensions;
using CBC = RenveFen.Framework.Model.Entities.CBC;
using CBCNote = RenveFen.Framework.Model.Entities.CBCNote;
using CICRate = RenveFen.Framework.Model.Entities.CICRate;
using FixedRebate = RenveFen.Framework.Model.Entities.FixedRebate;

namespace RenveFen.Logic
{
	internal static partial class CreateHelper
	{
		/// <summary>
		/// Returns the same instance that db.CBC.Create() produced, after LogChange has been given
		/// it together with the initializer's Apply. Nothing here checks the figures, so negative
		/// amounts or zero employees pass through unchanged.
		/// </summary>
		public static CBC CreateCBC(IRenveFenDbContext db,
			int taxPeriodID,
			bool allowEdit,
			decimal unrelatedParty,
			decimal relatedParty,
			decimal profitBeforeTax,
			decimal incomeTaxPaid,
			decimal incomeTaxAccrued,
			decimal statedCapital,
			decimal accumulatedEarnings,
			int numberOfEmployees,
			decimal tangibleAssets,
			LockInfo lockInfo,
			bool save = false)
		{
			// These two arrays are parallel: position i of paramNames names position i of
			// paramValues. Adding or removing a parameter means editing both in the same order,
			// and also the signature string below.
			string[] paramNames = { "db", "taxPeriodID", "allowEdit", "unrelatedParty", "relatedParty", "profitBeforeTax", "incomeTaxPaid", "incomeTaxAccrued", "statedCapital", "accumulatedEarnings", "numberOfEmployees", "tangibleAssets", "lockInfo", "save" };
			object[] paramValues = { db, taxPeriodID, allowEdit, unrelatedParty, relatedParty, profitBeforeTax, incomeTaxPaid, incomeTaxAccrued, statedCapital, accumulatedEarnings, numberOfEmployees, tangibleAssets, lockInfo, save };
			// This one-entry config is passed to every tracer call in the method, so entry,
			// exception and exit are judged with the same setting.
			Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
			// Stays 0 when the entry check declines to trace. The exit checks ask ShouldTrace
			// again with different names and values. If entry was skipped but exit is traced,
			// TraceLeave receives a start of 0, and the span it is given is not a real duration.
			long startTimestamp = 0;
			// The signature text must be identical in every tracer call here. It is a plain
			// string, so changing a parameter type does not update it.
			if (CreateHelperTracer.ShouldTrace("CreateCBC(IRenveFenDbContext, Int32, Boolean, Decimal, Decimal, Decimal, Decimal, Decimal, Decimal, Decimal, Int32, Decimal, LockInfo, Boolean)", traceConfig, paramNames, paramValues))
			{
				CreateHelperTracer.TraceEnter("CreateCBC(IRenveFenDbContext, Int32, Boolean, Decimal, Decimal, Decimal, Decimal, Decimal, Decimal, Decimal, Int32, Decimal, LockInfo, Boolean)", traceConfig, paramNames, paramValues);
				// Taken after TraceEnter returns, so the time spent writing the entry trace is not
				// counted in the duration.
				startTimestamp = Stopwatch.GetTimestamp();
			}
			// Declared outside the try so the normal-exit trace after the catch can read it. The
			// catch always rethrows, so result is assigned whenever that code is reached.
			CBC result;
			try
			{
				// The initializer keeps every argument, so its Apply method, passed to LogChange
				// as a delegate, can fill the entity without these locals.
				CreateHelper.CBCInitializer initializer = new CreateHelper.CBCInitializer();
				initializer.taxPeriodID = taxPeriodID;
				initializer.allowEdit = allowEdit;
				initializer.unrelatedParty = unrelatedParty;
				initializer.relatedParty = relatedParty;
				initializer.profitBeforeTax = profitBeforeTax;
				initializer.incomeTaxPaid = incomeTaxPaid;
				initializer.incomeTaxAccrued = incomeTaxAccrued;
				initializer.statedCapital = statedCapital;
				initializer.accumulatedEarnings = accumulatedEarnings;
				initializer.numberOfEmployees = numberOfEmployees;
				initializer.tangibleAssets = tangibleAssets;
				initializer.lockInfo = lockInfo;
				// db and save must be set because Apply adds to db and saves through it. If either
				// is left unset, Apply sees null or the default false.
				initializer.db = db;
				initializer.save = save;
				// A null db throws NullReferenceException here, which reaches the catch before
				// anything is logged. The entity is not added to the set at this point; for CBC
				// that happens in Apply.
				CBC cBC = initializer.db.CBC.Create();
				// The key argument is read before LogChange is entered, so it reflects the entity
				// as Create left it, before Apply sets any field. A null lockInfo throws here and
				// also reaches the catch.
				LogLogic.LogChange(initializer.db.TransactionID, cBC.CBCID, initializer.lockInfo.UserID, cBC, new Action<CBC>(initializer.Apply));
				result = cBC;
			}
			catch (Exception ex)
			{
				// The exception is traced under the fixed name $exception, in place of the
				// parameter list.
				string[] exceptionNames = { "$exception" };
				object[] exceptionValues = { ex };
				if (CreateHelperTracer.ShouldTrace("CreateCBC(IRenveFenDbContext, Int32, Boolean, Decimal, Decimal, Decimal, Decimal, Decimal, Decimal, Decimal, Int32, Decimal, LockInfo, Boolean)", traceConfig, exceptionNames, exceptionValues))
				{
					CreateHelperTracer.TraceLeave("CreateCBC(IRenveFenDbContext, Int32, Boolean, Decimal, Decimal, Decimal, Decimal, Decimal, Decimal, Decimal, Int32, Decimal, LockInfo, Boolean)", traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
				}
				// A bare throw rethrows the original exception with its stack trace. Callers see
				// the failure from Create or LogChange as it was, and the normal-exit trace is
				// skipped.
				throw;
			}
			// The return value has no parameter name, so its single name slot is null.
			string[] resultNames = { null };
			object[] resultValues = { result };
			if (CreateHelperTracer.ShouldTrace("CreateCBC(IRenveFenDbContext, Int32, Boolean, Decimal, Decimal, Decimal, Decimal, Decimal, Decimal, Decimal, Int32, Decimal, LockInfo, Boolean)", traceConfig, resultNames, resultValues))
			{
				CreateHelperTracer.TraceLeave("CreateCBC(IRenveFenDbContext, Int32, Boolean, Decimal, Decimal, Decimal, Decimal, Decimal, Decimal, Decimal, Int32, Decimal, LockInfo, Boolean)", traceConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
			}
			return result;
		}

		/// <summary>
		/// Same steps as CreateCBC, keyed by a tax year instead of a tax period. A null or empty
		/// note is copied as given, since nothing here checks it.
		/// </summary>
		public static CBCNote CreateCBCNote(IRenveFenDbContext db,
			int taxYearID,
			string note,
			LockInfo lockInfo,
			bool save = false)
		{
			string[] paramNames = { "db", "taxYearID", "note", "lockInfo", "save" };
			object[] paramValues = { db, taxYearID, note, lockInfo, save };
			Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
			long startTimestamp = 0;
			if (CreateHelperTracer.ShouldTrace("CreateCBCNote(IRenveFenDbContext, Int32, String, LockInfo, Boolean)", traceConfig, paramNames, paramValues))
			{
				CreateHelperTracer.TraceEnter("CreateCBCNote(IRenveFenDbContext, Int32, String, LockInfo, Boolean)", traceConfig, paramNames, paramValues);
				startTimestamp = Stopwatch.GetTimestamp();
			}
			CBCNote result;
			try
			{
				CreateHelper.CBCNoteInitializer initializer = new CreateHelper.CBCNoteInitializer();
				initializer.taxYearID = taxYearID;
				initializer.note = note;
				initializer.lockInfo = lockInfo;
				initializer.db = db;
				initializer.save = save;
				CBCNote cBCNote = initializer.db.CBCNote.Create();
				LogLogic.LogChange(initializer.db.TransactionID, cBCNote.CBCNoteID, initializer.lockInfo.UserID, cBCNote, new Action<CBCNote>(initializer.Apply));
				result = cBCNote;
			}
			catch (Exception ex)
			{
				string[] exceptionNames = { "$exception" };
				object[] exceptionValues = { ex };
				if (CreateHelperTracer.ShouldTrace("CreateCBCNote(IRenveFenDbContext, Int32, String, LockInfo, Boolean)", traceConfig, exceptionNames, exceptionValues))
				{
					CreateHelperTracer.TraceLeave("CreateCBCNote(IRenveFenDbContext, Int32, String, LockInfo, Boolean)", traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
				}
				throw;
			}
			string[] resultNames = { null };
			object[] resultValues = { result };
			if (CreateHelperTracer.ShouldTrace("CreateCBCNote(IRenveFenDbContext, Int32, String, LockInfo, Boolean)", traceConfig, resultNames, resultValues))
			{
				CreateHelperTracer.TraceLeave("CreateCBCNote(IRenveFenDbContext, Int32, String, LockInfo, Boolean)", traceConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
			}
			return result;
		}

		/// <summary>
		/// Same steps as CreateCBC, for a rate tied to one tax period and one income category.
		/// </summary>
		public static CICRate CreateCICRate(IRenveFenDbContext db,
			int taxPeriodID,
			int companyIncomeCategoryID,
			decimal taxRate,
			decimal GoldminingtaxRate,
			LockInfo lockInfo,
			bool save = false)
		{
			string[] paramNames = { "db", "taxPeriodID", "companyIncomeCategoryID", "taxRate", "GoldminingtaxRate", "lockInfo", "save" };
			object[] paramValues = { db, taxPeriodID, companyIncomeCategoryID, taxRate, GoldminingtaxRate, lockInfo, save };
			Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
			long startTimestamp = 0;
			if (CreateHelperTracer.ShouldTrace("CreateCICRate(IRenveFenDbContext, Int32, Int32, Decimal, Decimal, LockInfo, Boolean)", traceConfig, paramNames, paramValues))
			{
				CreateHelperTracer.TraceEnter("CreateCICRate(IRenveFenDbContext, Int32, Int32, Decimal, Decimal, LockInfo, Boolean)", traceConfig, paramNames, paramValues);
				startTimestamp = Stopwatch.GetTimestamp();
			}
			CICRate result;
			try
			{
				CreateHelper.CICRateInitializer initializer = new CreateHelper.CICRateInitializer();
				initializer.taxPeriodID = taxPeriodID;
				initializer.companyIncomeCategoryID = companyIncomeCategoryID;
				initializer.taxRate = taxRate;
				// The parameter spelled GoldminingtaxRate ends up in the entity's
				// GoldMiningTaxRate property inside Apply. The trace names keep the parameter's
				// own spelling.
				initializer.GoldminingtaxRate = GoldminingtaxRate;
				initializer.lockInfo = lockInfo;
				initializer.db = db;
				initializer.save = save;
				CICRate cICRate = initializer.db.CICRate.Create();
				LogLogic.LogChange(initializer.db.TransactionID, cICRate.CICRateID, initializer.lockInfo.UserID, cICRate, new Action<CICRate>(initializer.Apply));
				result = cICRate;
			}
			catch (Exception ex)
			{
				string[] exceptionNames = { "$exception" };
				object[] exceptionValues = { ex };
				if (CreateHelperTracer.ShouldTrace("CreateCICRate(IRenveFenDbContext, Int32, Int32, Decimal, Decimal, LockInfo, Boolean)", traceConfig, exceptionNames, exceptionValues))
				{
					CreateHelperTracer.TraceLeave("CreateCICRate(IRenveFenDbContext, Int32, Int32, Decimal, Decimal, LockInfo, Boolean)", traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
				}
				throw;
			}
			string[] resultNames = { null };
			object[] resultValues = { result };
			if (CreateHelperTracer.ShouldTrace("CreateCICRate(IRenveFenDbContext, Int32, Int32, Decimal, Decimal, LockInfo, Boolean)", traceConfig, resultNames, resultValues))
			{
				CreateHelperTracer.TraceLeave("CreateCICRate(IRenveFenDbContext, Int32, Int32, Decimal, Decimal, LockInfo, Boolean)", traceConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
			}
			return result;
		}

		/// <summary>
		/// Unlike the CBC, CBCNote, CICRate and CTLOBHeader paths, the initializer used here does
		/// not fill the entity itself. Its Apply passes every value, plus lockInfo, db and save, to
		/// the entity's CreateCalcHeader.
		/// </summary>
		public static CalcHeader CreateCalcHeader(IRenveFenDbContext db,
			int calculationTypeID,
			int companyID,
			int taxPeriodID,
			int calculationStateID,
			bool openingBalancesEntered,
			LockInfo lockInfo,
			bool save = false)
		{
			string[] paramNames = { "db", "calculationTypeID", "companyID", "taxPeriodID", "calculationStateID", "openingBalancesEntered", "lockInfo", "save" };
			object[] paramValues = { db, calculationTypeID, companyID, taxPeriodID, calculationStateID, openingBalancesEntered, lockInfo, save };
			Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
			long startTimestamp = 0;
			if (CreateHelperTracer.ShouldTrace("CreateCalcHeader(IRenveFenDbContext, Int32, Int32, Int32, Int32, Boolean, LockInfo, Boolean)", traceConfig, paramNames, paramValues))
			{
				CreateHelperTracer.TraceEnter("CreateCalcHeader(IRenveFenDbContext, Int32, Int32, Int32, Int32, Boolean, LockInfo, Boolean)", traceConfig, paramNames, paramValues);
				startTimestamp = Stopwatch.GetTimestamp();
			}
			CalcHeader result;
			try
			{
				CreateHelper.CalcHeaderInitializer initializer = new CreateHelper.CalcHeaderInitializer();
				initializer.calculationTypeID = calculationTypeID;
				initializer.companyID = companyID;
				initializer.taxPeriodID = taxPeriodID;
				initializer.calculationStateID = calculationStateID;
				initializer.openingBalancesEntered = openingBalancesEntered;
				initializer.lockInfo = lockInfo;
				initializer.db = db;
				initializer.save = save;
				CalcHeader calcHeader = initializer.db.CalcHeader.Create();
				// This entity's key is read from Id rather than from an entity-named ID property,
				// as the other methods do.
				LogLogic.LogChange(initializer.db.TransactionID, calcHeader.Id, initializer.lockInfo.UserID, calcHeader, new Action<CalcHeader>(initializer.Apply));
				result = calcHeader;
			}
			catch (Exception ex)
			{
				string[] exceptionNames = { "$exception" };
				object[] exceptionValues = { ex };
				if (CreateHelperTracer.ShouldTrace("CreateCalcHeader(IRenveFenDbContext, Int32, Int32, Int32, Int32, Boolean, LockInfo, Boolean)", traceConfig, exceptionNames, exceptionValues))
				{
					CreateHelperTracer.TraceLeave("CreateCalcHeader(IRenveFenDbContext, Int32, Int32, Int32, Int32, Boolean, LockInfo, Boolean)", traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
				}
				throw;
			}
			string[] resultNames = { null };
			object[] resultValues = { result };
			if (CreateHelperTracer.ShouldTrace("CreateCalcHeader(IRenveFenDbContext, Int32, Int32, Int32, Int32, Boolean, LockInfo, Boolean)", traceConfig, resultNames, resultValues))
			{
				CreateHelperTracer.TraceLeave("CreateCalcHeader(IRenveFenDbContext, Int32, Int32, Int32, Int32, Boolean, LockInfo, Boolean)", traceConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
			}
			return result;
		}

		/// <summary>
		/// Accepts two nullable keys. Null values are copied into the initializer unchanged and
		/// reach the entity only through its CreateCTCItem.
		/// </summary>
		public static CTCItem CreateCTCItem(IRenveFenDbContext db,
			int calcHeaderID,
			int calculationGroupID,
			long? calculationItemID,
			int? companyIncomeCategoryID,
			decimal calculationValue,
			decimal fcCalculationValue,
			IncomeStatementDestination destination,
			LockInfo lockInfo,
			bool save = false)
		{
			string[] paramNames = { "db", "calcHeaderID", "calculationGroupID", "calculationItemID", "companyIncomeCategoryID", "calculationValue", "fcCalculationValue", "destination", "lockInfo", "save" };
			object[] paramValues = { db, calcHeaderID, calculationGroupID, calculationItemID, companyIncomeCategoryID, calculationValue, fcCalculationValue, destination, lockInfo, save };
			Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
			long startTimestamp = 0;
			// Both nullable parameters appear as Nullable`1, the CLR name of the generic type. So
			// this signature text does not tell long? from int?.
			if (CreateHelperTracer.ShouldTrace("CreateCTCItem(IRenveFenDbContext, Int32, Int32, Nullable`1, Nullable`1, Decimal, Decimal, IncomeStatementDestination, LockInfo, Boolean)", traceConfig, paramNames, paramValues))
			{
				CreateHelperTracer.TraceEnter("CreateCTCItem(IRenveFenDbContext, Int32, Int32, Nullable`1, Nullable`1, Decimal, Decimal, IncomeStatementDestination, LockInfo, Boolean)", traceConfig, paramNames, paramValues);
				startTimestamp = Stopwatch.GetTimestamp();
			}
			CTCItem result;
			try
			{
				CreateHelper.CTCItemInitializer initializer = new CreateHelper.CTCItemInitializer();
				initializer.calcHeaderID = calcHeaderID;
				initializer.calculationGroupID = calculationGroupID;
				initializer.calculationItemID = calculationItemID;
				initializer.companyIncomeCategoryID = companyIncomeCategoryID;
				initializer.calculationValue = calculationValue;
				initializer.fcCalculationValue = fcCalculationValue;
				initializer.destination = destination;
				initializer.lockInfo = lockInfo;
				initializer.db = db;
				initializer.save = save;
				CTCItem cTCItem = initializer.db.CTCItem.Create();
				LogLogic.LogChange(initializer.db.TransactionID, cTCItem.CTCItemID, initializer.lockInfo.UserID, cTCItem, new Action<CTCItem>(initializer.Apply));
				result = cTCItem;
			}
			catch (Exception ex)
			{
				string[] exceptionNames = { "$exception" };
				object[] exceptionValues = { ex };
				if (CreateHelperTracer.ShouldTrace("CreateCTCItem(IRenveFenDbContext, Int32, Int32, Nullable`1, Nullable`1, Decimal, Decimal, IncomeStatementDestination, LockInfo, Boolean)", traceConfig, exceptionNames, exceptionValues))
				{
					CreateHelperTracer.TraceLeave("CreateCTCItem(IRenveFenDbContext, Int32, Int32, Nullable`1, Nullable`1, Decimal, Decimal, IncomeStatementDestination, LockInfo, Boolean)", traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
				}
				throw;
			}
			string[] resultNames = { null };
			object[] resultValues = { result };
			if (CreateHelperTracer.ShouldTrace("CreateCTCItem(IRenveFenDbContext, Int32, Int32, Nullable`1, Nullable`1, Decimal, Decimal, IncomeStatementDestination, LockInfo, Boolean)", traceConfig, resultNames, resultValues))
			{
				CreateHelperTracer.TraceLeave("CreateCTCItem(IRenveFenDbContext, Int32, Int32, Nullable`1, Nullable`1, Decimal, Decimal, IncomeStatementDestination, LockInfo, Boolean)", traceConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
			}
			return result;
		}

		/// <summary>
		/// percentage is passed through as given. No range check happens here, so both 0 and values
		/// above 100 reach the entity's CreateFixedRebate.
		/// </summary>
		public static FixedRebate CreateFixedRebate(IRenveFenDbContext db,
			int calcHeaderID,
			long calculationItemID,
			decimal percentage,
			LockInfo lockInfo,
			bool save = false)
		{
			string[] paramNames = { "db", "calcHeaderID", "calculationItemID", "percentage", "lockInfo", "save" };
			object[] paramValues = { db, calcHeaderID, calculationItemID, percentage, lockInfo, save };
			Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
			long startTimestamp = 0;
			if (CreateHelperTracer.ShouldTrace("CreateFixedRebate(IRenveFenDbContext, Int32, Int64, Decimal, LockInfo, Boolean)", traceConfig, paramNames, paramValues))
			{
				CreateHelperTracer.TraceEnter("CreateFixedRebate(IRenveFenDbContext, Int32, Int64, Decimal, LockInfo, Boolean)", traceConfig, paramNames, paramValues);
				startTimestamp = Stopwatch.GetTimestamp();
			}
			FixedRebate result;
			try
			{
				CreateHelper.FixedRebateInitializer initializer = new CreateHelper.FixedRebateInitializer();
				initializer.calcHeaderID = calcHeaderID;
				initializer.calculationItemID = calculationItemID;
				initializer.percentage = percentage;
				initializer.lockInfo = lockInfo;
				initializer.db = db;
				initializer.save = save;
				FixedRebate fixedRebate = initializer.db.FixedRebate.Create();
				LogLogic.LogChange(initializer.db.TransactionID, fixedRebate.FixedRebateID, initializer.lockInfo.UserID, fixedRebate, new Action<FixedRebate>(initializer.Apply));
				result = fixedRebate;
			}
			catch (Exception ex)
			{
				string[] exceptionNames = { "$exception" };
				object[] exceptionValues = { ex };
				if (CreateHelperTracer.ShouldTrace("CreateFixedRebate(IRenveFenDbContext, Int32, Int64, Decimal, LockInfo, Boolean)", traceConfig, exceptionNames, exceptionValues))
				{
					CreateHelperTracer.TraceLeave("CreateFixedRebate(IRenveFenDbContext, Int32, Int64, Decimal, LockInfo, Boolean)", traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
				}
				throw;
			}
			string[] resultNames = { null };
			object[] resultValues = { result };
			if (CreateHelperTracer.ShouldTrace("CreateFixedRebate(IRenveFenDbContext, Int32, Int64, Decimal, LockInfo, Boolean)", traceConfig, resultNames, resultValues))
			{
				CreateHelperTracer.TraceLeave("CreateFixedRebate(IRenveFenDbContext, Int32, Int64, Decimal, LockInfo, Boolean)", traceConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
			}
			return result;
		}

		/// <summary>
		/// Creates a DTFCA carrying two decimals, value and vaValue, for one calculation group of a
		/// calc header. The entity's own CreateDTFCA does the filling.
		/// </summary>
		public static DTFCA CreateDTFCA(IRenveFenDbContext db,
			int calcHeaderID,
			int calculationGroupID,
			decimal value,
			decimal vaValue,
			LockInfo lockInfo,
			bool save = false)
		{
			string[] paramNames = { "db", "calcHeaderID", "calculationGroupID", "value", "vaValue", "lockInfo", "save" };
			object[] paramValues = { db, calcHeaderID, calculationGroupID, value, vaValue, lockInfo, save };
			Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
			long startTimestamp = 0;
			if (CreateHelperTracer.ShouldTrace("CreateDTFCA(IRenveFenDbContext, Int32, Int32, Decimal, Decimal, LockInfo, Boolean)", traceConfig, paramNames, paramValues))
			{
				CreateHelperTracer.TraceEnter("CreateDTFCA(IRenveFenDbContext, Int32, Int32, Decimal, Decimal, LockInfo, Boolean)", traceConfig, paramNames, paramValues);
				startTimestamp = Stopwatch.GetTimestamp();
			}
			DTFCA result;
			try
			{
				CreateHelper.DTFCAInitializer initializer = new CreateHelper.DTFCAInitializer();
				initializer.calcHeaderID = calcHeaderID;
				initializer.calculationGroupID = calculationGroupID;
				initializer.value = value;
				initializer.vaValue = vaValue;
				initializer.lockInfo = lockInfo;
				initializer.db = db;
				initializer.save = save;
				DTFCA dTFCA = initializer.db.DTFCA.Create();
				LogLogic.LogChange(initializer.db.TransactionID, dTFCA.DTFCAID, initializer.lockInfo.UserID, dTFCA, new Action<DTFCA>(initializer.Apply));
				result = dTFCA;
			}
			catch (Exception ex)
			{
				string[] exceptionNames = { "$exception" };
				object[] exceptionValues = { ex };
				if (CreateHelperTracer.ShouldTrace("CreateDTFCA(IRenveFenDbContext, Int32, Int32, Decimal, Decimal, LockInfo, Boolean)", traceConfig, exceptionNames, exceptionValues))
				{
					CreateHelperTracer.TraceLeave("CreateDTFCA(IRenveFenDbContext, Int32, Int32, Decimal, Decimal, LockInfo, Boolean)", traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
				}
				throw;
			}
			string[] resultNames = { null };
			object[] resultValues = { result };
			if (CreateHelperTracer.ShouldTrace("CreateDTFCA(IRenveFenDbContext, Int32, Int32, Decimal, Decimal, LockInfo, Boolean)", traceConfig, resultNames, resultValues))
			{
				CreateHelperTracer.TraceLeave("CreateDTFCA(IRenveFenDbContext, Int32, Int32, Decimal, Decimal, LockInfo, Boolean)", traceConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
			}
			return result;
		}

		/// <summary>
		/// Same steps as CreateCBC, for a header tied to a company. lastAcceptedTaxYearID may be
		/// null, and accepted is stored as IsAccepted.
		/// </summary>
		public static CTLOBHeader CreateCTLOBHeader(IRenveFenDbContext db,
			int companyID,
			bool accepted,
			int? lastAcceptedTaxYearID,
			LockInfo lockInfo,
			bool save = false)
		{
			string[] paramNames = { "db", "companyID", "accepted", "lastAcceptedTaxYearID", "lockInfo", "save" };
			object[] paramValues = { db, companyID, accepted, lastAcceptedTaxYearID, lockInfo, save };
			Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
			long startTimestamp = 0;
			if (CreateHelperTracer.ShouldTrace("CreateCTLOBHeader(IRenveFenDbContext, Int32, Boolean, Nullable`1, LockInfo, Boolean)", traceConfig, paramNames, paramValues))
			{
				CreateHelperTracer.TraceEnter("CreateCTLOBHeader(IRenveFenDbContext, Int32, Boolean, Nullable`1, LockInfo, Boolean)", traceConfig, paramNames, paramValues);
				startTimestamp = Stopwatch.GetTimestamp();
			}
			CTLOBHeader result;
			try
			{
				CreateHelper.CTLOBHeaderInitializer initializer = new CreateHelper.CTLOBHeaderInitializer();
				initializer.companyID = companyID;
				initializer.accepted = accepted;
				initializer.lastAcceptedTaxYearID = lastAcceptedTaxYearID;
				initializer.lockInfo = lockInfo;
				initializer.db = db;
				initializer.save = save;
				CTLOBHeader cTLOBHeader = initializer.db.CTLOBHeader.Create();
				LogLogic.LogChange(initializer.db.TransactionID, cTLOBHeader.CTLOBHeaderID, initializer.lockInfo.UserID, cTLOBHeader, new Action<CTLOBHeader>(initializer.Apply));
				result = cTLOBHeader;
			}
			catch (Exception ex)
			{
				string[] exceptionNames = { "$exception" };
				object[] exceptionValues = { ex };
				if (CreateHelperTracer.ShouldTrace("CreateCTLOBHeader(IRenveFenDbContext, Int32, Boolean, Nullable`1, LockInfo, Boolean)", traceConfig, exceptionNames, exceptionValues))
				{
					CreateHelperTracer.TraceLeave("CreateCTLOBHeader(IRenveFenDbContext, Int32, Boolean, Nullable`1, LockInfo, Boolean)", traceConfig, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
				}
				throw;
			}
			string[] resultNames = { null };
			object[] resultValues = { result };
			if (CreateHelperTracer.ShouldTrace("CreateCTLOBHeader(IRenveFenDbContext, Int32, Boolean, Nullable`1, LockInfo, Boolean)", traceConfig, resultNames, resultValues))
			{
				CreateHelperTracer.TraceLeave("CreateCTLOBHeader(IRenveFenDbContext, Int32, Boolean, Nullable`1, LockInfo, Boolean)", traceConfig, startTimestamp, Stopwatch.GetTimestamp(), resultNames, resultValues);
			}
			return result;
		}
	
        // The initializers the Create methods above fill and hand to LogChange as the change to apply.
        /// <summary>Fields shared by every initializer: the acting lock, the context and the save flag.</summary>
        internal abstract class InitializerBase
        {
            /// <summary>
            /// The lock whose UserID becomes the audit user in Stamp and is also the user passed to
            /// LogChange. It must be non-null before any Apply runs.
            /// </summary>
            public LockInfo lockInfo;
            /// <summary>
            /// The context that the new entity is added to and, when save is true, saved through.
            /// </summary>
            public IRenveFenDbContext db;
            /// <summary>
            /// When false, the entity added by Apply stays pending in db and is written only by a
            /// later save from the caller.
            /// </summary>
            public bool save;

            /// <summary>Stamps the creating user as creator and last modifier, with one shared time.</summary>
            protected void Stamp(ModifiedFieldsBaseObject x)
            {
                // The same UserID is used for creator and modifier. With a UserID of 7, both
                // CreatedByUserID and ModifiedByUserID become 7.
                x.CreatedByUserID = lockInfo.UserID;
                // DateTime.Now is local time, and it is read once here.
                x.DateCreated = DateTime.Now;
                x.ModifiedByUserID = lockInfo.UserID;
                // Copying DateCreated instead of reading the clock again makes the two times equal
                // to the tick. A new record therefore shows no modification after its creation.
                x.DateModified = x.DateCreated;
            }

            protected void SaveIfAsked()
            {
                // With save false, no write happens here, and the entity added just before stays
                // pending in db.
                if (save)
                    db.SaveChanges();
            }
        }

        internal sealed class CBCInitializer : InitializerBase
        {
            /// <summary>
            /// These figures are copied one-to-one into the same-named CBC properties by Apply.
            /// </summary>
            public int taxPeriodID;
            public bool allowEdit;
            public decimal unrelatedParty;
            public decimal relatedParty;
            public decimal profitBeforeTax;
            public decimal incomeTaxPaid;
            public decimal incomeTaxAccrued;
            public decimal statedCapital;
            public decimal accumulatedEarnings;
            public int numberOfEmployees;
            public decimal tangibleAssets;

            /// <summary>
            /// Order matters here. Fields and audit stamp are set before Add and SaveIfAsked, so a
            /// save writes the complete row. Calling SaveIfAsked before Add would leave the new
            /// entity out of that save.
            /// </summary>
            public void Apply(CBC x)
            {
                x.TaxPeriodID = taxPeriodID;
                x.AllowEdit = allowEdit;
                x.UnrelatedParty = unrelatedParty;
                x.RelatedParty = relatedParty;
                x.ProfitBeforeTax = profitBeforeTax;
                x.IncomeTaxPaid = incomeTaxPaid;
                x.IncomeTaxAccrued = incomeTaxAccrued;
                x.StatedCapital = statedCapital;
                x.AccumulatedEarnings = accumulatedEarnings;
                x.NumberOfEmployees = numberOfEmployees;
                x.TangibleAssets = tangibleAssets;
                Stamp(x);
                db.CBC.Add(x);
                SaveIfAsked();
            }
        }

        internal sealed class CBCNoteInitializer : InitializerBase
        {
            /// <summary>
            /// Values for the note entity. A null note is copied as is.
            /// </summary>
            public int taxYearID;
            public string note;

            /// <summary>
            /// Same order as for CBC: fill, stamp, add to db.CBCNote, then save only if asked.
            /// </summary>
            public void Apply(CBCNote x)
            {
                x.TaxYearID = taxYearID;
                x.Note = note;
                Stamp(x);
                db.CBCNote.Add(x);
                SaveIfAsked();
            }
        }

        internal sealed class CICRateInitializer : InitializerBase
        {
            public int taxPeriodID;
            public int companyIncomeCategoryID;
            public decimal taxRate;
            /// <summary>
            /// Kept with the parameter's spelling; Apply maps it to GoldMiningTaxRate.
            /// </summary>
            public decimal GoldminingtaxRate;

            /// <summary>
            /// Both rates are stored exactly as given, with no rounding or range check here.
            /// </summary>
            public void Apply(CICRate x)
            {
                x.TaxPeriodID = taxPeriodID;
                x.CompanyIncomeCategoryID = companyIncomeCategoryID;
                x.TaxRate = taxRate;
                x.GoldMiningTaxRate = GoldminingtaxRate;
                Stamp(x);
                db.CICRate.Add(x);
                SaveIfAsked();
            }
        }

        internal sealed class CalcHeaderInitializer : InitializerBase
        {
            /// <summary>
            /// Passed on unchanged, together with the base fields, to the entity's
            /// CreateCalcHeader.
            /// </summary>
            public int calculationTypeID;
            public int companyID;
            public int taxPeriodID;
            public int calculationStateID;
            public bool openingBalancesEntered;

            /// <summary>
            /// No Stamp, Add or SaveIfAsked here. lockInfo, db and save go to the entity's own
            /// method, so whether the entity is stamped, added or saved depends on that method and
            /// not on this class.
            /// </summary>
            public void Apply(CalcHeader x)
            {
                x.CreateCalcHeader(calculationTypeID, companyID, taxPeriodID, calculationStateID, openingBalancesEntered, lockInfo, db, save);
            }
        }

        internal sealed class CTCItemInitializer : InitializerBase
        {
            public int calcHeaderID;
            public int calculationGroupID;
            /// <summary>
            /// Nullable keys; a null is passed on as null.
            /// </summary>
            public long? calculationItemID;
            public int? companyIncomeCategoryID;
            public decimal calculationValue;
            public decimal fcCalculationValue;
            public IncomeStatementDestination destination;

            /// <summary>
            /// Like CalcHeader, the filling is delegated to the entity. The argument order here
            /// must match CreateCTCItem's parameters. calculationValue and fcCalculationValue are
            /// both decimal, so swapping them would still compile.
            /// </summary>
            public void Apply(CTCItem x)
            {
                x.CreateCTCItem(calcHeaderID, calculationGroupID, calculationItemID, companyIncomeCategoryID, calculationValue, fcCalculationValue, destination, lockInfo, db, save);
            }
        }

        internal sealed class FixedRebateInitializer : InitializerBase
        {
            public int calcHeaderID;
            public long calculationItemID;
            /// <summary>
            /// Passed on unchanged; nothing here limits it to any range.
            /// </summary>
            public decimal percentage;

            /// <summary>
            /// Delegates to the entity's CreateFixedRebate, with lockInfo, db and save last, as the
            /// other delegating initializers do.
            /// </summary>
            public void Apply(FixedRebate x)
            {
                x.CreateFixedRebate(calcHeaderID, calculationItemID, percentage, lockInfo, db, save);
            }
        }

        internal sealed class DTFCAInitializer : InitializerBase
        {
            public int calcHeaderID;
            public int calculationGroupID;
            public decimal value;
            /// <summary>
            /// Both decimals share a type, so their order in the call below is kept only by
            /// position.
            /// </summary>
            public decimal vaValue;

            /// <summary>
            /// Delegates like CalcHeader; lockInfo, db and save follow the entity's own values.
            /// </summary>
            public void Apply(DTFCA x)
            {
                x.CreateDTFCA(calcHeaderID, calculationGroupID, value, vaValue, lockInfo, db, save);
            }
        }

        internal sealed class CTLOBHeaderInitializer : InitializerBase
        {
            public int companyID;
            public bool accepted;
            /// <summary>
            /// Null means no tax year is recorded; the value is copied without conversion.
            /// </summary>
            public int? lastAcceptedTaxYearID;

            /// <summary>
            /// The accepted flag lands in IsAccepted. Uses the same fill, stamp, add and optional
            /// save order as CBC.
            /// </summary>
            public void Apply(CTLOBHeader x)
            {
                x.CompanyID = companyID;
                x.IsAccepted = accepted;
                x.LastAcceptedTaxYearID = lastAcceptedTaxYearID;
                Stamp(x);
                db.CTLOBHeader.Add(x);
                SaveIfAsked();
            }
        }
}
}
