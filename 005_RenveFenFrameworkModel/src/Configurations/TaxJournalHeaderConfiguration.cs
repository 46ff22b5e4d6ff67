/*
 * Maps TaxJournalHeader onto tbl_TaxJournalHeader with Entity Framework's fluent API: an int
 * identity key, two required int columns and a required link to CalcHeader. That link does not
 * cascade on delete, so a CalcHeader that headers still reference cannot be deleted until those
 * headers are removed.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.ModelConfiguration;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;

    // TaxJournalHeader
    public class TaxJournalHeaderConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<TaxJournalHeader>
    {
        /// <summary>
        /// Chains to the schema overload with dbo, so the parameterless form always targets
        /// dbo.tbl_TaxJournalHeader.
        /// </summary>
        public TaxJournalHeaderConfiguration()
            : this("dbo")
        {
        }

        public TaxJournalHeaderConfiguration(string schema)
        {
            ToTable("tbl_TaxJournalHeader", schema);
            HasKey(x => x.TaxJournalHeaderID);
            Property(x => x.TaxJournalHeaderID).HasColumnName("TaxJournalHeaderID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.CalcHeaderID).HasColumnName("CalcHeaderID").HasColumnType("int").IsRequired();
            // CompanyID is a plain required column; no relationship or index is configured for it
            // in this class.
            Property(x => x.CompanyID).HasColumnName("CompanyID").HasColumnType("int").IsRequired();

            // Foreign keys
            HasRequired(a => a.CalcHeader).WithMany(b => b.TaxJournalHeader).HasForeignKey(c => c.CalcHeaderID).WillCascadeOnDelete(false);

            HasIndex(x => x.CalcHeaderID).HasName("IX_tbl_TaxJournalHeader_CalcHeaderID");
        }
    }
}
