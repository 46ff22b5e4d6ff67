using System.ComponentModel;
using System.Reflection;

namespace RenveFen.Utilities.Extensions
{
    /// <summary>
    /// Reaches a component's protected event handler list, so handlers can be taken off and put
    /// back from outside the component.
    /// </summary>
    public static class ComponentEventsHelper
    {
        private static readonly PropertyInfo EventsProperty =
            typeof(Component).GetProperty("Events", BindingFlags.Instance | BindingFlags.NonPublic);

        public static EventHandlerList Events(Component component)
        {
            return (EventHandlerList)EventsProperty.GetValue(component, null);
        }
    }
}
