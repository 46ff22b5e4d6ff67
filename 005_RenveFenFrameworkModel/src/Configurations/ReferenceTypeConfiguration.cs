/*
 * Maps ReferenceType to tbl_ReferenceType using the shared base configuration. Each type is
 * identified by a globally unique Code. Its ReferenceCode rows link back to it through the
 * relationship that ReferenceCodeConfiguration declares.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;


namespace RenveFen.Framework.Model.Configurations
{
    public class ReferenceTypeConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<ReferenceType>
    {
        public ReferenceTypeConfiguration() : this("dbo")
        {
        }

        public ReferenceTypeConfiguration(string schema)
        {
            ToTable("tbl_ReferenceType", schema);
            HasKey(x => x.ReferenceTypeID);

            Property(x => x.ReferenceTypeID)
                .HasColumnName("ReferenceTypeID")
                .HasColumnType("int")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.Code)
                .HasColumnName("Code")
                .HasColumnType("nvarchar")
                .IsRequired()
                .HasMaxLength(50);
            Property(x => x.Description)
                .HasColumnName("Description")
                .HasColumnType("nvarchar")
                .IsRequired()
                .HasMaxLength(300);

            // Code is unique across all types. Together with the unique (ReferenceTypeID, Code)
            // index on reference codes, a type code plus a code identifies at most one
            // ReferenceCode row.
            HasIndex(x => x.Code)
                    .HasName("IX_tbl_ReferenceType")
                    .IsUnique();
        }
    }
}
