/*
 * Creates new rows through the database context and fills them with values supplied by the caller.
 * Each of the three public Create methods copies its arguments into a holder object and asks the
 * context's set to Create an empty entity. It then passes the transaction ID, a key, the user ID,
 * the entity and the holder's Populate method as a delegate to LogLogic.LogChange. Most private
 * holder classes share one Populate pattern: copy the fields onto the entity, stamp the creator
 * and modifier audit fields, add the entity to the matching set on db, and call SaveChanges only
 * when save is true. All three public methods are wrapped in enter/leave tracing through the
 * static logger.
 */
using System;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Data;
namespace RenveFen.Logic
{
	internal static partial class CreateHelper
	{
	/// <summary>
	/// The one logger that the enter, exception and leave trace calls in this class all go through;
	/// it is resolved once per type from CreateHelper.
	/// </summary>
	private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(CreateHelper));
	/// <summary>
	/// Returns the new, unsaved MergedReportClassifier entity that db.MergedReportClassifier.Create
	/// produced. Filling in companyID, mergedReportID, keyValue and classifierID is left to the
	/// Populate delegate given to LogChange, so whether and when the values land depends on that
	/// call.
	/// </summary>
	public static RenveFen.Framework.Model.Entities.MergedReportClassifier CreateMergedReportClassifier(RenveFen.Framework.Model.IRenveFenDbContext db, int companyID, int mergedReportID, string keyValue, int classifierID, RenveFen.Data.LockInfo lockInfo, bool save = false)
	{
		CreateHelper.MergedReportClassifierClosure context; RenveFen.Framework.Model.Entities.MergedReportClassifier classifier; System.Guid classifierGuid;
		// Packs the seven arguments into parallel name/value arrays at trace level "1" so
		// ShouldTrace can decide whether to trace the call. startTimestamp is set only when
		// tracing is on at entry. If ShouldTrace returns false here but true at leave, TraceLeave
		// receives 0 as the start.
		string[] parameterNames = new string[7]; object[] parameterValues = new object[7]; parameterNames[0] = "db"; parameterValues[0] = db; parameterNames[1] = "companyID"; parameterValues[1] = companyID; parameterNames[2] = "mergedReportID"; parameterValues[2] = mergedReportID; parameterNames[3] = "keyValue"; parameterValues[3] = keyValue; parameterNames[4] = "classifierID"; parameterValues[4] = classifierID; parameterNames[5] = "lockInfo"; parameterValues[5] = lockInfo; parameterNames[6] = "save"; parameterValues[6] = save; System.Tuple<string, string>[] traceProperties = new System.Tuple<string, string>[1]; traceProperties[0] = System.Tuple.Create<string, string>("traceLevel", "1"); long startTimestamp = default(long); bool tracing; tracing = logger.ShouldTrace("CreateMergedReportClassifier(IRenveFenDbContext, " +
							"Int32, Int32, String, Int32, LockInfo, Boolean)", traceProperties, parameterNames, parameterValues); if (tracing) {  logger.TraceEnter("CreateMergedReportClassifier(IRenveFenDbContext, " +
							"Int32, Int32, String, Int32, LockInfo, Boolean)", traceProperties, parameterNames, parameterValues); startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp(); } RenveFen.Framework.Model.Entities.MergedReportClassifier result;
		try
		{
			// The holder keeps every argument so that Populate can later work with no parameters
			// beyond the entity itself, which lets it fit the Action<T> shape that LogChange
			// expects.
			context = new CreateHelper.MergedReportClassifierClosure();
		context.companyID = companyID;
		context.mergedReportID = mergedReportID;
		context.keyValue = keyValue;
		context.classifierID = classifierID;
		context.lockInfo = lockInfo;
		context.db = db;
		context.save = save;
			// Create returns an entity that has not been filled in yet, and its key is read from
			// it just below, before any argument values are applied.
			classifier = context.db.MergedReportClassifier.Create();
			string transactionID = context.db.TransactionID;
			classifierGuid = classifier.MergedReportClassifierID;
			// The key given to LogChange here is the new row's Guid reduced to its int GetHashCode
			// and widened to long. The other two Create methods instead pass their entity's ID
			// property directly. context.lockInfo.UserID is read at this point, before Populate
			// runs.
			LogLogic.LogChange<RenveFen.Framework.Model.Entities.MergedReportClassifier>(transactionID, (long) classifierGuid.GetHashCode(), context.lockInfo.UserID, classifier, new System.Action<RenveFen.Framework.Model.Entities.MergedReportClassifier>(context.Populate));
			result = classifier;
		}
		catch (System.Exception ex)
		{
			// On failure, replaces the trace arrays with a single "$exception" entry, traces the
			// leave with the elapsed timestamps, and then rethrows with throw; so the caller sees
			// the original stack trace. No partial entity is returned.
			object error = ex; parameterNames = new string[1]; parameterValues = new object[1]; parameterNames[0] = "$exception"; parameterValues[0] = error; traceProperties = new System.Tuple<string, string>[1]; traceProperties[0] = System.Tuple.Create<string, string>("traceLevel", "1"); if (logger.ShouldTrace("CreateMergedReportClassifier(IRenveFenDbContext, " +
							"Int32, Int32, String, Int32, LockInfo, Boolean)", traceProperties, parameterNames, parameterValues)) {  logger.TraceLeave("CreateMergedReportClassifier(IRenveFenDbContext, " +
							"Int32, Int32, String, Int32, LockInfo, Boolean)", traceProperties, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues); } throw;
		}
		// On success, the leave trace carries the result under a null name, which marks it as the
		// return value and not an argument.
		parameterNames = new string[1]; parameterValues = new object[1]; parameterNames[0] = null; parameterValues[0] = result; traceProperties = new System.Tuple<string, string>[1]; traceProperties[0] = System.Tuple.Create<string, string>("traceLevel", "1"); if (logger.ShouldTrace("CreateMergedReportClassifier(IRenveFenDbContext, " +
							"Int32, Int32, String, Int32, LockInfo, Boolean)", traceProperties, parameterNames, parameterValues)) {  logger.TraceLeave("CreateMergedReportClassifier(IRenveFenDbContext, " +
							"Int32, Int32, String, Int32, LockInfo, Boolean)", traceProperties, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues); } return result;
	}

