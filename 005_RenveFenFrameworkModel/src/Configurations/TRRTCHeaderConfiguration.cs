/*
 * Maps the TRRTCHeader entity to the tbl_TRRTCHeader table with Entity Framework's fluent
 * configuration. The table has an int identity key, a required year reference, and sixteen
 * required decimal(28,9) columns split into Refined/Unrefined pairs, with a current set and a New
 * set. The parameterless constructor passes "dbo" to the schema constructor, so all the mapping
 * rules live in one place. A unique index on TRYearID allows at most one header row per year, even
 * though the year side declares the relationship as a collection.
 */
using System.Data.Entity.Migrations;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    public class TRRTCHeaderConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<TRRTCHeader>
    {
        /// <summary>
        /// When no schema is given, the table is placed in "dbo". A caller that passes another
        /// schema moves only this table, not the tables it references.
        /// </summary>
        public TRRTCHeaderConfiguration() : this("dbo")
        {
        }

        public TRRTCHeaderConfiguration(string schema)
        {
            ToTable("tbl_TRRTCHeader", schema);
            HasKey(x => x.TRRTCHeaderID);

            // The database assigns the key on insert and Entity Framework reads it back after
            // saving, so a new header can leave TRRTCHeaderID at 0.
            Property(x => x.TRRTCHeaderID).HasColumnName("TRRTCHeaderID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.TRYearID).HasColumnName("TRYearID").HasColumnType("int").IsRequired();
            // Precision 28 with scale 9 leaves 19 digits before the decimal point and 9 after, so
            // 12.5 is stored as 12.500000000.
            Property(x => x.RoyaltyPctExclMinRefined).HasColumnName("RoyaltyPctExclMinRefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.RoyaltyPctExclMinUnrefined).HasColumnName("RoyaltyPctExclMinUnrefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.RoyaltyPctRefined).HasColumnName("RoyaltyPctRefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.RoyaltyPctUnrefined).HasColumnName("RoyaltyPctUnrefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.TransitionalCreditRefined).HasColumnName("TransitionalCreditRefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.TransitionalCreditUnrefined).HasColumnName("TransitionalCreditUnrefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.RoyaltyRefined).HasColumnName("RoyaltyRefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.RoyaltyUnrefined).HasColumnName("RoyaltyUnrefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.NewRoyaltyPctExclMinRefined).HasColumnName("NewRoyaltyPctExclMinRefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.NewRoyaltyPctExclMinUnrefined).HasColumnName("NewRoyaltyPctExclMinUnrefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.NewRoyaltyPctRefined).HasColumnName("NewRoyaltyPctRefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.NewRoyaltyPctUnrefined).HasColumnName("NewRoyaltyPctUnrefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.NewTransitionalCreditRefined).HasColumnName("NewTransitionalCreditRefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.NewTransitionalCreditUnrefined).HasColumnName("NewTransitionalCreditUnrefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.NewRoyaltyRefined).HasColumnName("NewRoyaltyRefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.NewRoyaltyUnrefined).HasColumnName("NewRoyaltyUnrefined").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);

            // Cascade delete is off, so deleting a year that still has a header fails in the
            // database instead of removing the header with it.
            HasRequired(a => a.TRYear).WithMany(b => b.TRRTCHeader).HasForeignKey(c => c.TRYearID).WillCascadeOnDelete(false);

            // Together with the required relationship, this unique index keeps each year's
            // TRRTCHeader collection to at most one stored row. Saving a second header with the
            // same TRYearID fails.
            HasIndex(x => x.TRYearID).HasName("IX_tbl_TRRTCHeader_TRYearID").IsUnique();
        }
    }
}
