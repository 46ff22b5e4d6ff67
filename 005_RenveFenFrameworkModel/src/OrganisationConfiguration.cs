/*
 * Maps Organisation onto tbl_Organisation for Entity Framework 6 code-first, in dbo unless another
 * schema is given. It follows the same pattern as the mine type mapping: an identity key, a
 * required name capped at 200, required audit columns, and two required links to User. Those links
 * use the Organisation_CreatedByUserID and Organisation_ModifiedByUserID collections.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using System.Data.Entity.ModelConfiguration.Conventions;

using System.Data.Entity;
using System.Linq.Expressions;

namespace RenveFen.Framework.Model
{
    public class OrganisationConfiguration : EntityTypeConfiguration<Organisation>
    {
        public OrganisationConfiguration() : this("dbo") { }

        public OrganisationConfiguration(string schema) 
        {
            ToTable("tbl_Organisation", schema);
            HasKey(x => x.OrganisationID);

            // SQL Server generates OrganisationID on insert, and EF writes it back to the entity
            // once SaveChanges succeeds.
            Property(x => x.OrganisationID).HasColumnName(@"OrganisationID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.OrganisationName).HasColumnName(@"OrganisationName").HasColumnType("nvarchar").IsRequired().HasMaxLength(200);
            Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();

            // Foreign keys
            HasRequired(a => a.CreatedByUser).WithMany(b => b.Organisation_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.Organisation_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
        }
    }
}