	/// <summary>
	/// Returns the new WorksheetAttachment entity made by db.WorksheetAttachment.Create. The file
	/// bytes, name, defined name, sequence and calculation keys travel in
	/// WorksheetAttachmentClosure and reach the entity only through the Populate delegate handed to
	/// LogChange.
	/// </summary>
	public static RenveFen.Framework.Model.Entities.WorksheetAttachment CreateWorksheetAttachment(RenveFen.Framework.Model.IRenveFenDbContext db, string calculationType, int calculationID, int sequence, string fileName, string definedName, byte[] attachment, RenveFen.Data.LockInfo lockInfo, bool save = false)
	{
		CreateHelper.WorksheetAttachmentClosure context; RenveFen.Framework.Model.Entities.WorksheetAttachment worksheetAttachment;
		// The attachment byte array is one of the traced values, so the same array is passed to
		// ShouldTrace and TraceEnter as an argument.
		string[] parameterNames = new string[9]; object[] parameterValues = new object[9]; parameterNames[0] = "db"; parameterValues[0] = db; parameterNames[1] = "calculationType"; parameterValues[1] = calculationType; parameterNames[2] = "calculationID"; parameterValues[2] = calculationID; parameterNames[3] = "sequence"; parameterValues[3] = sequence; parameterNames[4] = "fileName"; parameterValues[4] = fileName; parameterNames[5] = "definedName"; parameterValues[5] = definedName; parameterNames[6] = "attachment"; parameterValues[6] = attachment; parameterNames[7] = "lockInfo"; parameterValues[7] = lockInfo; parameterNames[8] = "save"; parameterValues[8] = save; System.Tuple<string, string>[] traceProperties = new System.Tuple<string, string>[1]; traceProperties[0] = System.Tuple.Create<string, string>("traceLevel", "1"); long startTimestamp = default(long); bool tracing; tracing = logger.ShouldTrace("CreateWorksheetAttachment(IRenveFenDbContext, Strin" +
							"g, Int32, Int32, String, String, Byte[], LockInfo, Boolean)", traceProperties, parameterNames, parameterValues); if (tracing) {  logger.TraceEnter("CreateWorksheetAttachment(IRenveFenDbContext, Strin" +
							"g, Int32, Int32, String, String, Byte[], LockInfo, Boolean)", traceProperties, parameterNames, parameterValues); startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp(); } RenveFen.Framework.Model.Entities.WorksheetAttachment result;
		try
		{
			context = new CreateHelper.WorksheetAttachmentClosure();
		context.calculationType = calculationType;
		context.calculationID = calculationID;
		context.sequence = sequence;
		context.fileName = fileName;
		context.definedName = definedName;
		context.attachment = attachment;
		context.lockInfo = lockInfo;
		context.db = db;
		context.save = save;
			worksheetAttachment = context.db.WorksheetAttachment.Create();
			// Unlike the classifier path, the key here is the entity's own WorksheetAttachmentID,
			// read right after Create and before Populate has set any field.
			LogLogic.LogChange<RenveFen.Framework.Model.Entities.WorksheetAttachment>(context.db.TransactionID, worksheetAttachment.WorksheetAttachmentID, context.lockInfo.UserID, worksheetAttachment, new System.Action<RenveFen.Framework.Model.Entities.WorksheetAttachment>(context.Populate));
			result = worksheetAttachment;
		}
		catch (System.Exception ex)
		{
			// Same exception path as the classifier method: trace the "$exception" entry at leave,
			// then rethrow unchanged.
			object error = ex; parameterNames = new string[1]; parameterValues = new object[1]; parameterNames[0] = "$exception"; parameterValues[0] = error; traceProperties = new System.Tuple<string, string>[1]; traceProperties[0] = System.Tuple.Create<string, string>("traceLevel", "1"); if (logger.ShouldTrace("CreateWorksheetAttachment(IRenveFenDbContext, Strin" +
							"g, Int32, Int32, String, String, Byte[], LockInfo, Boolean)", traceProperties, parameterNames, parameterValues)) {  logger.TraceLeave("CreateWorksheetAttachment(IRenveFenDbContext, Strin" +
							"g, Int32, Int32, String, String, Byte[], LockInfo, Boolean)", traceProperties, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues); } throw;
		}
		parameterNames = new string[1]; parameterValues = new object[1]; parameterNames[0] = null; parameterValues[0] = result; traceProperties = new System.Tuple<string, string>[1]; traceProperties[0] = System.Tuple.Create<string, string>("traceLevel", "1"); if (logger.ShouldTrace("CreateWorksheetAttachment(IRenveFenDbContext, Strin" +
							"g, Int32, Int32, String, String, Byte[], LockInfo, Boolean)", traceProperties, parameterNames, parameterValues)) {  logger.TraceLeave("CreateWorksheetAttachment(IRenveFenDbContext, Strin" +
							"g, Int32, Int32, String, String, Byte[], LockInfo, Boolean)", traceProperties, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues); } return result;
	}
	/// <summary>
	/// Returns the new WorksheetMapping entity from db.WorksheetMapping.Create. The row, item type
	/// and ID, sign flag, percentage and calculation keys are held in WorksheetMappingClosure, and
	/// Populate gets them onto the entity when LogChange invokes it.
	/// </summary>
	public static RenveFen.Framework.Model.Entities.WorksheetMapping CreateWorksheetMapping(RenveFen.Framework.Model.IRenveFenDbContext db, string calculationType, int calculationID, int worksheetRow, string itemType, long itemID, bool signChange, decimal percentage, RenveFen.Data.LockInfo lockInfo, bool save = false)
	{
		CreateHelper.WorksheetMappingClosure context; RenveFen.Framework.Model.Entities.WorksheetMapping worksheetMapping;
		// Ten name/value pairs, one per parameter in declaration order, form the trace payload.
		// The signature string given to ShouldTrace, TraceEnter and TraceLeave must stay the same
		// in all three places.
		string[] parameterNames = new string[10]; object[] parameterValues = new object[10]; parameterNames[0] = "db"; parameterValues[0] = db; parameterNames[1] = "calculationType"; parameterValues[1] = calculationType; parameterNames[2] = "calculationID"; parameterValues[2] = calculationID; parameterNames[3] = "worksheetRow"; parameterValues[3] = worksheetRow; parameterNames[4] = "itemType"; parameterValues[4] = itemType; parameterNames[5] = "itemID"; parameterValues[5] = itemID; parameterNames[6] = "signChange"; parameterValues[6] = signChange; parameterNames[7] = "percentage"; parameterValues[7] = percentage; parameterNames[8] = "lockInfo"; parameterValues[8] = lockInfo; parameterNames[9] = "save"; parameterValues[9] = save; System.Tuple<string, string>[] traceProperties = new System.Tuple<string, string>[1]; traceProperties[0] = System.Tuple.Create<string, string>("traceLevel", "1"); long startTimestamp = default(long); bool tracing; tracing = logger.ShouldTrace("CreateWorksheetMapping(IRenveFenDbContext, String, Int" +
							"32, Int32, String, Int64, Boolean, Decimal, LockInfo, Boolean)", traceProperties, parameterNames, parameterValues); if (tracing) {  logger.TraceEnter("CreateWorksheetMapping(IRenveFenDbContext, String, Int" +
							"32, Int32, String, Int64, Boolean, Decimal, LockInfo, Boolean)", traceProperties, parameterNames, parameterValues); startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp(); } RenveFen.Framework.Model.Entities.WorksheetMapping result;
		try
		{
			context = new CreateHelper.WorksheetMappingClosure();
		context.calculationType = calculationType;
		context.calculationID = calculationID;
		context.worksheetRow = worksheetRow;
		context.itemType = itemType;
		context.itemID = itemID;
		context.signChange = signChange;
		context.percentage = percentage;
		context.lockInfo = lockInfo;
		context.db = db;
		context.save = save;
			worksheetMapping = context.db.WorksheetMapping.Create();
			// The key for LogChange is WorksheetMappingID taken from the freshly created entity.
			// The transaction ID is read straight from context.db.
			LogLogic.LogChange<RenveFen.Framework.Model.Entities.WorksheetMapping>(context.db.TransactionID, worksheetMapping.WorksheetMappingID, context.lockInfo.UserID, worksheetMapping, new System.Action<RenveFen.Framework.Model.Entities.WorksheetMapping>(context.Populate));
			result = worksheetMapping;
		}
		catch (System.Exception ex)
		{
			object error = ex; parameterNames = new string[1]; parameterValues = new object[1]; parameterNames[0] = "$exception"; parameterValues[0] = error; traceProperties = new System.Tuple<string, string>[1]; traceProperties[0] = System.Tuple.Create<string, string>("traceLevel", "1"); if (logger.ShouldTrace("CreateWorksheetMapping(IRenveFenDbContext, String, Int" +
							"32, Int32, String, Int64, Boolean, Decimal, LockInfo, Boolean)", traceProperties, parameterNames, parameterValues)) {  logger.TraceLeave("CreateWorksheetMapping(IRenveFenDbContext, String, Int" +
							"32, Int32, String, Int64, Boolean, Decimal, LockInfo, Boolean)", traceProperties, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues); } throw;
		}
		// The leave trace reports the mapping entity as the result, under a null name.
		parameterNames = new string[1]; parameterValues = new object[1]; parameterNames[0] = null; parameterValues[0] = result; traceProperties = new System.Tuple<string, string>[1]; traceProperties[0] = System.Tuple.Create<string, string>("traceLevel", "1"); if (logger.ShouldTrace("CreateWorksheetMapping(IRenveFenDbContext, String, Int" +
							"32, Int32, String, Int64, Boolean, Decimal, LockInfo, Boolean)", traceProperties, parameterNames, parameterValues)) {  logger.TraceLeave("CreateWorksheetMapping(IRenveFenDbContext, String, Int" +
							"32, Int32, String, Int64, Boolean, Decimal, LockInfo, Boolean)", traceProperties, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues); } return result;
	}
		/// <summary>
		/// Holds every value for a new CBC row; Populate applies them and either leaves the row
		/// pending in db or saves it, depending on save.
		/// </summary>
		private sealed class CbcClosure
		{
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
			public RenveFen.Data.LockInfo lockInfo;
			public RenveFen.Framework.Model.IRenveFenDbContext db;
			public bool save;

