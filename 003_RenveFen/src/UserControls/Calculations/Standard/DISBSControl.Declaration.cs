using RenveFen.UserControls.Base;

namespace RenveFen.UserControls.Calculations.Standard
{
    public partial class DISBSControl : MappableControl
    {
    }
}
