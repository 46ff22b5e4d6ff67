/*
 * Maps the DTFCA entity to tbl_DTFCA in the dbo schema unless another schema is given, using the
 * Entity Framework fluent API. Each row ties the amounts Value, VAValue and FCA, plus an optional
 * description, to one calculation header and one calculation group. Neither parent cascades
 * deletes to these rows.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    public class DTFCAConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<DTFCA>
    {

        public DTFCAConfiguration() : this("dbo") { }

        public DTFCAConfiguration(string schema)
        {
            ToTable("tbl_DTFCA", schema);
            HasKey(x => x.DTFCAID);

            Property(x => x.DTFCAID)
                .HasColumnName("DTFCAID")
                .HasColumnType("int")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            Property(x => x.CalcHeaderID)
                .HasColumnName("CalcHeaderID")
                .HasColumnType("int")
                .IsRequired();

            Property(x => x.CalculationGroupID)
                .HasColumnName("CalculationGroupID")
                .HasColumnType("int")
                .IsRequired();

            Property(x => x.Value)
                .HasColumnName("Value")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(28, 9);
            // VAValue is required but still gets a column default of 0m through
            // HasDefaultSqlValue, passed as a decimal rather than a string.
            Property(x => x.VAValue)
                .HasColumnName("VAValue")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(28, 9)
                .HasDefaultSqlValue(0m);
            // nvarchar with no length set; Description is the only nullable column mapped in this
            // class.
            Property(x => x.Description)
                .HasColumnName("Description")
                .HasColumnType("nvarchar")
                .IsOptional();
            Property(x => x.FCA)
                .HasColumnName("FCA")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(28, 9);


            //Table Relationship
            HasRequired(a => a.CalcHeader).WithMany().HasForeignKey(c => c.CalcHeaderID).WillCascadeOnDelete(false);
            // The header relationship above uses WithMany() with no collection on the header,
            // while the group exposes a DTFCA collection; cascade delete is off for both.
            HasRequired(a => a.CalculationGroup).WithMany(b => b.DTFCA).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);

            // CalcHeaderID is the only column given a named index here; CalculationGroupID gets
            // none in this class.
            HasIndex(x => x.CalcHeaderID).HasName("IX_tbl_DTFCA_CalcHeaderID");

        }
    }
}
