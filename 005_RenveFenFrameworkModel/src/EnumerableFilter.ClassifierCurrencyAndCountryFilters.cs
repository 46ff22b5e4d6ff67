/*
 * Extension methods that look up or filter framework entities (classifier trees, classifiers,
 * currencies, country codes, calculation groups and calculation items) held in memory. Every
 * method runs inside a LogicalTracer built on the class's shared _loggerAdapter at trace level 1.
 * The result is returned through TraceLeave, and any exception is traced and then rethrown.
 * Single-item lookups use SingleOrDefault, so two matching entries throw. The Classifier,
 * CalculationGroup and CalculationItem lookups return a new empty instance when nothing matches;
 * the Currency and CountryCode lookups return the type's default instead.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog;

namespace RenveFen.Framework.Model
{
	public static partial class EnumerableFilter
	{
		#region Methods

		[SuppressMessage("Usage", "CC0021:Use nameof", Justification = "Legacy code")]
		public static List<Int32> FilterDescendantClassifiers(this IEnumerable<ClassifierTree> items, Guid classifierTreeID)
		{
			using (LogicalTracer l = new LogicalTracer(_loggerAdapter, new { traceLevel = 1 }, items, classifierTreeID))
			{
				try
				{
					// The sequence is copied so that matched nodes can be removed without touching
					// the caller's data. Because each found node leaves the list, it is returned
					// at most once, and the loop ends even if parent links form a cycle.
					List<ClassifierTree> itemList = new List<ClassifierTree>(items);
					List<Int32> itemsToReturn = new List<Int32>();
					// The start node is only a seed: its own ClassifierID never enters the result,
					// only those of its descendants.
					List<Guid> itemsToProcess = new List<Guid> { classifierTreeID };
					while (itemsToProcess.Count > 0)
					{
						// A snapshot is taken because the loop changes itemsToProcess, so the tree
						// is walked level by level. For example, if root R has children A and B
						// and A has child C, the first pass yields A and B and the second yields
						// C.
						foreach (Guid item in itemsToProcess.ToList())
						{
							itemsToProcess.Remove(item);
							// Children are matched by tree ID, but the result collects their
							// ClassifierID values, so duplicate classifiers under different tree
							// nodes appear more than once.
							List<ClassifierTree> foundItems = itemList.Where(i => i.ParentClassifierTreeID == item).ToList();
							itemsToReturn.AddRange(foundItems.Select(ct => ct.ClassifierID));
							itemsToProcess.AddRange(foundItems.Select(i => i.ClassifierTreeID));
							foundItems.ForEach(i => itemList.Remove(i));
						}
					}

					return l.TraceLeave(itemsToReturn);
				}
				catch (Exception ex)
				{
					// The failure is traced before the bare throw, which rethrows the same
					// exception with its original stack trace.
					l.TraceLeave(ex);
					throw;
				}
			}
		}

		[SuppressMessage("Usage", "CC0021:Use nameof", Justification = "Legacy code")]
		public static Classifier FilterItem(this IEnumerable<Classifier> items, int classifierID)
		{
			using (LogicalTracer l = new LogicalTracer(_loggerAdapter, new { traceLevel = 1 }, items, classifierID))
			{
				try
				{
					// If no entry matches, an empty Classifier is returned rather than null, so
					// callers must check its ID to detect a miss.
					return l.TraceLeave(items.Where(c => c.ClassifierID == classifierID).SingleOrDefault() ?? new Classifier());
				}
				catch (Exception ex)
				{
					l.TraceLeave(ex);
					throw;
				}
			}
		}

		[SuppressMessage("Usage", "CC0021:Use nameof", Justification = "Legacy code")]
		public static Classifier FilterByCode(this IEnumerable<Classifier> items, Int32 code)
		{
			using (LogicalTracer l = new LogicalTracer(_loggerAdapter, new { traceLevel = 1 }, items, code))
			{
				try
				{
					return l.TraceLeave(items.Where(c => c.Code == code).SingleOrDefault() ?? new Classifier());
				}
				catch (Exception ex)
				{
					l.TraceLeave(ex);
					throw;
				}
			}
		}

		[SuppressMessage("Usage", "CC0021:Use nameof", Justification = "Legacy code")]
		public static Currency FilterItem(this IEnumerable<Currency> items, Int32 currencyID)
		{
			using (LogicalTracer l = new LogicalTracer(_loggerAdapter, new { traceLevel = 1 }, items, currencyID))
			{
				try
				{
					// There is no fallback here, so a missing ID yields the default value and
					// callers must handle it.
					return l.TraceLeave(items.Where(s => s.CurrencyID == currencyID).SingleOrDefault());
				}
				catch (Exception ex)
				{
					l.TraceLeave(ex);
					throw;
				}
			}
		}

		[SuppressMessage("Usage", "CC0021:Use nameof", Justification = "Legacy code")]
		public static CountryCode FilterItem(this IEnumerable<CountryCode> items, int countryCodeID)
		{
			using (LogicalTracer l = new LogicalTracer(_loggerAdapter, new { traceLevel = 1 }, items, countryCodeID))
			{
				try
				{
					return l.TraceLeave(items.Where(cc => cc.CountryCodeID == countryCodeID).SingleOrDefault());
				}
				catch (Exception ex)
				{
					l.TraceLeave(ex);
					throw;
				}
			}
		}

		[SuppressMessage("Usage", "CC0021:Use nameof", Justification = "Legacy code")]
		public static List<CountryCode> FilterBy3LetterCode(this IEnumerable<CountryCode> items, string code)
		{
			using (LogicalTracer l = new LogicalTracer(_loggerAdapter, new { traceLevel = 1 }, items, code))
			{
				try
				{
					// The match is a case-insensitive prefix test, so "us" matches any code
					// starting with "US". A null code throws, and an empty code matches every
					// entry.
					string loweredCode = code.ToLowerInvariant();
					return l.TraceLeave(items.Where(cc => cc.ThreeLetterCode.ToLowerInvariant().StartsWith(loweredCode)).ToList());
				}
				catch (Exception ex)
				{
					l.TraceLeave(ex);
					throw;
				}
			}
		}

		[SuppressMessage("Usage", "CC0021:Use nameof", Justification = "Legacy code")]
		public static List<CountryCode> FilterBySimilarName(this IEnumerable<CountryCode> items, string name)
		{
			using (LogicalTracer l = new LogicalTracer(_loggerAdapter, new { traceLevel = 1 }, items, name))
			{
				try
				{
					string loweredName = name.ToLowerInvariant();
					// This works like the three-letter filter, but on the Country name: an empty
					// name returns all entries, and a null Country on any entry throws while the
					// query is enumerated.
					return l.TraceLeave(items.Where(cc => cc.Country.ToLowerInvariant().StartsWith(loweredName)).ToList());
				}
				catch (Exception ex)
				{
					l.TraceLeave(ex);
					throw;
				}
			}
		}

		[SuppressMessage("Usage", "CC0021:Use nameof", Justification = "Legacy code")]
		public static CalculationGroup FilterItem(this IEnumerable<CalculationGroup> items, int calculationGroupID)
		{
			using (LogicalTracer l = new LogicalTracer(_loggerAdapter, new { traceLevel = 1 }, items, calculationGroupID))
			{
				try
				{
					return l.TraceLeave(items.Where(g => g.CalculationGroupID == calculationGroupID).SingleOrDefault() ?? new CalculationGroup());
				}
				catch (Exception ex)
				{
					l.TraceLeave(ex);
					throw;
				}
			}
		}

		[SuppressMessage("Usage", "CC0021:Use nameof", Justification = "Legacy code")]
		public static CalculationGroup FilterByCode(this IEnumerable<CalculationGroup> items, string groupCode)
		{
			using (LogicalTracer l = new LogicalTracer(_loggerAdapter, new { traceLevel = 1 }, items, groupCode))
			{
				try
				{
					// Unlike the integer overload, this takes the first match, so duplicate codes
					// are not an error; the comparison is case-sensitive string equality.
					return l.TraceLeave(items.Where(g => g.GroupCode == groupCode).FirstOrDefault() ?? new CalculationGroup());
				}
				catch (Exception ex)
				{
					l.TraceLeave(ex);
					throw;
				}
			}
		}

		[SuppressMessage("Usage", "CC0021:Use nameof", Justification = "Legacy code")]
		public static List<CalculationGroup> FilterByTemplate(this IEnumerable<CalculationGroup> items, int calculationTemplateID)
		{
			using (LogicalTracer l = new LogicalTracer(_loggerAdapter, new { traceLevel = 1 }, items, calculationTemplateID))
			{
				try
				{
					// Distinct uses the entity's default equality before the stable ascending sort
					// by Sequence, so groups with equal Sequence keep their input order.
					return l.TraceLeave(items.Where(g => g.CalculationTemplateID == calculationTemplateID)
						.Distinct()
						.OrderBy(g => g.Sequence)
						.ToList());
				}
				catch (Exception ex)
				{
					l.TraceLeave(ex);
					throw;
				}
			}
		}

		[SuppressMessage("Usage", "CC0021:Use nameof", Justification = "Legacy code")]
		public static CalculationItem FilterItem(this IEnumerable<CalculationItem> items, long? calculationItemID)
		{
			using (LogicalTracer l = new LogicalTracer(_loggerAdapter, new { traceLevel = 1 }, items, calculationItemID))
			{
				try
				{
					// The comparison is on nullable longs, so a null argument matches entries
					// whose CalculationItemID is null.
					return l.TraceLeave(items.Where(ci => ci.CalculationItemID == calculationItemID).SingleOrDefault() ?? new CalculationItem());
				}
				catch (Exception ex)
				{
					l.TraceLeave(ex);
					throw;
				}
			}
		}
		#endregion
	}
}
