using Audit.EntityFramework;
using RenveFen.Framework.Model.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.Entity.Core;
using System.Data.Entity;
using DevExpress.Utils;
using System.Data.SqlClient;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using A = Audit.EntityFramework;
using DevExpress.Data.Filtering;

namespace RenveFen.Framework.Model {
  /// <summary>
	/// A Database Selector provides LINQ helper extension methods to the
	/// RenveFen Database Entity Framework
	/// </summary>
	public static partial class DatabaseSelector {

    /// <summary>
    /// Selects the trdocuments by tryear and calc type.
    /// </summary>
    /// <param name="db">The database.</param>
    /// <param name="trYearID">The tryear Identifier.</param>
    /// <param name="calculationTypeID">The calculation type Identifier.</param>
    public static List<RenveFen.Framework.Model.Entities.TRDocument>
    SelectTRDocumentsByTRYearAndCalcType(this
    RenveFen.Framework.Model.IRenveFenDbContext db, int trYearID,
    int calculationTypeID) {
      // Each catch only rethrows with the original stack trace, so any query or connection
      // exception reaches the caller unchanged.
      try {

        // AsNoTracking returns detached copies. Changes made to them are not saved, and loading
        // them does not disturb entities the context already tracks.
        return db.TRDocument.AsNoTracking().Where(x => x.TRYearID == trYearID
        && x.CalculationTypeID == calculationTypeID).ToList();
      }

      catch (Exception) {
        throw;

      }
    }

    /// <summary>
    /// Tracks the tr document.
    /// </summary>
    /// <param name="db">The database.</param>
    /// <param name="trDocumentID">The tr document Identifier.</param>
    /// <returns></returns>
    public static RenveFen.Framework.Model.Entities.TRDocument
    TrackTRDocument(this RenveFen.Framework.Model.IRenveFenDbContext db, long
    trDocumentID) {
      try {

        // SingleOrDefault throws when more than one row has this ID. When no row matches, a new
        // unsaved TRDocument comes back instead of null, so callers cannot test for null to tell
        // "not found" apart; a zero or default key is the sign of a fresh entity.
        return db.TRDocument.SingleOrDefault(x => x.TRDocumentID ==
        trDocumentID) ?? new RenveFen.Framework.Model.Entities.TRDocument();

      }

      catch (Exception) {
        throw;

      }
    }

    /// <summary>
    /// Tracks the tr documents.
    /// </summary>
    /// <param name="db">The database.</param>
    /// <param name="trYearID">The tryear Identifier.</param>
    public static List<RenveFen.Framework.Model.Entities.TRDocument>
    TrackTRDocuments(this RenveFen.Framework.Model.IRenveFenDbContext db, int
    trYearID) {
      try {

        // This query is tracked, so every document for the year is loaded into the context's
        // change tracker. An empty list means the year has no documents.
        return db.TRDocument.Where(x => x.TRYearID == trYearID).ToList();
      }

      catch (Exception) {
        throw;

      }
    }

    /// <summary>
    /// Selects the tr document items by tr year and calculation group.
    /// </summary>
    /// <param name="db">The database.</param>
    /// <param name="trYearID">The tryear Identifier.</param>
    /// <param name="calculationGroupID">The calculation group Identifier.</param>
    public static List<RenveFen.Framework.Model.Entities.TRDocumentItem>
    SelectTRDocumentItemsByTRYearAndCalculationGroup(this
    RenveFen.Framework.Model.IRenveFenDbContext db, int trYearID,
    int calculationGroupID) {
      try {

        // The CalculationItemID == null test keeps only group-level items. Items tied to a
        // specific calculation item are left out; use the GroupItem variant for those.
        return db.TRDocumentItem.AsNoTracking().Where(x => x.TRYearID ==
        trYearID && x.CalculationGroupID == calculationGroupID &&
        x.CalculationItemID == null).ToList();
      }

      catch (Exception) {
        throw;

      }
    }

