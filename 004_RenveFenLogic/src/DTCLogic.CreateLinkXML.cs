/*
 * Builds a list of links for one DTC calculation group from the groups, calculation items and DTC
 * items loaded for its calculation header. When the group's code pairs it with a top group, the
 * top group's DTC items form the list, minus those that an item of the selected group links to.
 * Each entry carries the top item's ID and its calculation item's display text. Entry and exit,
 * including any exception, are traced with timing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic
{
	public static partial class DTCLogic
	{

		private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(DTCLogic));

		public async static Task<XmlList> CreateLinkXML(IRenveFenDbContext db, Int32 calcHeaderId, Int32 calculationGroupId)
		{

			const String traceName = "CreateLinkXML(IRenveFenDbContext, Int32, Int32)";

			var startTimestamp = Stopwatch.GetTimestamp();
			var traceAttributes = new[] { Tuple.Create("traceLevel", "2") };
			log.TraceEnter(traceName, traceAttributes, new[] { "db", "calcHeaderId", "calculationGroupId" }, new Object[] { db, calcHeaderId, calculationGroupId });

			XmlList result;

			try
			{

				List<CalculationGroup> allCalcGroups = db.SelectCalculationGroupsDTCByHeader(calcHeaderId);
				List<CalculationItem> allCalcItems = db.SelectCalculationItemsDTCByHeader(calcHeaderId);
				CalculationGroup thisCalcGroup = allCalcGroups.FilterItem(calculationGroupId);

				List<DTCItem> allDTCItems = await db.SelectDTCItems(calcHeaderId);

				result = new XmlList("dtil");

				String mapToCode = String.Empty;

				// Only DTC_B (paired with DTC_A) and DTC_D (paired with DTC_C) have a top group;
				// any other code leaves mapToCode empty, so an empty list is returned.
				if (thisCalcGroup.GroupCode == "DTC_B")
				{

					mapToCode = "DTC_A";

				}
				else if (thisCalcGroup.GroupCode == "DTC_D")
				{

					mapToCode = "DTC_C";

				}

				if (!String.IsNullOrEmpty(mapToCode))
				{

					List<DTCItem> allDTCItemsInGroup = allDTCItems.FilterAllItemsInGroup(thisCalcGroup.CalculationGroupID);

					CalculationGroup topCalcGroup = allCalcGroups.FilterByCode(mapToCode);

					List<DTCItem> topItemsInGroup = allDTCItems.FilterAllItemsInGroup(topCalcGroup.CalculationGroupID);

					List<DTCItem> temp = new List<DTCItem>();

					// Each group item removes at most one top item, the first whose DTCItemID
					// equals its LinkedDTCItemID; for example, top items 5, 6 and 7 with one group
					// item linked to 6 leave 5 and 7.
					foreach (var l in allDTCItemsInGroup)
					{

						foreach (var c in topItemsInGroup)
						{

							if (l.LinkedDTCItemID.HasValue)
							{

								if (l.LinkedDTCItemID.Value == c.DTCItemID)
								{

									temp.Add(c);

									break;

								}

							}

						}

						foreach (var k in temp)
						{

							topItemsInGroup.Remove(k);

						}

					}

					for (int i = 0; i < topItemsInGroup.Count; i++)
					{

						var ditem = topItemsInGroup[i];

						// CalculationItemID.Value throws InvalidOperationException when a
						// remaining top item has no calculation item.
						var link = new DTCInfo
						{
							ID = ditem.DTCItemID,
							Name = allCalcItems.FilterItem(ditem.CalculationItemID.Value).DisplayText
						};

						result.Add(link);

					}

				}

			}
			catch (Exception exc)
			{

				// `throw;` rethrows the original exception with its stack trace after it has been
				// traced.
				log.TraceLeave(traceName, traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), new[] { "$exception" }, new Object[] { exc });

				throw;

			}

			log.TraceLeave(traceName, traceAttributes, startTimestamp, Stopwatch.GetTimestamp(), new String[] { null }, new Object[] { result });

			return result;

		}
	}
}
