namespace RenveFen.Data
{
    /// <summary>
    /// Layout of a country-by-country report.
    /// </summary>
    public enum CBCType
    {
        Default,
        AllProjects,
        Collapsed,
        ExportByActivity,
        ExportFull,
        Full,
        OE,
        Report2,
    }
}
