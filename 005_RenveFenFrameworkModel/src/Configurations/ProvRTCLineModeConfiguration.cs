/*
 * Maps the ProvRTCLineMode entity to tbl_ProvRTCLineMode using Entity Framework's fluent API. The
 * mapping covers column types and nullability, four foreign keys and two indexes over the same
 * column set. The parameterless constructor forwards "dbo" to the schema constructor, which does
 * all of the mapping. InitializeRemainingCoreFields from the base configuration is called last,
 * after the table, key and this entity's own columns are declared.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;


namespace RenveFen.Framework.Model.Configurations
{
    public class ProvRTCLineModeConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<ProvRTCLineMode>
    {
        /// <summary>
        /// Defaults the schema to dbo, so a model builder can add this configuration without
        /// passing arguments.
        /// </summary>
        public ProvRTCLineModeConfiguration() : this("dbo")
        {
        }

        public ProvRTCLineModeConfiguration(string schema)
        {
            ToTable("tbl_ProvRTCLineMode", schema);
            HasKey(x => x.ProvRTCLineModeID);

            // The key is a bigint identity, so the database assigns it on insert and any value set
            // before saving is not used.
            Property(x => x.ProvRTCLineModeID)
                .HasColumnName("ProvRTCLineModeID")
                .HasColumnType("bigint")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.ProvHeaderID)
                .HasColumnName("ProvHeaderID")
                .HasColumnType("int")
                .IsRequired();
            Property(x => x.ProvEstimationTypeID)
                .HasColumnName("ProvEstimationTypeID")
                .HasColumnType("int")
                .IsRequired();
            Property(x => x.CalculationGroupID)
                .HasColumnName("CalculationGroupID")
                .HasColumnType("int")
                .IsRequired();
            // CalculationItemID is the only nullable column here; a row without an item still
            // needs a header, an estimation type and a group.
            Property(x => x.CalculationItemID)
                .HasColumnName("CalculationItemID")
                .HasColumnType("bigint")
                .IsOptional();
            // Stored as nchar(1): the mode is always exactly one character.
            Property(x => x.LineMode)
                .HasColumnName("LineMode")
                .HasColumnType("nchar")
                .IsRequired()
                .IsFixedLength()
                .HasMaxLength(1);

            // Cascade delete is off on every relationship, so deleting an item, group, estimation
            // type or header does not remove the line modes that reference it.
            HasOptional(a => a.CalculationItem).WithMany(b => b.ProvRTCLineMode).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false);
            HasRequired(a => a.CalculationGroup).WithMany(b => b.ProvRTCLineMode).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);
            HasRequired(a => a.ProvEstimationType).WithMany(b => b.ProvRTCLineMode).HasForeignKey(c => c.ProvEstimationTypeID).WillCascadeOnDelete(false);
            HasRequired(a => a.ProvHeader).WithMany(b => b.ProvRTCLineMode).HasForeignKey(c => c.ProvHeaderID).WillCascadeOnDelete(false);

            HasIndex(x => new
                        {
                            x.ProvHeaderID,
                            x.ProvEstimationTypeID,
                            x.CalculationGroupID,
                            x.CalculationItemID
                        })
                    .HasName("IX_tbl_ProvRTCLineMode_ProvHeaderID_ProvEstimationTypeID_CalculationGroupID");
            // The unique index covers the same four columns. Because CalculationItemID is nullable
            // and SQL Server treats NULLs as equal in a unique index, header 5, type 2 and group 7
            // can have only one row with no item, plus one row for each distinct item.
            HasIndex(x => new
                        {
                            x.ProvHeaderID,
                            x.ProvEstimationTypeID,
                            x.CalculationGroupID,
                            x.CalculationItemID
                        })
                    .HasName("IX_tbl_ProvRTCLineMode_Unique")
                    .IsUnique();
            // Runs the base class's remaining setup only after this class has declared its own
            // table, key and columns.
            InitializeRemainingCoreFields();
        }
    }
}
