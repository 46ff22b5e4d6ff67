/*
 * Builds the "Go..." drop-down for a toolbar from the GoMenuItem entries returned by
 * Enumeration.GetAll. Only entries without a parent are added at the top level, ordered by Value.
 * CreateMenuItem then builds each one's children recursively, in the same order. Leaf entries
 * carry a factory that turns the active calculation window into a Click handler. Parent entries
 * carry child entries, and their constructor marks each child with HasParent. Callers can hide or
 * disable chosen entries and can ask for a separator after the button.
 */
namespace RenveFen.Client.Helpers
{
    #region Namespace Pragmas
#pragma warning disable IDE0160
#pragma warning disable IDE0161
    #endregion

    #region Namespace Imports
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    using RenveFen.Tracer.Serilog.Adapters;
    using EH = RenveFen.Tracer.Serilog.Adapters;
    using RenveFen.Utilities;
    #endregion

    public static class StandardToolbar
    {
        #region Static Fields and Constants
        private static readonly LoggerAdapter StandardToolbarTracer = LogManagerAdapter.GetLogger(typeof(StandardToolbar));
        #endregion

        #region Functions
        /// <summary>
        /// Returns the drop-down button, followed by a separator when includeSplitter is true. Null
        /// hidden or disabled lists are treated as empty.
        /// </summary>
        public static IReadOnlyList<ToolStripItem> CreateGoMenu(IActiveCalculationWindow activeCalculationWindow, IEnumerable<GoMenuItem> hiddenItems = null, IEnumerable<GoMenuItem> disabledItems = null, bool includeSplitter = false)
        {
            StandardToolbarTracer.TraceEnter($"{nameof(CreateGoMenu)}({nameof(activeCalculationWindow)}, {nameof(hiddenItems)}, {nameof(disabledItems)}, {nameof(includeSplitter)})", ("traceLevel", $"{EH.TraceLevel.Publics:d}"));
            try
            {
                var result = new List<ToolStripItem>();

                hiddenItems ??= new List<GoMenuItem>();
                disabledItems ??= new List<GoMenuItem>();

                // The ampersand in "&Go..." makes G the button's keyboard mnemonic.
                var btnGo = new ToolStripDropDownButton { DisplayStyle = ToolStripItemDisplayStyle.Text, Name = "btnGo", Text = "&Go...", ToolTipText = "Navigate to related calculations" };

                foreach (var item in Enumeration.GetAll<GoMenuItem>().Where(x => !x.HasParent).OrderBy(x => x.Value))
                {
                    _ = btnGo.DropDownItems.Add(CreateMenuItem(item, activeCalculationWindow, hiddenItems, disabledItems));
                }

                result.Add(btnGo);

                if (includeSplitter) result.Add(new ToolStripSeparator { Name = "tssGo", Size = new System.Drawing.Size(6, 25) });
                StandardToolbarTracer.TraceLeave(null, result);
                return result;
            }
            catch (Exception ehx)
            {
                StandardToolbarTracer.TraceException(ehx);
                throw;
            }
        }
        #endregion

        #region Nested Types, Delegates, and Enumerations
        /// <summary>
        /// Each entry is either a leaf with a Click factory or a parent with child entries, chosen
        /// by which private constructor built it.
        /// </summary>
        public class GoMenuItem : EnumerationWithDisplayName
        {
            internal string Text { get; }
            internal string ToolTip { get; }
            internal Func<IActiveCalculationWindow, EventHandler> Click { get; }
            internal IEnumerable<GoMenuItem> ChildItems { get; }
            /// <summary>
            /// Set only by a parent's constructor, so an entry counts as nested only after an
            /// instance that lists it has been constructed.
            /// </summary>
            internal bool HasParent { get; private set; }

            private GoMenuItem(int value, string displayName, string text, string toolTip, Func<IActiveCalculationWindow, EventHandler> click) : base(value, displayName)
            {
                Text = text ?? throw new ArgumentNullException(nameof(text));
                ToolTip = toolTip ?? throw new ArgumentNullException(nameof(toolTip));
                Click = click ?? throw new ArgumentNullException(nameof(click));
                ChildItems = new List<GoMenuItem>().AsReadOnly();
            }
            /// <summary>
            /// Click stays null for entries built here, so parent entries get no Click handler; a
            /// null childItems gives a parent with no children.
            /// </summary>
            private GoMenuItem(int value, string displayName, string text, string toolTip, IEnumerable<GoMenuItem> childItems) : base(value, displayName)
            {
                Text = text ?? throw new ArgumentNullException(nameof(text));
                ToolTip = toolTip ?? throw new ArgumentNullException(nameof(toolTip));
                childItems ??= new List<GoMenuItem>();
                foreach (var childItem in childItems ?? Enumerable.Empty<GoMenuItem>()) childItem.HasParent = true;
                ChildItems = new List<GoMenuItem>(childItems ?? Enumerable.Empty<GoMenuItem>()).AsReadOnly();
            }
        }
        #endregion

        #region Functions
        /// <summary>
        /// Builds one menu item and, through recursion, its whole subtree. The same window and the
        /// same hidden and disabled lists are passed to every level.
        /// </summary>
        private static ToolStripMenuItem CreateMenuItem(GoMenuItem menuItem, IActiveCalculationWindow activeCalculationWindow, IEnumerable<GoMenuItem> hiddenItems, IEnumerable<GoMenuItem> disabledItems)
        {
            StandardToolbarTracer.TraceEnter($"{nameof(CreateMenuItem)}({nameof(menuItem)}, {nameof(activeCalculationWindow)}, {nameof(hiddenItems)}, {nameof(disabledItems)})", ("traceLevel", $"{EH.TraceLevel.Detailed:d}"));
            try
            {
                var result = new ToolStripMenuItem { Name = menuItem.DisplayName, Text = menuItem.Text, ToolTipText = menuItem.ToolTip };
                // The factory runs once for each menu that is built, so each item's handler is
                // tied to the window passed in here.
                if (menuItem.Click != null) result.Click += menuItem.Click(activeCalculationWindow);
                foreach (var childItem in menuItem.ChildItems.OrderBy(x => x.Value))
                {
                    _ = result.DropDownItems.Add(CreateMenuItem(childItem, activeCalculationWindow, hiddenItems, disabledItems));
                }

                // Visibility and enabled state are decided for each entry on its own; hiding a
                // parent also takes its children out of reach, because they exist only inside its
                // drop-down.
                result.Visible = !hiddenItems.Contains(menuItem);
                result.Enabled = !disabledItems.Contains(menuItem);
                StandardToolbarTracer.TraceLeave(null, result);
                return result;
            }
            catch (Exception ehx)
            {
                StandardToolbarTracer.TraceException(ehx);
                throw;
            }
        }
        #endregion
    }
}
