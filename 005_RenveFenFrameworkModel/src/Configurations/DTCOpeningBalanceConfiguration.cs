/*
 * Maps the DTCOpeningBalance entity to tbl_DTCOpeningBalance with the Entity Framework fluent API,
 * defaulting to the dbo schema. A row holds opening CA, TB and rate amounts, plus FC-prefixed CA
 * and TB amounts, for one tax year and one calculation group. A row can optionally be narrowed to
 * one calculation item, and it carries an IsNonMonetary flag. Every relationship has cascade
 * delete turned off, so deleting a tax year, group or item does not remove its opening balances.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    public class DTCOpeningBalanceConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<DTCOpeningBalance>
    {

        public DTCOpeningBalanceConfiguration() : this("dbo") { }

        public DTCOpeningBalanceConfiguration(string schema)
        {
            ToTable("tbl_DTCOpeningBalance", schema);

            HasKey(x => x.DTCOpeningBalanceID);
            // Identity int key: the database assigns the value on insert, so a new entity can be
            // added with the key left at 0.
            Property(x => x.DTCOpeningBalanceID)
                .HasColumnName("DTCOpeningBalanceID")
                .HasColumnType("int")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            Property(x => x.TaxYearID)
               .HasColumnName("TaxYearID")
               .HasColumnType("int")
               .IsRequired();

            Property(x => x.CalculationGroupID)
              .HasColumnName("CalculationGroupID")
              .HasColumnType("int")
              .IsRequired();

            // Nullable bigint, matching the HasOptional relationship below; a row without an item
            // still needs both its group and its tax year.
            Property(x => x.CalculationItemID)
             .HasColumnName("CalculationItemID")
             .HasColumnType("bigint")
             .IsOptional();

            // All five amounts use decimal(28, 9): up to 19 integer digits and 9 fractional
            // digits, so a rate of 1.25 is stored as 1.250000000.
            Property(x => x.OpeningCA)
               .HasColumnName("OpeningCA")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(28, 9);

            Property(x => x.FCOpeningCA)
                .HasColumnName("FCOpeningCA")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(28, 9);

            Property(x => x.OpeningTB)
               .HasColumnName("OpeningTB")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(28, 9);

            Property(x => x.FCOpeningTB)
               .HasColumnName("FCOpeningTB")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(28, 9);

            Property(x => x.OpeningRate)
               .HasColumnName("OpeningRate")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(28, 9);

            // Required bit whose default is set through HasDefaultSqlValue with the string "0",
            // whereas DTFCA's VAValue passes the decimal 0m.
            Property(x => x.IsNonMonetary)
               .HasColumnName("IsNonMonetary")
                .HasColumnType("bit")
                .IsRequired().HasDefaultSqlValue("0");

            //Table Relationship
            HasOptional(a => a.CalculationItem).WithMany(b => b.DTCOpeningBalance).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false); ;
            // These required relationships match the non-nullable int keys, and each parent
            // exposes a DTCOpeningBalance collection.
            HasRequired(a => a.CalculationGroup).WithMany(b => b.DTCOpeningBalance).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false); ;
            HasRequired(a => a.TaxYear).WithMany(b => b.DTCOpeningBalance).HasForeignKey(c => c.TaxYearID).WillCascadeOnDelete(false); ;

            // The composite index leads with CalculationGroupID, so it serves lookups by group
            // alone or by group and item. The next index covers lookups by item alone, which the
            // composite cannot serve through its second column.
            HasIndex(x => new { x.CalculationGroupID, x.CalculationItemID }).HasName("IX_tbl_DTCOpeningBalance_CalculationGroupID_CalculationItemID");
            HasIndex(x => x.CalculationItemID).HasName("IX_tbl_DTCOpeningBalance_CalculationItemID");
            HasIndex(x => x.TaxYearID).HasName("IX_tbl_DTCOpeningBalance_TaxYearID");

        }
    }
}
