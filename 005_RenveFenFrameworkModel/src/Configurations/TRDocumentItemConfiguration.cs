/*
 * Maps TRDocumentItem to tbl_TRDocumentItem, linking a TRDocument to a year, a calculation type, a
 * calculation group and an optional calculation item. Two unique indexes constrain these links,
 * and the parameterless constructor uses the "dbo" schema.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    public class TRDocumentItemConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<TRDocumentItem>
    {
        public TRDocumentItemConfiguration() : this("dbo") { }

        public TRDocumentItemConfiguration(string schema)
        {
            ToTable("tbl_TRDocumentItem", schema);
            HasKey(x => x.TRDocumentItemID);
            //Properties
            Property(x => x.TRDocumentItemID).IsRequired().HasColumnName(@"TRDocumentItemID").HasColumnType("bigint").HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.TRYearID).IsRequired().HasColumnName(@"TRYearID").HasColumnType("int");
            Property(x => x.CalculationTypeID).IsRequired().HasDefaultSqlValue("1").HasColumnName(@"CalculationTypeID").HasColumnType("int");
            Property(x => x.CalculationGroupID).IsRequired().HasColumnName(@"CalculationGroupID").HasColumnType("int");
            // CalculationItemID is the only nullable foreign key. On SQL Server a unique index
            // treats NULLs as equal, so rows with no item still collide with each other in both
            // indexes below.
            Property(x => x.CalculationItemID).IsOptional().HasColumnName(@"CalculationItemID").HasColumnType("bigint");
            Property(x => x.Sequence).IsRequired().HasDefaultSqlValue("0").HasColumnName(@"Sequence").HasColumnType("int");
            Property(x => x.TRDocumentID).IsRequired().HasColumnName(@"TRDocumentID").HasColumnType("bigint");
            //Navigations
            HasOptional(a => a.CalculationItem).WithMany(b => b.TRDocumentItem).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false);
            HasRequired(a => a.CalculationGroup).WithMany(b => b.TRDocumentItem).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);
            // No parent relationship cascades on delete. A TRDocument, group, item, type or year
            // that rows here still reference cannot be deleted before those rows.
            HasRequired(a => a.CalculationType).WithMany().HasForeignKey(c => c.CalculationTypeID).WillCascadeOnDelete(false);
            HasRequired(a => a.TRDocument).WithMany(b => b.TRDocumentItem).HasForeignKey(c => c.TRDocumentID).WillCascadeOnDelete(false);
            HasRequired(a => a.TRYear).WithMany(b => b.TRDocumentItem).HasForeignKey(c => c.TRYearID).WillCascadeOnDelete(false);
            // Each document can be linked at most once for a given year, type, group and item
            // combination.
            HasIndex(x => new { x.TRYearID, x.CalculationTypeID, x.CalculationGroupID, x.CalculationItemID, x.TRDocumentID }).HasName("IX_tbl_TRDocumentItem_Unique").IsUnique();
            // Sequence must also be distinct within that combination. For example, two rows for
            // year 5, type 1, group 3 and item 7 that both have Sequence 0 violate this index, so
            // rows that rely on the default 0 need distinct values set.
            HasIndex(x => new { x.TRYearID, x.CalculationTypeID, x.CalculationGroupID, x.CalculationItemID, x.Sequence }).HasName("IX_tbl_TRDocumentItem_Unique_2").IsUnique();
        }
    }
}
