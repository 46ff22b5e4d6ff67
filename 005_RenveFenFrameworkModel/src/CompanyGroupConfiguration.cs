/*
 * Maps CompanyGroup onto tbl_CompanyGroup, defaulting to the dbo schema when built without
 * arguments. It declares the identity key and each column's SQL type and required flag. It then
 * adds four required relationships to Company, Group and the creating and modifying users, each
 * bound to a named inverse collection on the parent.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Data.Entity.ModelConfiguration;
using System.Data.Entity;
using RenveFen.Framework.Model.StoredProcedures;

namespace RenveFen.Framework.Model
{
    public class CompanyGroupConfiguration : EntityTypeConfiguration<CompanyGroup>
    {
        public CompanyGroupConfiguration() : this("dbo") { }

        public CompanyGroupConfiguration(String schema)
        {
            this.ToTable("tbl_CompanyGroup", schema);
            this.HasKey(x => x.CompanyGroupID);

            // With the identity option the database supplies CompanyGroupID on insert, and EF
            // reads it back after saving.
            this.Property(x => x.CompanyGroupID).HasColumnName(@"CompanyGroupID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            this.Property(x => x.GroupID).HasColumnName(@"GroupID").HasColumnType("int").IsRequired();
            this.Property(x => x.CompanyID).HasColumnName(@"CompanyID").HasColumnType("int").IsRequired();
            this.Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
            // Both audit dates map to datetime, which keeps less fractional-second precision than
            // a .NET DateTime.
            this.Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
            this.Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
            this.Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
            this.Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();

            // Cascade is off on every link: EF will not delete these link rows along with a
            // deleted company, group or user.
            this.HasRequired(a => a.Company).WithMany(b => b.CompanyGroup).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false);
            // Created-by and modified-by use separate inverse collections on User, so the two
            // foreign keys never share a navigation.
            this.HasRequired(a => a.CreatedByUser).WithMany(b => b.CompanyGroup_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            this.HasRequired(a => a.Group).WithMany(b => b.CompanyGroup).HasForeignKey(c => c.GroupID).WillCascadeOnDelete(false);
            this.HasRequired(a => a.ModifiedByUser).WithMany(b => b.CompanyGroup_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
        }
    }
}
