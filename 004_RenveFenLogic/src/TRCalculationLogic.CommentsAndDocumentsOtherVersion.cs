/*
 * Handles the comment, document and TRReviewComment data of one tax-return year (TRYearID). It
 * deletes general comments, creates and deletes TRDocument records, and links documents to
 * calculation groups or items through TRDocumentJoin rows. It also reads comments, documents and
 * comment threads back as GridResult rows or XML. Every method runs inside a
 * TRCalculationLogicTracer.DebugWatch scope given parallel arrays of parameter names and values.
 * Methods that change data save through the passed IRenveFenDbContext and then report
 * LockLogic.DataChanged with the caller's session ID; the general-comment and document writers
 * call LockLogic.VerifyTrYearLock before saving, so a locked year throws first. The add, update
 * and delete-last TRReviewComment writers, for BASIC_PPH on a context whose runtime type is named
 * ExternalPPH21QueryDbContext, also write through that context or its SourceDbContext.
 */
using AutoMapper;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using RenveFen.Data;
using RenveFen.Data.Extensions;
using RenveFen.Data.Grid;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog;

namespace RenveFen.Logic
{
	public static partial class TRCalculationLogic
	{
		#region Comment CRUD

		/// <summary>
		/// Deletes one general TRComment by ID. The year is not a parameter: it is read from the
		/// loaded comment, so the lock check and the change notice use the year the comment belongs
		/// to. A missing ID throws TRDataException COMMENT_NOT_FOUND before any lock is checked.
		/// </summary>
		public static async Task DeleteGeneralComment(IRenveFenDbContext db, long trCommentID,
				LockInfo lockInfo)
		{
			using (TRCalculationLogicTracer.DebugWatch(new[] { "db", "trCommentID", "lockInfo" }, new object[] { db, trCommentID, lockInfo }))
			{
				int yearID;

				TRComment comment = await db.Set<TRComment>().IncludeAuditFields()
					.Where(tcm => tcm.TRCommentID == trCommentID).FirstOrDefaultAsync();

				if (comment == null)
					throw new TRDataException(TRDataException.ErrorCode.COMMENT_NOT_FOUND, trCommentID);

				yearID = comment.TRYearID;
				// The lock check comes before Remove, so on a locked year the method throws with
				// nothing staged in the context and nothing saved.
				LockLogic.VerifyTrYearLock(yearID, RenveFenObjectTypeList.TRCommentHeadOffice, LockActionEnum.Update, lockInfo);

				db.Set<TRComment>().Remove(comment);

				await db.SaveChangesAsync();

				// The change notice goes out under TRCommentGroupHeadOffice, an object type
				// different from the TRCommentHeadOffice used for the lock check above, and only
				// after the save has succeeded.
				LockLogic.DataChanged(yearID, RenveFenObjectTypeList.TRCommentGroupHeadOffice, lockInfo.SessionID);
			}
		}

		#endregion

		#region Document CRUD
		/// <summary>
		/// Links an existing TRDocument to a calculation group, and optionally an item, by adding a
		/// TRDocumentJoin row. The object type comes from Types.GetCalculationTRObjectType for the
		/// calculation type and group, and that one value drives the lock check, is stored on the
		/// join and is used for the change notice. For the head-office and branch document types,
		/// the document's Bupot number and receipt date are also copied onto the matching RTC row
		/// before the single save.
		/// </summary>
		public static async Task AddDocumentToItem(IRenveFenDbContext db, int trYearID, string calculationType,
			int calculationGroupID, long? calculationItemID, long trDocumentID, LockInfo lockInfo)
		{
			using (TRCalculationLogicTracer.DebugWatch(new string[] { "db", "trYearID", "calculationType", "calculationGroupID", "calculationItemID", "trDocumentID", "lockInfo" }, new object[] { db, trYearID, calculationType, calculationGroupID, calculationItemID, trDocumentID, lockInfo }))
			{
				int objectTypeID = Types.GetCalculationTRObjectType(calculationType, calculationGroupID);

				LockLogic.VerifyTrYearLock(trYearID, objectTypeID, LockActionEnum.Update, lockInfo);

				// SingleOrDefaultAsync yields null when no document has this ID, which becomes
				// DataException NOT_FOUND; unlike the other lookups in this class it throws
				// DataException rather than TRDataException.
				var document = await db.Set<TRDocument>()
					.SingleOrDefaultAsync(i => i.TRDocumentID == trDocumentID);

				if (document == null)
					throw new DataException(DataException.ErrorCode.NOT_FOUND, "TRDocument", trDocumentID);

				// Only for these two document object types is an item ID required and the Bupot
				// copy attempted; any other type goes straight to creating the join, even when
				// calculationItemID is null.
				if (new int[] { (int)ObjectType.TRDocumentHeadOffice, (int)ObjectType.TRDocumentBranch }.Contains(objectTypeID))
				{
					if (calculationItemID == null)
						throw new DataException(DataException.ErrorCode.NULL_PARAMETER, "calculationItemID");

					// RTC_KKPKP treats calculationGroupID as a TRCompanyTaxCreditID within the
					// year, and RTC_G treats it as a TRRTCID. Any other calculation type copies
					// nothing. When the target row is missing, the copy is skipped without error
					// and the join is still added.
					switch (calculationType)
					{
						case CalculationTypeEnum.RTC_KKPKP:
							var rtcItem = await db.Set<TRCompanyTaxCredit>().IncludeAuditFields()
								.Where(t => t.TRYearID == trYearID && t.TRCompanyTaxCreditID == calculationGroupID)
								.FirstOrDefaultAsync();
							if (rtcItem != null)
							{
								// Only BupotNumber and BupotReceiptDate are copied, not BupotDate;
								// RemoveDocumentFromItem resets exactly these two fields when the
								// link is removed.
								rtcItem.BupotNumber = document.BupotNumber;
								rtcItem.BupotReceiptDate = document.BupotReceiptDate;
							}
							break;
						case CalculationTypeEnum.RTC_G:
							var trrtcItem = await db.Set<TRRTCItem>().IncludeAuditFields()
								.Where(t => t.TRRTCID == calculationGroupID)
								.FirstOrDefaultAsync();
							if (trrtcItem != null)
							{
								trrtcItem.BupotNumber = document.BupotNumber;
								trrtcItem.BupotReceiptDate = document.BupotReceiptDate;
							}
							break;
					}
				}

				// TRTableID stores the group ID and TRItemID the nullable item ID;
				// RemoveDocumentFromItem later reads TRTableID back to find the RTC row whose
				// Bupot fields it resets.
				var documentJoin = new TRDocumentJoin()
				{
					ObjectTypeID = objectTypeID,
					TRDocumentID = document.TRDocumentID,
					TRTableID = calculationGroupID,
					TRItemID = calculationItemID
				};

				db.Set<TRDocumentJoin>().Add(documentJoin);
				// The Bupot fields changed above and the new join row are written by this one
				// save, so a failed save leaves neither in place.
				await db.SaveChangesAsync();

				LockLogic.DataChanged(trYearID, objectTypeID, lockInfo.SessionID);
			}
		}

		/// <summary>
		/// Removes one TRDocumentJoin row, found by its own ID, and undoes the Bupot copy made by
		/// AddDocumentToItem for the RTC types. The year comes from the joined document, so the
		/// join's TRDocument navigation must resolve. calculationType must map to the object type
		/// stored on the join, and the TRDocument itself stays in place.
		/// </summary>
		public static async Task RemoveDocumentFromItem(IRenveFenDbContext db, string calculationType, long trDocumentItemID, LockInfo lockInfo)
		{
			using (TRCalculationLogicTracer.DebugWatch(new string[] { "db", "calculationType", "trDocumentItemID", "lockInfo" }, new object[] { db, calculationType, trDocumentItemID, lockInfo }))
			{
				var item = await db.Set<TRDocumentJoin>().IncludeAuditFields()
					.Where(r => r.TRDocumentJoinID == trDocumentItemID).FirstOrDefaultAsync();

				if (item == null)
					throw new TRDataException(TRDataException.ErrorCode.DOCUMENT_JOIN_NOT_FOUND, trDocumentItemID);

				int objectTypeID = item.ObjectTypeID;
				int trYearID = item.TRDocument.TRYearID;

				#region get types

				// Maps the calculation type to the object type the join must carry: IP_KKPKP and
				// IP_UMUM expect TRIP, RTC_KKPKP and RTC_G expect TRRTC, and every other type
				// leaves null.
				int? calcGroupObjectTypeID = null;
				switch (calculationType)
				{
					case CalculationTypeEnum.IP_KKPKP:
						calcGroupObjectTypeID = (int)ObjectType.TRIP;
						break;
					case CalculationTypeEnum.IP_UMUM:
						calcGroupObjectTypeID = (int)ObjectType.TRIP;
						break;
					case CalculationTypeEnum.RTC_KKPKP:
						calcGroupObjectTypeID = (int)ObjectType.TRRTC;
						break;
					case CalculationTypeEnum.RTC_G:
						calcGroupObjectTypeID = (int)ObjectType.TRRTC;
						break;
					default:
						calcGroupObjectTypeID = null;
						break;
				}

				// For example, calculationType IP_G reaches the default case, leaves the value
				// null and ends here with ArgumentException, before the lock is checked or
				// anything is changed.
				if (!calcGroupObjectTypeID.HasValue)
					throw new ArgumentException(string.Format("RemoveDocumentFromItem not implemented for type {0}", calculationType));

				// For example, a join stored with the TRRTC object type but removed with IP_UMUM
				// expects TRIP, so the mismatch throws DOCUMENT_DIFFERENT_TYPE carrying both type
				// IDs.
				if (objectTypeID != calcGroupObjectTypeID.Value)
					throw new TRDataException(TRDataException.ErrorCode.DOCUMENT_DIFFERENT_TYPE, objectTypeID, calcGroupObjectTypeID);
				#endregion

				// The lock is checked only after both validations and with the join's stored
				// object type, so year and type come from stored data rather than from the caller.
				LockLogic.VerifyTrYearLock(trYearID, objectTypeID, LockActionEnum.Update, lockInfo);

				switch (calculationType)
				{
					// The credit row is found by the join's TRTableID. A second query looks for
					// another credit row of the same year and mine type that carries the same
					// Bupot number and receipt date and whose mine type is GABUNGAN. Because equal
					// Bupot values are already required, a match leaves the fields as they are,
					// and with no match both become null. A match is only possible when this row
					// is itself of the GABUNGAN mine type.
					case CalculationTypeEnum.RTC_KKPKP:
						var rtcItem = await db.Set<TRCompanyTaxCredit>().IncludeAuditFields()
							.Where(t => t.TRCompanyTaxCreditID == item.TRTableID)
							.FirstOrDefaultAsync();
						if (rtcItem != null)
						{
							var baUnifikasi = await db.Set<TRCompanyTaxCredit>()
								.IncludeAuditFields()
								.Where(t => t.TRCompanyTaxCreditID != item.TRTableID
										&& t.TRYearID == rtcItem.TRYearID
										&& t.CompanyIncomeCategory.MineTypeID == rtcItem.CompanyIncomeCategory.MineTypeID)
								.Where(t => t.BupotNumber == rtcItem.BupotNumber
									&& t.BupotReceiptDate == rtcItem.BupotReceiptDate
									&& (int)t.CompanyIncomeCategory.MineTypeID == (int)CompanyIncomeMineTypeEnum.GABUNGAN)
								.FirstOrDefaultAsync();

							if (baUnifikasi != null)
							{
								rtcItem.BupotNumber = baUnifikasi.BupotNumber;
								rtcItem.BupotReceiptDate = baUnifikasi.BupotReceiptDate;
							}
							else
							{
								rtcItem.BupotNumber = null;
								rtcItem.BupotReceiptDate = null;
							}
						}

						break;

					// The TRRTCItem whose TRRTCID equals TRTableID has both Bupot fields cleared
					// without further checks. The IP types change nothing here beyond removing the
					// join.
					case CalculationTypeEnum.RTC_G:
						var rtcItem1 = await db.Set<TRRTCItem>().IncludeAuditFields()
							.Where(t => t.TRRTCID == item.TRTableID)
							.FirstOrDefaultAsync();

						if (rtcItem1 != null)
						{
							rtcItem1.BupotNumber = null;
							rtcItem1.BupotReceiptDate = null;
						}
						break;
				}

				// Only the link is removed; the TRDocument row stays and is deleted separately
				// through DeleteDocument. The field resets and the removal go out in one save.
				db.Set<TRDocumentJoin>().Remove(item);
				await db.SaveChangesAsync();

				LockLogic.DataChanged(trYearID, objectTypeID, lockInfo.SessionID);
			}
		}

