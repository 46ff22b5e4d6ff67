/*
 * Maps TaxJournalItem onto tbl_TaxJournalItem with a bigint identity key, decimal value columns in
 * plain and FC sets, optional GL account strings and a row version. Each item belongs to exactly
 * one TaxJournalHeader and one CompanyJournal, and it may also point to a CalculationGroup, a
 * CalculationItem and a TaxPeriod. None of these five links cascades on delete, and each foreign
 * key column gets its own named index.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.ModelConfiguration;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;

    // TaxJournalItem
    public class TaxJournalItemConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<TaxJournalItem>
    {
        public TaxJournalItemConfiguration()
            : this("dbo")
        {
        }

        public TaxJournalItemConfiguration(string schema)
        {
            ToTable("tbl_TaxJournalItem", schema);
            HasKey(x => x.TaxJournalItemID);
            Property(x => x.TaxJournalItemID).HasColumnName("TaxJournalItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.TaxJournalHeaderID).HasColumnName("TaxJournalHeaderID").HasColumnType("int").IsRequired();
            Property(x => x.IsForeignCurrency).HasColumnName("IsForeignCurrency").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
            Property(x => x.CompanyJournalID).HasColumnName("CompanyJournalID").HasColumnType("bigint").IsRequired();
            // CalculationGroupID, CalculationItemID and TaxPeriodID are the only optional foreign
            // keys here, so an item can be saved with any of these three links absent.
            Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsOptional();
            Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsOptional();
            // All eight value columns use precision 28 and scale 9, which gives up to 19 digits
            // before the point and 9 after; a value such as 1234.5678901234 has more than nine
            // decimal places and cannot be stored exactly.
            Property(x => x.YearToDateDRValue).HasColumnName("YearToDateDRValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.YearToDateCRValue).HasColumnName("YearToDateCRValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.DRValue).HasColumnName("DRValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.CRValue).HasColumnName("CRValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.TaxPeriodID).HasColumnName("TaxPeriodID").HasColumnType("int").IsOptional();
            // The FC columns mirror the four columns above and are also required, so both sets are
            // non-null on every row, whatever IsForeignCurrency holds.
            Property(x => x.FCYearToDateDRValue).HasColumnName("FCYearToDateDRValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.FCYearToDateCRValue).HasColumnName("FCYearToDateCRValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.FCDRValue).HasColumnName("FCDRValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.FCCRValue).HasColumnName("FCCRValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            // This column is required, but no relationship or index is configured for it here,
            // unlike the other ID columns.
            Property(x => x.TaxJournalCompanyID).HasColumnName("TaxJournalCompanyID").HasColumnType("int").IsRequired();
            Property(x => x.DRGLAccount).HasColumnName("DRGLAccount").HasColumnType("nvarchar").IsOptional();
            Property(x => x.CRGLAccount).HasColumnName("CRGLAccount").HasColumnType("nvarchar").IsOptional();
            // RowVersion is a concurrency token: EF adds it to the WHERE clause of updates and
            // deletes, and SaveChanges throws DbUpdateConcurrencyException if the row changed
            // after it was read.
            Property(x => x.RowVersion).HasColumnName("RowVersion").IsRowVersion();

            // Foreign keys
            HasOptional(a => a.CalculationGroup).WithMany(b => b.TaxJournalItem).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);
            HasOptional(a => a.CalculationItem).WithMany(b => b.TaxJournalItem).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false);
            HasOptional(a => a.TaxPeriod).WithMany(b => b.TaxJournalItem).HasForeignKey(c => c.TaxPeriodID).WillCascadeOnDelete(false);
            HasRequired(a => a.CompanyJournal).WithMany(b => b.TaxJournalItem).HasForeignKey(c => c.CompanyJournalID).WillCascadeOnDelete(false);
            HasRequired(a => a.TaxJournalHeader).WithMany(b => b.TaxJournalItem).HasForeignKey(c => c.TaxJournalHeaderID).WillCascadeOnDelete(false);

            // None of these five indexes is unique, so many items can share the same parent, and
            // joins from each parent table can seek instead of scanning the items.
            HasIndex(x => x.CalculationGroupID).HasName("IX_tbl_TaxJournalItem_CalculationGroupID");
            HasIndex(x => x.CalculationItemID).HasName("IX_tbl_TaxJournalItem_CalculationItemID");
            HasIndex(x => x.CompanyJournalID).HasName("IX_tbl_TaxJournalItem_CompanyJournalID");
            HasIndex(x => x.TaxJournalHeaderID).HasName("IX_tbl_TaxJournalItem_TaxJournalHeaderID");
            HasIndex(x => x.TaxPeriodID).HasName("IX_tbl_TaxJournalItem_TaxPeriodID");
        }
    }
}
