/*
 * Provides the shared audit fields, which are creator and modifier user IDs with their User
 * references plus creation and modification dates. The abstract subclass adds the Active flag that
 * most entities here derive from.
 */
namespace RenveFen.Framework.Model.Entities;

using System;
using System.ComponentModel.DataAnnotations;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Tracer.Serilog.Adapters;

public class ModifiedFieldsBaseObject : IModifiedFieldsObject
{
    public User CreatedByUser { get; set; }
    public User ModifiedByUser { get; set; }

    [Required]
    public int CreatedByUserID { get; set; }

    [Required]
    public int ModifiedByUserID { get; set; }

    /// <summary>
    /// The initializers run before any derived constructor, so a derived constructor that assigns
    /// DateTime.Now again overwrites these values.
    /// </summary>
    [Required]
    public DateTime DateCreated { get; set; } = DateTime.Now;

    [Required]
    public DateTime DateModified { get; set; } = DateTime.Now;
}
/// <summary>
/// Abstract, so it only serves as a base that adds a required Active flag.
/// </summary>
public abstract class ModifiedFieldsWithActiveBaseObject : ModifiedFieldsBaseObject
{
    private static readonly LoggerAdapter ModifiedFieldsWithActiveBaseObjectTracer = LogManagerAdapter.GetLogger(typeof(ModifiedFieldsWithActiveBaseObject));

    [Required]
    public bool Active { get; set; }
}