		/// <summary>
		/// Creates a TRDocument for the year from a positional string array and returns its new ID.
		/// The array needs at least four entries: [0] NCTC, [1] Bupot number, [2] Bupot date and
		/// [3] Bupot receipt date; a shorter array throws IndexOutOfRangeException. GetDocument
		/// returns the same layout, so the two form a round trip.
		/// </summary>
		public static async Task<long> AddDocument(IRenveFenDbContext db, int trYearID, string calculationType,
			string fileName, string[] document, LockInfo lockInfo)
		{
			using (TRCalculationLogicTracer.DebugWatch(new string[] { "db", "trYearID", "calculationType", "fileName", "document", "lockInfo" }, new object[] { db, trYearID, calculationType, fileName, document, lockInfo }))
			{
				// Group ID 0 is passed because the document is not tied to a group yet; the
				// resulting type serves both the lock check and the change notice.
				int objectTypeID = Types.GetCalculationTRObjectType(calculationType, 0);

				LockLogic.VerifyTrYearLock(trYearID, objectTypeID, LockActionEnum.Update, lockInfo);

				// A null or empty date string becomes a null date. Any other text goes through
				// DateTime.Parse with the current culture and throws FormatException if
				// unreadable, before anything is added to the context.
				var doc = new TRDocument()
				{
					TRYearID = trYearID,
					FileName = fileName,
					NCTC = document[0],
					BupotNumber = document[1],
					BupotDate = string.IsNullOrEmpty(document[2]) ? (DateTime?)null : DateTime.Parse(document[2]),
					BupotReceiptDate = string.IsNullOrEmpty(document[3]) ? (DateTime?)null : DateTime.Parse(document[3]),
				};

				db.Set<TRDocument>().Add(doc);
				await db.SaveChangesAsync();

				LockLogic.DataChanged(trYearID, objectTypeID, lockInfo.SessionID);

				// The ID is read after SaveChangesAsync, which is when the store-generated key is
				// written back onto the entity.
				return doc.TRDocumentID;
			}
		}

		/// <summary>
		/// Deletes a TRDocument by ID. The lock check and the change notice use the menu lock type
		/// ObjectMenuStructureLockEnum.Dokumen instead of a calculation object type, so no
		/// calculation type is needed. A missing ID throws DOCUMENT_NOT_FOUND. TRDocumentJoin rows
		/// that point at the document are not touched by this method.
		/// </summary>
		public static async Task DeleteDocument(IRenveFenDbContext db, long trDocumentID, LockInfo lockInfo)
		{
			using (TRCalculationLogicTracer.DebugWatch(new string[] { "db", "trDocumentID", "lockInfo" }, new object[] { db, trDocumentID, lockInfo }))
			{
				var document = await db.Set<TRDocument>().IncludeAuditFields()
					.Where(d => d.TRDocumentID == trDocumentID)
					.FirstOrDefaultAsync();

				if (document == null)
					throw new TRDataException(TRDataException.ErrorCode.DOCUMENT_NOT_FOUND, trDocumentID);

				LockLogic.VerifyTrYearLock(document.TRYearID, (int)ObjectMenuStructureLockEnum.Dokumen, LockActionEnum.Update, lockInfo);

				db.Set<TRDocument>().Remove(document);

				await db.SaveChangesAsync();

				// The removed entity is still in memory after the save, so its TRYearID can still
				// be read for the notice.
				LockLogic.DataChanged(document.TRYearID, (int)ObjectMenuStructureLockEnum.Dokumen, lockInfo.SessionID);
			}
		}

		/// <summary>
		/// Creates a document and links it in two steps, each with its own lock check and save.
		/// Because the saves are separate, a failure in the linking step leaves the new document
		/// saved but unlinked; one example is a null calculationItemID for a head-office or branch
		/// document type.
		/// </summary>
		public static async Task AddDocumentAndItem(IRenveFenDbContext db, int trYearID, string calculationType,
			int calculationGroupID, long? calculationItemID, string fileName, string[] document, LockInfo lockInfo)
		{
			using (TRCalculationLogicTracer.DebugWatch(new string[] { "db", "trYearID", "calculationType", "calculationGroupID", "calculationItemID", "fileName", "document", "lockInfo" }, new object[] { db, trYearID, calculationType, calculationGroupID, calculationItemID, fileName, document, lockInfo }))
			{
				long docId = await AddDocument(db, trYearID, calculationType, fileName, document, lockInfo);

				await AddDocumentToItem(db, trYearID, calculationType, calculationGroupID, calculationItemID, docId, lockInfo);
				// On top of the notices sent by the two calls, a third notice is sent under the
				// Dokumen menu lock type, the same type DeleteDocument uses.
				LockLogic.DataChanged(trYearID, (int)ObjectMenuStructureLockEnum.Dokumen, lockInfo.SessionID);
			}
		}

		/// <summary>
		/// Reads a document without change tracking and returns the four-entry layout that
		/// AddDocument takes. Null dates become empty strings and present ones are written as
		/// yyyy-MM-dd. A date that AddDocument stored as null therefore comes back as an empty
		/// string and would be stored as null again.
		/// </summary>
		public static async Task<string[]> GetDocument(IRenveFenDbContext db, long trDocumentId)
		{
			using (TRCalculationLogicTracer.DebugWatch(new string[] { "db", "trDocumentId" }, new object[] { db, trDocumentId }))
			{
				TRDocument document = await db.Set<TRDocument>().AsNoTracking()
					.Where(d => d.TRDocumentID == trDocumentId)
					.FirstOrDefaultAsync();

				if (document == null)
					throw new TRDataException(TRDataException.ErrorCode.DOCUMENT_NOT_FOUND, trDocumentId);

				string[] result = new string[]
				{
					document.NCTC,
					document.BupotNumber,
					document.BupotDate == null ? "" : document.BupotDate.Value.ToString("yyyy-MM-dd"),
					document.BupotReceiptDate == null ? "" : document.BupotReceiptDate.Value.ToString("yyyy-MM-dd"),
				};

				return result;
			}
		}
		#endregion

		#region Calculation CRUD
		/// <summary>
		/// Builds a one-column GridResult of comment values for the year, keeping comments whose
		/// TRComment1 navigation points at the given group and item. Rows are loaded with
		/// ToListAsync and only then projected in memory, so the projection delegates never need
		/// SQL translation.
		/// </summary>
		internal static async Task<GridResult> CreateCommentXML(IRenveFenDbContext db, int trYearID, int calculationGroupID, long? calculationItemID, LockInfo lockInfo, string[] roles)
		{
			using (TRCalculationLogicTracer.DebugWatch(new string[] { "db", "trYearID", "calculationGroupID", "calculationItemID", "lockInfo", "roles" }, new object[] { db, trYearID, calculationGroupID, calculationItemID, lockInfo, roles }))
			{
				var query = db.Set<TRComment>()
					.Where(r => r.TRYearID == trYearID);

				query = query.Where(
					r =>
						r.TRComment1.TRTableID == calculationGroupID &&
						r.TRComment1.TRItemID == calculationItemID);


				// The projection array fixes both the column order and the column count handed to
				// GridResult; adding a delegate adds a column to every row.
				Func<TRComment, object>[] projection = new Func<TRComment, object>[]
				{
					r => r.Value,
				};

				List<object[]> data = (await query.ToListAsync())
					.Select(r => projection.Select(column => column(r)).ToArray())
					.ToList();

				return new GridResult(projection.Length, data);
			}
		}

		/// <summary>
		/// Returns the same comments as CreateCommentXML as an XML tree. Each comment becomes a
		/// TreeParam keyed by its own ID, with the ID reached through TRComment1 as its parent key,
		/// and TreeMapper builds the tree from those pairs. The XML then receives Columns from the
		/// COMMENT grid definition, an empty Captions element, a RowsCount and finally the year's
		/// lock state.
		/// </summary>
		public static async Task<string> GetCommentXML(IRenveFenDbContext db, int trYearID, int calculationGroupID, long? calculationItemID, LockInfo lockInfo, string[] roles)
		{
			using (TRCalculationLogicTracer.DebugWatch(new string[] { "db", "trYearID", "calculationGroupID", "calculationItemID", "lockInfo", "roles" }, new object[] { db, trYearID, calculationGroupID, calculationItemID, lockInfo, roles }))
			{
				var query = db.Set<TRComment>()
					.Where(r => r.TRYearID == trYearID);

				query = query.Where(
					r =>
						r.TRComment1.TRTableID == calculationGroupID &&
						r.TRComment1.TRItemID == calculationItemID);

				// ToList runs the query synchronously; the length of this list becomes RowsCount,
				// so it counts comments, not tree levels.
				var commentsToMap = query.Select(c => new Common.Data.TreeParam(c.TRCommentID, c.TRComment1.TRCommentID, new object[] { c.TRCommentID, c.Value })).ToList();
				var obj = new Common.TreeMapper().MapTree<Common.Data.TreeParam, object[]>(commentsToMap, null);
				var xmlElems = Common.XmlHelpers.ObjectToXML(obj);

				Common.XmlHelpers.AddElement(xmlElems, "Columns", GridMaster.GetColumns("COMMENT", db));
				Common.XmlHelpers.AddElement(xmlElems, "Captions", new List<Common.XmlElement>());
				Common.XmlHelpers.AddElement(xmlElems, "RowsCount", commentsToMap.Count);

				var xml = Common.XmlHelpers.XmlStreamedElements(xmlElems);
				// IsTRYearLocked returns a string that XElement.Parse must accept as one XML
				// element. It is appended under the root so the caller receives the Edit lock
				// state for head-office comments together with the data.
				xml.Root.Add(XElement.Parse(new LockLogic().IsTRYearLocked(
					/* trYearID */ trYearID,
					/* calculationType */ (int)ObjectType.TRCommentHeadOffice,
					/* actionID */(int)LockActionEnum.Edit,
					/* checkState */ null,
					/* supervisorMode */ false,
					/* lockInfo */ lockInfo)));

				// DisableFormatting writes the XML without indentation or line breaks.
				return xml.ToString(SaveOptions.DisableFormatting);
			}
		}

