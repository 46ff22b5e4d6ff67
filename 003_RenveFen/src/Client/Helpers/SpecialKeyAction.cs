using System;
using System.Windows.Forms;

namespace RenveFen.Client.Helpers
{
    /// <summary>
    /// A hidden key combination on the main form (MainForm.RegisterSpecialKeys) and the action it runs.
    /// Ctrl+Alt+Shift+T lists the registered combinations with their descriptions.
    /// </summary>
    public class SpecialKeyAction
    {
        public SpecialKeyAction(Keys keys, string name, string description, Action action)
        {
            Keys = keys;
            Name = name;
            Description = description;
            Action = action;
        }

        public Keys Keys { get; }

        public string Name { get; }

        public string Description { get; }

        public Action Action { get; }
    }
}
