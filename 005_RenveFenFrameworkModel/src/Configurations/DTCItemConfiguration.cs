/*
 * Maps the DTCItem entity onto the tbl_DTCItem table for Entity Framework's code-first model, in
 * the schema passed to the constructor ("dbo" when none is given). The constructor fixes each
 * column's name, SQL type, nullability, decimal precision and database default. It then wires four
 * foreign-key relationships, all with cascade delete turned off, and declares four named indexes.
 * Further column settings may come from the ModifiedFieldsWithActiveBaseObjectConfiguration base
 * class.
 */
namespace RenveFen.Framework.Model.Configurations
{
    #region references
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;
    #endregion

    /// <summary>
    /// A class that represents the Entity Framework configuration of entity <cref name="DTCItem"/>
    /// </summary>
    public class DTCItemConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<DTCItem>
    {
        #region constructors and destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DTCItemConfiguration" /> class.
        /// </summary>
        public DTCItemConfiguration() : this("dbo") { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DTCItemConfiguration" /> class.
        /// </summary>
        /// <param name="schema">The DB schema to be used.</param>
        public DTCItemConfiguration(string schema)
        {
            // The table name is combined with the schema argument, so the same mapping can target
            // another schema by using the one-argument constructor.
            ToTable("tbl_DTCItem", schema);
            HasKey(x => x.DTCItemID);

            // Because the key is an identity column, any DTCItemID set on a new entity is not
            // inserted; the database assigns it and EF reads it back after SaveChanges.
            Property(x => x.DTCItemID).HasColumnName("DTCItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.CalcHeaderID).HasColumnName("CalcHeaderID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsRequired();
            // CalculationItemID is optional (nullable), which must agree with the HasOptional
            // relationship below; making it required while the relationship stays optional would
            // give an inconsistent model.
            Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsOptional();
            Property(x => x.LinkedDTCItemID).HasColumnName("LinkedDTCItemID").HasColumnType("bigint").IsOptional();
            // decimal(28, 9) keeps 9 digits after the point and leaves 19 before it, so the
            // largest storable magnitude is just under 10^19.
            Property(x => x.ClosingCA).HasColumnName("ClosingCA").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.ClosingTB).HasColumnName("ClosingTB").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.ClosingRate).HasColumnName("ClosingRate").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.OpeningCA).HasColumnName("OpeningCA").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.OpeningTB).HasColumnName("OpeningTB").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.OpeningRate).HasColumnName("OpeningRate").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            // The Original* amounts use the same required decimal(28, 9) shape as their unprefixed
            // counterparts above.
            Property(x => x.OriginalClosingCA).HasColumnName("OriginalClosingCA").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.OriginalClosingTB).HasColumnName("OriginalClosingTB").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.OriginalClosingRate).HasColumnName("OriginalClosingRate").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.OriginalOpeningCA).HasColumnName("OriginalOpeningCA").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.OriginalOpeningTB).HasColumnName("OriginalOpeningTB").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.OriginalOpeningRate).HasColumnName("OriginalOpeningRate").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            // Optional with a 300-character limit, so the column is a nullable nvarchar(300).
            Property(x => x.DefaultJournal).HasColumnName("DefaultJournal").HasColumnType("nvarchar").IsOptional().HasMaxLength(300);
            // These three bit flags get a database default given as the string "0", while the
            // decimal columns further down pass 0m; both forms of HasDefaultSqlValue are used in
            // this mapping.
            Property(x => x.IsNonMonetary).HasColumnName("IsNonMonetary").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
            Property(x => x.CarryOverMode).HasColumnName("CarryOverMode").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
            Property(x => x.IsCloned).HasColumnName("IsCloned").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
            Property(x => x.FCClosingCA).HasColumnName("FCClosingCA").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.FCClosingTB).HasColumnName("FCClosingTB").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.FCOpeningCA).HasColumnName("FCOpeningCA").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.FCOpeningTB).HasColumnName("FCOpeningTB").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.OriginalFCClosingCA).HasColumnName("OriginalFCClosingCA").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.OriginalFCClosingTB).HasColumnName("OriginalFCClosingTB").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.OriginalFCOpeningCA).HasColumnName("OriginalFCOpeningCA").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.OriginalFCOpeningTB).HasColumnName("OriginalFCOpeningTB").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            // The seven amounts from here down are required decimal(28, 9) columns with a database
            // default of zero.
            Property(x => x.MovementTD).HasColumnName("MovementTD").HasColumnType("decimal").IsRequired().HasPrecision(28, 9).HasDefaultSqlValue(0m);
            Property(x => x.MovementCTC).HasColumnName("MovementCTC").HasColumnType("decimal").IsRequired().HasPrecision(28, 9).HasDefaultSqlValue(0m);
            Property(x => x.CalculatedOB).HasColumnName("CalculatedOB").HasColumnType("decimal").IsRequired().HasPrecision(28, 9).HasDefaultSqlValue(0m);
            Property(x => x.ClosingTD).HasColumnName("ClosingTD").HasColumnType("decimal").IsRequired().HasPrecision(28, 9).HasDefaultSqlValue(0m);
            Property(x => x.ClosingDT).HasColumnName("ClosingDT").HasColumnType("decimal").IsRequired().HasPrecision(28, 9).HasDefaultSqlValue(0m);
            Property(x => x.OpeningTD).HasColumnName("OpeningTD").HasColumnType("decimal").IsRequired().HasPrecision(28, 9).HasDefaultSqlValue(0m);
            Property(x => x.OpeningDT).HasColumnName("OpeningDT").HasColumnType("decimal").IsRequired().HasPrecision(28, 9).HasDefaultSqlValue(0m);

            // With cascade delete off, the database rejects deleting a CalculationItem while any
            // DTCItem still references it; such rows must be cleared or re-pointed first.
            HasOptional(a => a.CalculationItem).WithMany(b => b.DTCItem).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false);
            // Self-reference: LinkedDTCItemID points at another row of the same table, and
            // DTCItem1 is the inverse collection of rows linking to a given item. A cascading
            // self-reference would form a cycle, which SQL Server does not allow.
            HasOptional(a => a.DTCItem_LinkedDTCItemID).WithMany(b => b.DTCItem1).HasForeignKey(c => c.LinkedDTCItemID).WillCascadeOnDelete(false);
            // WithMany() with no argument gives CalcHeader no navigation collection back to its
            // DTCItem rows.
            HasRequired(a => a.CalcHeader).WithMany().HasForeignKey(c => c.CalcHeaderID).WillCascadeOnDelete(false);
            HasRequired(a => a.CalculationGroup).WithMany(b => b.DTCItem).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);

            // Column order matters: this index serves lookups by CalcHeaderID alone, by
            // CalcHeaderID and CalculationGroupID, or by all three columns.
            HasIndex(x => new { x.CalcHeaderID, x.CalculationGroupID, x.CalculationItemID }).HasName("IX_tbl_DTCItem_CalcHeaderID_CalculationGroupID_CalculationItemID");
            // Covers queries that filter on CalculationGroupID first, which the previous index
            // cannot serve because its leading column is CalcHeaderID.
            HasIndex(x => new { x.CalculationGroupID, x.CalculationItemID }).HasName("IX_tbl_DTCItem_CalculationGroupID_CalculationItemID");
            HasIndex(x => x.CalculationItemID).HasName("IX_tbl_DTCItem_CalculationItemID");
            HasIndex(x => x.LinkedDTCItemID).HasName("IX_tbl_DTCItem_LinkedDTCItemID");
        }
        #endregion
    }
}