		/// <summary>
		/// Builds the document grid for a calculation type as raw Row element strings. Calculation
		/// items are picked by type-specific filters. For each item, up to three passes over the
		/// year's TRDocument rows write rows: documents whose Bupot number is linked to the item,
		/// then the remaining documents, then the linked ones again. docSeqT numbers one item's
		/// rows, and arrCTSeq turns the item's Sequence into a base column key whose keys base,
		/// base + 1 and base + 2 receive 0, 0 and the file name.
		/// </summary>
		internal static async Task<GridResult> CreateDocumentXML(IRenveFenDbContext db, int trYearID, string calculationType, LockInfo lockInfo, string[] roles)
		{
			using (TRCalculationLogicTracer.DebugWatch(new string[] { "db", "trYearID", "calculationType", "lockInfo", "roles" }, new object[] { db, trYearID, calculationType, lockInfo, roles }))
			{
				int documentType;
				Dictionary<int, int> arrCTSeq = null;

				// GetCalculationTRObjectType receives the type before the blank check runs; only
				// afterwards does a null, empty or whitespace type throw DataException
				// ARGUMENT_NULL.
				documentType = Types.GetCalculationTRObjectType(calculationType, 0);
				if (string.IsNullOrWhiteSpace(calculationType))
					throw new DataException(DataException.ErrorCode.ARGUMENT_NULL);

				// A calculation type with no case here leaves arrCTSeq null, and indexing it then
				// throws NullReferenceException. A Sequence missing from the map throws
				// KeyNotFoundException, so every Sequence that can reach the row-building code
				// needs an entry.
				switch (calculationType)
				{
					case CalculationTypeEnum.IP_KKPKP:
						// Example: for IP_KKPKP an item with Sequence 3 gets base key 14, so its
						// document rows set column 14 to 0, column 15 to 0 and column 16 to the
						// file name.
						arrCTSeq = new Dictionary<int, int>() { { 1, 12 }, { 2, 13 }, { 3, 14 }, { 4, 15 }, { 5, 16 }, { 6, 17 }, { 7, 18 }, { 8, 19 }, { 9, 20 } };
						break;
					case CalculationTypeEnum.IP_G:
						arrCTSeq = new Dictionary<int, int>() { { 1, 30 }, { 2, 31 }, { 3, 32 }, { 4, 33 }, { 5, 34 }, { 6, 35 } };
						break;
					case CalculationTypeEnum.IP_UMUM:
						arrCTSeq = new Dictionary<int, int>() { { 1, 12 }, { 2, 13 }, { 3, 14 }, { 4, 15 }, { 5, 16 }, { 6, 17 }, { 7, 36 } };
						break;
					case CalculationTypeEnum.INVEST_CRDT_USAGE:
						arrCTSeq = new Dictionary<int, int>() { { 1, 90 }, { 2, 91 }, { 3, 92 }, { 4, 93 }, { 5, 94 } };
						break;
					case CalculationTypeEnum.INVEST_CRDT_SUMMARY:
						arrCTSeq = new Dictionary<int, int>() { { 1, 95 }, { 2, 96 }, { 3, 97 }, { 4, 98 }, { 5, 99 } };
						break;
					case CalculationTypeEnum.TAX_PAYABLE_GENERALIZED:
						arrCTSeq = new Dictionary<int, int>() { { 1, 24 }, { 2, 25 }, { 3, 26 }, { 4, 27 }, { 5, 28 }, { 6, 29 } };
						break;
					case CalculationTypeEnum.COMBINE_CALC:
						arrCTSeq = new Dictionary<int, int>() { { 1, 37 } };
						break;
					case CalculationTypeEnum.BASIC_PPH:
						arrCTSeq = new Dictionary<int, int>() { { 1, 72 }, { 2, 73 }, { 3, 74 }, { 4, 75 }, { 5, 76 }, { 6, 77 } }; // PK
						break;
					case CalculationTypeEnum.MOVE_PAY:
						arrCTSeq = new Dictionary<int, int>() { { 1, 78 }, { 2, 79 }, { 3, 80 }, { 4, 81 }, { 5, 82 }, { 6, 83 } };
						break;
					default:
						break;
				}

				// The base query comes from CalculationLogic for this type, lock info and roles in
				// standard visibility. It is narrowed to items whose income category has mining
				// income and a MineNumber above zero.
				IQueryable<CalculationItem> query = CalculationLogic.GetQueryCalculationItemTaxByType(db, calculationType, lockInfo, roles, CalculationItemLogic.VisibilityModeEnum.Standard);
				query = query.Where(r => r.CompanyIncomeCategory.HasMiningIncome == true && r.CompanyIncomeCategory.MineNumber > 0);

				// filter for Bupot
				if (calculationType == CalculationTypeEnum.RTC_KKPKP || calculationType == CalculationTypeEnum.RTC_G)
				{
					// For both RTC types an item stays when its category is isolated or its
					// calculation's mine type is ISOLATED.
					query = query.Where(
						r =>
						r.CompanyIncomeCategory.IsIsolated ||
						r.Calculation.CompanyIncomeMineType.CompanyIncomeMineTypeID == CompanyIncomeMineTypeEnum.ISOLATED);
				}

				if (calculationType == CalculationTypeEnum.RTC_G)
				{
					// Combined with the filter above, RTC_G keeps only items whose category is
					// flagged IsIsolated while the calculation's mine type is not ISOLATED.
					query = query.Where(r => r.Calculation.CompanyIncomeMineType.CompanyIncomeMineTypeID != CompanyIncomeMineTypeEnum.ISOLATED);
				}

				if (calculationType == CalculationTypeEnum.IP_UMUM
				|| calculationType == CalculationTypeEnum.IP_G)
				{
					// IP_UMUM and IP_G keep only items whose calculation mine type is ISOLATED.
					query = query.Where(ci => ci.Calculation.CompanyIncomeMineType.CompanyIncomeMineTypeID == CompanyIncomeMineTypeEnum.ISOLATED);
				}

				if (calculationType == CalculationTypeEnum.BASIC_PPH
				|| calculationType == CalculationTypeEnum.MOVE_PAY)
				{
					// BASIC_PPH and MOVE_PAY drop every item whose IsRefined has a value.
					query = query.Where(cic => cic.IsRefined == null);
				}

				// Menambah rows calculation group berdasarkan item yang terhubung dengan document
				if (calculationType == CalculationTypeEnum.MOVE_PAY)
				{
					// These lists are loaded from the narrowed query. The Sequence 6 and 7 lists
					// keep one item per calculation category through MoreLinq DistinctBy, which
					// runs in memory after the rows are read. The last three lists all hold the
					// same Sequence 1 items.
					var actual = query.Where(ci => ci.Sequence == 5).ToList();
					var pertambangan = query.Where(ci => ci.Sequence == 6).DistinctBy(ci => ci.Calculation.CompanyIncomeCategory.CompanyIncomeCategoryID).ToList();
					var nonPertambangan = query.Where(ci => ci.Sequence == 7).DistinctBy(ci => ci.Calculation.CompanyIncomeCategory.CompanyIncomeCategoryID).ToList();
					var govAgreement = query.Where(ci => ci.Sequence == 1).ToList();
					var tax = query.Where(ci => ci.Sequence == 1).ToList();
					var kk = query.Where(ci => ci.Sequence == 1).ToList();

					// The query restarts from Sequence 0 items, and each list is appended once per
					// element of another list. The Sequence 6 list is added per Sequence 5 item,
					// govAgreement per Sequence 6 item, tax per Sequence 7 item, and kk per tax
					// item. Example: two Sequence 5 items and one distinct Sequence 6 item append
					// that Sequence 6 item twice.
					query = query.Where(ci => ci.Sequence == 0);
					foreach (var action in actual)
						query = query.Concat(pertambangan);
					foreach (var action in pertambangan)
						query = query.Concat(govAgreement);

					foreach (var action in nonPertambangan)
						query = query.Concat(tax);

					foreach (var action in tax)
						query = query.Concat(kk);
				}

				List<object> dataList = new List<object>();
				// Each item is handled on its own. docSeqT starts at 1 and counts the rows written
				// for this item, and trbupotIds collects the Bupot numbers of linked TRIP or RTC
				// entries, which decide which documents count as linked.
				foreach (var item in query)
				{
					var docSeqT = 1;
					List<long?> trbupotIds = new List<long?>();
					// Any exception while collecting Bupot numbers is logged at Info level and
					// swallowed. The item is still written, with trbupotIds as it stood at the
					// failure, which is empty if the first query failed.
					try
					{
						if (item.Sequence == 1)
						{
							// For Sequence 1 items whose group is in this list or whose company is
							// a tax-facility company, the numbers come from TRIPItemValue rows of
							// the same income category and year. For RTC_G they are then replaced
							// by the TRRTCItem numbers of that category and year.
							var calcGroupPks = new[] { 30, 31, 37, 12, 13, 14, 15, 16, 17, 18, 19, 20, 36, 72, 73, 74, 75, 76, 77 };
							if (calcGroupPks.Contains(item.CalculationGroupID)
								|| item.Calculation.Company.IsTaxFacilityCompany)
							{
								trbupotIds = db.Set<TRIPItemValue>()
												.Include(ipi => ipi.TRIPItem)
												.Where(ipi => ipi.TRIPItem.CompanyIncomeCategoryID == item.CompanyIncomeCategoryID
												 && ipi.TRIPItem.TRIP.Calculation.TRYearID == trYearID)
												.Select(ipi => ipi.TRIPItem.BupotNumber).ToList();

								if (calculationType == CalculationTypeEnum.RTC_G)
								{
									trbupotIds = db.Set<TRRTCItem>()
												.Include(rti => rti.TRRTC)
												.Where(rti => rti.TRRTC.CompanyIncomeCategoryID == item.CompanyIncomeCategoryID
												 && rti.TRRTC.TRYearID == trYearID)
												.Select(rti => rti.BupotNumber).ToList();
								}
							}
							else if (item.CompanyIncomeCategory.IsIsolated
							|| new[] { 30, 31 }.ToList().Contains(item.CalculationGroupID))
							{
								// For other Sequence 1 items that pass the isolated-or-group
								// check, only RTC_KKPKP and RTC_KKPKP_BATU_BARA collect numbers,
								// taken from TRRTCItem rows of the same year and calculation
								// group.
								if (calculationType == CalculationTypeEnum.RTC_KKPKP || calculationType == CalculationTypeEnum.RTC_KKPKP_BATU_BARA)
								{
									trbupotIds = db.Set<TRRTCItem>()
												.Include(rti => rti.TRRTC)
												.Where(t => t.TRRTC.TRYearID == trYearID && t.TRRTC.CalculationGroupID == item.CalculationGroupID)
												.Select(rti => rti.BupotNumber).ToList();
								}
							}
						}
						else if (item.Sequence == 3 && item.CalculationGroupID == 79)
						{

							// Items with Sequence 3 in group 79 collect TRIP numbers only for
							// IP_G; for any other type their list stays empty.
							if (calculationType == CalculationTypeEnum.IP_G)
							{
								trbupotIds = db.Set<TRIPItemValue>()
												.Include(ipi => ipi.TRIPItem)
												.Where(ipi => ipi.TRIPItem.CompanyIncomeCategoryID == item.CompanyIncomeCategoryID
												 && ipi.TRIPItem.TRIP.Calculation.TRYearID == trYearID)
												.Select(ipi => ipi.TRIPItem.BupotNumber).ToList();
							}
						}
					}
					catch (Exception e)
					{
						TRCalculationLogicTracer.Info(e);
					}

					// calcGroup supplies the description, mine number and category ID written on
					// every row of the item. When its MineNumber is positive, it is swapped for
					// the single category the query below finds. Single throws
					// InvalidOperationException when zero or several categories match, and that
					// exception is not caught.
					var calcGroup = item.Calculation.CompanyIncomeCategory;
					if (calcGroup.MineNumber > 0)
						calcGroup = db.Set<CompanyIncomeCategory>()
							.Where(cic => cic.CalculationGroupID == cic.CompanyID
								&& cic.CompanyIncomeMineType.MineNumber == item.Calculation.CompanyIncomeCategory.MineNumber)
							.Single();

					// First pass: the year's documents whose Bupot number is linked. docSeqT is a
					// captured local, not a document column, and it is still 1 here, so the
					// condition keeps documents only when the item's Sequence is 1 or lower; for
					// higher Sequences this pass is empty.
					var trbupots = db.Set<TRDocument>().Include(trt => trt.IPItem)
						.Where(t => t.TRYearID == trYearID).Where(dc => docSeqT >= item.CalculationItem.Sequence)
						.Where(t => trbupotIds.Contains(t.BupotNumber)).ToList();

					foreach (TRDocument doc in trbupots)
					{
						// This row shares its template with the main row but binds other
						// arguments. The file-name column is empty, and _5_ and _6_ are empty
						// because string.Format writes null as empty text. _10023_ gets the item
						// ID and _20021_ the item description.
						if (calculationType == CalculationTypeEnum.RTC_KKPKP && item.CalculationItem.Sequence == 2)
						{
							// _20013_ karena dia harus mendapatkan value dari bupotNumber di RTC bukan dari dokumen
							dataList.Add(string.Format("<Row _20013_=\"{0}\" _20013_n=\"{0}\"  _10016_=\"{1}\"  _10017_=\"{3}\" _2_=\"{2}\" _5_=\"{11}\" _6_=\"{12}\" {4}=\"{5}\" {6}=\"{7}\" {8}=\"{9}\" _10022_=\"{10}\" _10023_=\"{13}\" _20021_=\"{14}\"/>",
							docSeqT, item.CalculationItem.CalculationItemCode, calcGroup.Description + " (" + calcGroup.MineNumber + ")", calcGroup.CompanyIncomeCategoryID,
							arrCTSeq[item.CalculationItem.Sequence], 0,
							arrCTSeq[item.CalculationItem.Sequence] + 1, 0,
							arrCTSeq[item.CalculationItem.Sequence] + 2, "",
							doc.TRDocumentID,
							null,
							null,
							item.CalculationItem.CalculationItemID,
							item.CalculationItem.Description,
							0));
						}
						else if (item.CalculationItem.Sequence == 2 && item.CalculationGroupID == 79)
						{

						}
						else
						{
							// Double quotes in the file name become &quot; so the attribute value
							// stays closed.
							dataList.Add(string.Format("<Row _20013_=\"{0}\" _20013_n=\"{0}\"  _10016_=\"{1}\"  _10017_=\"{3}\" _2_=\"{2}\" _5_=\"{11}\" _6_=\"{12}\" {4}=\"{5}\" {6}=\"{7}\" {8}=\"{9}\" _10022_=\"{10}\" _10023_=\"{13}\" _20021_=\"{14}\"/>",
							docSeqT, item.CalculationItem.CalculationItemCode, calcGroup.Description + " (" + calcGroup.MineNumber + ")", calcGroup.CompanyIncomeCategoryID,
							arrCTSeq[item.CalculationItem.Sequence], 0,
							arrCTSeq[item.CalculationItem.Sequence] + 1, 0,
							arrCTSeq[item.CalculationItem.Sequence] + 2, (doc.FileName ?? "").Replace("\"", "&quot;"),
							doc.TRDocumentID,
							doc.BupotNumber,
							item.CalculationItem.CalculationItemID,
							item.CalculationItem.Description,
							0));
						}

						// docSeqT advances after every first-pass document, including those in the
						// Sequence 2, group 79 branch that writes no row, so the numbering skips a
						// value there.
						docSeqT++;
					}

					// When the first pass found no linked document, one placeholder row is written
					// so the item still appears. It sets only the base column to 0 and carries no
					// document ID. The RTC_KKPKP Sequence 2 variant uses a fixed key 24 set to 0
					// and _5_ set to 35 instead of arrCTSeq.
					if (trbupots.Count == 0)
					{
						if (calculationType == CalculationTypeEnum.RTC_KKPKP && item.CalculationItem.Sequence == 2)
						{
							// _20013_ karena dia harus mendapatkan value dari bupotNumber di RTC bukan dari dokumen
							dataList.Add(string.Format("<Row _20013_=\"{0}\" _20013_n=\"{0}\"  _10016_=\"{1}\"  _10017_=\"{3}\" _2_=\"{2}\" _5_=\"{6}\" _6_=\"{7}\" {4}=\"{5}\"/>",
							docSeqT, item.CalculationItem.CalculationItemCode, calcGroup.Description + " (" + calcGroup.MineNumber + ")", calcGroup.CompanyIncomeCategoryID,
							24,
							0,
							35, null, item.CalculationItem.Description));
						}
						else
						{
							dataList.Add(string.Format("<Row _20013_=\"{0}\" _20013_n=\"{0}\"  _10016_=\"{1}\"  _10017_=\"{3}\" _2_=\"{2}\" _5_=\"{6}\" _6_=\"{7}\" {4}=\"{5}\"/>",
							docSeqT, item.CalculationItem.CalculationItemCode, calcGroup.Description + " (" + calcGroup.MineNumber + ")", calcGroup.CompanyIncomeCategoryID,
							arrCTSeq[item.CalculationItem.Sequence],
							0, null, item.CalculationItem.Description));
						}
						// Since the first pass always writes rows or this placeholder and advances
						// docSeqT, it is at least 2 when the next pass starts.
						docSeqT++;
					}

					// Second pass: the year's documents whose Bupot number is not linked. docSeqT
					// now counts the rows already written, so the captured condition admits more.
					// After one row it is 2 and items up to Sequence 2 pass; after three rows it
					// is 4. The list is loaded here, so the later filters run in memory.
					trbupots = db.Set<TRDocument>().Include(trt => trt.IPItem)
						.Where(t => t.TRYearID == trYearID).Where(dc => docSeqT >= item.CalculationItem.Sequence)
						.Where(t => !trbupotIds.Contains(t.BupotNumber)).ToList();

					// For items with Sequence 2 or lower, the unlinked documents are narrowed to
					// one Bupot number. It is the calculation's own number or else a matching
					// IncomeTaxBupot: one naming the calculation's company as recipient, unused,
					// with status ID 2, tax object PPH_25, and whose type's category ID equals the
					// item's CalculationID. When neither yields a number, nothing is narrowed.
					if (item.CalculationItem.Sequence <= 2)
					{
						var bupotNumber = item.Calculation.BupotNumber;
						if (bupotNumber == null)
							bupotNumber = db.Set<IncomeTaxBupot>()
							.Where(ib =>
								ib.IncomeTaxBupotDetail.IncomeTaxBupotDetailCompanies.Where(itbdc =>
									itbdc.CompanyID == item.Calculation.CompanyID
										&& (IncomeTaxBupotDetailCompanyBridge)itbdc.BridgeID == IncomeTaxBupotDetailCompanyBridge.CompanyRecipient)
										.Count() > 0
										&& ib.IsUsed == false
										&& ib.IncomeTaxBupot.BupotStatusID == 2
										&& ib.IncomeTaxBupot.IncomeTaxBupotType.TaxObjectID == (int)TaxObjectEnum.PPH_25
										&& ib.IncomeTaxBupot.IncomeTaxBupotType.CompanyIncomeCategoryID == item.CalculationID)
							.Select(ib => (long?)ib.BupotNumber).FirstOrDefault();

						if (bupotNumber != null)
						{
							trbupots = trbupots.Where(ib => bupotNumber == ib.BupotNumber).ToList();
						}
					}

					// For Sequence 1 items, unlinked documents stay only when their company is the
					// calculation's company. When the estimation category ID is 30 or 31, they are
					// further limited to documents whose IP entry has IPRate 0 or 1 respectively.
					if (item.Sequence == 1)
					{
						trbupots = trbupots.Where(t => t.Company.CompanyID == item.Calculation.CompanyID).ToList();
						if (item.CompanyIncomeCategory.EstimationTaxIncomeCategory != null
						&& item.CompanyIncomeCategory.EstimationTaxIncomeCategory.CompanyIncomeCategoryID == 30)
						{
							trbupots = trbupots.Where(t => t.IPItem.TRIP.IPRate == 0).ToList();
						}
						else if (item.CompanyIncomeCategory.EstimationTaxIncomeCategory != null
						&& item.CompanyIncomeCategory.EstimationTaxIncomeCategory.CompanyIncomeCategoryID == 31)
						{
							trbupots = trbupots.Where(t => t.IPItem.TRIP.IPRate == 1).ToList();
						}
					}
					else if (item.Sequence == 3 && item.CalculationGroupID == 79)
					{
						var query2 = db.Set<TRDocument>().Include(trt => trt.IPItem)
						.Where(t => t.TRYearID == trYearID)
						.Where(d => !trbupotIds.Contains(d.BupotNumber));

						if (calculationType == CalculationTypeEnum.IP_G)
						{
							trbupots = query2.Where(ib => !trbupotIds.Contains(ib.BupotNumber)).ToList();
						}
					}

					// Second-pass rows bind _5_ to the Bupot number, _6_ to the item ID and
					// _10023_ to the description; _20021_ is 1 only for a row written while
					// docSeqT is 1.
					foreach (TRDocument doc in trbupots)
					{
						dataList.Add(string.Format("<Row _20013_=\"{0}\" _20013_n=\"{0}\"  _10016_=\"{1}\"  _10017_=\"{3}\" _2_=\"{2}\" _5_=\"{11}\" _6_=\"{12}\" {4}=\"{5}\" {6}=\"{7}\" {8}=\"{9}\" _10022_=\"{10}\" _10023_=\"{13}\" _20021_=\"{14}\"/>",
							docSeqT, item.CalculationItem.CalculationItemCode, calcGroup.Description + " (" + calcGroup.MineNumber + ")", calcGroup.CompanyIncomeCategoryID,
							arrCTSeq[item.CalculationItem.Sequence], 0,
							arrCTSeq[item.CalculationItem.Sequence] + 1, 0,
							arrCTSeq[item.CalculationItem.Sequence] + 2, (doc.FileName ?? "").Replace("\"", "&quot;"),
							doc.TRDocumentID,
							doc.BupotNumber,
							item.CalculationItem.CalculationItemID,
							item.CalculationItem.Description,
							docSeqT == 1 ? 1 : 0));
						docSeqT++;
					}

					// Third pass, only when the item has linked Bupot numbers. The linked
					// documents are read again under the now larger docSeqT, and for Sequence 1
					// items they are limited to the calculation's company. When none remain, a row
					// with an empty file name and the item ID in _10022_ is written instead.
					if (trbupotIds.Count != 0)
					{
						trbupots = db.Set<TRDocument>().Include(trt => trt.IPItem)
						.Where(t => t.TRYearID == trYearID).Where(dc => docSeqT >= item.CalculationItem.Sequence)
						.Where(t => trbupotIds.Contains(t.BupotNumber)).ToList();

						if (item.Sequence == 1)
						{
							trbupots = trbupots.Where(t => t.Company.CompanyID == item.Calculation.CompanyID).ToList();
						}

						if (trbupots.Count == 0)
						{
							dataList.Add(string.Format("<Row _20013_=\"{0}\" _20013_n=\"{0}\"  _10016_=\"{1}\"  _10017_=\"{3}\" _2_=\"{2}\" {4}=\"{5}\" {6}=\"{7}\" {8}=\"{9}\" _10022_=\"{10}\"/>",
							docSeqT, item.CalculationItem.CalculationItemCode, calcGroup.Description + " (" + calcGroup.MineNumber + ")", calcGroup.CompanyIncomeCategoryID,
							arrCTSeq[item.CalculationItem.Sequence], 0,
							arrCTSeq[item.CalculationItem.Sequence] + 1, 0,
							arrCTSeq[item.CalculationItem.Sequence] + 2, "",
							item.CalculationItem.CalculationItemID));
							docSeqT++;
						}
						foreach (TRDocument doc in trbupots)
						{
							dataList.Add(string.Format("<Row _20013_=\"{0}\" _20013_n=\"{0}\"  _10016_=\"{1}\"  _10017_=\"{3}\" _2_=\"{2}\" _5_=\"{11}\" _6_=\"{12}\" {4}=\"{5}\" {6}=\"{7}\" {8}=\"{9}\" _10022_=\"{10}\" _10023_=\"{13}\" _20021_=\"{14}\"/>",
								docSeqT, item.CalculationItem.CalculationItemCode, calcGroup.Description + " (" + calcGroup.MineNumber + ")", calcGroup.CompanyIncomeCategoryID,
								arrCTSeq[item.CalculationItem.Sequence], 0,
								arrCTSeq[item.CalculationItem.Sequence] + 1, 0,
								arrCTSeq[item.CalculationItem.Sequence] + 2, (doc.FileName ?? "").Replace("\"", "&quot;"),
								doc.TRDocumentID,
								doc.BupotNumber,
								item.CalculationItem.CalculationItemID,
								item.CalculationItem.Description,
								docSeqT == 1 ? 1 : 0));
							docSeqT++;
						}

						docSeqT = 1;
					}
				}

				// The Grid element holds the output of CalculationLogic.CalculationRows() followed
				// by all row strings joined without separators. GridMaster turns that string into
				// the returned GridResult.
				string returns = string.Format("<Grid>{0}<Rows>{1}</Rows></Grid>", CalculationLogic.CalculationRows(), String.Join("", dataList.ToArray()));
				return GridMaster.GetXMLGridFromString(returns, GridMaster.IsReturnsType.String);
			}
		}

