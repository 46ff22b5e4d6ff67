// Stand-in for the DevExpress library (DevExpress.Utils.IBatchUpdateable), written from the project's callers.
namespace DevExpress.Utils
{
    /// <summary>An object whose changes can be batched: between BeginUpdate and EndUpdate it holds back recalculation and redraw.</summary>
    public interface IBatchUpdateable
    {
        void BeginUpdate();
        void EndUpdate();
    }
}