    /// <summary>
    /// Selects the tr document items by tr year and calculation group item.
    /// </summary>
    /// <param name="db">The database.</param>
    /// <param name="trYearID">The tryear Identifier.</param>
    /// <param name="calculationGroupID">The calculation group Identifier.</param>
    /// <param name="calculationItemID">The calculation item Identifier.</param>
    public static List<RenveFen.Framework.Model.Entities.TRDocumentItem>
    SelectTRDocumentItemsByTRYearAndCalculationGroupItem(this
    RenveFen.Framework.Model.IRenveFenDbContext db, int trYearID,
    int calculationGroupID, long? calculationItemID) {
      try {

        // A null calculationItemID matches items with no calculation item, so passing null gives
        // the same rows as the group-only query. Entity Framework 6 by default translates the
        // nullable comparison with null semantics for this reason.
        return db.TRDocumentItem.AsNoTracking().Where(x => x.TRYearID ==
        trYearID && x.CalculationGroupID == calculationGroupID &&
        x.CalculationItemID == calculationItemID).ToList();
      }

      catch (Exception) {
        throw;

      }
    }

    /// <summary>
    /// Selects the tr document items.
    /// </summary>
    /// <param name="db">The database.</param>
    /// <param name="trYearID">The tryear Identifier.</param>
    public static List<RenveFen.Framework.Model.Entities.TRDocumentItem>
    SelectTRDocumentItems(this RenveFen.Framework.Model.IRenveFenDbContext db, int
    trYearID) {
      try {

        return db.TRDocumentItem.AsNoTracking().Where(x => x.TRYearID ==
        trYearID).ToList();
      }

      catch (Exception) {
        throw;

      }
    }

    /// <summary>
    /// Selects the tr document items by tr year and calc type.
    /// </summary>
    /// <param name="db">The database.</param>
    /// <param name="trYearID">The tryear Identifier.</param>
    /// <param name="calculationTypeID">The calculation type Identifier.</param>
    public static List<RenveFen.Framework.Model.Entities.TRDocumentItem>
    SelectTRDocumentItemsByTRYearAndCalcType(this
    RenveFen.Framework.Model.IRenveFenDbContext db, int trYearID,
    int calculationTypeID) {
      try {

        return db.TRDocumentItem.AsNoTracking().Where(x => x.TRYearID ==
        trYearID && x.CalculationTypeID == calculationTypeID).ToList();
      }

      catch (Exception) {
        throw;

      }
    }

    /// <summary>
    /// Tracks the tr document item.
    /// </summary>
    /// <param name="db">The database.</param>
    /// <param name="trDocumentItemID">The tr document item Identifier.</param>
    /// <returns></returns>
    public static RenveFen.Framework.Model.Entities.TRDocumentItem
    TrackTRDocumentItem(this RenveFen.Framework.Model.IRenveFenDbContext db, long
    trDocumentItemID) {
      try {

        // Like TrackTRDocument, this throws if the ID matches several rows and returns a new
        // untracked TRDocumentItem when none matches. The fallback is not added to the context, so
        // saving changes to it inserts nothing unless the caller adds it.
        return db.TRDocumentItem.SingleOrDefault(x => x.TRDocumentItemID ==
        trDocumentItemID) ?? new
        RenveFen.Framework.Model.Entities.TRDocumentItem();

      }

      catch (Exception) {
        throw;

      }
    }

    /// <summary>
    /// Tracks the tr document items by tr year and calculation group.
    /// </summary>
    /// <param name="db">The database.</param>
    /// <param name="trYearID">The tryear Identifier.</param>
    /// <param name="calculationGroupID">The calculation group Identifier.</param>
    public static List<RenveFen.Framework.Model.Entities.TRDocumentItem>
    TrackTRDocumentItemsByTRYearAndCalculationGroup(this
    RenveFen.Framework.Model.IRenveFenDbContext db, int trYearID,
    int calculationGroupID) {
      try {

        // This uses the same group-level filter as the read-only version, but without
        // AsNoTracking. The returned items are attached to the context so edits to them are saved
        // by SaveChanges.
        return db.TRDocumentItem.Where(x => x.TRYearID == trYearID &&
        x.CalculationGroupID == calculationGroupID && x.CalculationItemID ==
        null).ToList();
      }

      catch (Exception) {
        throw;

      }
    }

  }
}