		/// <summary>
		/// Returns the same document grid as CreateDocumentXML as a grid session string, built from
		/// GridItem key/value pairs rather than text templates. The item selection and the three
		/// passes match, with these differences. Each document query is ordered by TRDocumentID,
		/// and the Sequence 1 lookup ignores the tax-facility flag. The isolated RTC branch and the
		/// special RTC_KKPKP rows are absent, no document is skipped for Sequence 2 in group 79,
		/// and file names are passed unchanged.
		/// </summary>
		public static async Task<string> GetDocumentXML(IRenveFenDbContext db, int trYearID, string calculationType, LockInfo lockInfo, string[] roles)
		{
			using (TRCalculationLogicTracer.DebugWatch(new string[] { "db", "trYearID", "calculationType", "lockInfo", "roles" }, new object[] { db, trYearID, calculationType, lockInfo, roles }))
			{
				int documentType;
				Dictionary<int, int> arrCTSeq = null;

				documentType = Types.GetCalculationTRObjectType(calculationType, 0);
				if (string.IsNullOrWhiteSpace(calculationType))
					throw new DataException(DataException.ErrorCode.ARGUMENT_NULL);

				switch (calculationType)
				{
					case CalculationTypeEnum.IP_KKPKP:
						arrCTSeq = new Dictionary<int, int>() { { 1, 12 }, { 2, 13 }, { 3, 14 }, { 4, 15 }, { 5, 16 }, { 6, 17 }, { 7, 18 }, { 8, 19 }, { 9, 20 } };
						break;
					case CalculationTypeEnum.IP_G:
						arrCTSeq = new Dictionary<int, int>() { { 1, 30 }, { 2, 31 }, { 3, 32 }, { 4, 33 }, { 5, 34 }, { 6, 35 } };
						break;
					case CalculationTypeEnum.IP_UMUM:
						arrCTSeq = new Dictionary<int, int>() { { 1, 12 }, { 2, 13 }, { 3, 14 }, { 4, 15 }, { 5, 16 }, { 6, 17 }, { 7, 36 } };
						break;
					case CalculationTypeEnum.INVEST_CRDT_USAGE:
						arrCTSeq = new Dictionary<int, int>() { { 1, 90 }, { 2, 91 }, { 3, 92 }, { 4, 93 }, { 5, 94 } };
						break;
					case CalculationTypeEnum.INVEST_CRDT_SUMMARY:
						arrCTSeq = new Dictionary<int, int>() { { 1, 95 }, { 2, 96 }, { 3, 97 }, { 4, 98 }, { 5, 99 } };
						break;
					case CalculationTypeEnum.TAX_PAYABLE_GENERALIZED:
						arrCTSeq = new Dictionary<int, int>() { { 1, 24 }, { 2, 25 }, { 3, 26 }, { 4, 27 }, { 5, 28 }, { 6, 29 } };
						break;
					case CalculationTypeEnum.COMBINE_CALC:
						arrCTSeq = new Dictionary<int, int>() { { 1, 37 } };
						break;
					case CalculationTypeEnum.BASIC_PPH:
						arrCTSeq = new Dictionary<int, int>() { { 1, 72 }, { 2, 73 }, { 3, 74 }, { 4, 75 }, { 5, 76 }, { 6, 77 } }; // PK
						break;
					case CalculationTypeEnum.MOVE_PAY:
						arrCTSeq = new Dictionary<int, int>() { { 1, 78 }, { 2, 79 }, { 3, 80 }, { 4, 81 }, { 5, 82 }, { 6, 83 } };
						break;
					default:
						break;
				}

				var query = CalculationLogic.GetQueryCalculationItemTaxByType(db, calculationType, lockInfo, roles, CalculationItemLogic.VisibilityModeEnum.Standard);
				query = query.Where(r => r.CompanyIncomeCategory.HasMiningIncome == true && r.CompanyIncomeCategory.MineNumber > 0);

				// filter for Bupot
				if (calculationType == CalculationTypeEnum.RTC_KKPKP || calculationType == CalculationTypeEnum.RTC_G)
				{
					query = query.Where(
						r =>
							r.CompanyIncomeCategory.IsIsolated ||
							r.Calculation.CompanyIncomeMineType.CompanyIncomeMineTypeID == CompanyIncomeMineTypeEnum.ISOLATED);
				}

				if (calculationType == CalculationTypeEnum.RTC_G)
				{
					query = query.Where(r => r.Calculation.CompanyIncomeMineType.CompanyIncomeMineTypeID != CompanyIncomeMineTypeEnum.ISOLATED);
				}

				if (calculationType == CalculationTypeEnum.IP_UMUM
				|| calculationType == CalculationTypeEnum.IP_G)
				{
					query = query.Where(ci => ci.Calculation.CompanyIncomeMineType.CompanyIncomeMineTypeID == CompanyIncomeMineTypeEnum.ISOLATED);
				}

				if (calculationType == CalculationTypeEnum.BASIC_PPH
				|| calculationType == CalculationTypeEnum.MOVE_PAY)
				{
					query = query.Where(cic => cic.IsRefined == null);
				}

				// Menambah rows calculation group berdasarkan item yang terhubung dengan document
				if (calculationType == CalculationTypeEnum.MOVE_PAY)
				{
					var actual = query.Where(ci => ci.Sequence == 5).ToList();
					var pertambangan = query.Where(ci => ci.Sequence == 6).DistinctBy(ci => ci.Calculation.CompanyIncomeCategory.CompanyIncomeCategoryID).ToList();
					var nonPertambangan = query.Where(ci => ci.Sequence == 7).DistinctBy(ci => ci.Calculation.CompanyIncomeCategory.CompanyIncomeCategoryID).ToList();
					var govAgreement = query.Where(ci => ci.Sequence == 1).ToList();
					var tax = query.Where(ci => ci.Sequence == 1).ToList();
					var kk = query.Where(ci => ci.Sequence == 1).ToList();

					query = query.Where(ci => ci.Sequence == 0);
					foreach (var action in actual)
						query = query.Concat(pertambangan);
					foreach (var action in pertambangan)
						query = query.Concat(govAgreement);

					foreach (var action in nonPertambangan)
						query = query.Concat(tax);

					foreach (var action in tax)
						query = query.Concat(kk);
				}

				List<Data.Grid.GridItem> data = new List<Data.Grid.GridItem>();
				foreach (var item in query)
				{
					var docSeqT = 1;
					List<long?> trbupotIds = new List<long?>();
					try
					{
						if (item.Sequence == 1)
						{
							var calcGroupPks = new[] { 30, 31, 37, 12, 13, 14, 15, 16, 17, 18, 19, 20, 36, 72, 73, 74, 75, 76, 77 };
							if (calcGroupPks.Contains(item.CalculationGroupID))
							{
								trbupotIds = db.Set<TRIPItemValue>()
												.Include(ipi => ipi.TRIPItem)
												.Where(ipi => ipi.TRIPItem.CompanyIncomeCategoryID == item.CompanyIncomeCategoryID
												 && ipi.TRIPItem.TRIP.Calculation.TRYearID == trYearID)
												.Select(ipi => ipi.TRIPItem.BupotNumber).ToList();

								if (calculationType == CalculationTypeEnum.RTC_G)
								{
									trbupotIds = db.Set<TRRTCItem>()
												.Include(rti => rti.TRRTC)
												.Where(rti => rti.TRRTC.CompanyIncomeCategoryID == item.CompanyIncomeCategoryID
												 && rti.TRRTC.TRYearID == trYearID)
												.Select(rti => rti.BupotNumber).ToList();
								}
							}
						}
						else if (item.Sequence == 3 && item.CalculationGroupID == 79)
						{

							if (calculationType == CalculationTypeEnum.IP_G)
							{
								trbupotIds = db.Set<TRIPItemValue>()
												.Include(ipi => ipi.TRIPItem)
												.Where(ipi => ipi.TRIPItem.CompanyIncomeCategoryID == item.CompanyIncomeCategoryID
												 && ipi.TRIPItem.TRIP.Calculation.TRYearID == trYearID)
												.Select(ipi => ipi.TRIPItem.BupotNumber).ToList();
							}
						}
					}
					catch (Exception e)
					{
						TRCalculationLogicTracer.Info(e);
					}

					var calcGroup = item.Calculation.CompanyIncomeCategory;
					if (calcGroup.MineNumber > 0)
						calcGroup = db.Set<CompanyIncomeCategory>()
							.Where(cic => cic.CalculationGroupID == cic.CompanyID
								&& cic.CompanyIncomeMineType.MineNumber == item.Calculation.CompanyIncomeCategory.MineNumber)
							.Single();

					// Ordering by TRDocumentID makes docSeqT follow ascending document IDs, so the
					// row numbers of an item are stable between calls.
					var trbupots = db.Set<TRDocument>().Include(trt => trt.IPItem)
						.Where(t => t.TRYearID == trYearID).Where(dc => docSeqT >= item.CalculationItem.Sequence)
						.Where(t => trbupotIds.Contains(t.BupotNumber)).OrderBy(t => t.TRDocumentID).ToList();

					foreach (TRDocument doc in trbupots)
					{
						// Each GridItem is built from AsIndex pairs: string keys for the named
						// columns and the numeric keys base, base + 1 and base + 2 from arrCTSeq.
						// _10022_ and _1_ both carry the document ID, while _5_ and _10023_ are
						// null.
						data.Add(new Data.Grid.GridItem(new[] {
							"_20013_".AsIndex(docSeqT),
							"_20013_n".AsIndex(docSeqT),
							"_10016_".AsIndex(item.CalculationItem.CalculationItemCode),
							"_10017_".AsIndex(calcGroup.CompanyIncomeCategoryID),
							"_2_".AsIndex(calcGroup.Description + " (" + calcGroup.MineNumber + ")"),
							"_5_".AsIndex(null),
							"_6_".AsIndex(item.CalculationItem.Description),
							arrCTSeq[item.CalculationItem.Sequence].AsIndex(0),
							(arrCTSeq[item.CalculationItem.Sequence] + 1).AsIndex(0),
							(arrCTSeq[item.CalculationItem.Sequence] + 2).AsIndex(doc.FileName),
							"_10022_".AsIndex(doc.TRDocumentID),
							"_1_".AsIndex(doc.TRDocumentID),
							"_10023_".AsIndex(null),
							"_20021_".AsIndex(item.CalculationItem.CalculationItemID),
					}));
						docSeqT++;
					}

					if (trbupots.Count == 0)
					{
						// The first-pass placeholder has no document columns; only the base key is
						// set to 0, and there is no RTC-specific variant.
						data.Add(new Data.Grid.GridItem(new[] {
							"_20013_".AsIndex( docSeqT),
							"_20013_n".AsIndex(docSeqT),
							"_10016_".AsIndex(item.CalculationItem.CalculationItemCode),
							"_10017_".AsIndex(calcGroup.CompanyIncomeCategoryID),
							"_2_".AsIndex(calcGroup.Description + " (" + calcGroup.MineNumber + ")"),
							"_5_".AsIndex(null),
							"_6_".AsIndex(item.CalculationItem.Description),
							arrCTSeq[item.CalculationItem.Sequence].AsIndex(0),
					}));
						docSeqT++;
					}

					// As in CreateDocumentXML, docSeqT already counts this item's rows, so the
					// condition admits higher Sequences than it did in the first pass.
					trbupots = db.Set<TRDocument>().Include(trt => trt.IPItem)
						.Where(t => t.TRYearID == trYearID).Where(dc => docSeqT >= item.CalculationItem.Sequence)
						.Where(t => !trbupotIds.Contains(t.BupotNumber)).OrderBy(t => t.TRDocumentID).ToList();

					if (item.CalculationItem.Sequence <= 2)
					{
						var BupotNumber = item.Calculation.BupotNumber;
						if (BupotNumber == null)
							BupotNumber = db.Set<IncomeTaxBupot>()
								.Where(ib =>
									ib.IncomeTaxBupotDetail.IncomeTaxBupotDetailCompanies.Where(itbdc =>
										itbdc.CompanyID == item.Calculation.CompanyID
											&& (IncomeTaxBupotDetailCompanyBridge)itbdc.BridgeID == IncomeTaxBupotDetailCompanyBridge.CompanyRecipient)
											.Count() > 0
											&& ib.IsUsed == false
											&& ib.IncomeTaxBupot.BupotStatusID == 2
											&& ib.IncomeTaxBupot.IncomeTaxBupotType.TaxObjectID == (int)TaxObjectEnum.PPH_25
											&& ib.IncomeTaxBupot.IncomeTaxBupotType.CompanyIncomeCategoryID == item.CalculationID)
								.Select(ib => (long?)ib.BupotNumber).FirstOrDefault();

						if (BupotNumber != null)
							trbupots = trbupots.Where(ib => BupotNumber == ib.BupotNumber).ToList();
					}

					if (item.Sequence == 1)
					{
						trbupots = trbupots.Where(t => t.Company.CompanyID == item.Calculation.CompanyID).ToList();
						if (item.CompanyIncomeCategory.EstimationTaxIncomeCategory != null
						&& item.CompanyIncomeCategory.EstimationTaxIncomeCategory.CompanyIncomeCategoryID == 30)
						{
							trbupots = trbupots.Where(t => t.IPItem.TRIP.IPRate == 0).ToList();
						}
						else if (item.CompanyIncomeCategory.EstimationTaxIncomeCategory != null
						&& item.CompanyIncomeCategory.EstimationTaxIncomeCategory.CompanyIncomeCategoryID == 31)
						{
							trbupots = trbupots.Where(t => t.IPItem.TRIP.IPRate == 1).ToList();
						}
					}
					else if (item.Sequence == 3 && item.CalculationGroupID == 79)
					{
						var query2 = db.Set<TRDocument>().Include(trt => trt.IPItem)
						.Where(t => t.TRYearID == trYearID)
						.Where(d => !trbupotIds.Contains(d.BupotNumber)).OrderBy(t => t.TRDocumentID);

						if (calculationType == CalculationTypeEnum.IP_G)
						{
							trbupots = query2.Where(ib => !trbupotIds.Contains(ib.BupotNumber)).ToList();
						}
					}

					foreach (TRDocument doc in trbupots)
					{
						data.Add(new Data.Grid.GridItem(new[] {
								"_20013_".AsIndex(	docSeqT),
								"_20013_n".AsIndex(	docSeqT),
								"_10016_".AsIndex(item.CalculationItem.CalculationItemCode),
								"_10017_".AsIndex(calcGroup.CompanyIncomeCategoryID),
								"_2_".AsIndex(calcGroup.Description + " (" + calcGroup.MineNumber + ")"),
								"_5_".AsIndex(	null),
								"_6_".AsIndex(item.CalculationItem.Description),
								arrCTSeq[item.CalculationItem.Sequence].AsIndex(0),
								(arrCTSeq[item.CalculationItem.Sequence] + 1).AsIndex(0),
								(arrCTSeq[item.CalculationItem.Sequence] + 2).AsIndex(doc.FileName),
								"_10022_".AsIndex(	doc.TRDocumentID),
								"_1_".AsIndex(	doc.TRDocumentID),
								"_10023_".AsIndex(	null),
								"_20021_".AsIndex(item.CalculationItem.CalculationItemID),
						}));
						docSeqT++;
					}

					if (trbupotIds.Count != 0)
					{
						trbupots = db.Set<TRDocument>().Include(trt => trt.IPItem)
						.Where(t => t.TRYearID == trYearID).Where(dc => docSeqT >= item.CalculationItem.Sequence)
						.Where(t => trbupotIds.Contains(t.BupotNumber)).OrderBy(t => t.TRDocumentID).ToList();

						if (item.Sequence == 1)
						{
							trbupots = trbupots.Where(t => t.Company.CompanyID == item.Calculation.CompanyID).ToList();
						}

						if (trbupots.Count == 0)
						{
							// In this placeholder _10022_ and _1_ hold the item ID instead of a
							// document ID, and the file-name key is null.
							data.Add(new Data.Grid.GridItem(new[] {
								"_20013_".AsIndex(	docSeqT),
								"_20013_n".AsIndex(	docSeqT),
								"_10016_".AsIndex(item.CalculationItem.CalculationItemCode),
								"_10017_".AsIndex(calcGroup.CompanyIncomeCategoryID),
								"_2_".AsIndex(calcGroup.Description + " (" + calcGroup.MineNumber + ")"),
								"_5_".AsIndex(	null),
								"_6_".AsIndex(item.CalculationItem.Description),
								arrCTSeq[item.CalculationItem.Sequence].AsIndex(0),
								(arrCTSeq[item.CalculationItem.Sequence] + 1).AsIndex(0),
								(arrCTSeq[item.CalculationItem.Sequence] + 2).AsIndex(null),
								"_10022_".AsIndex(	item.CalculationItem.CalculationItemID),
								"_1_".AsIndex(	item.CalculationItem.CalculationItemID),
							}));
							docSeqT++;
						}
						foreach (TRDocument doc in trbupots)
						{
							data.Add(new Data.Grid.GridItem(new[] {
								"_20013_".AsIndex(docSeqT),
								"_20013_n".AsIndex(docSeqT),
								"_10016_".AsIndex(item.CalculationItem.CalculationItemCode),
								"_10017_".AsIndex(	calcGroup.CompanyIncomeCategoryID),
								"_2_".AsIndex(calcGroup.Description + " (" + calcGroup.MineNumber + ")"),
								"_5_".AsIndex(	null),
								"_6_".AsIndex(item.CalculationItem.Description),
								arrCTSeq[item.CalculationItem.Sequence].AsIndex(0),
								(arrCTSeq[item.CalculationItem.Sequence] + 1).AsIndex(0),
								(arrCTSeq[item.CalculationItem.Sequence] + 2).AsIndex(doc.FileName),
								"_10022_".AsIndex(	doc.TRDocumentID),
								"_1_".AsIndex(	doc.TRDocumentID),
								"_10023_".AsIndex(null),
								"_20021_".AsIndex(item.CalculationItem.CalculationItemID),
							}));
							docSeqT++;
						}

						docSeqT = 1;
					}
				}

				// GridSessionCreator.CreateSession turns the collected items into the returned
				// string.
				Data.Grid.GridSessionCreator session = new Data.Grid.GridSessionCreator();

				string xml = session.CreateSession(data);

				return xml;
			}
		}

