/*
 * Maps framework model entities onto RenveFen.Data objects through CopyFrom extension methods.
 * Each method overwrites the target's fields from the source entity and returns that same target.
 * Every method wraps its copy in the same tracing frame. It asks InitHelperTracer.ShouldTrace,
 * passing a method label, a traceLevel option of "5" and the named arguments. If allowed, it
 * records an entry trace and a Stopwatch start time. It then reports either the returned object or
 * the thrown exception through TraceLeave before returning or rethrowing. Only the Company
 * overload checks its input first: it refuses entities whose division check is unset.
 */
namespace RenveFen.Logic
{
	using System;
	
	public static partial class InitHelper
	{
		/// <summary>
		/// Copies the identifier and activity name from the entity onto self and returns self, so a
		/// new Data object can be filled and used in one expression. The source id property is
		/// spelled BusinessActivityId, while most other overloads read a property ending in ID. A
		/// rename on either side shows up as a compile error rather than a silent gap.
		/// </summary>
		public static RenveFen.Data.BusinessActivity CopyFrom(this RenveFen.Data.BusinessActivity self, RenveFen.Framework.Model.Entities.BusinessActivity item)
		{
			// The input arguments are traced as parallel arrays, with index 0 holding self and
			// index 1 holding item, so names and values must keep the same length and order.
			string[] parameterNames = new string[2];
			object[] parameterValues = new object[2];
			parameterNames[0] = "self";
			parameterValues[0] = self;
			parameterNames[1] = "item";
			parameterValues[1] = item;
			// Every check and trace call in this method passes a single traceLevel option whose
			// value is the string "5". This method never reads that value itself.
			System.Tuple<string, string>[] traceOptions = new System.Tuple<string, string>[1];
			traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
			// Stays 0 unless the entry check passes. If tracing is declined on entry but allowed
			// on exit, TraceLeave receives 0 as its start time, so a duration taken from it would
			// not measure this call.
			long startTimestamp = 0L;
			// This label string is what the tracer sees for this method. It is repeated in all six
			// check and trace calls below and must be changed in every one of them if renamed.
			if (InitHelperTracer.ShouldTrace("CopyFrom(BusinessActivity, BusinessActivity)", traceOptions, parameterNames, parameterValues))
			{
				InitHelperTracer.TraceEnter("CopyFrom(BusinessActivity, BusinessActivity)", traceOptions, parameterNames, parameterValues);
				// Taken after TraceEnter, so the time spent writing the entry trace is left out of
				// the span passed to TraceLeave.
				startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			RenveFen.Data.BusinessActivity result;
			// The assignments run in order. If one throws, the fields set before it keep their new
			// values and self is left partly updated.
			try
			{
				// If item is null, reading it throws here before anything on self changes, and
				// that exception goes through the catch below like any other failure.
				self.ID = item.BusinessActivityId;
				self.ActivityName = item.ActivityName;
				result = self;
			}
			catch (System.Exception exception)
			{
				// On failure the exception becomes the traced payload under the name "$exception".
				// The success path uses a null name, so a trace reader can tell the two kinds of
				// leave apart.
				object exceptionObject;
				exceptionObject = exception;
				// The failure record holds only the exception; self and item are not passed again,
				// so the leave trace alone does not show which input failed.
				parameterNames = new string[1];
				parameterValues = new object[1];
				parameterNames[0] = "$exception";
				parameterValues[0] = exceptionObject;
				traceOptions = new System.Tuple<string, string>[1];
				traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
				if (InitHelperTracer.ShouldTrace("CopyFrom(BusinessActivity, BusinessActivity)", traceOptions, parameterNames, parameterValues))
				{
					// The end timestamp is read at the call itself, so the span covers the failing
					// assignments and the second ShouldTrace check.
					InitHelperTracer.TraceLeave("CopyFrom(BusinessActivity, BusinessActivity)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
				}
				// A bare throw rethrows the same exception with its original stack trace, so this
				// frame never swallows or wraps a failure.
				throw;
			}
			// The success path builds fresh one-element arrays whose only name is null, marking
			// the single value as the return value rather than an argument.
			parameterNames = new string[1];
			parameterValues = new object[1];
			parameterNames[0] = null;
			parameterValues[0] = result;
			traceOptions = new System.Tuple<string, string>[1];
			traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
			// ShouldTrace is asked again, this time with the outcome arrays. This is a separate
			// decision from the entry check, so a call can reach TraceLeave here without having
			// gone through TraceEnter.
			if (InitHelperTracer.ShouldTrace("CopyFrom(BusinessActivity, BusinessActivity)", traceOptions, parameterNames, parameterValues))
			{
				InitHelperTracer.TraceLeave("CopyFrom(BusinessActivity, BusinessActivity)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
			}
			// Returns the very object passed as self, so callers still holding self see the new
			// values.
			return result;
		}
		/// <summary>
		/// Fills a calculation group from its entity, mapping GroupCode to Code and DisplayText to
		/// Name. The tracing frame around it matches the BusinessActivity overload but uses its own
		/// label.
		/// </summary>
		public static RenveFen.Data.CalculationGroup CopyFrom(this RenveFen.Data.CalculationGroup self, RenveFen.Framework.Model.Entities.CalculationGroup item)
		{
			string[] parameterNames = new string[2];
			object[] parameterValues = new object[2];
			parameterNames[0] = "self";
			parameterValues[0] = self;
			parameterNames[1] = "item";
			parameterValues[1] = item;
			System.Tuple<string, string>[] traceOptions = new System.Tuple<string, string>[1];
			traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
			long startTimestamp = 0L;
			// The label names both parameter types, which keeps this overload's traces apart from
			// those of the other CopyFrom methods.
			if (InitHelperTracer.ShouldTrace("CopyFrom(CalculationGroup, CalculationGroup)", traceOptions, parameterNames, parameterValues))
			{
				InitHelperTracer.TraceEnter("CopyFrom(CalculationGroup, CalculationGroup)", traceOptions, parameterNames, parameterValues);
				startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			RenveFen.Data.CalculationGroup result;
			try
			{
				// The entity's key is CalculationGroupID; it lands in the target's plain ID, the
				// same field every overload in this class writes first.
				self.ID = item.CalculationGroupID;
				self.Code = item.GroupCode;
				self.Name = item.DisplayText;
				// LinkedItems is assigned as is, with no conversion or filtering here, so its type
				// must match on both sides.
				self.LinkedItems = item.LinkedItems;
				// Sequence is copied unchanged; no ordering or renumbering against other groups
				// happens in this method.
				self.Sequence = item.Sequence;
				result = self;
			}
			catch (System.Exception exception)
			{
				object exceptionObject;
				exceptionObject = exception;
				parameterNames = new string[1];
				parameterValues = new object[1];
				parameterNames[0] = "$exception";
				parameterValues[0] = exceptionObject;
				traceOptions = new System.Tuple<string, string>[1];
				traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
				if (InitHelperTracer.ShouldTrace("CopyFrom(CalculationGroup, CalculationGroup)", traceOptions, parameterNames, parameterValues))
				{
					InitHelperTracer.TraceLeave("CopyFrom(CalculationGroup, CalculationGroup)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
				}
				throw;
			}
			parameterNames = new string[1];
			parameterValues = new object[1];
			parameterNames[0] = null;
			parameterValues[0] = result;
			traceOptions = new System.Tuple<string, string>[1];
			traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
			if (InitHelperTracer.ShouldTrace("CopyFrom(CalculationGroup, CalculationGroup)", traceOptions, parameterNames, parameterValues))
			{
				InitHelperTracer.TraceLeave("CopyFrom(CalculationGroup, CalculationGroup)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
			}
			return result;
		}
		/// <summary>
		/// Fills a calculation item, carrying its group, its linked item and its tax year across.
		/// DisplayText becomes Name, as in the group overload.
		/// </summary>
		public static RenveFen.Data.CalculationItem CopyFrom(this RenveFen.Data.CalculationItem self, RenveFen.Framework.Model.Entities.CalculationItem item)
		{
			string[] parameterNames = new string[2];
			object[] parameterValues = new object[2];
			parameterNames[0] = "self";
			parameterValues[0] = self;
			parameterNames[1] = "item";
			parameterValues[1] = item;
			System.Tuple<string, string>[] traceOptions = new System.Tuple<string, string>[1];
			traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
			long startTimestamp = 0L;
			if (InitHelperTracer.ShouldTrace("CopyFrom(CalculationItem, CalculationItem)", traceOptions, parameterNames, parameterValues))
			{
				InitHelperTracer.TraceEnter("CopyFrom(CalculationItem, CalculationItem)", traceOptions, parameterNames, parameterValues);
				startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			RenveFen.Data.CalculationItem result;
			try
			{
				self.ID = item.CalculationItemID;
				// GroupID takes the entity's CalculationGroupID, the same value the
				// CalculationGroup overload stores as its ID. Items and groups copied from the
				// same entities therefore keep matching keys.
				self.GroupID = item.CalculationGroupID;
				self.Name = item.DisplayText;
				// The entity's LinkedCalculationItemID is stored under the shorter LinkedItemID;
				// the value itself is not checked or changed.
				self.LinkedItemID = item.LinkedCalculationItemID;
				self.Sequence = item.Sequence;
				// TaxYearID is the last field written. An exception on any earlier assignment
				// leaves it at its previous value, while the fields before the failure keep their
				// new ones.
				self.TaxYearID = item.TaxYearID;
				result = self;
			}
			catch (System.Exception exception)
			{
				object exceptionObject;
				exceptionObject = exception;
				parameterNames = new string[1];
				parameterValues = new object[1];
				parameterNames[0] = "$exception";
				parameterValues[0] = exceptionObject;
				traceOptions = new System.Tuple<string, string>[1];
				traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
				if (InitHelperTracer.ShouldTrace("CopyFrom(CalculationItem, CalculationItem)", traceOptions, parameterNames, parameterValues))
				{
					InitHelperTracer.TraceLeave("CopyFrom(CalculationItem, CalculationItem)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
				}
				throw;
			}
			parameterNames = new string[1];
			parameterValues = new object[1];
			parameterNames[0] = null;
			parameterValues[0] = result;
			traceOptions = new System.Tuple<string, string>[1];
			traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
			if (InitHelperTracer.ShouldTrace("CopyFrom(CalculationItem, CalculationItem)", traceOptions, parameterNames, parameterValues))
			{
				InitHelperTracer.TraceLeave("CopyFrom(CalculationItem, CalculationItem)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
			}
			return result;
		}
		/// <summary>
		/// Fills a calculation template with its ID, its name and a Hidden flag; the entity's
		/// TemplateName becomes Name.
		/// </summary>
		public static RenveFen.Data.CalculationTemplate CopyFrom(this RenveFen.Data.CalculationTemplate self, RenveFen.Framework.Model.Entities.CalculationTemplate item)
		{
			string[] parameterNames = new string[2];
			object[] parameterValues = new object[2];
			parameterNames[0] = "self";
			parameterValues[0] = self;
			parameterNames[1] = "item";
			parameterValues[1] = item;
			System.Tuple<string, string>[] traceOptions = new System.Tuple<string, string>[1];
			traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
			long startTimestamp = 0L;
			if (InitHelperTracer.ShouldTrace("CopyFrom(CalculationTemplate, CalculationTemplate)", traceOptions, parameterNames, parameterValues))
			{
				InitHelperTracer.TraceEnter("CopyFrom(CalculationTemplate, CalculationTemplate)", traceOptions, parameterNames, parameterValues);
				startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			RenveFen.Data.CalculationTemplate result;
			try
			{
				self.ID = item.CalculationTemplateID;
				self.Name = item.TemplateName;
				// Hidden is copied straight across; no default is applied here and the flag is not
				// read by anything in this method.
				self.Hidden = item.Hidden;
				result = self;
			}
			catch (System.Exception exception)
			{
				object exceptionObject;
				exceptionObject = exception;
				parameterNames = new string[1];
				parameterValues = new object[1];
				parameterNames[0] = "$exception";
				parameterValues[0] = exceptionObject;
				traceOptions = new System.Tuple<string, string>[1];
				traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
				if (InitHelperTracer.ShouldTrace("CopyFrom(CalculationTemplate, CalculationTemplate)", traceOptions, parameterNames, parameterValues))
				{
					InitHelperTracer.TraceLeave("CopyFrom(CalculationTemplate, CalculationTemplate)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
				}
				throw;
			}
			parameterNames = new string[1];
			parameterValues = new object[1];
			parameterNames[0] = null;
			parameterValues[0] = result;
			traceOptions = new System.Tuple<string, string>[1];
			traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
			if (InitHelperTracer.ShouldTrace("CopyFrom(CalculationTemplate, CalculationTemplate)", traceOptions, parameterNames, parameterValues))
			{
				InitHelperTracer.TraceLeave("CopyFrom(CalculationTemplate, CalculationTemplate)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
			}
			return result;
		}
		/// <summary>
		/// Fills a CBC record from its entity: the tax period, an AllowEdit flag and nine further
		/// values, each copied one to one onto a field of the same name.
		/// </summary>
		public static RenveFen.Data.CBC CopyFrom(this RenveFen.Data.CBC self, RenveFen.Framework.Model.Entities.CBC item)
		{
			string[] parameterNames = new string[2];
			object[] parameterValues = new object[2];
			parameterNames[0] = "self";
			parameterValues[0] = self;
			parameterNames[1] = "item";
			parameterValues[1] = item;
			System.Tuple<string, string>[] traceOptions = new System.Tuple<string, string>[1];
			traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
			long startTimestamp = 0L;
			if (InitHelperTracer.ShouldTrace("CopyFrom(CBC, CBC)", traceOptions, parameterNames, parameterValues))
			{
				InitHelperTracer.TraceEnter("CopyFrom(CBC, CBC)", traceOptions, parameterNames, parameterValues);
				startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			RenveFen.Data.CBC result;
			try
			{
				// The entity's CBCID becomes ID, and TaxPeriodID is kept so the record stays tied
				// to its period.
				self.ID = item.CBCID;
				self.TaxPeriodID = item.TaxPeriodID;
				self.AllowEdit = item.AllowEdit;
				// UnrelatedParty, RelatedParty and the following values are copied without
				// conversion; nothing here computes totals or checks that the parts agree.
				self.UnrelatedParty = item.UnrelatedParty;
				self.RelatedParty = item.RelatedParty;
				self.ProfitBeforeTax = item.ProfitBeforeTax;
				self.IncomeTaxPaid = item.IncomeTaxPaid;
				self.IncomeTaxAccrued = item.IncomeTaxAccrued;
				self.StatedCapital = item.StatedCapital;
				self.AccumulatedEarnings = item.AccumulatedEarnings;
				self.NumberOfEmployees = item.NumberOfEmployees;
				self.TangibleAssets = item.TangibleAssets;
				// Twelve assignments come before this line, and a failure in any of them leaves
				// the earlier ones applied to self.
				result = self;
			}
			catch (System.Exception exception)
			{
				object exceptionObject;
				exceptionObject = exception;
				parameterNames = new string[1];
				parameterValues = new object[1];
				parameterNames[0] = "$exception";
				parameterValues[0] = exceptionObject;
				traceOptions = new System.Tuple<string, string>[1];
				traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
				if (InitHelperTracer.ShouldTrace("CopyFrom(CBC, CBC)", traceOptions, parameterNames, parameterValues))
				{
					InitHelperTracer.TraceLeave("CopyFrom(CBC, CBC)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
				}
				throw;
			}
			parameterNames = new string[1];
			parameterValues = new object[1];
			parameterNames[0] = null;
			parameterValues[0] = result;
			traceOptions = new System.Tuple<string, string>[1];
			traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
			if (InitHelperTracer.ShouldTrace("CopyFrom(CBC, CBC)", traceOptions, parameterNames, parameterValues))
			{
				InitHelperTracer.TraceLeave("CopyFrom(CBC, CBC)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
			}
			return result;
		}
		/// <summary>
		/// Fills a CBC note with only its ID and its Note text.
		/// </summary>
		public static RenveFen.Data.CBCNote CopyFrom(this RenveFen.Data.CBCNote self, RenveFen.Framework.Model.Entities.CBCNote item)
		{
			string[] parameterNames = new string[2];
			object[] parameterValues = new object[2];
			parameterNames[0] = "self";
			parameterValues[0] = self;
			parameterNames[1] = "item";
			parameterValues[1] = item;
			System.Tuple<string, string>[] traceOptions = new System.Tuple<string, string>[1];
			traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
			long startTimestamp = 0L;
			if (InitHelperTracer.ShouldTrace("CopyFrom(CBCNote, CBCNote)", traceOptions, parameterNames, parameterValues))
			{
				InitHelperTracer.TraceEnter("CopyFrom(CBCNote, CBCNote)", traceOptions, parameterNames, parameterValues);
				startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			RenveFen.Data.CBCNote result;
			try
			{
				self.ID = item.CBCNoteID;
				// Note is assigned as is, so an empty or null text on the entity is carried over
				// unchanged.
				self.Note = item.Note;
				result = self;
			}
			catch (System.Exception exception)
			{
				object exceptionObject;
				exceptionObject = exception;
				parameterNames = new string[1];
				parameterValues = new object[1];
				parameterNames[0] = "$exception";
				parameterValues[0] = exceptionObject;
				traceOptions = new System.Tuple<string, string>[1];
				traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
				if (InitHelperTracer.ShouldTrace("CopyFrom(CBCNote, CBCNote)", traceOptions, parameterNames, parameterValues))
				{
					InitHelperTracer.TraceLeave("CopyFrom(CBCNote, CBCNote)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
				}
				throw;
			}
			parameterNames = new string[1];
			parameterValues = new object[1];
			parameterNames[0] = null;
			parameterValues[0] = result;
			traceOptions = new System.Tuple<string, string>[1];
			traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
			if (InitHelperTracer.ShouldTrace("CopyFrom(CBCNote, CBCNote)", traceOptions, parameterNames, parameterValues))
			{
				InitHelperTracer.TraceLeave("CopyFrom(CBCNote, CBCNote)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
			}
			return result;
		}
		/// <summary>
		/// Fills a CICRate with its income category and two rates. The target spells
		/// GoldminingTaxRate with a lower-case m, while the entity uses GoldMiningTaxRate.
		/// </summary>
		public static RenveFen.Data.CICRate CopyFrom(this RenveFen.Data.CICRate self, RenveFen.Framework.Model.Entities.CICRate item)
		{
			string[] parameterNames = new string[2];
			object[] parameterValues = new object[2];
			parameterNames[0] = "self";
			parameterValues[0] = self;
			parameterNames[1] = "item";
			parameterValues[1] = item;
			System.Tuple<string, string>[] traceOptions = new System.Tuple<string, string>[1];
			traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
			long startTimestamp = 0L;
			if (InitHelperTracer.ShouldTrace("CopyFrom(CICRate, CICRate)", traceOptions, parameterNames, parameterValues))
			{
				InitHelperTracer.TraceEnter("CopyFrom(CICRate, CICRate)", traceOptions, parameterNames, parameterValues);
				startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			RenveFen.Data.CICRate result;
			try
			{
				self.ID = item.CICRateID;
				self.CompanyIncomeCategoryID = item.CompanyIncomeCategoryID;
				// Both rates are copied unchanged; no range or scale is applied to them in this
				// method.
				self.TaxRate = item.TaxRate;
				self.GoldminingTaxRate = item.GoldMiningTaxRate;
				result = self;
			}
			catch (System.Exception exception)
			{
				object exceptionObject;
				exceptionObject = exception;
				parameterNames = new string[1];
				parameterValues = new object[1];
				parameterNames[0] = "$exception";
				parameterValues[0] = exceptionObject;
				traceOptions = new System.Tuple<string, string>[1];
				traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
				if (InitHelperTracer.ShouldTrace("CopyFrom(CICRate, CICRate)", traceOptions, parameterNames, parameterValues))
				{
					InitHelperTracer.TraceLeave("CopyFrom(CICRate, CICRate)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
				}
				throw;
			}
			parameterNames = new string[1];
			parameterValues = new object[1];
			parameterNames[0] = null;
			parameterValues[0] = result;
			traceOptions = new System.Tuple<string, string>[1];
			traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
			if (InitHelperTracer.ShouldTrace("CopyFrom(CICRate, CICRate)", traceOptions, parameterNames, parameterValues))
			{
				InitHelperTracer.TraceLeave("CopyFrom(CICRate, CICRate)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
			}
			return result;
		}
		/// <summary>
		/// Fills a classifier: Code is copied by name, ClassifierName becomes Name, and
		/// IsSystemClassifier is carried over unchanged.
		/// </summary>
		public static RenveFen.Data.Classifier CopyFrom(this RenveFen.Data.Classifier self, RenveFen.Framework.Model.Entities.Classifier item)
		{
			string[] parameterNames = new string[2];
			object[] parameterValues = new object[2];
			parameterNames[0] = "self";
			parameterValues[0] = self;
			parameterNames[1] = "item";
			parameterValues[1] = item;
			System.Tuple<string, string>[] traceOptions = new System.Tuple<string, string>[1];
			traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
			long startTimestamp = 0L;
			if (InitHelperTracer.ShouldTrace("CopyFrom(Classifier, Classifier)", traceOptions, parameterNames, parameterValues))
			{
				InitHelperTracer.TraceEnter("CopyFrom(Classifier, Classifier)", traceOptions, parameterNames, parameterValues);
				startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			RenveFen.Data.Classifier result;
			try
			{
				self.ID = item.ClassifierID;
				self.Code = item.Code;
				self.Name = item.ClassifierName;
				self.IsSystemClassifier = item.IsSystemClassifier;
				result = self;
			}
			catch (System.Exception exception)
			{
				object exceptionObject;
				exceptionObject = exception;
				parameterNames = new string[1];
				parameterValues = new object[1];
				parameterNames[0] = "$exception";
				parameterValues[0] = exceptionObject;
				traceOptions = new System.Tuple<string, string>[1];
				traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
				if (InitHelperTracer.ShouldTrace("CopyFrom(Classifier, Classifier)", traceOptions, parameterNames, parameterValues))
				{
					InitHelperTracer.TraceLeave("CopyFrom(Classifier, Classifier)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
				}
				throw;
			}
			parameterNames = new string[1];
			parameterValues = new object[1];
			parameterNames[0] = null;
			parameterValues[0] = result;
			traceOptions = new System.Tuple<string, string>[1];
			traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
			if (InitHelperTracer.ShouldTrace("CopyFrom(Classifier, Classifier)", traceOptions, parameterNames, parameterValues))
			{
				InitHelperTracer.TraceLeave("CopyFrom(Classifier, Classifier)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
			}
			return result;
		}
		/// <summary>
		/// Fills a classifier template with its ID and with TemplateName as Name. This is the
		/// calculation-template pattern without a Hidden flag.
		/// </summary>
		public static RenveFen.Data.ClassifierTemplate CopyFrom(this RenveFen.Data.ClassifierTemplate self, RenveFen.Framework.Model.Entities.ClassifierTemplate item)
		{
			string[] parameterNames = new string[2];
			object[] parameterValues = new object[2];
			parameterNames[0] = "self";
			parameterValues[0] = self;
			parameterNames[1] = "item";
			parameterValues[1] = item;
			System.Tuple<string, string>[] traceOptions = new System.Tuple<string, string>[1];
			traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
			long startTimestamp = 0L;
			if (InitHelperTracer.ShouldTrace("CopyFrom(ClassifierTemplate, ClassifierTemplate)", traceOptions, parameterNames, parameterValues))
			{
				InitHelperTracer.TraceEnter("CopyFrom(ClassifierTemplate, ClassifierTemplate)", traceOptions, parameterNames, parameterValues);
				startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			RenveFen.Data.ClassifierTemplate result;
			try
			{
				self.ID = item.ClassifierTemplateID;
				self.Name = item.TemplateName;
				result = self;
			}
			catch (System.Exception exception)
			{
				object exceptionObject;
				exceptionObject = exception;
				parameterNames = new string[1];
				parameterValues = new object[1];
				parameterNames[0] = "$exception";
				parameterValues[0] = exceptionObject;
				traceOptions = new System.Tuple<string, string>[1];
				traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
				if (InitHelperTracer.ShouldTrace("CopyFrom(ClassifierTemplate, ClassifierTemplate)", traceOptions, parameterNames, parameterValues))
				{
					InitHelperTracer.TraceLeave("CopyFrom(ClassifierTemplate, ClassifierTemplate)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
				}
				throw;
			}
			parameterNames = new string[1];
			parameterValues = new object[1];
			parameterNames[0] = null;
			parameterValues[0] = result;
			traceOptions = new System.Tuple<string, string>[1];
			traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
			if (InitHelperTracer.ShouldTrace("CopyFrom(ClassifierTemplate, ClassifierTemplate)", traceOptions, parameterNames, parameterValues))
			{
				InitHelperTracer.TraceLeave("CopyFrom(ClassifierTemplate, ClassifierTemplate)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
			}
			return result;
		}
		/// <summary>
		/// Fills one entry of a classifier tree with its own ID, its ParentClassifierTreeID and the
		/// ClassifierID it refers to.
		/// </summary>
		public static RenveFen.Data.ClassifierTree CopyFrom(this RenveFen.Data.ClassifierTree self, RenveFen.Framework.Model.Entities.ClassifierTree item)
		{
			string[] parameterNames = new string[2];
			object[] parameterValues = new object[2];
			parameterNames[0] = "self";
			parameterValues[0] = self;
			parameterNames[1] = "item";
			parameterValues[1] = item;
			System.Tuple<string, string>[] traceOptions = new System.Tuple<string, string>[1];
			traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
			long startTimestamp = 0L;
			if (InitHelperTracer.ShouldTrace("CopyFrom(ClassifierTree, ClassifierTree)", traceOptions, parameterNames, parameterValues))
			{
				InitHelperTracer.TraceEnter("CopyFrom(ClassifierTree, ClassifierTree)", traceOptions, parameterNames, parameterValues);
				startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			RenveFen.Data.ClassifierTree result;
			try
			{
				self.ID = item.ClassifierTreeID;
				// The parent reference is copied as is; nothing here checks that it names an
				// existing entry or differs from ID.
				self.ParentClassifierTreeID = item.ParentClassifierTreeID;
				self.ClassifierID = item.ClassifierID;
				result = self;
			}
			catch (System.Exception exception)
			{
				object exceptionObject;
				exceptionObject = exception;
				parameterNames = new string[1];
				parameterValues = new object[1];
				parameterNames[0] = "$exception";
				parameterValues[0] = exceptionObject;
				traceOptions = new System.Tuple<string, string>[1];
				traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
				if (InitHelperTracer.ShouldTrace("CopyFrom(ClassifierTree, ClassifierTree)", traceOptions, parameterNames, parameterValues))
				{
					InitHelperTracer.TraceLeave("CopyFrom(ClassifierTree, ClassifierTree)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
				}
				throw;
			}
			parameterNames = new string[1];
			parameterValues = new object[1];
			parameterNames[0] = null;
			parameterValues[0] = result;
			traceOptions = new System.Tuple<string, string>[1];
			traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
			if (InitHelperTracer.ShouldTrace("CopyFrom(ClassifierTree, ClassifierTree)", traceOptions, parameterNames, parameterValues))
			{
				InitHelperTracer.TraceLeave("CopyFrom(ClassifierTree, ClassifierTree)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
			}
			return result;
		}
		/// <summary>
		/// Fills a Comment from a CalcComment, whose key property is Id. The overload taking a
		/// TRComment writes the same two fields, and the compiler picks between them by the static
		/// type of item.
		/// </summary>
		public static RenveFen.Data.Comment CopyFrom(this RenveFen.Data.Comment self, RenveFen.Framework.Model.Entities.CalcComment item)
		{
			string[] parameterNames = new string[2];
			object[] parameterValues = new object[2];
			parameterNames[0] = "self";
			parameterValues[0] = self;
			parameterNames[1] = "item";
			parameterValues[1] = item;
			System.Tuple<string, string>[] traceOptions = new System.Tuple<string, string>[1];
			traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
			long startTimestamp = 0L;
			if (InitHelperTracer.ShouldTrace("CopyFrom(Comment, CalcComment)", traceOptions, parameterNames, parameterValues))
			{
				InitHelperTracer.TraceEnter("CopyFrom(Comment, CalcComment)", traceOptions, parameterNames, parameterValues);
				startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			RenveFen.Data.Comment result;
			try
			{
				self.ID = item.Id;
				// The entity's singular Comment property lands in the target's plural Comments
				// field.
				self.Comments = item.Comment;
				result = self;
			}
			catch (System.Exception exception)
			{
				object exceptionObject;
				exceptionObject = exception;
				parameterNames = new string[1];
				parameterValues = new object[1];
				parameterNames[0] = "$exception";
				parameterValues[0] = exceptionObject;
				traceOptions = new System.Tuple<string, string>[1];
				traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
				if (InitHelperTracer.ShouldTrace("CopyFrom(Comment, CalcComment)", traceOptions, parameterNames, parameterValues))
				{
					InitHelperTracer.TraceLeave("CopyFrom(Comment, CalcComment)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
				}
				throw;
			}
			parameterNames = new string[1];
			parameterValues = new object[1];
			parameterNames[0] = null;
			parameterValues[0] = result;
			traceOptions = new System.Tuple<string, string>[1];
			traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
			if (InitHelperTracer.ShouldTrace("CopyFrom(Comment, CalcComment)", traceOptions, parameterNames, parameterValues))
			{
				InitHelperTracer.TraceLeave("CopyFrom(Comment, CalcComment)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
			}
			return result;
		}
		/// <summary>
		/// Fills the same Comment type from a TRComment, reading its key from TRCommentID. Both
		/// comment sources share the one ID field, which takes its value unchanged from whichever
		/// source is used.
		/// </summary>
		public static RenveFen.Data.Comment CopyFrom(this RenveFen.Data.Comment self, RenveFen.Framework.Model.Entities.TRComment item)
		{
			string[] parameterNames = new string[2];
			object[] parameterValues = new object[2];
			parameterNames[0] = "self";
			parameterValues[0] = self;
			parameterNames[1] = "item";
			parameterValues[1] = item;
			System.Tuple<string, string>[] traceOptions = new System.Tuple<string, string>[1];
			traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
			long startTimestamp = 0L;
			if (InitHelperTracer.ShouldTrace("CopyFrom(Comment, TRComment)", traceOptions, parameterNames, parameterValues))
			{
				InitHelperTracer.TraceEnter("CopyFrom(Comment, TRComment)", traceOptions, parameterNames, parameterValues);
				startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			RenveFen.Data.Comment result;
			try
			{
				self.ID = item.TRCommentID;
				// As in the CalcComment overload, Comment on the entity is written to Comments on
				// the target.
				self.Comments = item.Comment;
				result = self;
			}
			catch (System.Exception exception)
			{
				object exceptionObject;
				exceptionObject = exception;
				parameterNames = new string[1];
				parameterValues = new object[1];
				parameterNames[0] = "$exception";
				parameterValues[0] = exceptionObject;
				traceOptions = new System.Tuple<string, string>[1];
				traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
				// The label ends in TRComment, so traces from the two Comment overloads can be
				// told apart even though they return the same type.
				if (InitHelperTracer.ShouldTrace("CopyFrom(Comment, TRComment)", traceOptions, parameterNames, parameterValues))
				{
					InitHelperTracer.TraceLeave("CopyFrom(Comment, TRComment)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
				}
				throw;
			}
			parameterNames = new string[1];
			parameterValues = new object[1];
			parameterNames[0] = null;
			parameterValues[0] = result;
			traceOptions = new System.Tuple<string, string>[1];
			traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
			if (InitHelperTracer.ShouldTrace("CopyFrom(Comment, TRComment)", traceOptions, parameterNames, parameterValues))
			{
				InitHelperTracer.TraceLeave("CopyFrom(Comment, TRComment)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
			}
			return result;
		}
		/// <summary>
		/// Fills a Company from its entity, but only after checking that IsDivisionLastCheck has a
		/// value. On null it throws before any field on self is written, and that exception is
		/// traced and rethrown through the catch like any other copy failure.
		/// </summary>
		public static RenveFen.Data.Company CopyFrom(this RenveFen.Data.Company self, RenveFen.Framework.Model.Entities.Company item)
		{
			// Declared before the tracing frame so that one variable can serve both the null check
			// and the later assignment of the division flag.
			bool? isDivision;
			string[] parameterNames = new string[2];
			object[] parameterValues = new object[2];
			parameterNames[0] = "self";
			parameterValues[0] = self;
			parameterNames[1] = "item";
			parameterValues[1] = item;
			System.Tuple<string, string>[] traceOptions = new System.Tuple<string, string>[1];
			traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
			long startTimestamp = 0L;
			if (InitHelperTracer.ShouldTrace("CopyFrom(Company, Company)", traceOptions, parameterNames, parameterValues))
			{
				InitHelperTracer.TraceEnter("CopyFrom(Company, Company)", traceOptions, parameterNames, parameterValues);
				startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
			}
			RenveFen.Data.Company result;
			try
			{
				isDivision = item.IsDivisionLastCheck;
				// For example, an entity with CompanyID 7 and a null IsDivisionLastCheck throws
				// here with a message naming 7 and the company name, and self is left untouched.
				if (isDivision.HasValue == false) throw new System.Exception(string.Format("Division check for company: {0} {1} failed", item.CompanyID, item.CompanyName));
				self.ID = item.CompanyID;
				self.Name = item.CompanyName;
				self.IsForConsolidation = item.IsForConsolidation;
				self.IsForeign = item.IsForeign;
				RenveFen.Data.Company target = self;
				// The flag is read again and unwrapped with Value. The check above is what keeps
				// Value from throwing InvalidOperationException here.
				isDivision = item.IsDivisionLastCheck;
				target.IsDivision = isDivision.Value;
				// The dates and InclusionPercentage are copied unchanged. Nothing here compares
				// AcquisitionDate with DisposalDate or bounds the percentage.
				self.AcquisitionDate = item.AcquisitionDate;
				self.DisposalDate = item.DisposalDate;
				self.InclusionPercentage = item.InclusionPercentage;
				self.CompanyReference = item.CompanyReference;
				self.UseCBC = item.UseCBC;
				self.TaxJurisdictionID = item.TaxJurisdictionID;
				self.IncorporatedInID = item.IncorporatedInID;
				self.ClassifierTemplateID = item.ClassifierTemplateID;
				self.UseRoyalty = item.UseRoyalty;
				// The editing and review-stage settings are copied one to one and do not depend on
				// each other in this method.
				self.ApproverCalculationEditable = item.ApproverCalculationEditable;
				self.ReviewerCalculationEditable = item.ReviewerCalculationEditable;
				self.IncludeReviewStage = item.IncludeReviewStage;
				self.CompanyRegistrationNumber = item.CompanyRegistrationNumber;
				// CarbonXDataProviderRegistered is derived rather than copied: it is true when
				// carbonx_DataProvider on the entity is set and false when it is null.
				self.CarbonXDataProviderRegistered = item.carbonx_DataProvider != null;
				self.AssessableLossBroughtForwardInputMethod = item.AssessableLossBroughtForwardInputMethod;
				self.RoyaltyCapexRingFencingMethod = item.RoyaltyCapexRingFencingMethod;
				// If an assignment after the division check throws, the fields already written on
				// self keep their new values. Only the division check runs before any change.
				result = self;
			}
			catch (System.Exception exception)
			{
				object exceptionObject;
				exceptionObject = exception;
				parameterNames = new string[1];
				parameterValues = new object[1];
				parameterNames[0] = "$exception";
				parameterValues[0] = exceptionObject;
				traceOptions = new System.Tuple<string, string>[1];
				traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
				if (InitHelperTracer.ShouldTrace("CopyFrom(Company, Company)", traceOptions, parameterNames, parameterValues))
				{
					InitHelperTracer.TraceLeave("CopyFrom(Company, Company)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
				}
				// The validation failure and any later assignment failure leave the method the
				// same way, so callers cannot tell them apart except by the exception's message
				// and type.
				throw;
			}
			parameterNames = new string[1];
			parameterValues = new object[1];
			parameterNames[0] = null;
			parameterValues[0] = result;
			traceOptions = new System.Tuple<string, string>[1];
			traceOptions[0] = System.Tuple.Create<string, string>("traceLevel", "5");
			if (InitHelperTracer.ShouldTrace("CopyFrom(Company, Company)", traceOptions, parameterNames, parameterValues))
			{
				InitHelperTracer.TraceLeave("CopyFrom(Company, Company)", traceOptions, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), parameterNames, parameterValues);
			}
			// Like every overload here, returns self, so the filled Company can be used directly
			// in the caller's expression.
			return result;
		}
	}
}
