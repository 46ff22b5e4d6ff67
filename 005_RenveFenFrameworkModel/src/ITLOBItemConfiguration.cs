/*
 * Maps the ITLOBItem entity to tbl_ITLOBItem in the given schema, "dbo" by default, with the same
 * column layout and relationship pattern as the ITL item mapping but placed under ITLOBHeader.
 * This configuration defines the header-to-item link, which fills ITLOBHeader's ITLOBItem
 * collection. Every row needs a header, a calculation group, a tax year and both users; only the
 * calculation item may be null.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

using RenveFen.Data;
using RenveFen.Data.Model;
using RenveFen.Utilities;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// Defines a EntityTypeConfiguration for the Entity model ITLOBItem.
    /// </summary>
    public class ITLOBItemConfiguration : EntityTypeConfiguration<ITLOBItem>
    {
        /// <summary>
        /// Initializes a new instance of the ITLOBItemConfiguration class.
        /// </summary>
        public ITLOBItemConfiguration()
            : this("dbo")
        {
        }

        /// <summary>
        /// Initializes a new instance of the ITLOBItemConfiguration class with the default schema.
        /// </summary>
        /// <param name="schema">The schema of the database</param>
        public ITLOBItemConfiguration(string schema)
        {
        	//Mapping
            ToTable("tbl_ITLOBItem", schema);
            HasKey(x => x.ITLOBItemID);
            Property(x => x.ITLOBItemID).HasColumnName("ITLOBItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.ITLOBHeaderID).HasColumnName("ITLOBHeaderID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsRequired();
            // bigint and optional, so CalculationItemID is a nullable long; a null value leaves
            // the CalculationItem navigation empty.
            Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsOptional();
            Property(x => x.TaxYearID).HasColumnName("TaxYearID").HasColumnType("int").IsRequired();
            // With precision 28 and scale 9, a value such as 0.1234567891 has more fractional
            // digits than the column keeps, and at most 19 digits can stand before the point;
            // FCValue below uses the same limits.
            Property(x => x.Value).HasColumnName("Value").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.FCValue).HasColumnName("FCValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();
            
            // Relationship
            this.HasOptional(a => a.CalculationItem)
                 .WithMany(b => b.ITLOBItem)
                .HasForeignKey(c => c.CalculationItemID)
                .WillCascadeOnDelete(false);

            this.HasRequired(a => a.CalculationGroup)
                 .WithMany(b => b.ITLOBItem)
                .HasForeignKey(c => c.CalculationGroupID)
                .WillCascadeOnDelete(false);

            this.HasRequired(a => a.CreatedByUser)
                 .WithMany(b => b.ITLOBItem_CreatedByUserID)
                .HasForeignKey(c => c.CreatedByUserID)
                .WillCascadeOnDelete(false);

            // Without cascade, deleting an ITLOBHeader that still has items is refused by the
            // foreign key, so its items must be removed first.
            this.HasRequired(a => a.ITLOBHeader)
                 .WithMany(b => b.ITLOBItem)
                .HasForeignKey(c => c.ITLOBHeaderID)
                .WillCascadeOnDelete(false);

            this.HasRequired(a => a.ModifiedByUser)
                 .WithMany(b => b.ITLOBItem_ModifiedByUserID)
                .HasForeignKey(c => c.ModifiedByUserID)
                .WillCascadeOnDelete(false);

            // The item's required TaxYearID is separate from the header's optional
            // LastAcceptedTaxYearID, so each item names its own tax year even when the header has
            // none.
            this.HasRequired(a => a.TaxYear)
                 .WithMany(b => b.ITLOBItem)
                .HasForeignKey(c => c.TaxYearID)
                .WillCascadeOnDelete(false);

        }
    }
}