		/// <summary>
		/// Appends one comment to the thread identified by year, calculation type, group and
		/// optional item, creating an open TRReviewComment header (IsClosed 0) on first use. No
		/// lock check is made. For BASIC_PPH on a context whose runtime type is named
		/// ExternalPPH21QueryDbContext, the method calls itself on SourceDbContext after saving,
		/// repeating the find-or-create and append there. The recursion ends at a context whose
		/// type name differs.
		/// </summary>
		public static async Task AddReviewComment(
			IRenveFenDbContext db, int trYearID, string calculationType, int calculationGroupID,
			long? calculationItemID, string comment, LockInfo lockInfo)
		{
			using (TRCalculationLogicTracer.DebugWatch(new string[] { "db", "trYearID", "calculationType", "calculationGroupID", "calculationItemID", "comment", "lockInfo" }, new object[] { db, trYearID, calculationType, calculationGroupID, calculationItemID, comment, lockInfo }))
			{
				var trReviewComments = db.Set<TRReviewComment>()
					.Where(trr => trr.TRYearID == trYearID
						&& trr.CalculationType == calculationType
						&& trr.CalculationGroupID == calculationGroupID &&
						trr.CalculationItemID == calculationItemID);

				// The four key values identify one thread; the first matching header is reused,
				// read synchronously.
				var trReviewComment = trReviewComments.FirstOrDefault();


				if (trReviewComment == null)
				{
					trReviewComment = new TRReviewComment()
					{
						TRYearID = trYearID,
						CalculationType = calculationType,
						CalculationGroupID = calculationGroupID,
						CalculationItemID = calculationItemID,
						IsClosed = 0,
					};

					db.Set<TRReviewComment>().Add(trReviewComment);
				}

				TRReviewCommentItem trReviewCommentItem = new TRReviewCommentItem();

				trReviewCommentItem.TRReviewComment = trReviewComment;
				// The new item's Sequence is one more than the highest non-null Sequence in the
				// header, with DefaultIfEmpty supplying 0 when there is none. Example: sequences
				// 1, 2 and null give 3, and a new header gives 1. GetReviewCommentXML chains items
				// through these consecutive numbers.
				trReviewCommentItem.Sequence = trReviewComment.TRReviewCommentItems
								.Where(r => r.Sequence.HasValue).Select(r => r.Sequence.Value).DefaultIfEmpty().Max() + 1;

				// The current SSO user name and local DateTime.Now fill all four audit fields, so
				// the inserted and updated values start out equal.
				string auditUser = SSOAdapter.GetCurrentSSOUser().UserName;

				trReviewCommentItem.AuditDateInserted = DateTime.Now;
				trReviewCommentItem.AuditDateUpdated = trReviewCommentItem.AuditDateInserted;
				trReviewCommentItem.AuditUserInserted = auditUser;
				trReviewCommentItem.AuditUserUpdated = trReviewCommentItem.AuditUserInserted;
				trReviewCommentItem.Comment = comment;

				db.Set<TRReviewCommentItem>().Add(trReviewCommentItem);

				await db.SaveChangesAsync();

				// The check compares the runtime type name as a string, so only a context class
				// named exactly ExternalPPH21QueryDbContext takes this path, and the cast below
				// depends on it.
				if (calculationType == CalculationTypeEnum.BASIC_PPH && db.GetType().Name == "ExternalPPH21QueryDbContext")
				{
					var db2 = (RenveFen.Framework.Data.ExternalPPH21QueryDbContext)db;
					await TRCalculationLogic.AddReviewComment(db2.SourceDbContext, trYearID, calculationType, calculationGroupID, calculationItemID, comment, lockInfo);
				}
				int objectTypeID = Types.GetCalculationTRObjectType(calculationType, calculationGroupID);

				LockLogic.DataChanged(trYearID, objectTypeID, lockInfo.SessionID);
			}
		}

