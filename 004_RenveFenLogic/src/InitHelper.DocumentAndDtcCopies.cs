/*
 * Extension methods that fill logic-layer data objects from persisted entity records, copying keys
 * and values member by member. Each CopyFrom overwrites only the members it names on self, leaves
 * the rest as they were, and returns self, so a call can follow construction, as in new
 * Document().CopyFrom(entity). The overload is picked by the source type: calc and TR variants of
 * documents, document items, DTC histories and DTC items all map onto one shared target type and
 * differ only in which key columns feed ID and the link IDs. Where source and target share a class
 * name, the full namespaces make RenveFen.Data the target and the Framework entities the source.
 */
using RenveFen.Data;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer;


namespace RenveFen.Logic
{
    public static partial class InitHelper
    {

        #region CopyFromDISBSHeader
        /// <summary>
        /// DISBSHeaderID becomes ID and TaxPeriodID is copied. A null self or item throws
        /// NullReferenceException at the first assignment, before anything is copied.
        /// </summary>
        public static DISBS CopyFrom(this DISBS self, DISBSHeader item)
        {
            self.ID = item.DISBSHeaderID;
            self.TaxPeriodID = item.TaxPeriodID;
            return self;
        }


        #endregion CopyFromDISBSHeader

        #region CopyFromDISBSSplitMapping
        /// <summary>
        /// The row key DISBSSplitMappingID becomes ID. The item key DISBSSplitMappingItemID goes to
        /// MappingItemID, so the two IDs on the result refer to different things.
        /// </summary>
        public static DISBSSplitMappingInfo CopyFrom(this DISBSSplitMappingInfo self, DISBSSplitMapping item)
        {
            self.ID = item.DISBSSplitMappingID;
            self.MappingItemID = item.DISBSSplitMappingItemID;
            self.CompanyIncomeCategoryID = item.CompanyIncomeCategoryID;
            return self;
        }


        #endregion CopyFromDISBSSplitMapping

        #region CopyFromCalcDocument
        /// <summary>
        /// The calc document's Id becomes ID. The TR overload below writes the same two members, so
        /// both sources give a Document of the same shape.
        /// </summary>
        public static Document CopyFrom(this Document self, CalcDocument item)
        {
            self.ID = item.Id;
            self.FileName = item.FileName;
            return self;
        }


        #endregion CopyFromCalcDocument

        #region CopyFromTRDocument
        /// <summary>
        /// ID comes from TRDocumentID. Nothing set here records that the Document came from a TR
        /// source.
        /// </summary>
        public static Document CopyFrom(this Document self, TRDocument item)
        {
            self.ID = item.TRDocumentID;
            self.FileName = item.FileName;
            return self;
        }


        #endregion CopyFromTRDocument

        #region CopyFromCalcDocumentItem
        /// <summary>
        /// DocumentID takes the parent CalcDocumentId, which equals the ID the calc Document
        /// overload sets from the same parent record.
        /// </summary>
        public static DocumentItem CopyFrom(this DocumentItem self, CalcDocumentItem item)
        {
            self.ID = item.Id;
            self.DocumentID = item.CalcDocumentId;
            return self;
        }


        #endregion CopyFromCalcDocumentItem

        #region CopyFromTRDocumentItem
        /// <summary>
        /// DocumentID takes TRDocumentID, the same value the TR Document overload stores as ID.
        /// Because of this, item.DocumentID equals document.ID when both come from related records.
        /// </summary>
        public static DocumentItem CopyFrom(this DocumentItem self, TRDocumentItem item)
        {
            self.ID = item.TRDocumentItemID;
            self.DocumentID = item.TRDocumentID;
            return self;
        }


        #endregion CopyFromTRDocumentItem

        #region CopyFromDTFCA
        /// <summary>
        /// DTFCAID becomes ID. Value and VAValue are copied as a pair, unchanged.
        /// </summary>
        public static DTFCAInfo CopyFrom(this DTFCAInfo self, DTFCA item)
        {
            self.ID = item.DTFCAID;
            self.Value = item.Value;
            self.VAValue = item.VAValue;
            return self;
        }


        #endregion CopyFromDTFCA

        #region CopyFromDTCHistory
        /// <summary>
        /// ItemID takes DTCItemID, the value the DTCItem overload stores as DTCInfo.ID, so a
        /// history row can be matched to its item. The other eight members are copied as they are.
        /// </summary>
        public static RenveFen.Data.DTCHistory CopyFrom(this RenveFen.Data.DTCHistory self, RenveFen.Framework.Model.Entities.DTCHistory item)
        {
            self.ID = item.DTCHistoryID;
            self.ItemID = item.DTCItemID;
            self.Sequence = item.Sequence;
            self.Operation = item.Operation;
            self.Journal = item.Journal;
            self.FromTD = item.FromTD;
            self.ToTD = item.ToTD;
            self.FromRate = item.FromRate;
            self.ToRate = item.ToRate;
            return self;
        }
        #endregion CopyFromDTCHistory

        #region CopyFromTRDTCHistory
        /// <summary>
        /// TR mirror of the overload above, with keys from TRDTCHistoryID and TRDTCItemID. The
        /// member list is the same, so a member added to one overload needs adding to the other.
        /// </summary>
        public static RenveFen.Data.DTCHistory CopyFrom(this RenveFen.Data.DTCHistory self, TRDTCHistory item)
        {
            self.ID = item.TRDTCHistoryID;
            self.ItemID = item.TRDTCItemID;
            self.Sequence = item.Sequence;
            self.Operation = item.Operation;
            self.Journal = item.Journal;
            self.FromTD = item.FromTD;
            self.ToTD = item.ToTD;
            self.FromRate = item.FromRate;
            self.ToRate = item.ToRate;
            return self;
        }
        #endregion CopyFromTRDTCHistory

