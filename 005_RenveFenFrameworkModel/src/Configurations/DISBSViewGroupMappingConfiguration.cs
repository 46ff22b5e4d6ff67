namespace RenveFen.Framework.Model.Configurations
{
    #region references
    using RenveFen.Framework.Model.Entities;
    #endregion

    /// <summary>
    /// A class that represents the Entity Framework configuration of entity <cref name="DISBSViewGroupMapping"/>
    /// </summary>
    public class DISBSViewGroupMappingConfiguration : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<DISBSViewGroupMapping>
    {
        #region constructors and destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DISBSViewGroupMappingConfiguration" /> class.
        /// </summary>
        public DISBSViewGroupMappingConfiguration() : this("dbo") { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DISBSViewGroupMappingConfiguration" /> class.
        /// </summary>
        /// <param name="schema">The DB schema to be used.</param>
        public DISBSViewGroupMappingConfiguration(string schema)
        {
            // Rows land in the schema given to the constructor; the parameterless constructor
            // always passes "dbo".
            ToTable("tbl_DISBSViewGroupMapping", schema);
            HasKey(x => x.DISBSViewGroupMappingId);

            // The database assigns the key on insert, so any value set on a new mapping is not
            // written.
            Property(x => x.DISBSViewGroupMappingId).HasColumnName("DISBSViewGroupMappingId").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.DISBSViewId).HasColumnName("DISBSViewId").HasColumnType("int").IsRequired();
            Property(x => x.GroupId).HasColumnName("GroupId").HasColumnType("int").IsRequired();

            // Cascade is off, so a view that still has group mappings cannot be deleted until
            // those mappings are removed first.
            HasRequired(a => a.DISBSView).WithMany(b => b.DISBSViewGroupMapping).HasForeignKey(c => c.DISBSViewId).WillCascadeOnDelete(false);
            // The same rule holds for groups: delete the mappings before the group.
            HasRequired(a => a.Group).WithMany(b => b.DISBSViewGroupMapping).HasForeignKey(c => c.GroupId).WillCascadeOnDelete(false);
        }
        #endregion
    }
}
