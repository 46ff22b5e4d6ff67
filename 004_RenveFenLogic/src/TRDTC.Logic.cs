/*
 * Reorders, groups, inserts, edits and links TRDTC items and their calculation items for a tax
 * year, working through an IRenveFenDbContext. Most edits load the stored entity through
 * DatabaseSelector and pass the change as an action to LogLogic.LogChange, together with the
 * context's TransactionID and the user from LockInfo, and then call SaveChanges. The two reorder
 * methods at the top leave saving to the caller. SaveTRDTCItem relies on InsertTRDTCItemInList to
 * store the item and give it a position before rates, journals and history rows are set. The two
 * link methods also run raw SqlCommands on the context's own connection, to check export files for
 * processing locks and to reread history rows, and they carry running balance totals through
 * FillBalances in item order.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using Z.EntityFramework.Extensions;
using Z.EntityFramework.Plus;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;


namespace RenveFen.Logic
{
	public static partial class TRDTCLogic
	{
		/// <summary>
		/// Updates sequences of TRDTCItems by setting them in the order of CalculationItems after updating TRDTCItems order in collection
		/// </summary>
		/// <param name="items">TRDTC Calculation Items in final order</param>
		/// <param name="db"></param>
		/// <param name="lockInfo"></param>
		public static void UpdateTRDTCItemOrder(CalculationItem[] items, IRenveFenDbContext db, LockInfo lockInfo)
		{
			// Sequences are 1-based array positions: index 0 gets 1 and index 3 gets 4. Null slots
			// are skipped but still use up a position, so {A, null, B} gives A=1 and B=3. Nothing
			// is saved here, so the caller must call SaveChanges.
			for (int i = 0; i < items.Length; i++)
			{
				CalculationItem so = items[i];
				if (so != null)
				{
					// The caller's object supplies only the ID. The edit is handed to
					// LogLogic.LogChange on the entity loaded through the context, along with the
					// transaction and user.
					CalculationItem pr = DatabaseSelector.TrackCalculationItem(db, so.CalculationItemID);
					LogLogic.LogChange(db.TransactionID, pr.CalculationItemID, lockInfo.UserID, pr,
						x =>
						{
							x.Sequence = i + 1;
							x.ModifiedByUserID = lockInfo.UserID;
							x.DateModified = DateTime.Now;
						}
					);
				}
			}
		}


		/// <summary>
		/// Updates sequences of TRDTCItems by setting them in the order of CalculationItems before unlinking a range
		/// </summary>
		/// <param name="items">TRDTC Calculation Items in final order, including the ones that are being unlinked</param>
		/// <param name="firstItemToUnlink">sequence of first TRDTCItem to unlink</param>
		/// <param name="lastItemToUnlink">sequence of last TRDTCItem to unlink</param>
		/// <param name="db"></param>
		/// <param name="lockInfo"></param>
		public static void AssignTRDTCItemsToTypesForUnlinked(CalculationItem[] items, int firstItemToUnlink, int lastItemToUnlink, IRenveFenDbContext db, LockInfo lockInfo)
		{
			for (int i = 0; i < items.Length; i++)
			{
				// firstItemToUnlink and lastItemToUnlink are 1-based and inclusive, hence the -1.
				// With 3 and 5, indexes 2, 3 and 4 are skipped and keep their old sequences, while
				// every other item gets index+1. Like the method above, this one does not save.
				if (i >= firstItemToUnlink - 1 && i <= lastItemToUnlink - 1)
					continue;
				CalculationItem so = items[i];
				if (so != null)
				{
					CalculationItem pr = DatabaseSelector.TrackCalculationItem(db, so.CalculationItemID);
					LogLogic.LogChange(db.TransactionID, pr.CalculationItemID, lockInfo.UserID, pr,
						x =>
						{
							x.Sequence = i + 1;
							x.ModifiedByUserID = lockInfo.UserID;
							x.DateModified = DateTime.Now;
						}
					);
				}
			}
		}


		/// <summary>
		/// Unlinks specified TRDTCItems
		/// </summary>
		/// <param name="items">TRDTC Calculation Items in final order, including the ones that are being unlinked</param>
		/// <param name="firstItemToUnlink">sequence of first TRDTCItem to unlink</param>
		/// <param name="lastItemToUnlink">sequence of last TRDTCItem to unlink</param>
		/// <param name="db"></param>
		/// <param name="lockInfo"></param>
		public static void UnlinkTRDTCItems(CalculationItem[] items, int firstItemToUnlink, int lastItemToUnlink, IRenveFenDbContext db, LockInfo lockInfo)
		{
			// Loads TRDTC items for every entry with a nonzero CalculationItemID. The loop below
			// reads trDTCItems[i] at the same position i as items[i].
			TRDTCItem[] trDTCItems = DatabaseSelector.GetBulkTRDTCItemsList(db, items.Where(x => x.CalculationItemID != 0).Select(x => x.CalculationItemID)).Cast<TRDTCItem>().ToArray();

			// creating new calc groups
			CalculationGroup newCalcGroup = new CalculationGroup();
			// Each group is saved twice. The first save produces the database-generated
			// CalculationGroupID, and the second stores that ID as the group's Code, so ID 57
			// gives Code "57".
			db.CalculationGroup.Add(newCalcGroup);
			db.SaveChanges();
			newCalcGroup.Code = newCalcGroup.CalculationGroupID.ToString();
			db.SaveChanges();

			// This second group receives the items outside the unlinked range, while items inside
			// the range go to newCalcGroup.
			CalculationGroup newLinkedCalcGroup = new CalculationGroup();
			db.CalculationGroup.Add(newLinkedCalcGroup);
			db.SaveChanges();
			newLinkedCalcGroup.Code = newLinkedCalcGroup.CalculationGroupID.ToString();
			db.SaveChanges();

			for (int i = 0; i < items.Length; i++)
			{
				CalculationItem so = items[i];
				// Entries with ID 0 have no stored row and are left out of both groups.
				if (so.CalculationItemID == 0)
					continue;

				if (trDTCItems[i] != null)
				{
					// assigning new calc groups to TRDTC items
					TRDTCItem pr = DatabaseSelector.TrackTRDTCItem(db, trDTCItems[i].TRDTCItemID);
					// Inside the inclusive 1-based range means newCalcGroup, and outside it means
					// newLinkedCalcGroup. Every processed entry ends up in one of the two new
					// groups.
					if (i >= firstItemToUnlink - 1 && i <= lastItemToUnlink - 1)
					{
						LogLogic.LogChange(db.TransactionID, pr.TRDTCItemID, lockInfo.UserID, pr,
							x =>
							{
								x.CalculationGroupID = newCalcGroup.CalculationGroupID;
								x.ModifiedByUserID = lockInfo.UserID;
								x.DateModified = DateTime.Now;
							}
						);
					}
					else
					{
						LogLogic.LogChange(db.TransactionID, pr.TRDTCItemID, lockInfo.UserID, pr,
							x =>
							{
								x.CalculationGroupID = newLinkedCalcGroup.CalculationGroupID;
								x.ModifiedByUserID = lockInfo.UserID;
								x.DateModified = DateTime.Now;
							}
						);
					}
				}
				else
				{
					// assigning new calc groups to other calc items
					CalculationItem pr = DatabaseSelector.TrackCalculationItem(db, so.CalculationItemID);
					// Plain calculation items also get Sequence 999999, so they sort after any
					// item with a smaller sequence. TRDTC items keep their current sequence.
					if (i >= firstItemToUnlink - 1 && i <= lastItemToUnlink - 1)
					{
						LogLogic.LogChange(db.TransactionID, pr.CalculationItemID, lockInfo.UserID, pr,
							x =>
							{
								x.CalculationGroupID = newCalcGroup.CalculationGroupID;
								x.Sequence = 999999;
								x.ModifiedByUserID = lockInfo.UserID;
								x.DateModified = DateTime.Now;
							}
						);
					}
					else
					{
						LogLogic.LogChange(db.TransactionID, pr.CalculationItemID, lockInfo.UserID, pr,
							x =>
							{
								x.CalculationGroupID = newLinkedCalcGroup.CalculationGroupID;
								x.Sequence = 999999;
								x.ModifiedByUserID = lockInfo.UserID;
								x.DateModified = DateTime.Now;
							}
						);
					}
				}
			}
			// The group assignments above must be stored before the groups are queried below.
			db.SaveChanges();

			// make Sure that new calc groups are after the other calc groups (one group further)
			if (newCalcGroup.CalculationGroupID > newLinkedCalcGroup.CalculationGroupID)
			{
				// When newCalcGroup has the higher ID, the lowest-sequenced item of newCalcGroup
				// moves to one past the highest sequence in newLinkedCalcGroup. For example, a top
				// sequence of 7 puts that single item at 8. First() throws if either group has no
				// items.
				int newSequence = (int)db.CalculationItem.Where(x => x.CalculationGroupID == newLinkedCalcGroup.CalculationGroupID).OrderByDescending(x => x.Sequence).First().Sequence + 1;
				CalculationItem sequencingCalcItem = db.CalculationItem.Where(x => x.CalculationGroupID == newCalcGroup.CalculationGroupID).OrderBy(x => x.Sequence).First();
				LogLogic.LogChange(db.TransactionID, sequencingCalcItem.CalculationItemID, lockInfo.UserID, sequencingCalcItem,
					x =>
					{
						x.Sequence = newSequence;
						x.DateModified = DateTime.Now;
					}
				);
				db.SaveChanges();
			}
			else
			{
				// This is the mirror case. The linked group's lowest item moves to one past the
				// unlinked group's highest sequence, and only that one item changes.
				int newSequence = (int)db.CalculationItem.Where(x => x.CalculationGroupID == newCalcGroup.CalculationGroupID).OrderByDescending(x => x.Sequence).First().Sequence + 1;
				CalculationItem sequencingCalcItem = db.CalculationItem.Where(x => x.CalculationGroupID == newLinkedCalcGroup.CalculationGroupID).OrderBy(x => x.Sequence).First();
				LogLogic.LogChange(db.TransactionID, sequencingCalcItem.CalculationItemID, lockInfo.UserID, sequencingCalcItem,
					x =>
					{
						x.Sequence = newSequence;
						x.DateModified = DateTime.Now;
					}
				);
			}
			db.SaveChanges();
		}


		/// <summary>
		/// Inserts TRDTCItem in list. This method updates TRDTCItem order.
		/// </summary>
		/// <param name="db"></param>
		/// <param name="lockInfo"></param>
		/// <param name="trDTCItem"></param>
		/// <param name="afterItemSequence"></param>
		public static void InsertTRDTCItemInList(IRenveFenDbContext db, LockInfo lockInfo, TRDTCItem trDTCItem, int? afterItemSequence)
		{
			int trYearID = trDTCItem.TRYearID;
			trDTCItem.ModifiedByUserID = lockInfo.UserID;
			trDTCItem.DateModified = trDTCItem.DateCreated = DateTime.Now;
			// The TRDTC item is saved first so that it is stored before any sequencing. Its
			// calculation item is loaded by CalculationItemID at the end.
			db.TRDTCItem.Add(trDTCItem);
			db.SaveChanges();

			int newSequence;
			if (afterItemSequence == null)
			{
				// With no anchor, every calculation item of the year is shifted up by one in
				// memory, which frees the front position.
				CalculationItem[] items = db.CalculationItem.Where(x => x.TRYearID == trYearID).ToArray();
				for (int i = 0; i < items.Length; i++)
				{
					CalculationItem pr = items[i];
					pr.Sequence++;
					pr.ModifiedByUserID = lockInfo.UserID;
					pr.DateModified = DateTime.Now;
				}

				// This query reads the database, where the increments above are not yet saved, so
				// it returns the old minimum. Stored sequences 1,2,3 become 2,3,4 in memory, and
				// the new item takes 1. A year with no items yields 0.
				newSequence = (int)(db.CalculationItem.Where(x => x.TRYearID == trYearID).Select(x => (int?)x.Sequence).Min() ?? 0);
			}
			else
			{
				// afterItemSequence is used as a count of items to skip in Sequence order, not
				// matched against Sequence values. With 2, the third and later items each shift up
				// by one.
				CalculationItem[] items = db.CalculationItem.Where(x => x.TRYearID == trYearID).OrderBy(x => x.Sequence).Skip((int)afterItemSequence.Value).ToArray();
				for (int i = 0; i < items.Length; i++)
				{
					CalculationItem pr = items[i];
					pr.Sequence++;
					pr.ModifiedByUserID = lockInfo.UserID;
					pr.DateModified = DateTime.Now;
				}

				// This is also read before saving. The stored sequence of the first item past the
				// anchor becomes the new position, so stored 1..5 with afterItemSequence 2 gives
				// 3. If nothing follows the anchor, the sequence of the item at position
				// afterItemSequence is used, and 0 if that is missing too.
				newSequence = (int)(db.CalculationItem.Where(x => x.TRYearID == trYearID).OrderBy(x => x.Sequence).Skip((int)afterItemSequence.Value).Select(x => (int?)x.Sequence).FirstOrDefault() ?? (int)(db.CalculationItem.Where(x => x.TRYearID == trYearID).OrderBy(x => x.Sequence).Skip(((int?)afterItemSequence.Value ?? 0) - 1).Select(x => (int?)x.Sequence).FirstOrDefault() ?? 0));
			}

			// The single SaveChanges below stores this new position together with all the shifted
			// sequences above.
			CalculationItem so = DatabaseSelector.TrackCalculationItem(db, trDTCItem.CalculationItemID);
			so.Sequence = newSequence;
			so.DateModified = DateTime.Now;
			db.SaveChanges();
		}


		/// <summary>
		/// Saves default TRDTCItem information. Specified data table can be freely modified and it will not be modified when after call.
		/// </summary>
		/// <param name="lockInfo"></param>
		/// <param name="db"></param>
		/// <param name="trDTCItem"></param>
		/// <param name="openingCA"></param>
		/// <param name="openingTB"></param>
		/// <param name="rate"></param>
		/// <param name="afterItemSequence"></param>
		public static void SaveTRDTCItem(LockInfo lockInfo, IRenveFenDbContext db, TRDTCItem trDTCItem, decimal openingCA, decimal openingTB, decimal rate, int? afterItemSequence)
		{
			// Insertion must come first because it saves the TRDTC item, which the change log and
			// the history rows below then refer to by TRDTCItemID.
			InsertTRDTCItemInList(db, lockInfo, trDTCItem, afterItemSequence);
			// The year supplies DTCRJournal for the journal fallback, and First throws if no year
			// has that ID.
			TRYear trYear = db.TRYear.First(x => x.TRYearID == trDTCItem.TRYearID);

			int decimalPlaces = RenveFenRules.Default.CaculationsDecimalPlaces;
			int percentageDecimalPlaces = RenveFenRules.Default.TaxPercentageDecimalPlaces;
			LogLogic.LogChange(db.TransactionID, trDTCItem.TRDTCItemID, lockInfo.UserID, trDTCItem,
				x =>
				{
					// Amounts are rounded to CaculationsDecimalPlaces and the rate to
					// TaxPercentageDecimalPlaces. The closing rate starts out equal to the opening
					// rate.
					x.OpeningCA = Math.Round(openingCA, decimalPlaces);
					x.OpeningTB = Math.Round(openingTB, decimalPlaces);

					x.OpeningRate = Math.Round(rate, percentageDecimalPlaces);
					x.ClosingRate = x.OpeningRate;

					// Journal fallback order is the item's own DefaultJournal, then the year's
					// DTCRJournal, then a fixed text. An empty string counts as unset at each
					// step.
					if (string.IsNullOrEmpty(x.DefaultJournal))
						x.DefaultJournal = trYear.DTCRJournal;
					if (string.IsNullOrEmpty(x.DefaultJournal))
						x.DefaultJournal = "Deferred tax income statement";

					x.ModifiedByUserID = lockInfo.UserID;
					x.DateModified = DateTime.Now;
				}
			);
			db.SaveChanges();

			// This batch update runs straight in the database through Z.EntityFramework.Plus,
			// outside the change tracker and without LogChange. It sets every existing history row
			// of the item to Sequence 1.
			db.TRDTCHistory.Where(x => x.TRDTCItemID == trDTCItem.TRDTCItemID).Update(x => new TRDTCHistory()
			{
				Sequence = 1,
				ModifiedByUserID = lockInfo.UserID,
				DateModified = DateTime.Now,
			});
			// Adds 59 rows with Sequences 2 through 60, because i runs from 1 to 59 and Sequence
			// is i + 1. With one existing row, the item then has history rows numbered 1..60.
			for (int i = 1; i < 60; i++)
			{
				db.TRDTCHistory.Add(new TRDTCHistory()
				{
					TRDTCItemID = trDTCItem.TRDTCItemID,
					Sequence = i + 1,
					ModifiedByUserID = lockInfo.UserID,
					DateModified = DateTime.Now,
				});
			}
			db.SaveChanges();
		}


		/// <summary>
		/// Modifies default TRDTCItems settings
		/// </summary>
		/// <param name="lockInfo">user lock info - represents user and their locking rights</param>
		/// <param name="db">database</param>
		/// <param name="trDTCItem">edited TRDTC item</param>
		public static void EditTRDTCItem(LockInfo lockInfo, IRenveFenDbContext db, TRDTCItem trDTCItem)
		{
			// The stored row is loaded only to read its rates. LogChange receives the caller's
			// trDTCItem, whose OpeningRate and ClosingRate are overwritten with the stored values,
			// so rates sent by the caller are discarded.
			TRDTCItem prTRDTCItem = DatabaseSelector.TrackTRDTCItem(db, trDTCItem.TRDTCItemID);
			// The year provides the DTCRJournal fallback, and First throws if the year is missing.
			TRYear trYear = db.TRYear.First(x => x.TRYearID == trDTCItem.TRYearID);

			LogLogic.LogChange(db.TransactionID, prTRDTCItem.TRDTCItemID, lockInfo.UserID, trDTCItem,
				x =>
				{
					x.OpeningRate = prTRDTCItem.OpeningRate;
					x.ClosingRate = prTRDTCItem.ClosingRate;

					if (string.IsNullOrEmpty(x.DefaultJournal))
						x.DefaultJournal = trYear.DTCRJournal;
					if (string.IsNullOrEmpty(x.DefaultJournal))
						x.DefaultJournal = "Deferred tax income statement";

					x.ModifiedByUserID = lockInfo.UserID;
					x.DateModified = DateTime.Now;
				}
			);
			db.SaveChanges();
		}


		/// <summary>
		/// Links TRDTC items.
		/// </summary>
		/// <param name="db"></param>
		/// <param name="lockInfo"></param>
		/// <param name="items"></param>
		/// <param name="trYearID"></param>
		/// <param name="linkedItems">Indicates existing DTCItems, which are by default linked to the <paramref name="items"/>. If no TRDTC was assigned to any <paramref name="items"/> previously, use <c>null</c>.</param>
		/// <exception cref="Exception">method gets a calculation, which is already being calculated</exception>
		/// <returns></returns>
		[Obsolete("Use the asynchronous method instead")]
		public static int LinkTRDTCItems(IRenveFenDbContext db, LockInfo lockInfo, DTCInfo[] items, int trYearID, DTCInfo[] linkedItems = null)
		{
			// this is specific, so it needs separated code
			// users may add or remove DTCs between call of DTCItems and call of DTCResult, so it may cause problems - this algorithm solves it
			for (int i = 0; i < items.Length; i++)
			{
				// Entries get sequences 1..n by array position. Null entries are skipped but keep
				// their slot.
				CalculationItem so = items[i];
				if (so != null)
				{
					CalculationItem pr = DatabaseSelector.TrackCalculationItem(db, so.CalculationItemID);
					LogLogic.LogChange(db.TransactionID, pr.CalculationItemID, lockInfo.UserID, pr,
						x =>
						{
							x.Sequence = i + 1;
							x.ModifiedByUserID = lockInfo.UserID;
							x.DateModified = DateTime.Now;
						}
					);
				}
			}


			// inserts file
			// specific in relation to database selector, needs separated code
			TRYear trYear = db.TRYear.Include("TaxCalculationYear").First(x => x.TRYearID == trYearID);
			ExportFile file = new ExportFile();

			// The raw ADO.NET command shares the context's own connection, which is opened here
			// only if it is not already open.
			if (((System.Data.Entity.DbContext)db).Database.Connection.State != System.Data.ConnectionState.Open)
				((System.Data.Entity.DbContext)db).Database.Connection.Open();

			SqlCommand cmd = ((SqlConnection)(((System.Data.Entity.DbContext)db).Database.Connection)).CreateCommand();
			// Selects the year's non-deleted export files with ExportTypeID 0, in ID order, with
			// the year bound as a parameter.
			cmd.CommandText = "SELECT [ExportFileID], [ProcessingLockID] FROM [ExportFile] WHERE [TRYearID] = @TRYearID AND [ExportFile].[DeletedByUserID] IS NULL AND [ExportFile].[ExportTypeID] = 0 ORDER BY [ExportFileID]";
			cmd.Parameters.Add(new SqlParameter("TRYearID", System.Data.SqlDbType.Int) { Direction = System.Data.ParameterDirection.Input, IsNullable = false, Value = trYearID });

			SqlDataReader sqlReader = cmd.ExecuteReader();
			try
			{
				List<SqlDataReader> emptyReaders = new List<SqlDataReader>();
				while (sqlReader.Read())
				{
					// Any file that carries a ProcessingLockID aborts the whole call with
					// FileSelectedForProcessing. This method has not called SaveChanges at that
					// point.
					if (!sqlReader.IsDBNull(sqlReader.GetOrdinal("ProcessingLockID")))
						throw new Exception(Def_TR.Messages.FileSelectedForProcessing);

					// For each file row, the file object is passed to LogInsert with that row's
					// ExportFileID, the year, the SchemaA type and the user as inserter.
					LogLogic.LogInsert(db.TransactionID, file, lockInfo.UserID,
						x =>
						{
							x.ExportFileID = sqlReader.GetInt32(sqlReader.GetOrdinal("ExportFileID"));
							x.DateCreated = x.DateModified = DateTime.Now;
							x.TRYearID = trYearID;
							x.ExportTypeID = (byte)eExportType.SchemaA;
							x.InsertedByUserID = x.ModifiedByUserID = lockInfo.UserID;
						}
					);

					emptyReaders.Add(sqlReader);
				}

				foreach (var cur in emptyReaders)
					if (!cur.IsClosed)
						cur.Close();
			}
			finally
			{
				// The finally block closes the reader and disposes the command whether or not the
				// lock check threw. An open reader would otherwise still hold the shared
				// connection used by the queries that follow.
				if (!sqlReader.IsClosed)
					sqlReader.Close();

				cmd.Dispose();
			}


			// counts sums to use in further calculation
			decimal openingCA = items.Sum(x => x.OpeningCA);
			decimal openingTB = items.Sum(x => x.OpeningTB);
			// The rate comes from the first entry only, so items must not be empty. The opening
			// totals start as sums over all entries.
			decimal rate = items[0].ClosingRate;

			// TRDTCItems
			int decimalPlaces = RenveFenRules.Default.CaculationsDecimalPlaces;
			int percentageDecimalPlaces = RenveFenRules.Default.TaxPercentageDecimalPlaces;
			// TRDTC items are taken in their calculation items' stored Sequence order. The i-th
			// one is paired with items[i], so items needs at least as many entries.
			TRDTCItem[] trDTCItems = db.TRDTCItem.Where(x => x.TRYearID == trYearID).OrderBy(x => x.CalculationItem.Sequence).ToArray();

			string dtCRJournal = trYear.DTCRJournal;
			for (int i = 0; i < trDTCItems.Length; i++)
			{
				TRDTCItem so = trDTCItems[i];
				// FillBalances takes the running totals by ref and may change them before they are
				// rounded and written to the i-th TRDTC item.
				items[i].FillBalances(ref openingCA, ref openingTB);

				TRDTCItem pr = DatabaseSelector.TrackTRDTCItem(db, so.TRDTCItemID);
				LogLogic.LogChange(db.TransactionID, pr.TRDTCItemID, lockInfo.UserID, pr,
					x =>
					{
						x.OpeningCA = Math.Round(openingCA, decimalPlaces);
						x.OpeningTB = Math.Round(openingTB, decimalPlaces);
						x.OpeningRate = Math.Round(rate, percentageDecimalPlaces);
						x.ClosingRate = x.OpeningRate;

						if (string.IsNullOrEmpty(x.DefaultJournal))
							x.DefaultJournal = dtCRJournal;
						if (string.IsNullOrEmpty(x.DefaultJournal))
							x.DefaultJournal = "Deferred tax income statement";

						x.ModifiedByUserID = lockInfo.UserID;
						x.DateModified = DateTime.Now;
					}
				);
			}

			// This one save covers every change made so far, before the history rows are
			// renumbered.
			db.SaveChanges();


			// sequence of the history is always just sequence of the TRDTC item, no more
			for (int i = 0; i < trDTCItems.Length; i++)
			{
				// Each history row takes its TRDTC item's 1-based position, so all rows of one
				// item share one sequence. For example, every row of the third item gets 3.
				TRDTCItem so = trDTCItems[i];
				TRDTCHistory[] histories = db.TRDTCHistory.Where(x => x.TRDTCItemID == so.TRDTCItemID).ToArray();
				foreach (var history in histories)
				{
					TRDTCHistory pr = DatabaseSelector.TrackTRDTCHistory(db, history.TRDTCHistoryID);
					LogLogic.LogChange(db.TransactionID, pr.TRDTCHistoryID, lockInfo.UserID, pr,
						x =>
						{
							x.Sequence = i + 1;
							x.ModifiedByUserID = lockInfo.UserID;
							x.DateModified = DateTime.Now;
						}
					);
				}
			}


			// links calculation items with TRDTC items
			for (int j = 0; j < trDTCItems.Length; j++)
			{
				TRDTCItem trDTCItem = trDTCItems[j];
				// The calculation item's BalanceCodeA is the account code used to match journal
				// lines below.
				CalculationItem trDTCCalcItem = trDTCItem.CalculationItem;

				// manages adding to already existing transaction
				CalculationItem pr = DatabaseSelector.TrackCalculationItem(db, trDTCCalcItem.CalculationItemID);
				// Calculation item sequences are rewritten again, now as 1..n in TRDTC order.
				LogLogic.LogChange(db.TransactionID, pr.CalculationItemID, lockInfo.UserID, pr,
					x =>
					{
						x.Sequence = j + 1;
						x.DateModified = DateTime.Now;
					}
				);

				// Journal items of the year whose transaction has IsImportedValueForCalcItem set,
				// and whose AccountCode equals BalanceCodeA, are pointed at this TRDTC item's
				// calculation item.
				TRJournalItem[] items1 = db.TRJournalItem.Where(x => x.TRYearID == trYearID && (bool)x.Transaction.TaxTransaction.IsImportedValueForCalcItem && x.AccountCode == trDTCCalcItem.BalanceCodeA).ToArray();
				foreach (var trJournalItem in items1)
				{
					TRJournalItem pr2 = DatabaseSelector.TrackTRJournalItem(db, trJournalItem.TRJournalItemID);
					LogLogic.LogChange(db.TransactionID, pr2.TRJournalItemID, lockInfo.UserID, pr2,
						x =>
						{
							x.CalculationItemID = trDTCItem.CalculationItemID;
							x.ModifiedByUserID = lockInfo.UserID;
							x.DateModified = DateTime.Now;
						}
					);
				}

				// Company journal lines are matched on year and account code only, with no import
				// flag.
				CompanyJournal[] items2 = db.CompanyJournal.Where(x => x.TRYearID == trYearID && x.AccountCode == trDTCCalcItem.BalanceCodeA).ToArray();
				foreach (var companyJournal in items2)
				{
					CompanyJournal pr2 = DatabaseSelector.TrackCompanyJournal(db, companyJournal.CompanyJournalID);
					LogLogic.LogChange(db.TransactionID, pr2.CompanyJournalID, lockInfo.UserID, pr2,
						x =>
						{
							x.CalculationItemID = trDTCItem.CalculationItemID;
							x.ModifiedByUserID = lockInfo.UserID;
							x.DateModified = DateTime.Now;
						}
					);
				}
			}

			db.SaveChanges();

			// Returns the trYearID that was passed in, unchanged.
			return trYearID;
		}


		/// <summary>
		/// Links TRDTC items. This methods link all the TRDTCItems of the items and the linked items.
		/// </summary>
		/// <param name="db"></param>
		/// <param name="lockInfo"></param>
		/// <param name="items"></param>
		/// <param name="trYearID"></param>
		/// <param name="linkedItems">Indicates existing DTCItems, which are by default linked to the <paramref name="items"/>. If no TRDTC was assigned to any <paramref name="items"/> previously, use <c>null</c>.</param>
		/// <exception cref="Exception">method gets a calculation, which is already being calculated</exception>
		/// <returns></returns>
		public static int LinkTRDTCItemsEntireYear(IRenveFenDbContext db, LockInfo lockInfo, DTCInfo[] items, int trYearID, DTCInfo[] linkedItems = null)
		{
			// this is specific, so it needs separated code
			// users may add or remove DTCs between call of DTCItems and call of DTCResult, so it may cause problems - this algorithm solves it
			int newItemSequence = 0;
			// Unlike LinkTRDTCItems, sequences here start at 0 and come from a counter that
			// advances each time the change action runs, so three entries get 0, 1 and 2.
			for (int i = 0; i < items.Length; i++)
			{
				CalculationItem so = items[i];
				if (so != null)
				{
					CalculationItem pr = DatabaseSelector.TrackCalculationItem(db, so.CalculationItemID);
					LogLogic.LogChange(db.TransactionID, pr.CalculationItemID, lockInfo.UserID, pr,
						x =>
						{
							x.Sequence = newItemSequence++;
							x.ModifiedByUserID = lockInfo.UserID;
							x.DateModified = DateTime.Now;
						}
					);
				}
			}

			// Linked items continue the same numbering. With three items and two linked items they
			// get 3 and 4, so they sort after the first group.
			int newLinkedItemSequence = newItemSequence;
			if (linkedItems != null)
			{
				for (int i = 0; i < linkedItems.Length; i++)
				{
					CalculationItem so = linkedItems[i];
					if (so != null)
					{
						CalculationItem pr = DatabaseSelector.TrackCalculationItem(db, so.CalculationItemID);
						LogLogic.LogChange(db.TransactionID, pr.CalculationItemID, lockInfo.UserID, pr,
							x =>
							{
								x.Sequence = newLinkedItemSequence++;
								x.ModifiedByUserID = lockInfo.UserID;
								x.DateModified = DateTime.Now;
							}
						);
					}
				}
			}


			// inserts file
			// specific in relation to database selector, needs separated code
			TRYear trYear = db.TRYear.Include("TaxCalculationYear").First(x => x.TRYearID == trYearID);
			ExportFile file = new ExportFile();

			if (((System.Data.Entity.DbContext)db).Database.Connection.State != System.Data.ConnectionState.Open)
				((System.Data.Entity.DbContext)db).Database.Connection.Open();

			SqlCommand cmd = ((SqlConnection)(((System.Data.Entity.DbContext)db).Database.Connection)).CreateCommand();
			cmd.CommandText = "SELECT [ExportFileID], [ProcessingLockID] FROM [ExportFile] WHERE [TRYearID] = @TRYearID AND [ExportFile].[DeletedByUserID] IS NULL AND [ExportFile].[ExportTypeID] = 0 ORDER BY [ExportFileID]";
			cmd.Parameters.Add(new SqlParameter("TRYearID", System.Data.SqlDbType.Int) { Direction = System.Data.ParameterDirection.Input, IsNullable = false, Value = trYearID });

			SqlDataReader sqlReader = cmd.ExecuteReader();
			try
			{
				List<SqlDataReader> emptyReaders = new List<SqlDataReader>();
				while (sqlReader.Read())
				{
					// This is the same lock check as LinkTRDTCItems: a locked export file aborts
					// the call before any SaveChanges.
					if (!sqlReader.IsDBNull(sqlReader.GetOrdinal("ProcessingLockID")))
						throw new Exception(Def_TR.Messages.FileSelectedForProcessing);

					LogLogic.LogInsert(db.TransactionID, file, lockInfo.UserID,
						x =>
						{
							x.ExportFileID = sqlReader.GetInt32(sqlReader.GetOrdinal("ExportFileID"));
							x.DateCreated = x.DateModified = DateTime.Now;
							x.TRYearID = trYearID;
							x.ExportTypeID = (byte)eExportType.SchemaA;
							x.InsertedByUserID = x.ModifiedByUserID = lockInfo.UserID;
						}
					);

					emptyReaders.Add(sqlReader);
				}

				foreach (var cur in emptyReaders)
					if (!cur.IsClosed)
						cur.Close();
			}
			finally
			{
				if (!sqlReader.IsClosed)
					sqlReader.Close();

				cmd.Dispose();
			}


			// counts sums - total for accepted and period diferences sums, total for others sums
			decimal openingCA1 = items.Sum(x => x.OpeningCA);
			// Two independent sets of running totals are kept. Suffix 1 is summed from items and
			// suffix 2 from linkedItems.
			decimal openingXPO1 = items.Sum(x => x.OpeningXPO);
			decimal openingTB1 = items.Sum(x => x.OpeningTB);

			decimal periodDifferences1 = items.Sum(x => x.PeriodDifferences);
			decimal acceptedCA1 = items.Sum(x => x.AcceptedCA);
			decimal acceptedOther1 = items.Sum(x => x.AcceptedOther);

			decimal balanceCA1 = items.Sum(x => x.BalanceCA);
			decimal balanceXPO1 = items.Sum(x => x.BalanceXPO);
			decimal balanceTB1 = items.Sum(x => x.BalanceTB);

			decimal closingCA1 = items.Sum(x => x.ClosingCA);
			decimal closingXPO1 = items.Sum(x => x.ClosingXPO);
			decimal closingTB1 = items.Sum(x => x.ClosingTB);

			// Percentages and the rate are taken from the first entry rather than summed, so items
			// must hold at least one entry.
			decimal givenAcceptedPercentage1 = items[0].AcceptedPercentage;
			decimal givenClosingPercentage1 = items[0].ClosingPercentage;
			decimal givenRegulationPercentage1 = items[0].RegulationPercentage;
			decimal rate1 = items[0].ClosingRate;


			// When linkedItems is null, every second-group total and percentage falls back to 0.
			// An empty non-null array gives zero sums, but linkedItems[0] then throws.
			decimal openingCA2 = linkedItems?.Sum(x => x.OpeningCA) ?? 0;
			decimal openingXPO2 = linkedItems?.Sum(x => x.OpeningXPO) ?? 0;
			decimal openingTB2 = linkedItems?.Sum(x => x.OpeningTB) ?? 0;

			decimal periodDifferences2 = linkedItems?.Sum(x => x.PeriodDifferences) ?? 0;
			decimal acceptedCA2 = linkedItems?.Sum(x => x.AcceptedCA) ?? 0;
			decimal acceptedOther2 = linkedItems?.Sum(x => x.AcceptedOther) ?? 0;

			decimal balanceCA2 = linkedItems?.Sum(x => x.BalanceCA) ?? 0;
			decimal balanceXPO2 = linkedItems?.Sum(x => x.BalanceXPO) ?? 0;
			decimal balanceTB2 = linkedItems?.Sum(x => x.BalanceTB) ?? 0;

			decimal closingCA2 = linkedItems?.Sum(x => x.ClosingCA) ?? 0;
			decimal closingXPO2 = linkedItems?.Sum(x => x.ClosingXPO) ?? 0;
			decimal closingTB2 = linkedItems?.Sum(x => x.ClosingTB) ?? 0;

			decimal givenAcceptedPercentage2 = linkedItems?[0].AcceptedPercentage ?? 0;
			decimal givenClosingPercentage2 = linkedItems?[0].ClosingPercentage ?? 0;
			decimal givenRegulationPercentage2 = linkedItems?[0].RegulationPercentage ?? 0;


			// TRDTCItems
			int decimalPlaces = RenveFenRules.Default.CaculationsDecimalPlaces;
			int percentageDecimalPlaces = RenveFenRules.Default.TaxPercentageDecimalPlaces;
			// When the year's AutoCalculateCATBPercentages is set, period differences and the
			// accepted, balance and closing amounts are written too. Otherwise only the opening
			// amounts, percentages, rates and journal change.
			bool autoCalculateCATBPercentages = trYear.AutoCalculateCATBPercentages;

			// The two groups are told apart by the calculation item's CalculationGroupingID, 1 for
			// items and 2 for linked items. Each group is ordered by stored Sequence.
			TRDTCItem[] trDTCItems = db.TRDTCItem.Where(x => x.TRYearID == trYearID && x.CalculationItem.CalculationGroupingID == 1).OrderBy(x => x.CalculationItem.Sequence).ToArray();
			TRDTCItem[] linkedTRDTCItems = db.TRDTCItem.Where(x => x.TRYearID == trYearID && x.CalculationItem.CalculationGroupingID == 2).OrderBy(x => x.CalculationItem.Sequence).ToArray();

			for (int i = 0; i < trDTCItems.Length; i++)
			{
				TRDTCItem so = trDTCItems[i];
				// items[i] is paired with the i-th grouping-1 TRDTC item and may adjust all twelve
				// running totals through ref before they are rounded and stored.
				items[i].FillBalances(ref openingCA1, ref openingXPO1, ref openingTB1, ref periodDifferences1, ref acceptedCA1, ref acceptedOther1, ref balanceCA1, ref balanceXPO1, ref balanceTB1, ref closingCA1, ref closingXPO1, ref closingTB1);

				TRDTCItem pr = DatabaseSelector.TrackTRDTCItem(db, so.TRDTCItemID);
				LogLogic.LogChange(db.TransactionID, pr.TRDTCItemID, lockInfo.UserID, pr,
					x =>
					{
						x.OpeningCA = Math.Round(openingCA1, decimalPlaces);
						x.OpeningXPO = Math.Round(openingXPO1, decimalPlaces);
						x.OpeningTB = Math.Round(openingTB1, decimalPlaces);

						// calculates period differences manually if selected
						if (autoCalculateCATBPercentages)
						{
							x.PeriodDifferences = Math.Round(periodDifferences1, decimalPlaces);
							x.AcceptedCA = Math.Round(acceptedCA1, decimalPlaces);
							x.AcceptedOther = Math.Round(acceptedOther1, decimalPlaces);

							x.BalanceCA = Math.Round(balanceCA1, decimalPlaces);
							x.BalanceXPO = Math.Round(balanceXPO1, decimalPlaces);
							x.BalanceTB = Math.Round(balanceTB1, decimalPlaces);

							x.ClosingCA = Math.Round(closingCA1, decimalPlaces);
							x.ClosingXPO = Math.Round(closingXPO1, decimalPlaces);
							x.ClosingTB = Math.Round(closingTB1, decimalPlaces);
						}

						x.AcceptedPercentage = Math.Round(givenAcceptedPercentage1, percentageDecimalPlaces);
						x.ClosingPercentage = Math.Round(givenClosingPercentage1, percentageDecimalPlaces);
						x.RegulationPercentage = Math.Round(givenRegulationPercentage1, percentageDecimalPlaces);

						x.OpeningRate = Math.Round(rate1, percentageDecimalPlaces);
						x.ClosingRate = x.OpeningRate;

						if (string.IsNullOrEmpty(x.DefaultJournal))
						{
							x.DefaultJournal = trYear.DTCRJournal;
							if (string.IsNullOrEmpty(x.DefaultJournal))
							{
								x.DefaultJournal = "Deferred tax income statement";
							}
						}

						x.ModifiedByUserID = lockInfo.UserID;
						x.DateModified = DateTime.Now;
					}
				);
			}

			if (linkedItems != null)
			{
				// This runs only when linkedItems is given, in which case linkedItems[i] is paired
				// with the i-th grouping-2 TRDTC item.
				for (int i = 0; i < linkedTRDTCItems.Length; i++)
				{
					TRDTCItem so = linkedTRDTCItems[i];
					linkedItems[i].FillBalances(ref openingCA2, ref openingXPO2, ref openingTB2, ref periodDifferences2, ref acceptedCA2, ref acceptedOther2, ref balanceCA2, ref balanceXPO2, ref balanceTB2, ref closingCA2, ref closingXPO2, ref closingTB2);

					TRDTCItem pr = DatabaseSelector.TrackTRDTCItem(db, so.TRDTCItemID);
					LogLogic.LogChange(db.TransactionID, pr.TRDTCItemID, lockInfo.UserID, pr,
						x =>
						{
							x.OpeningCA = Math.Round(openingCA2, decimalPlaces);
							x.OpeningXPO = Math.Round(openingXPO2, decimalPlaces);
							x.OpeningTB = Math.Round(openingTB2, decimalPlaces);

							// calculates period differences manually if selected
							if (autoCalculateCATBPercentages)
							{
								x.PeriodDifferences = Math.Round(periodDifferences2, decimalPlaces);
								x.AcceptedCA = Math.Round(acceptedCA2, decimalPlaces);
								x.AcceptedOther = Math.Round(acceptedOther2, decimalPlaces);

								x.BalanceCA = Math.Round(balanceCA2, decimalPlaces);
								x.BalanceXPO = Math.Round(balanceXPO2, decimalPlaces);
								x.BalanceTB = Math.Round(balanceTB2, decimalPlaces);

								x.ClosingCA = Math.Round(closingCA2, decimalPlaces);
								x.ClosingXPO = Math.Round(closingXPO2, decimalPlaces);
								x.ClosingTB = Math.Round(closingTB2, decimalPlaces);
							}

							x.AcceptedPercentage = Math.Round(givenAcceptedPercentage2, percentageDecimalPlaces);
							x.ClosingPercentage = Math.Round(givenClosingPercentage2, percentageDecimalPlaces);
							x.RegulationPercentage = Math.Round(givenRegulationPercentage2, percentageDecimalPlaces);

							// The linked group also takes rate1, the first main entry's closing
							// rate, and no rate is read from linkedItems.
							x.OpeningRate = Math.Round(rate1, percentageDecimalPlaces);
							x.ClosingRate = x.OpeningRate;

							if (string.IsNullOrEmpty(x.DefaultJournal))
							{
								x.DefaultJournal = trYear.DTCRJournal;
								if (string.IsNullOrEmpty(x.DefaultJournal))
								{
									x.DefaultJournal = "Deferred tax income statement";
								}
							}

							x.ModifiedByUserID = lockInfo.UserID;
							x.DateModified = DateTime.Now;
						}
					);
				}
			}

			db.SaveChanges();


			// sequence of the history is always just sequence of the TRDTC item, no more
			for (int i = 0; i < trDTCItems.Length; i++)
			{
				TRDTCItem so = trDTCItems[i];
				TRDTCHistory[] histories = db.TRDTCHistory.Where(x => x.TRDTCItemID == so.TRDTCItemID).ToArray();
				foreach (var history in histories)
				{
					TRDTCHistory pr = DatabaseSelector.TrackTRDTCHistory(db, history.TRDTCHistoryID);
					LogLogic.LogChange(db.TransactionID, pr.TRDTCHistoryID, lockInfo.UserID, pr,
						x =>
						{
							x.Sequence = i + 1;
							x.ModifiedByUserID = lockInfo.UserID;
							x.DateModified = DateTime.Now;
						}
					);
				}
			}

			// History rows of linked TRDTC items are also numbered from 1 by position, even when
			// linkedItems is null.
			for (int i = 0; i < linkedTRDTCItems.Length; i++)
			{
				TRDTCItem so = linkedTRDTCItems[i];
				TRDTCHistory[] histories = db.TRDTCHistory.Where(x => x.TRDTCItemID == so.TRDTCItemID).ToArray();
				foreach (var history in histories)
				{
					TRDTCHistory pr = DatabaseSelector.TrackTRDTCHistory(db, history.TRDTCHistoryID);
					LogLogic.LogChange(db.TransactionID, pr.TRDTCHistoryID, lockInfo.UserID, pr,
						x =>
						{
							x.Sequence = i + 1;
							x.ModifiedByUserID = lockInfo.UserID;
							x.DateModified = DateTime.Now;
						}
					);
				}
			}


			// loads saved data
			// specific in relation to database selector, needs separated code
			SqlCommand command = ((SqlConnection)(((System.Data.Entity.DbContext)db).Database.Connection)).CreateCommand();
			// Reads one item's history rows straight from the database in Sequence order, aliasing
			// TotalCArisk and TotalTBrisk to TotalCA and TotalTB.
			command.CommandText = "SELECT [TRDTCHistoryID], [TRDTCItemID], [Sequence], [TotalCArisk] AS [TotalCA], [TotalTBrisk] AS [TotalTB], [OpeningRate], [ClosingRate] FROM [TRDTCHistory] WHERE [TRDTCItemID] = @TRDTCItemID ORDER BY [Sequence]";

			// This empty handler is passed to ReaderLoop as its int callback, so that count is
			// ignored.
			void noResult(int recordsAffected) { }

			void handleItem(DbDataReader reader)
			{
				// Each row becomes a new TRDTCHistory built from reader values rather than loaded
				// through the context. It is passed to LogChange with rounded totals and rates.
				TRDTCHistory savedHistory = new TRDTCHistory()
				{
					TRDTCHistoryID = reader.GetInt64(reader.GetOrdinal("TRDTCHistoryID")),
					TRDTCItemID = reader.GetInt64(reader.GetOrdinal("TRDTCItemID")),
					Sequence = reader.GetInt32(reader.GetOrdinal("Sequence")),
					TotalCA = reader.GetDecimal(reader.GetOrdinal("TotalCA")),
					TotalTB = reader.GetDecimal(reader.GetOrdinal("TotalTB")),
					OpeningRate = reader.GetDecimal(reader.GetOrdinal("OpeningRate")),
					ClosingRate = reader.GetDecimal(reader.GetOrdinal("ClosingRate"))
				};

				LogLogic.LogChange(db.TransactionID, savedHistory.TRDTCHistoryID, lockInfo.UserID, savedHistory,
					x =>
					{
						x.TotalCA = Math.Round(savedHistory.TotalCA, decimalPlaces);
						x.TotalTB = Math.Round(savedHistory.TotalTB, decimalPlaces);
						x.OpeningRate = Math.Round(savedHistory.OpeningRate, decimalPlaces);
						x.ClosingRate = Math.Round(savedHistory.ClosingRate, percentageDecimalPlaces);

						x.ModifiedByUserID = lockInfo.UserID;
						x.DateModified = DateTime.Now;
					}
				);
			}

			// The one command is reused for every item. Its parameters are cleared before each ID
			// is bound, because otherwise a second @TRDTCItemID would be added.
			for (int i = 0; i < trDTCItems.Length; i++)
			{
				TRDTCItem so = trDTCItems[i];
				command.Parameters.Clear();
				command.Parameters.Add(new SqlParameter("TRDTCItemID", System.Data.SqlDbType.BigInt) { Direction = System.Data.ParameterDirection.Input, IsNullable = false, Value = so.TRDTCItemID });
				DbDataReader reader = command.ExecuteReader();
				ReaderLoop(reader, noResult, handleItem);
			}

			if (linkedItems != null)
			{
				for (int i = 0; i < linkedTRDTCItems.Length; i++)
				{
					TRDTCItem so = linkedTRDTCItems[i];
					command.Parameters.Clear();
					command.Parameters.Add(new SqlParameter("TRDTCItemID", System.Data.SqlDbType.BigInt) { Direction = System.Data.ParameterDirection.Input, IsNullable = false, Value = so.TRDTCItemID });
					DbDataReader reader = command.ExecuteReader();
					ReaderLoop(reader, noResult, handleItem);
				}
			}
			// The final save covers the history renumbering and the rounded history values.
			db.SaveChanges();

			return trYearID;
		}


		/// <summary>
		/// Updates closing rates for all TRDTC items
		/// </summary>
		/// <param name="db"></param>
		/// <param name="lockInfo"></param>
		/// <param name="trYear"></param>
		/// <param name="rate"></param>
		public static void UpdateRealTaxRate(IRenveFenDbContext db, LockInfo lockInfo, TRYear trYear, decimal rate)
		{
			// The flag and the journal fallback are read once from the passed year object.
			bool autoCalculateCATBPercentages = trYear.AutoCalculateCATBPercentages;
			string dtCRJournal = trYear.DTCRJournal;

			// Every TRDTC item of the year is updated, regardless of grouping.
			foreach (TRDTCItem trDTCItem in db.TRDTCItem.Where(x => x.TRYearID == trYear.TRYearID))
			{
				TRDTCItem so = DatabaseSelector.TrackTRDTCItem(db, trDTCItem.TRDTCItemID);

				LogLogic.LogChange(db.TransactionID, so.TRDTCItemID, lockInfo.UserID, so,
					x =>
					{
						// ClosingRate is always set to rate, unrounded. OpeningRate and the
						// journal fallback change only when AutoCalculateCATBPercentages is off.
						x.ClosingRate = rate;
						if (!autoCalculateCATBPercentages)
						{
							x.OpeningRate = rate;
							if (string.IsNullOrEmpty(x.DefaultJournal))
							{
								x.DefaultJournal = dtCRJournal;
								if (string.IsNullOrEmpty(x.DefaultJournal))
								{
									x.DefaultJournal = "Deferred tax income statement";
								}
							}
						}

						x.ModifiedByUserID = lockInfo.UserID;
						x.DateModified = DateTime.Now;
					}
				);
			}

			// All the year's items are saved together in one SaveChanges.
			db.SaveChanges();
		}
	}
}
