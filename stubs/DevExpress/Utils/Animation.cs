// Stand-in for the DevExpress WinForms library (DevExpress.Utils.Animation), written from the project's callers.
namespace DevExpress.Utils.Animation
{
    /// <summary>Which shapes the wait indicator animates.</summary>
    public enum LineAnimationElementType { Circle, Triangle, Rectangle, Both }

    /// <summary>The animation shown when a navigation container switches pages.</summary>
    public enum Transitions { None, Fade, Push, Shape, SlideFade, Cover, Dissolve, Comb, Clock }
}
