/*
 * Maps MineType onto tbl_MineType for Entity Framework 6 code-first, in dbo unless another schema
 * is given. The column settings repeat the limits in MineType's annotations. Two required,
 * non-cascading links tie each row to the users who created it and last changed it, through the
 * MineType_CreatedByUserID and MineType_ModifiedByUserID collections on User.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using System.Data.Entity.ModelConfiguration.Conventions;

using System.Data.Entity;
using System.Linq.Expressions;

namespace RenveFen.Framework.Model
{
    public class MineTypeConfiguration : EntityTypeConfiguration<MineType>
    {
        public MineTypeConfiguration() : this("dbo") { }

        public MineTypeConfiguration(string schema) 
        {
            ToTable("tbl_MineType", schema);
            HasKey(x => x.MineTypeID);

            // Identity means SQL Server numbers new rows and EF reads the value back into
            // MineTypeID after insert, so any value set in code before saving is not stored.
            Property(x => x.MineTypeID).HasColumnName(@"MineTypeID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.TypeName).HasColumnName(@"TypeName").HasColumnType("nvarchar").IsRequired().HasMaxLength(20);
            Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();

            // Foreign keys
            HasRequired(a => a.CreatedByUser).WithMany(b => b.MineType_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.MineType_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
        }
    }
}
