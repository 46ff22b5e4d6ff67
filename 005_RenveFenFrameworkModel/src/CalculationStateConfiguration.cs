/*
 * Maps CalculationState onto tbl_CalculationState, in dbo unless another schema is passed. The
 * mapping has an identity int key, a required nvarchar(100) name and the audit columns. Each of
 * the two required User relationships has its own inverse collection on User, and neither cascades
 * on delete.
 */
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
	public class CalculationStateConfiguration : EntityTypeConfiguration<CalculationState>
    {
        public CalculationStateConfiguration()
            : this("dbo")
        {
        }

        public CalculationStateConfiguration(string schema)
        {
            ToTable("tbl_CalculationState", schema);
            HasKey(x => x.CalculationStateID);

            // This is an identity key, so the database chooses the value on insert and any value
            // set beforehand is not what gets stored.
            Property(x => x.CalculationStateID).HasColumnName("CalculationStateID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            // A null StateName is rejected on save. The limit of 100 matches the annotations on
            // the entity.
            Property(x => x.StateName).HasColumnName("StateName").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();

            // Foreign keys
            HasRequired(a => a.CreatedByUser).WithMany(b => b.CalculationState_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.CalculationState_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
        }
    }

}