		/// <summary>
		/// Changes the text of one comment item by ID and throws REVIEW_COMMENT_ITEM_NOT_FOUND when
		/// it does not exist. The thread key is read from the item's header, so the external mirror
		/// and the change notice use the stored year, type, group and item. No lock check is made.
		/// </summary>
		public static async Task UpdateReviewComment(IRenveFenDbContext db, long trReviewCommentItemID, string comment, LockInfo lockInfo)
		{
			using (TRCalculationLogicTracer.DebugWatch(new string[] { "db", "trReviewCommentItemID", "comment", "lockInfo" }, new object[] { db, trReviewCommentItemID, comment, lockInfo }))
			{
				var item = await db.Set<TRReviewCommentItem>().IncludeAuditFields()
					.Where(r => r.TRReviewCommentItemID == trReviewCommentItemID).FirstOrDefaultAsync();

				if (item == null)
					throw new TRDataException(TRDataException.ErrorCode.REVIEW_COMMENT_ITEM_NOT_FOUND, trReviewCommentItemID);
				item.Comment = comment;

				int trYearID = item.TRReviewComment.TRYearID;
				int calculationGroupID = item.TRReviewComment.CalculationGroupID;
				long? calculationItemID = item.TRReviewComment.CalculationItemID;
				string calculationType = item.TRReviewComment.CalculationType;

				if (calculationType == CalculationTypeEnum.BASIC_PPH && db.GetType().Name == "ExternalPPH21QueryDbContext")
				{
					var db2 = (RenveFen.Framework.Data.ExternalPPH21QueryDbContext)db;
					var sourceDb = db2.SourceDbContext;
					var trReviewComments = sourceDb.Set<TRReviewComment>()
						.Where(trr => trr.TRYearID == trYearID
							&& trr.CalculationType == calculationType
							&& trr.CalculationGroupID == calculationGroupID &&
							trr.CalculationItemID == calculationItemID);

					var trReviewComment = trReviewComments.FirstOrDefault();


					// When the source context has no thread with this key yet, an open header with
					// the same key is created there.
					if (trReviewComment == null)
					{
						trReviewComment = new TRReviewComment()
						{
							TRYearID = trYearID,
							CalculationType = calculationType,
							CalculationGroupID = calculationGroupID,
							CalculationItemID = calculationItemID,
							IsClosed = 0,
						};

						sourceDb.Set<TRReviewComment>().Add(trReviewComment);
					}

					// The mirror item is found by equal Sequence in the source thread. When none
					// exists, a new item is appended with the source thread's next Sequence, which
					// need not match. A source thread with sequences 1 and 2 gets 3 even if the
					// edited item has Sequence 5.
					var sourceItem = trReviewComment.TRReviewCommentItems.FirstOrDefault(r => r.Sequence == item.Sequence);
					if (sourceItem != null)
					{
						sourceItem.Comment = comment;
					}
					else
					{
						TRReviewCommentItem trReviewCommentItem = new TRReviewCommentItem();

						trReviewCommentItem.TRReviewComment = trReviewComment;
						trReviewCommentItem.Sequence = trReviewComment.TRReviewCommentItems
										.Where(r => r.Sequence.HasValue).Select(r => r.Sequence.Value).DefaultIfEmpty().Max() + 1;

						string auditUser = SSOAdapter.GetCurrentSSOUser().UserName;

						trReviewCommentItem.AuditDateInserted = DateTime.Now;
						trReviewCommentItem.AuditDateUpdated = trReviewCommentItem.AuditDateInserted;
						trReviewCommentItem.AuditUserInserted = auditUser;
						trReviewCommentItem.AuditUserUpdated = trReviewCommentItem.AuditUserInserted;
						trReviewCommentItem.Comment = comment;

						sourceDb.Set<TRReviewCommentItem>().Add(trReviewCommentItem);
					}

					await sourceDb.SaveChangesAsync();
				}

				int objectTypeID = Types.GetCalculationTRObjectType(calculationType, calculationGroupID);

				// In the external PPH21 case the edited text is copied to the item with the same
				// Sequence in the source context, or appended there when none exists, and saved
				// first. Then the edit on db is saved.
				await db.SaveChangesAsync();

				LockLogic.DataChanged(trYearID, objectTypeID, lockInfo.SessionID);
			}
		}

