using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RenveFen.Helpers
{
    /// <summary>
    /// Methods for creating standard toolbars
    /// </summary>
    public static class StandardToolbar
    {
        /// <summary>
        /// Represents a menu item in the Go menu
        /// </summary>
        public class GoMenuItem : Utilities.EnumerationWithDisplayName
        {
            /// <summary>
            /// Gets the text for the item
            /// </summary>
            internal string Text { get; }

            /// <summary>
            /// Gets the tool tip for the item
            /// </summary>
            internal string ToolTip { get; }

            /// <summary>
            /// Gets the click event action
            /// </summary>
            internal Func<IActiveCalculationWindow, EventHandler> Click { get; }

            /// <summary>
            /// Gets the child items
            /// </summary>
            internal IEnumerable<GoMenuItem> ChildItems { get; }

            /// <summary>
            /// Gets a flag indicating whether or not this item has a parent
            /// </summary>
            internal bool HasParent { get; private set; }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="value">Enumeration value</param>
            /// <param name="displayName">Name of the object for the form control</param>
            /// <param name="text">Text for the item</param>
            /// <param name="toolTip">Tool tip for the item</param>
            /// <param name="click">Action based upon a click event</param>
            private GoMenuItem(
        int value,
        string displayName,
        string text,
        string toolTip,
        Func<IActiveCalculationWindow, EventHandler> click)
        : base(value, displayName)
            {
                // Leaf items need a click action; a null one is rejected at construction.
                this.Text = text ?? throw new ArgumentNullException(nameof(text));
                this.ToolTip = toolTip ?? throw new ArgumentNullException(nameof(toolTip));
                this.Click = click ?? throw new ArgumentNullException(nameof(click));
                this.ChildItems = new List<GoMenuItem>().AsReadOnly();
            }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="value">Enumeration value</param>
            /// <param name="displayName">Name of the object for the form control</param>
            /// <param name="text">Text for the item</param>
            /// <param name="toolTip">Tool tip for the item</param>
            /// <param name="childItems">Child items</param>
            private GoMenuItem(
                int value,
                string displayName,
                string text,
                string toolTip,
                IEnumerable<GoMenuItem> childItems)
                : base(value, displayName)
            {
                this.Text = text ?? throw new ArgumentNullException(nameof(text));
                this.ToolTip = toolTip ?? throw new ArgumentNullException(nameof(toolTip));

                // A null child list is treated as empty, giving a submenu with no entries.
                if (childItems == null)
                {
                    childItems = new List<GoMenuItem>();
                }

                // Children are marked as having a parent so CreateGoMenu lists them only under
                // that parent and not again at the top level.
                foreach (var childItem in childItems)
                {
                    childItem.HasParent = true;
                }

                // The children are copied so later changes to the passed collection do not affect
                // the menu.
                this.ChildItems = new List<GoMenuItem>(childItems).AsReadOnly();
            }
        }

        /// <summary>
        /// Creates the Go menu
        /// </summary>
        /// <param name="activeCalculationWindow">Active calculation window to pass into async method calls</param>
        /// <param name="hiddenItems">List of menu items to hide</param>
        /// <param name="disabledItems">List of menu items to disabled</param>
        /// <param name="includeSplitter">Flag indicating whether or not to include a trailing separator</param>
        /// <returns></returns>
        public static IReadOnlyList<ToolStripItem> CreateGoMenu(
            IActiveCalculationWindow activeCalculationWindow,
            IEnumerable<GoMenuItem> hiddenItems = null,
            IEnumerable<GoMenuItem> disabledItems = null,
            bool includeSplitter = false)
        {
            // The returned list holds the Go button and, when requested, a trailing separator.
            var items = new List<ToolStripItem>();

            // Ensure valid collections were passed
            if (hiddenItems == null)
            {
                hiddenItems = new List<GoMenuItem>();
            }

            if (disabledItems == null)
            {
                disabledItems = new List<GoMenuItem>();
            }

            var menu = new ToolStripDropDownButton
            {
                DisplayStyle = ToolStripItemDisplayStyle.Text,
                Name = "btnGo",
                Text = @"&Go...",
                ToolTipText = @"Navigate to related calculations"
            };

            // Only top-level items are added here; children are built recursively, and both levels
            // are ordered by enumeration value.
            foreach (var menuItem in Utilities.Enumeration.GetAll<GoMenuItem>()
                         .Where(x => !x.HasParent)
                         .OrderBy(x => x.Value))
            {
                menu.DropDownItems.Add(
                    CreateMenuItem(
                        menuItem,
                        activeCalculationWindow,
                        hiddenItems,
                        disabledItems));
            }


            items.Add(menu);
            if (includeSplitter)
            {
                items.Add(
                    new ToolStripSeparator
                    {
                        Name = "tssGo",
                        Size = new Size(6, 25)
                    });
            }

            return items;
        }

        /// <summary>
        /// Creates the Go menu item including all children
        /// </summary>
        /// <param name="menuItem">Menu item to create</param>
        /// <param name="activeCalculationWindow">Active calculation window to pass into async method calls</param>
        /// <param name="hiddenItems">List of menu items to hide</param>
        /// <param name="disabledItems">List of menu items to disabled</param>
        /// <returns></returns>
        private static ToolStripMenuItem CreateMenuItem(
            GoMenuItem menuItem,
            IActiveCalculationWindow activeCalculationWindow,
            IEnumerable<GoMenuItem> hiddenItems,
            IEnumerable<GoMenuItem> disabledItems)
        {
            var item = new ToolStripMenuItem
            {
                Name = menuItem.DisplayName,
                Text = menuItem.Text,
                ToolTipText = menuItem.ToolTip
            };

            // Parent items built with children have no click action, so they get no Click handler.
            if (menuItem.Click != null)
            {
                // The click factory receives the window and returns the handler, so each menu is
                // bound to the window it was created for.
                item.Click += menuItem.Click(activeCalculationWindow);
            }

            foreach (var subitem in menuItem.ChildItems.OrderBy(x => x.Value))
            {
                item.DropDownItems.Add(
                    CreateMenuItem(
                        subitem,
                        activeCalculationWindow,
                        hiddenItems,
                        disabledItems));
            }

            // Hidden and disabled checks use the item itself; hiding a parent hides its whole
            // submenu, while a child can be hidden on its own.
            item.Visible = !hiddenItems.Contains(menuItem);
            item.Enabled = !disabledItems.Contains(menuItem);
            return item;
        }
    }
}
