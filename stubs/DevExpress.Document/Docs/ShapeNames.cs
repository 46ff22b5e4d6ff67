// Stand-in for the DevExpress Office library (DevExpress.Docs.ShapeNames), written from the project's callers: the client
// imports its names statically (using static) and calls none of them, so it holds no members.
namespace DevExpress.Docs
{
    /// <summary>The names of the drawing shapes.</summary>
    public static class ShapeNames { }
}
