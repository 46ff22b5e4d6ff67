/*
 * Maps WorksheetMapping to tbl_WorksheetMapping. It defines a bigint identity key, an int
 * worksheet row, nvarchar columns for calculation type and item type, a bigint item ID, a bit sign
 * flag, a decimal(28,9) percentage and datetime audit columns. Every mapped column is NOT NULL.
 * Only the two user IDs are declared as foreign keys, each required and pointing to User with
 * cascade delete off. The schema defaults to dbo through the parameterless constructor.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Data.Model;

namespace RenveFen.Framework.Model
{
    public class WorksheetMappingConfiguration : EntityTypeConfiguration<WorksheetMapping>
    {
        public WorksheetMappingConfiguration()
            : this("dbo")
        {

        }

        public WorksheetMappingConfiguration(String schema)
        {
            ToTable("tbl_WorksheetMapping", schema);
            HasKey(x => x.WorksheetMappingID);
            // Identity: WorksheetMappingID is 0 on a new instance until SaveChanges brings back
            // the database-assigned value.
            Property(x => x.WorksheetMappingID)
                .HasColumnName("WorksheetMappingID")
                .HasColumnType("bigint")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            Property(x => x.CalculationType)
                .HasColumnName("CalculationType")
                .HasColumnType("nvarchar")
                .IsRequired()
                .HasMaxLength(10);

            Property(x => x.CalculationID)
                .HasColumnName("CalculationID")
                .HasColumnType("int")
                .IsRequired();

            Property(x => x.WorksheetRow)
                .HasColumnName("WorksheetRow")
                .HasColumnType("int")
                .IsRequired();

            // nvarchar(200) NOT NULL, matching the 200-character annotations; "" is accepted, null
            // is not.
            Property(x => x.ItemType)
                .HasColumnName("ItemType")
                .HasColumnType("nvarchar")
                .IsRequired()
                .HasMaxLength(200);

            // bigint matches Int64. No relationship targets ItemID, so it is stored as a plain
            // value.
            Property(x => x.ItemID)
                .HasColumnName("ItemID")
                .HasColumnType("bigint")
                .IsRequired();

            Property(x => x.SignChange)
                .HasColumnName("SignChange")
                .HasColumnType("bit")
                .IsRequired();

            // HasPrecision(28, 9) gives decimal(28,9): 9 digits after the point and at most 19
            // before it, so 100 fits as 100.000000000.
            Property(x => x.Percentage)
                .HasColumnName("Percentage")
                .HasColumnType("decimal")
                .IsRequired()
                .HasPrecision(28, 9);

            Property(x => x.CreatedByUserID)
                .HasColumnName("CreatedByUserID")
                .HasColumnType("int")
                .IsRequired();

            Property(x => x.DateCreated)
                .HasColumnName("DateCreated")
                .HasColumnType("datetime")
                .IsRequired();

            Property(x => x.ModifiedByUserID)
                .HasColumnName("ModifiedByUserID")
                .HasColumnType("int")
                .IsRequired();

            Property(x => x.DateModified)
                .HasColumnName("DateModified")
                .HasColumnType("datetime")
                .IsRequired();

            Property(x => x.Active)
                .HasColumnName("Active")
                .HasColumnType("bit")
                .IsRequired();

            // Foreign keys

            HasRequired(a => a.CreatedByUser)
                .WithMany(b => b.WorksheetMapping_CreatedByUserID)
                .HasForeignKey(c => c.CreatedByUserID)
                .WillCascadeOnDelete(false);

            // Cascade is off, so the database refuses to delete a User who is still the creator or
            // modifier of a mapping. Separate inverse collections on User keep this link distinct
            // from the creator link.
            HasRequired(a => a.ModifiedByUser)
                .WithMany(b => b.WorksheetMapping_ModifiedByUserID)
                .HasForeignKey(c => c.ModifiedByUserID)
                .WillCascadeOnDelete(false);

        }
    }
}