		/// <summary>
		/// Opens or closes a thread by setting IsClosed to 1 for true and 0 for false. Closing a
		/// thread with no header throws REVIEW_COMMENT_HAS_NO_COMMENTS. Reopening a missing thread
		/// changes nothing, yet still saves and sends the change notice. The external PPH21 context
		/// is not mirrored here.
		/// </summary>
		public static async Task SetReviewCommentState(IRenveFenDbContext db,
				int trYearID, string calculationType, int calculationGroupID,
				long? calculationItemID, bool state, LockInfo lockInfo)
		{
			using (TRCalculationLogicTracer.DebugWatch(new string[] { "db", "trYearID", "calculationType", "calculationGroupID", "calculationItemID", "state", "lockInfo" }, new object[] { db, trYearID, calculationType, calculationGroupID, calculationItemID, state, lockInfo }))
			{
				var trReviewComment = await db.Set<TRReviewComment>().IncludeAuditFields()
					.Where(r => r.TRYearID == trYearID
						&& r.CalculationType == calculationType
						&& r.CalculationGroupID == calculationGroupID &&
						r.CalculationItemID == calculationItemID).FirstOrDefaultAsync();

				if (trReviewComment == null && state)
					throw new TRDataException(TRDataException.ErrorCode.REVIEW_COMMENT_HAS_NO_COMMENTS);

				if (trReviewComment != null)
					trReviewComment.IsClosed = state ? 1 : 0;

				int objectTypeID = Types.GetCalculationTRObjectType(calculationType, calculationGroupID);

				await db.SaveChangesAsync();

				LockLogic.DataChanged(trYearID, objectTypeID, lockInfo.SessionID);
			}
		}

		/// <summary>
		/// Deletes the item with the highest Sequence from a thread; a missing header or an empty
		/// thread throws REVIEW_COMMENT_HAS_NO_COMMENTS. No lock check is made.
		/// </summary>
		public static async Task DeleteLastReviewComment(
			IRenveFenDbContext db, int trYearID, string calculationType, int calculationGroupID,
			long? calculationItemID, LockInfo lockInfo)
		{
			using (TRCalculationLogicTracer.DebugWatch(new string[] { "db", "trYearID", "calculationType", "calculationGroupID", "calculationItemID", "lockInfo" }, new object[] { db, trYearID, calculationType, calculationGroupID, calculationItemID, lockInfo }))
			{
				var trReviewComment = await db.Set<TRReviewComment>().IncludeAuditFields()
					.Where(r => r.TRYearID == trYearID
						&& r.CalculationType == calculationType
						&& r.CalculationGroupID == calculationGroupID &&
						r.CalculationItemID == calculationItemID).FirstOrDefaultAsync();

				if (trReviewComment == null || trReviewComment.TRReviewCommentItems.Count == 0)
					throw new TRDataException(TRDataException.ErrorCode.REVIEW_COMMENT_HAS_NO_COMMENTS);

				// Sorting reads Sequence.Value, so an item whose Sequence is null throws
				// InvalidOperationException here.
				TRReviewCommentItem lastComment = trReviewComment.TRReviewCommentItems.OrderByDescending(r => r.Sequence.Value).FirstOrDefault();

				if (lastComment == null)
					throw new TRDataException(TRDataException.ErrorCode.REVIEW_COMMENT_HAS_NO_COMMENTS);

				db.Set<TRReviewCommentItem>().Remove(lastComment);

				// db2 is the same object as db, cast to ExternalPPH21QueryDbContext. The header
				// lookup, the possible Add and the Remove below therefore all act on db itself,
				// and db2.SaveChangesAsync saves the removal before the final save runs.
				if (calculationType == CalculationTypeEnum.BASIC_PPH && db.GetType().Name == "ExternalPPH21QueryDbContext")
				{
					var db2 = (RenveFen.Framework.Data.ExternalPPH21QueryDbContext)db;
					var trReviewComments = db2.Set<TRReviewComment>()
						.Where(trr => trr.TRYearID == trYearID
							&& trr.CalculationType == calculationType
							&& trr.CalculationGroupID == calculationGroupID &&
							trr.CalculationItemID == calculationItemID);

					var trReviewComment2 = trReviewComments.FirstOrDefault();


					if (trReviewComment2 == null)
					{
						trReviewComment2 = new TRReviewComment()
						{
							TRYearID = trYearID,
							CalculationType = calculationType,
							CalculationGroupID = calculationGroupID,
							CalculationItemID = calculationItemID,
							IsClosed = 0,
						};

						db2.Set<TRReviewComment>().Add(trReviewComment2);
					}

					db2.Set<TRReviewCommentItem>().Remove(lastComment);

					await db2.SaveChangesAsync();
				}

				int objectTypeID = Types.GetCalculationTRObjectType(calculationType, calculationGroupID);

				await db.SaveChangesAsync();

				LockLogic.DataChanged(trYearID, objectTypeID, lockInfo.SessionID);
			}
		}