        #region CopyFromDTCItem
        /// <summary>
        /// Only ID and LinkedID are renamed, from DTCItemID and LinkedDTCItemID. The closing and
        /// opening sets, each with CA/TB, FC and Original variants plus rates, keep their names.
        /// Each assignment reads only item, so their order has no effect.
        /// </summary>
        public static DTCInfo CopyFrom(this DTCInfo self, DTCItem item)
        {
            self.ID = item.DTCItemID;
            self.LinkedID = item.LinkedDTCItemID;
            self.ClosingCA = item.ClosingCA;
            self.ClosingTB = item.ClosingTB;
            self.FCClosingCA = item.FCClosingCA;
            self.FCClosingTB = item.FCClosingTB;
            self.OriginalClosingCA = item.OriginalClosingCA;
            self.OriginalClosingTB = item.OriginalClosingTB;
            self.OriginalFCClosingCA = item.OriginalFCClosingCA;
            self.OriginalFCClosingTB = item.OriginalFCClosingTB;
            self.ClosingRate = item.ClosingRate;
            self.OriginalClosingRate = item.OriginalClosingRate;
            self.OpeningCA = item.OpeningCA;
            self.OpeningTB = item.OpeningTB;
            self.FCOpeningCA = item.FCOpeningCA;
            self.FCOpeningTB = item.FCOpeningTB;
            self.OriginalOpeningCA = item.OriginalOpeningCA;
            self.OriginalOpeningTB = item.OriginalOpeningTB;
            self.OriginalFCOpeningCA = item.OriginalFCOpeningCA;
            self.OriginalFCOpeningTB = item.OriginalFCOpeningTB;
            self.OpeningRate = item.OpeningRate;
            self.OriginalOpeningRate = item.OriginalOpeningRate;
            self.DefaultJournal = item.DefaultJournal;
            self.IsNonMonetary = item.IsNonMonetary;
            return self;
        }
        #endregion CopyFromDTCItem

        #region CopyFromTRDTCItem
        /// <summary>
        /// Same mapping as the DTCItem overload, with IDs from TRDTCItemID and LinkedTRDTCItemID.
        /// </summary>
        public static DTCInfo CopyFrom(this DTCInfo self, TRDTCItem item)
        {
            self.ID = item.TRDTCItemID;
            self.LinkedID = item.LinkedTRDTCItemID;
            self.ClosingCA = item.ClosingCA;
            self.ClosingTB = item.ClosingTB;
            self.FCClosingCA = item.FCClosingCA;
            self.FCClosingTB = item.FCClosingTB;
            self.OriginalClosingCA = item.OriginalClosingCA;
            self.OriginalClosingTB = item.OriginalClosingTB;
            self.OriginalFCClosingCA = item.OriginalFCClosingCA;
            self.OriginalFCClosingTB = item.OriginalFCClosingTB;
            self.ClosingRate = item.ClosingRate;
            self.OriginalClosingRate = item.OriginalClosingRate;
            self.OpeningCA = item.OpeningCA;
            self.OpeningTB = item.OpeningTB;
            self.FCOpeningCA = item.FCOpeningCA;
            self.FCOpeningTB = item.FCOpeningTB;
            self.OriginalOpeningCA = item.OriginalOpeningCA;
            self.OriginalOpeningTB = item.OriginalOpeningTB;
            self.OriginalFCOpeningCA = item.OriginalFCOpeningCA;
            self.OriginalFCOpeningTB = item.OriginalFCOpeningTB;
            self.OpeningRate = item.OpeningRate;
            self.OriginalOpeningRate = item.OriginalOpeningRate;
            self.DefaultJournal = item.DefaultJournal;
            self.IsNonMonetary = item.IsNonMonetary;
            return self;
        }
        #endregion CopyFromTRDTCItem

        #region CopyFromERHeader
        /// <summary>
        /// Copies the header key and its origin and destination currency pair.
        /// </summary>
        public static RenveFen.Data.ERHeader CopyFrom(this RenveFen.Data.ERHeader self, RenveFen.Framework.Model.Entities.ERHeader item)
        {
            self.ID = item.ERHeaderID;
            self.OriginCurrencyID = item.OriginCurrencyID;
            self.DestinationCurrencyID = item.DestinationCurrencyID;
            return self;
        }
        #endregion CopyFromERHeader

        #region CopyFromERItem
        /// <summary>
        /// ERHeaderID is copied as is, so it matches the ID the ERHeader overload sets from the
        /// same header. The date range and each Swap member are copied next to its opening, average
        /// or closing rate.
        /// </summary>
        public static RenveFen.Data.ERItem CopyFrom(this RenveFen.Data.ERItem self, RenveFen.Framework.Model.Entities.ERItem item)
        {
            self.ID = item.ERItemID;
            self.ERHeaderID = item.ERHeaderID;
            self.StartDate = item.StartDate;
            self.EndDate = item.EndDate;
            self.SwapOpening = item.SwapOpening;
            self.OpeningRate = item.OpeningRate;
            self.SwapAverage = item.SwapAverage;
            self.AverageRate = item.AverageRate;
            self.SwapClosing = item.SwapClosing;
            self.ClosingRate = item.ClosingRate;
            return self;
        }
        #endregion CopyFromERItem

    }
}
