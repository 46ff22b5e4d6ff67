// ReSharper disable CheckNamespace
internal static class RuntimeConstants
{
    public const int EXPECTED_DATABASE_VERSION = 160;

    /// <summary>
    /// Always returns false as written.
    /// </summary>
    public static bool IsTestingBuild()
    {
        var result = false;

        return result;
    }

}

// ReSharper restore CheckNamespace
