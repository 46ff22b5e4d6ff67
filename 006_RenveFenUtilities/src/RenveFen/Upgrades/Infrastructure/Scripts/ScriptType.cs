namespace RenveFen.Upgrades.Infrastructure.Scripts
{
    /// <summary>
    /// Kind of an upgrade script, read from the first letter of its name (C, U or a folder, G, F).
    /// </summary>
    public enum ScriptType
    {
        Create,
        Change,
        General,
        Fixes
    }
}
