using System.Collections.Generic;

/// <summary>
///   Check to see what happened with Validate mappings
/// </summary>
public class MappingAlterations
{
    /// <summary>
    ///   The mapping is an entirely new system,
    ///    so set this to True and all template fields will update
    /// </summary>
    public bool UpdateAll { get; set; } = false;

    public bool AnyChanges()
    {
        // UpdateAll short-circuits every check, so it reports changes even when all three lists
        // are empty.
        if (UpdateAll) return true;

        if (Additions.Count > 0) return true;
        if (Deletions.Count > 0) return true;
        if (ValueChanges.Count > 0) return true;

        return false;
    }

    /// <summary>
    /// Only value changes force recalculation; additions and deletions alone need just a template
    /// refresh, and UpdateAll requires both.
    /// </summary>
    public bool ChangesRequireRecalculationAndTemplateRefresh()
    {
        if (UpdateAll) return true;

        if (ValueChanges.Count > 0) return true;

        return false;
    }

    /// <summary>
    /// A template refresh is needed when the index set changes; a pure value change is covered by
    /// the recalculation check instead.
    /// </summary>
    public bool ChangesRequireTemplateRefresh()
    {
        if (UpdateAll) return true;

        if (Additions.Count > 0) return true;
        if (Deletions.Count > 0) return true;

        return false;
    }


    /// <summary>
    ///   The Mapping indexes that have been added.
    ///   .. Because they were added at the top,
    ///   so.. all other indexes are off by the count in this list
    ///   .. which means if then are changed, they are inaccurate too
    /// </summary>
    public List<int> Additions { get; set; } = [];

    /// <summary>
    ///   The Mapping indexes that have been removed.
    /// </summary>
    public List<int> Deletions { get; set; } = [];

    /// <summary>
    ///    The Mapping indexes that have been re-used,
    ///    so just the value has changed
    /// </summary>
    public List<int> ValueChanges { get; set; } = [];
}