			public CbcClosure() {}

			/// <summary>
			/// Copies the eleven value fields onto x, fills in the fixed line modes and audit
			/// stamps, then adds x to db.CBC.
			/// </summary>
			internal void Populate(RenveFen.Framework.Model.Entities.CBC x)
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
				// All three line-mode fields start as the constant "C" whatever the holder
				// contains; no field of the holder changes them.
				x.IncomeTaxAccruedLineMode = "C";
				x.IncomeTaxPaidLineMode = "C";
				x.ProfitBeforeTaxLineMode = "C";
				x.CreatedByUserID = lockInfo.UserID;
				// DateTime.Now is local time and is read only once. DateModified then copies
				// DateCreated, so both stamps are exactly equal. That copy must come after this
				// line, or DateModified would take the entity's earlier value.
				x.DateCreated = DateTime.Now;
				x.ModifiedByUserID = lockInfo.UserID;
				x.DateModified = x.DateCreated;
				// Adding comes after every field is set. When save is false the row only becomes
				// pending in the context, and the caller must call SaveChanges for it to be
				// stored.
				db.CBC.Add(x);
				if(save)
				{
					db.SaveChanges();
				}
			}
		}

		/// <summary>
		/// Holds the values for one TaxJournalItem: local and foreign-currency debit/credit amounts
		/// for the period and year to date, plus the journal and calculation links.
		/// </summary>
		private sealed class TaxJournalItemClosure
		{
			public int taxJournalHeaderID;
			public bool isForeignCurrency;
			public long companyJournalID;
			/// <summary>
			/// The nullable links (calculation group, calculation item and tax period) are copied
			/// as they are, so null stays null on the entity.
			/// </summary>
			public int? calculationGroupID;
			public long? calculationItemID;
			public decimal yearToDateDRValue;
			public decimal yearToDateCRValue;
			public decimal drValue;
			public decimal crValue;
			public int? taxPeriodID;
			/// <summary>
			/// The FC fields are kept apart from the matching local-currency amounts above, and
			/// each is copied into its own FC property with no conversion.
			/// </summary>
			public decimal fcYearToDateDRValue;
			public decimal fcYearToDateCRValue;
			public decimal fcDRValue;
			public decimal fcCRValue;
			public RenveFen.Data.LockInfo lockInfo;
			public RenveFen.Framework.Model.IRenveFenDbContext db;
			public bool save;

			public TaxJournalItemClosure() {}

			/// <summary>
			/// Writes all fourteen values plus the audit stamps onto x, adds it to
			/// db.TaxJournalItem, and saves at once only if save is set.
			/// </summary>
			internal void Populate(RenveFen.Framework.Model.Entities.TaxJournalItem x)
			{
				x.TaxJournalHeaderID = taxJournalHeaderID;
				x.IsForeignCurrency = isForeignCurrency;
				x.CompanyJournalID = companyJournalID;
				x.CalculationGroupID = calculationGroupID;
				x.CalculationItemID = calculationItemID;
				x.YearToDateDRValue = yearToDateDRValue;
				x.YearToDateCRValue = yearToDateCRValue;
				x.DRValue = drValue;
				x.CRValue = crValue;
				x.TaxPeriodID = taxPeriodID;
				x.FCYearToDateDRValue = fcYearToDateDRValue;
				x.FCYearToDateCRValue = fcYearToDateCRValue;
				x.FCDRValue = fcDRValue;
				x.FCCRValue = fcCRValue;
				x.CreatedByUserID = lockInfo.UserID;
				x.DateCreated = DateTime.Now;
				x.ModifiedByUserID = lockInfo.UserID;
				x.DateModified = x.DateCreated;
				db.TaxJournalItem.Add(x);
				if(save)
				{
					db.SaveChanges();
				}
			}
		}

		/// <summary>
		/// Holds only the company and tax period for a new DDTHeader; Populate adds the audit
		/// stamps and registers the row.
		/// </summary>
		private sealed class DdtHeaderClosure
		{
			public int companyID;
			public int taxPeriodID;
			public RenveFen.Data.LockInfo lockInfo;
			public RenveFen.Framework.Model.IRenveFenDbContext db;
			public bool save;

			public DdtHeaderClosure() {}

			internal void Populate(RenveFen.Framework.Model.Entities.DDTHeader x)
			{
				x.CompanyID = companyID;
				x.TaxPeriodID = taxPeriodID;
				x.CreatedByUserID = lockInfo.UserID;
				x.DateCreated = DateTime.Now;
				x.ModifiedByUserID = lockInfo.UserID;
				x.DateModified = x.DateCreated;
				db.DDTHeader.Add(x);
				if(save)
				{
					db.SaveChanges();
				}
			}
		}

		/// <summary>
		/// Holds one DDTItem's values under a view ID and calculation group/item, in local and FC
		/// amounts.
		/// </summary>
		private sealed class DdtItemClosure
		{
			public int ddtViewId;
			public int calculationGroupID;
			public long calculationItemID;
			public decimal currentYearValue;
			/// <summary>
			/// The previous-year values are nullable while the current-year values are not, so a
			/// null previous year passes through to the entity as null.
			/// </summary>
			public decimal? previousYearValue;
			public decimal fcCurrentYearValue;
			public decimal? fcPreviousYearValue;
			public RenveFen.Data.LockInfo lockInfo;
			public RenveFen.Framework.Model.IRenveFenDbContext db;
			public bool save;

			public DdtItemClosure() {}

			internal void Populate(RenveFen.Framework.Model.Entities.DDTItem x)
			{
				x.DDTViewID = ddtViewId;
				x.CalculationGroupID = calculationGroupID;
				x.CalculationItemID = calculationItemID;
				x.CurrentYearValue = currentYearValue;
				x.PreviousYearValue = previousYearValue;
				x.FCCurrentYearValue = fcCurrentYearValue;
				x.FCPreviousYearValue = fcPreviousYearValue;
				x.CreatedByUserID = lockInfo.UserID;
				x.DateCreated = DateTime.Now;
				x.ModifiedByUserID = lockInfo.UserID;
				x.DateModified = x.DateCreated;
				db.DDTItem.Add(x);
				if(save)
				{
					db.SaveChanges();
				}
			}
		}

		/// <summary>
		/// Links a DTC item to a DDT item within a view. This holder has no lockInfo, so its
		/// Populate writes no creator, modifier or date fields.
		/// </summary>
		private sealed class DdtMappingClosure
		{
			public int ddtViewId;
			public long dtcItemID;
			public long ddtItemID;
			public RenveFen.Framework.Model.IRenveFenDbContext db;
			public bool save;

			public DdtMappingClosure() {}

			internal void Populate(RenveFen.Framework.Model.Entities.DDTMapping x)
			{
				x.DDTViewID = ddtViewId;
				x.DTCItemID = dtcItemID;
				x.DDTItemID = ddtItemID;
				db.DDTMapping.Add(x);
				if(save)
				{
					db.SaveChanges();
				}
			}
		}

		/// <summary>
		/// Same shape as DdtHeaderClosure: company and tax period, then audit stamps, Add to
		/// db.DISBSHeader and an optional save.
		/// </summary>
		private sealed class DisbsHeaderClosure
		{
			public int companyID;
			public int taxPeriodID;
			public RenveFen.Data.LockInfo lockInfo;
			public RenveFen.Framework.Model.IRenveFenDbContext db;
			public bool save;

			public DisbsHeaderClosure() {}

			internal void Populate(RenveFen.Framework.Model.Entities.DISBSHeader x)
			{
				x.CompanyID = companyID;
				x.TaxPeriodID = taxPeriodID;
				x.CreatedByUserID = lockInfo.UserID;
				x.DateCreated = DateTime.Now;
				x.ModifiedByUserID = lockInfo.UserID;
				x.DateModified = x.DateCreated;
				db.DISBSHeader.Add(x);
				if(save)
				{
					db.SaveChanges();
				}
			}
		}

		/// <summary>
		/// Holds one DISBSItem's values under a view ID and calculation group/item. The
		/// previous-year values are nullable, as in DdtItemClosure.
		/// </summary>
		private sealed class DisbsItemClosure
		{
			public int disbsViewId;
			public int calculationGroupID;
			public long calculationItemID;
			public decimal currentYearValue;
			public decimal? previousYearValue;
			public decimal fcCurrentYearValue;
			public decimal? fcPreviousYearValue;
			public RenveFen.Data.LockInfo lockInfo;
			public RenveFen.Framework.Model.IRenveFenDbContext db;
			public bool save;

			public DisbsItemClosure() {}

			internal void Populate(RenveFen.Framework.Model.Entities.DISBSItem x)
			{
				x.DISBSViewID = disbsViewId;
				x.CalculationGroupID = calculationGroupID;
				x.CalculationItemID = calculationItemID;
				x.CurrentYearValue = currentYearValue;
				x.PreviousYearValue = previousYearValue;
				x.FCCurrentYearValue = fcCurrentYearValue;
				x.FCPreviousYearValue = fcPreviousYearValue;
				x.CreatedByUserID = lockInfo.UserID;
				x.DateCreated = DateTime.Now;
				x.ModifiedByUserID = lockInfo.UserID;
				x.DateModified = x.DateCreated;
				db.DISBSItem.Add(x);
				if(save)
				{
					db.SaveChanges();
				}
			}
		}

		/// <summary>
		/// Links a CTC item to a DISBS item within a view. Like DdtMappingClosure, it carries no
		/// lockInfo and sets no audit fields.
		/// </summary>
		private sealed class DisbsMappingClosure
		{
			public int disbsViewId;
			public long ctcItemID;
			public long disbsItemID;
			public RenveFen.Framework.Model.IRenveFenDbContext db;
			public bool save;

			public DisbsMappingClosure() {}

			internal void Populate(RenveFen.Framework.Model.Entities.DISBSMapping x)
			{
				x.DISBSViewID = disbsViewId;
				x.CTCItemID = ctcItemID;
				x.DISBSItemID = disbsItemID;
				db.DISBSMapping.Add(x);
				if(save)
				{
					db.SaveChanges();
				}
			}
		}

		/// <summary>
		/// Holds a description and sequence for a DISBSSplitMappingItem under a view. Sequence is
		/// copied as given, and no order or uniqueness check is made here.
		/// </summary>
		private sealed class DisbsSplitMappingItemClosure
		{
			public int disbsViewId;
			public string description;
			public int sequence;
			public RenveFen.Data.LockInfo lockInfo;
			public RenveFen.Framework.Model.IRenveFenDbContext db;
			public bool save;

			public DisbsSplitMappingItemClosure() {}

			internal void Populate(RenveFen.Framework.Model.Entities.DISBSSplitMappingItem x)
			{
				x.DISBSViewID = disbsViewId;
				x.Description = description;
				x.Sequence = sequence;
				x.CreatedByUserID = lockInfo.UserID;
				x.DateCreated = DateTime.Now;
				x.ModifiedByUserID = lockInfo.UserID;
				x.DateModified = x.DateCreated;
				db.DISBSSplitMappingItem.Add(x);
				if(save)
				{
					db.SaveChanges();
				}
			}
		}

		/// <summary>
		/// Links a split-mapping item to a company income category within a DISBS view, with the
		/// usual audit stamps.
		/// </summary>
		private sealed class DisbsSplitMappingClosure
		{
			public int disbsViewId;
			public int disbsSplitMappingItemID;
			public int companyIncomeCategoryID;
			public RenveFen.Data.LockInfo lockInfo;
			public RenveFen.Framework.Model.IRenveFenDbContext db;
			public bool save;

			public DisbsSplitMappingClosure() {}

			internal void Populate(RenveFen.Framework.Model.Entities.DISBSSplitMapping x)
			{
				x.DISBSViewID = disbsViewId;
				x.DISBSSplitMappingItemID = disbsSplitMappingItemID;
				x.CompanyIncomeCategoryID = companyIncomeCategoryID;
				x.CreatedByUserID = lockInfo.UserID;
				x.DateCreated = DateTime.Now;
				x.ModifiedByUserID = lockInfo.UserID;
				x.DateModified = x.DateCreated;
				db.DISBSSplitMapping.Add(x);
				if(save)
				{
					db.SaveChanges();
				}
			}
		}

		/// <summary>
		/// Holds the opening CA, TB and rate values for a DTC opening balance in a tax year, plus
		/// FC copies of CA and TB.
		/// </summary>
		private sealed class DtcOpeningBalanceClosure
		{
			public int taxYearID;
			public int calculationGroupID;
			public long? calculationItemID;
			public decimal openingCA;
			public decimal fcOpeningCA;
			public decimal openingTB;
			public decimal fcOpeningTB;
			public decimal openingRate;
			public bool isNonMonetary;
			public RenveFen.Data.LockInfo lockInfo;
			public RenveFen.Framework.Model.IRenveFenDbContext db;
			public bool save;

			public DtcOpeningBalanceClosure() {}

			/// <summary>
			/// openingRate and the local and FC amounts are all stored side by side exactly as
			/// given; nothing here derives one from another.
			/// </summary>
			internal void Populate(RenveFen.Framework.Model.Entities.DTCOpeningBalance x)
			{
				x.TaxYearID = taxYearID;
				x.CalculationGroupID = calculationGroupID;
				x.CalculationItemID = calculationItemID;
				x.OpeningCA = openingCA;
				x.FCOpeningCA = fcOpeningCA;
				x.OpeningTB = openingTB;
				x.FCOpeningTB = fcOpeningTB;
				x.OpeningRate = openingRate;
				x.IsNonMonetary = isNonMonetary;
				x.CreatedByUserID = lockInfo.UserID;
				x.DateCreated = DateTime.Now;
				x.ModifiedByUserID = lockInfo.UserID;
				x.DateModified = x.DateCreated;
				db.DTCOpeningBalance.Add(x);
				if(save)
				{
					db.SaveChanges();
				}
			}
		}

		/// <summary>
		/// Holds a note text for a tax year. A null note is copied as null; Populate itself does
		/// not check it.
		/// </summary>
		private sealed class CbcNoteClosure
		{
			public int taxYearID;
			public string note;
			public RenveFen.Data.LockInfo lockInfo;
			public RenveFen.Framework.Model.IRenveFenDbContext db;
			public bool save;

			public CbcNoteClosure() {}

			internal void Populate(RenveFen.Framework.Model.Entities.CBCNote x)
			{
				x.TaxYearID = taxYearID;
				x.Note = note;
				x.CreatedByUserID = lockInfo.UserID;
				x.DateCreated = DateTime.Now;
				x.ModifiedByUserID = lockInfo.UserID;
				x.DateModified = x.DateCreated;
				db.CBCNote.Add(x);
				if(save)
				{
					db.SaveChanges();
				}
			}
		}

		private sealed partial class DtcItemClosure
		{
			/// <summary>
			/// Each of these fields has an original counterpart further down. The current and
			/// original closing/opening values are kept in separate fields, so one set can differ
			/// from the other.
			/// </summary>
			public int calcHeaderID;
			public int calculationGroupID;
			public long? calculationItemID;
			public long? linkedDTCItemID;
			public decimal closingCA;
			public decimal closingTB;
			public decimal closingRate;
			public decimal openingCA;
			public decimal openingTB;
			public decimal openingRate;
			public decimal originalClosingCA;
			public decimal originalClosingTB;
			public decimal originalClosingRate;
			public decimal originalOpeningCA;
			public decimal originalOpeningTB;
			public decimal originalOpeningRate;
			/// <summary>
			/// Taken with the other fields, this value sets up one DTC item from the calculation
			/// header, group and item it belongs to, plus any linked DTC item.
			/// </summary>
			public string defaultJournal;
			public bool isNonMonetary;
			public decimal fcClosingCA;
			public decimal fcClosingTB;
			public decimal fcOpeningCA;
			public decimal fcOpeningTB;
			public decimal originalFCClosingCA;
			public decimal originalFCClosingTB;
			public decimal originalFCOpeningCA;
			public decimal originalFCOpeningTB;
			public RenveFen.Data.LockInfo lockInfo;
			public RenveFen.Framework.Model.IRenveFenDbContext db;
			public bool save;

			public DtcItemClosure() {}
		}
			// The argument holders the three Create methods above fill and hand to LogChange; each
		// applies its arguments to the new row through the entity extension of CreateHelper.EntityFillExtensions.cs.
		internal sealed class MergedReportClassifierClosure
		{
			/// <summary>
			/// These fields mirror CreateMergedReportClassifier's parameters one for one and are
			/// set there before Create is called.
			/// </summary>
			public int companyID; public int mergedReportID; public string keyValue; public int classifierID;
			public RenveFen.Data.LockInfo lockInfo; public RenveFen.Framework.Model.IRenveFenDbContext db; public bool save;

			/// <summary>
			/// Matches Action&lt;MergedReportClassifier&gt;, which is why it can be passed straight
			/// to LogChange.
			/// </summary>
			internal void Populate(RenveFen.Framework.Model.Entities.MergedReportClassifier x)
			{
				// Forwards all seven fields, db and save included, to the entity's
				// CreateMergedReportClassifier extension method, so the choice of adding and
				// saving is made in that call, not in this holder.
				x.CreateMergedReportClassifier(companyID, mergedReportID, keyValue, classifierID, lockInfo, db, save);
			}
		}

		internal sealed class WorksheetAttachmentClosure
		{
			/// <summary>
			/// Mirrors CreateWorksheetAttachment's parameters; attachment holds the same array
			/// reference the caller passed in.
			/// </summary>
			public string calculationType; public int calculationID; public int sequence; public string fileName; public string definedName; public byte[] attachment;
			public RenveFen.Data.LockInfo lockInfo; public RenveFen.Framework.Model.IRenveFenDbContext db; public bool save;

			internal void Populate(RenveFen.Framework.Model.Entities.WorksheetAttachment x)
			{
				// Passes the nine fields to the entity's CreateWorksheetAttachment extension
				// method, with lockInfo, db and save last.
				x.CreateWorksheetAttachment(calculationType, calculationID, sequence, fileName, definedName, attachment, lockInfo, db, save);
			}
		}

		internal sealed class WorksheetMappingClosure
		{
			/// <summary>
			/// Mirrors CreateWorksheetMapping's parameters, including the long itemID, the
			/// signChange flag and the decimal percentage.
			/// </summary>
			public string calculationType; public int calculationID; public int worksheetRow; public string itemType; public long itemID; public bool signChange; public decimal percentage;
			public RenveFen.Data.LockInfo lockInfo; public RenveFen.Framework.Model.IRenveFenDbContext db; public bool save;

			internal void Populate(RenveFen.Framework.Model.Entities.WorksheetMapping x)
			{
				// Forwards every field to the entity's CreateWorksheetMapping extension method,
				// which receives db and save as its last two arguments.
				x.CreateWorksheetMapping(calculationType, calculationID, worksheetRow, itemType, itemID, signChange, percentage, lockInfo, db, save);
			}
		}
	}
}