		/// <summary>
		/// Returns all items of one thread as six-column rows: comment, update date, update user,
		/// Image, Image2 and item ID. Items are loaded with ToListAsync and projected in memory. No
		/// sorting is applied, so rows keep the order the database returns.
		/// </summary>
		internal static async Task<GridResult> CreateReviewCommentXML(IRenveFenDbContext db, int trYearID, string calculationType, int calculationGroupID, long? calculationItemID, LockInfo lockInfo, string[] roles)
		{
			using (TRCalculationLogicTracer.DebugWatch(new string[] { "db", "trYearID", "calculationType", "calculationGroupID", "calculationItemID", "lockInfo", "roles" }, new object[] { db, trYearID, calculationType, calculationGroupID, calculationItemID, lockInfo, roles }))
			{
				var query = db.Set<TRReviewCommentItem>()
					.Where(r => r.TRReviewComment.TRYearID == trYearID &&
					r.TRReviewComment.CalculationType == calculationType &&
					r.TRReviewComment.CalculationGroupID == calculationGroupID &&
					r.TRReviewComment.CalculationItemID == calculationItemID);

				query = query.Where(r => r.TRReviewComment.CalculationGroupID == calculationGroupID);

				// When no item ID is given, only headers without an item ID match, so group-level
				// threads never mix with item-level ones.
				if (calculationItemID.HasValue)
					query = query.Where(r => r.TRReviewComment.CalculationItemID == calculationItemID);
				else
					query = query.Where(r => r.TRReviewComment.CalculationItemID == null);

				query = query.IncludeAuditFields();

				Func<TRReviewCommentItem, object>[] projection = new Func<TRReviewCommentItem, object>[]
				{
					r => r.Comment,
					r => r.AuditDateUpdated,
					r => r.AuditUserUpdated,
					r => r.Image,
					r => r.Image2,
					r => r.TRReviewCommentItemID,
				};

				List<object[]> data = (await query.ToListAsync())
					.Select(r => projection.Select(column => column(r)).ToArray())
					.ToList();

				return new GridResult(projection.Length, data);
			}
		}

		/// <summary>
		/// Returns one thread as an XML tree. Each item's parent key is the ID of the item in the
		/// same header whose Sequence is exactly one lower, so items form a chain. IDs 10, 11 and
		/// 15 with sequences 1, 2 and 3 get no parent, 10 and 11. A gap such as sequences 1 and 3
		/// leaves the later item without a parent item. Columns and Captions come from the
		/// CALC_REVIEW_COMMENT grid definitions.
		/// </summary>
		public static async Task<string> GetReviewCommentXML(IRenveFenDbContext db, int trYearID, string calculationType, int calculationGroupID, long? calculationItemID, LockInfo lockInfo, string[] roles)
		{
			using (TRCalculationLogicTracer.DebugWatch(new string[] { "db", "trYearID", "calculationType", "calculationGroupID", "calculationItemID", "lockInfo", "roles" }, new object[] { db, trYearID, calculationType, calculationGroupID, calculationItemID, lockInfo, roles }))
			{
				var query = db.Set<TRReviewCommentItem>()
					.Where(r => r.TRReviewComment.TRYearID == trYearID &&
					r.TRReviewComment.CalculationType == calculationType &&
					r.TRReviewComment.CalculationGroupID == calculationGroupID &&
					r.TRReviewComment.CalculationItemID == calculationItemID);

				query = query.Where(r => r.TRReviewComment.CalculationGroupID == calculationGroupID);

				if (calculationItemID.HasValue)
					query = query.Where(r => r.TRReviewComment.CalculationItemID == calculationItemID);
				else
					query = query.Where(r => r.TRReviewComment.CalculationItemID == null);

				query = query.IncludeAuditFields();

				var commentsToMap = query.Select(
					c => new Common.Data.TreeParam(
						c.TRReviewCommentItemID,
						c.TRReviewComment.TRReviewCommentItems
							.Where(ri => ri.Sequence == c.Sequence - 1)
							.Select(ri => ri.TRReviewCommentItemID)
							.FirstOrDefault(),
						new object[]
						{
							c.Comment,
							c.AuditDateUpdated,
							c.AuditUserUpdated,
							c.Image,
							c.Image2,
							c.TRReviewCommentItemID,
						}))
					.ToList();

				// The comparers order siblings by item Sequence and parents by header Sequence,
				// counting null as 0. They cast TreeParam.Current and Parent to the entity types,
				// so any other object there throws InvalidCastException as soon as a comparison
				// runs.
				var parentSortCompareer = Comparer<Common.Data.TreeParam>.Create((tp1, tp2) => ((TRReviewComment)tp1.Parent).Sequence.GetValueOrDefault().CompareTo(((TRReviewComment)tp2.Parent).Sequence.GetValueOrDefault()));
				var sortCompareer = Comparer<Common.Data.TreeParam>.Create((tp1, tp2) => ((TRReviewCommentItem)tp1.Current).Sequence.GetValueOrDefault().CompareTo(((TRReviewCommentItem)tp2.Current).Sequence.GetValueOrDefault()));
				var obj = new Common.TreeMapper().MapTree<Common.Data.TreeParam, object[]>(commentsToMap, null, sortCompareer, parentSortCompareer);
				var xmlElems = Common.XmlHelpers.ObjectToXML(obj);

				Common.XmlHelpers.AddElement(xmlElems, "Columns", GridMaster.GetColumns("CALC_REVIEW_COMMENT_COLUMNS", db));
				Common.XmlHelpers.AddElement(xmlElems, "Captions", GridMaster.GetCaptions("CALC_REVIEW_COMMENT_CAPTIONS", db));
				Common.XmlHelpers.AddElement(xmlElems, "RowsCount", commentsToMap.Count);

				var xml = Common.XmlHelpers.XmlStreamedElements(xmlElems);
				return xml.ToString(SaveOptions.DisableFormatting);
			}
		}

		/// <summary>
		/// Lists every comment item of the year as seven-column rows. The first column joins year,
		/// calculation type, group and item with dots, and a missing item gives 0. Example: year 7,
		/// type ABC, group 12 and no item give 7.ABC.12.0. Items of all threads come back mixed and
		/// unsorted.
		/// </summary>
		internal static async Task<GridResult> CreateAllReviewCommentXML(IRenveFenDbContext db, int trYearID, LockInfo lockInfo)
		{
			using (TRCalculationLogicTracer.DebugWatch(new string[] { "db", "trYearID", "lockInfo" }, new object[] { db, trYearID, lockInfo }))
			{
				var query = db.Set<TRReviewCommentItem>()
							.Where(r => r.TRReviewComment.TRYearID == trYearID);

				query = query.IncludeAuditFields();

				Func<TRReviewCommentItem, object>[] projection = new Func<TRReviewCommentItem, object>[]
				{
					r =>
						r.TRReviewComment.TRYearID + "." +
						r.TRReviewComment.CalculationType + "." +
						r.TRReviewComment.CalculationGroupID.ToString() + "." +
						r.TRReviewComment.CalculationItemID.GetValueOrDefault().ToString(),
					r => r.Comment,
					r => r.AuditDateUpdated,
					r => r.AuditUserUpdated,
					r => r.Image,
					r => r.Image2,
					r => r.TRReviewCommentItemID,
				};

				List<object[]> data = (await query.ToListAsync())
					.Select(r => projection.Select(column => column(r)).ToArray())
					.ToList();

				return new GridResult(projection.Length, data);
			}
		}

		/// <summary>
		/// Returns all comment items of the year as an XML tree in which each item's parent key is
		/// its header's ID. Items are thus grouped under their thread rather than chained by
		/// Sequence as in GetReviewCommentXML. The first value is the same dotted key as in
		/// CreateAllReviewCommentXML. The XML gets Columns and RowsCount but no Captions element.
		/// </summary>
		public static async Task<string> GetAllReviewCommentXML(IRenveFenDbContext db, int trYearID, LockInfo lockInfo)
		{
			using (TRCalculationLogicTracer.DebugWatch(new string[] { "db", "trYearID", "lockInfo" }, new object[] { db, trYearID, lockInfo }))
			{
				var query = db.Set<TRReviewCommentItem>()
					.Where(r => r.TRReviewComment.TRYearID == trYearID);

				query = query.IncludeAuditFields();

				var commentsToMap = query.Select(
					c => new Common.Data.TreeParam(
						c.TRReviewCommentItemID,
						c.TRReviewComment.TRReviewCommentID,
						new object[]
						{
							c.TRReviewComment.TRYearID + "." +
							c.TRReviewComment.CalculationType + "." +
							c.TRReviewComment.CalculationGroupID.ToString() + "." +
							c.TRReviewComment.CalculationItemID.GetValueOrDefault().ToString(),
							c.Comment,
							c.AuditDateUpdated,
							c.AuditUserUpdated,
							c.Image,
							c.Image2,
							c.TRReviewCommentItemID,
						}))
					.ToList();

				// These comparers carry the same casts as in GetReviewCommentXML, so the same
				// InvalidCastException applies if Current or Parent holds another type.
				var parentSortCompareer = Comparer<Common.Data.TreeParam>.Create((tp1, tp2) => ((TRReviewComment)tp1.Parent).Sequence.GetValueOrDefault().CompareTo(((TRReviewComment)tp2.Parent).Sequence.GetValueOrDefault()));
				var sortCompareer = Comparer<Common.Data.TreeParam>.Create((tp1, tp2) => ((TRReviewCommentItem)tp1.Current).Sequence.GetValueOrDefault().CompareTo(((TRReviewCommentItem)tp2.Current).Sequence.GetValueOrDefault()));
				var obj = new Common.TreeMapper().MapTree<Common.Data.TreeParam, object[]>(commentsToMap, null, sortCompareer, parentSortCompareer);
				var xmlElems = Common.XmlHelpers.ObjectToXML(obj);

				Common.XmlHelpers.AddElement(xmlElems, "Columns", GridMaster.GetColumns("ALL_CALC_REVIEW_COMMENT_COLUMNS", db));
				Common.XmlHelpers.AddElement(xmlElems, "RowsCount", commentsToMap.Count);

				var xml = Common.XmlHelpers.XmlStreamedElements(xmlElems);
				return xml.ToString(SaveOptions.DisableFormatting);
			}
		}
		#endregion
	}
}
