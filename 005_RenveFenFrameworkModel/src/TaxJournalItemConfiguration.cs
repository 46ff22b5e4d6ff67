/*
 * Fluent Entity Framework mapping for TaxJournalItem, the line rows under a tax journal header. It
 * names the table and types every column. It stores the amounts in two parallel sets of debit and
 * credit values, one in local currency and one with an FC prefix, each with period and
 * year-to-date figures. It also wires seven relationships: three optional ones for calculation
 * group, calculation item and tax period, and four required ones for company journal, header and
 * the two users. None of them cascades on delete.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    using System.Data.Entity;


    public class TaxJournalItemConfiguration : EntityTypeConfiguration<TaxJournalItem>
    {
        public TaxJournalItemConfiguration()
            : this("dbo")
        {
        }

        public TaxJournalItemConfiguration(string schema)
        {
            ToTable("tbl_TaxJournalItem", schema);
            HasKey(x => x.TaxJournalItemID);

            // The item key is a bigint identity, wider than the int header key it refers to.
            Property(x => x.TaxJournalItemID).HasColumnName(@"TaxJournalItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.TaxJournalHeaderID).HasColumnName(@"TaxJournalHeaderID").HasColumnType("int").IsRequired();
            Property(x => x.IsForeignCurrency).HasColumnName(@"IsForeignCurrency").HasColumnType("bit").IsRequired();
            Property(x => x.CompanyJournalID).HasColumnName(@"CompanyJournalID").HasColumnType("bigint").IsRequired();
            // Optional columns are nullable, so the matching entity properties must be nullable
            // types, and a null means no link.
            Property(x => x.CalculationGroupID).HasColumnName(@"CalculationGroupID").HasColumnType("int").IsOptional();
            Property(x => x.CalculationItemID).HasColumnName(@"CalculationItemID").HasColumnType("bigint").IsOptional();
            // decimal(28,9) holds 28 digits in total, 9 of them after the point, which leaves 19
            // before it. For example, 1234.5 is stored as 1234.500000000.
            Property(x => x.YearToDateDRValue).HasColumnName(@"YearToDateDRValue").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            Property(x => x.YearToDateCRValue).HasColumnName(@"YearToDateCRValue").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            Property(x => x.DRValue).HasColumnName(@"DRValue").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            Property(x => x.CRValue).HasColumnName(@"CRValue").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            Property(x => x.TaxPeriodID).HasColumnName(@"TaxPeriodID").HasColumnType("int").IsOptional();
            // The FC amounts are required just like the local ones, so a row that is not in
            // foreign currency still needs values here.
            Property(x => x.FCYearToDateDRValue).HasColumnName(@"FCYearToDateDRValue").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            Property(x => x.FCYearToDateCRValue).HasColumnName(@"FCYearToDateCRValue").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            Property(x => x.FCDRValue).HasColumnName(@"FCDRValue").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            Property(x => x.FCCRValue).HasColumnName(@"FCCRValue").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();
            // HasOptional pairs with the nullable foreign keys above. A null CalculationGroupID
            // leaves the item with no group and is not an error.
            HasOptional(a => a.CalculationGroup).WithMany(b => b.TaxJournalItem).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);
            HasOptional(a => a.CalculationItem).WithMany(b => b.TaxJournalItem).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false);
            HasOptional(a => a.TaxPeriod).WithMany(b => b.TaxJournalItem).HasForeignKey(c => c.TaxPeriodID).WillCascadeOnDelete(false);
            HasRequired(a => a.CompanyJournal).WithMany(b => b.TaxJournalItem).HasForeignKey(c => c.CompanyJournalID).WillCascadeOnDelete(false);
            HasRequired(a => a.CreatedByUser).WithMany(b => b.TaxJournalItem_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.TaxJournalItem_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
            // This is the inverse of TaxJournalHeader.TaxJournalItem. With cascade off, deleting a
            // header does not remove its items.
            HasRequired(a => a.TaxJournalHeader).WithMany(b => b.TaxJournalItem).HasForeignKey(c => c.TaxJournalHeaderID).WillCascadeOnDelete(false);
        }
    }

}
