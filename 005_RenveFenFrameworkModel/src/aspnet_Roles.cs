/*
 * Defines a role and its many-to-many link to users, mapped to aspnet_Roles. Role membership lives
 * in a separate join table, aspnet_UsersInRoles, whose two columns are the role key and the user
 * key. No join entity class sits between them: EF reads and writes that table through the
 * aspnet_Users collection on each role and the aspnet_Roles collection on each user.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model
{
    public class aspnet_Roles
    {
        [Required]
        [Display(Name="Application ID")]
        public System.Guid ApplicationId { get; set; }

        [Key]
        [Column(Order=2)]
        [Required]
        [Display(Name="Role ID")]
        public System.Guid RoleId { get; set; }

        [MaxLength(256)]
        [StringLength(256)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Role name")]
        public string RoleName { get; set; }

        [MaxLength(256)]
        [StringLength(256)]
        [Required(AllowEmptyStrings=true)]
        [Display(Name="Lowered role name")]
        public string LoweredRoleName { get; set; }

        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name="Description")]
        public string Description { get; set; }

        public ICollection<aspnet_Users> aspnet_Users { get; set; }

        /// <summary>
        /// Each new role gets a fresh Guid key on the client, which fits the configuration below:
        /// RoleId is not generated by the database. The user list starts empty so users can be
        /// added at once.
        /// </summary>
        public aspnet_Roles()
        {
            this.RoleId = Guid.NewGuid();
            this.aspnet_Users = new List<aspnet_Users>();
        }
    }
}

namespace RenveFen.Framework.Model
{
	using System;
	using System.Collections.Generic;
	using System.Data.Entity;
	using System.Data.Entity.ModelConfiguration;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;

    // aspnet_Roles
    public class aspnet_RolesConfiguration : EntityTypeConfiguration<aspnet_Roles>
    {
        public aspnet_RolesConfiguration()
            : this("dbo")
        {
        }

        /// <summary>
        /// Only aspnet_Roles uses the schema argument. The join table below is always placed in
        /// dbo.
        /// </summary>
        public aspnet_RolesConfiguration(string schema)
        {
            ToTable("aspnet_Roles", schema);
            HasKey(x => x.RoleId);

            Property(x => x.ApplicationId).HasColumnName("ApplicationId").HasColumnType("uniqueidentifier").IsRequired();
            Property(x => x.RoleId).HasColumnName("RoleId").HasColumnType("uniqueidentifier").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            Property(x => x.RoleName).HasColumnName("RoleName").HasColumnType("nvarchar").IsRequired().HasMaxLength(256);
            Property(x => x.LoweredRoleName).HasColumnName("LoweredRoleName").HasColumnType("nvarchar").IsRequired().HasMaxLength(256);
            Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar").IsOptional().HasMaxLength(256);

            // Foreign keys
            HasMany(t => t.aspnet_Users).WithMany(t => t.aspnet_Roles).Map(m =>
            {
                // MapLeftKey names this side's column, RoleId. MapRightKey names the user side's
                // column, UserId. A role-user pair is one row in this table.
                m.ToTable("aspnet_UsersInRoles", "dbo");
                m.MapLeftKey("RoleId");
                m.MapRightKey("UserId");
            });
        }
    }

}
