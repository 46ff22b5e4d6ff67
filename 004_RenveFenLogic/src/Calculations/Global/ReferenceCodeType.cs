namespace RenveFen.Logic
{
    /// <summary>
    /// Reference code types, by the type names the reference-code lookups take
    /// (FetchHelper.SelectReferenceCodeByTypeAndCode(db, "System Defaults", code)).
    /// </summary>
    public static class ReferenceCodeType
    {
        public const string SystemDefaults = "System Defaults";
    }
}
