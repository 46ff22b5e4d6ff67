/*
 * Maps the ITLItem entity to tbl_ITLItem in the given schema, "dbo" by default. Each item row
 * carries a bigint identity key, two decimal amounts, audit columns and foreign keys to its
 * ITLHeader, a calculation group, an optional calculation item, a tax year and the creating and
 * modifying users. This side also defines the header-to-item link, so the ITLItem collection that
 * ITLHeader exposes is filled from these rows. No relationship here cascades on delete.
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
    /// Defines a EntityTypeConfiguration for the Entity model ITLItem.
    /// </summary>
    public class ITLItemConfiguration : EntityTypeConfiguration<ITLItem>
    {
        /// <summary>
        /// Initializes a new instance of the ITLItemConfiguration class.
        /// </summary>
        public ITLItemConfiguration()
            : this("dbo")
        {
        }

        /// <summary>
        /// Initializes a new instance of the ITLItemConfiguration class with the default schema.
        /// </summary>
        /// <param name="schema">The schema of the database</param>
        public ITLItemConfiguration(string schema)
        {
        	//Mapping
            ToTable("tbl_ITLItem", schema);
            HasKey(x => x.ITLItemID);
            // The item key is bigint, wider than the int header key that each item points back to.
            Property(x => x.ITLItemID).HasColumnName("ITLItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.ITLHeaderID).HasColumnName("ITLHeaderID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsRequired();
            // Optional, so the column is nullable; a null CalculationItemID means the item has no
            // calculation item, which matches the HasOptional relationship below.
            Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsOptional();
            Property(x => x.TaxYearID).HasColumnName("TaxYearID").HasColumnType("int").IsRequired();
            // decimal(28,9) keeps 9 digits after the point and at most 19 before it, so 1234.5 is
            // stored as 1234.500000000 and an amount of 10^19 or more cannot be stored; FCValue
            // has the same limits.
            Property(x => x.Value).HasColumnName("Value").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.FCValue).HasColumnName("FCValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();
            
            // Relationship
            this.HasOptional(a => a.CalculationItem)
                 .WithMany(b => b.ITLItem)
                .HasForeignKey(c => c.CalculationItemID)
                .WillCascadeOnDelete(false);

            this.HasRequired(a => a.CalculationGroup)
                 .WithMany(b => b.ITLItem)
                .HasForeignKey(c => c.CalculationGroupID)
                .WillCascadeOnDelete(false);

            this.HasRequired(a => a.CreatedByUser)
                 .WithMany(b => b.ITLItem_CreatedByUserID)
                .HasForeignKey(c => c.CreatedByUserID)
                .WillCascadeOnDelete(false);

            // Because this link does not cascade, a header cannot be deleted while its items
            // remain; delete or move the items first.
            this.HasRequired(a => a.ITLHeader)
                 .WithMany(b => b.ITLItem)
                .HasForeignKey(c => c.ITLHeaderID)
                .WillCascadeOnDelete(false);

            this.HasRequired(a => a.ModifiedByUser)
                 .WithMany(b => b.ITLItem_ModifiedByUserID)
                .HasForeignKey(c => c.ModifiedByUserID)
                .WillCascadeOnDelete(false);

            this.HasRequired(a => a.TaxYear)
                 .WithMany(b => b.ITLItem)
                .HasForeignKey(c => c.TaxYearID)
                .WillCascadeOnDelete(false);

        }
    }
}
