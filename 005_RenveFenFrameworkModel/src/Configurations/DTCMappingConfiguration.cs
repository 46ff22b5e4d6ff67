/*
 * Maps the DTCMapping entity to table tbl_DTCMapping through the Entity Framework fluent API, in
 * the dbo schema unless another schema is passed. Each row links one calculation header to one DTC
 * item and one CTC item, with an optional CTC-used reference and an optional balance. None of the
 * three required parents cascades deletes to these rows.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    public class DTCMappingConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<DTCMapping>
    {

        public DTCMappingConfiguration() : this("dbo") { }

        public DTCMappingConfiguration(string schema)
        {
            ToTable("tbl_DTCMapping", schema);

            HasKey(x => x.DTCMappingID);
            Property(x => x.DTCMappingID)
                .HasColumnName("DTCMappingID")
                .HasColumnType("bigint")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            Property(x => x.CalcHeaderID)
                .HasColumnName("CalcHeaderID")
                .HasColumnType("int")
                .IsRequired();

            Property(x => x.DTCItemID)
                .HasColumnName("DTCItemID")
                .HasColumnType("bigint")
                .IsRequired();

            Property(x => x.CTCItemID)
                .HasColumnName("CTCItemID")
                .HasColumnType("bigint")
                .IsRequired();

            // CTCUsedID is nullable and, unlike the other IDs, gets no relationship or index in
            // this class.
            Property(x => x.CTCUsedID)
                .HasColumnName("CTCUsedID")
                .HasColumnType("bigint")
                .IsOptional();

            // Precision 28 with scale 9 leaves 19 digits before the decimal point, so 1234.5 is
            // stored as 1234.500000000.
            Property(x => x.Balance)
                .HasColumnName("Balance")
                .HasColumnType("decimal")
                .IsOptional()
                .HasPrecision(28, 9);

            //Table Relationship
            HasRequired(a => a.CalcHeader).WithMany().HasForeignKey(c => c.CalcHeaderID).WillCascadeOnDelete(false); ;
            // Each item navigation fills a DTCMapping collection on its own target type, so one
            // mapping row is reachable from both the CTC item and the DTC item.
            HasRequired(a => a.CTCItem).WithMany(b => b.DTCMapping).HasForeignKey(c => c.CTCItemID).WillCascadeOnDelete(false); ;
            HasRequired(a => a.DTCItem).WithMany(b => b.DTCMapping).HasForeignKey(c => c.DTCItemID).WillCascadeOnDelete(false); ;

            HasIndex(x => x.CalcHeaderID).HasName("IX_tbl_DTCMapping_CalcHeaderID");
            HasIndex(x => x.DTCItemID).HasName("IX_tbl_DTCMapping_DTCItemID");

        }
    }
}
