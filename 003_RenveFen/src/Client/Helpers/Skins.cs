namespace RenveFen.Client.Helpers
{
    /// <summary>
    /// The skin ids GraphicsHelpers.GetSkinID returns that the grid cells paint differently for (skin 1 draws no cell
    /// borders).
    /// </summary>
    public enum Skins
    {
        TaxCycle = 1
    }
}
