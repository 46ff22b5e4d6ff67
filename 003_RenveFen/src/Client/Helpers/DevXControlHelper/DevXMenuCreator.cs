/*
 * Rebuilds a WinForms ToolStrip as a DevExpress top-docked bar on the given user control, then
 * hides the original strip. Each bar item is recorded against its source ToolStripItem in a lookup
 * dictionary. The lookup serves both directions: bar clicks are sent back to the source item's
 * click, and Enabled or Visible changes on the source are pushed onto the bar item. The screen's
 * existing ToolStrip handlers and state logic therefore keep working without change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Serilog;

namespace RenveFen.Client.Helpers.DevXControlHelper
{
    public class DevXMenuCreator
    {
        /// <summary>
        /// Set while a drop-down and its children are being built. While it is set, WireControls
        /// ignores an item's Visible value, so nested items are not hidden at build time. It is
        /// cleared before the drop-down item itself is wired.
        /// </summary>
        private bool _inDropDown;

        /// <summary>
        /// A null control or strip makes the constructor return early, leaving no bar and the strip
        /// untouched. Otherwise the conversion runs once, here, between two timestamped debug log
        /// lines.
        /// </summary>
        public DevXMenuCreator(XtraUserControl userControl, ToolStrip sourceStrip)
        {
            if (userControl == null)
            {
                return;
            }

            if (sourceStrip == null)
            {
                return;
            }

            Log.Debug("Convert Menu: {0} s:{1}", userControl.Name, DateTime.Now.ToString("hh:mm:ss.fff"));

            ConvertToolstripToBar(userControl, sourceStrip);
            // The strip is hidden only after conversion, because its items are still read during
            // the build.
            sourceStrip.Visible = false;

            Log.Debug("Convert Menu: {0} e:{1}", userControl.Name, DateTime.Now.ToString("hh:mm:ss.fff"));

            userControl.Disposed += (sender, args) =>
            {
            };
        }

        /// <summary>
        /// Items are converted in strip order, so bar order matches strip order. Drop-down buttons,
        /// split buttons and menu items with children become sub-menus. Plain buttons and childless
        /// menu items become buttons. Separators become group breaks. Any other item type is
        /// skipped.
        /// </summary>
        public void ConvertToolstripToBar(XtraUserControl userControl, ToolStrip sourceStrip)
        {
            // The BarManager is bound to the user control, so the new bar docks inside that
            // control.
            var barManager = new BarManager
            {
                Form = userControl
            };

            // BeginUpdate and EndUpdate bracket the adds so the bar's layout is updated once,
            // after all items are in place.
            barManager.BeginUpdate();

            var menuBar = new Bar(barManager, "Main Menu")
            {
                DockStyle = BarDockStyle.Top,
                DockRow = 0
            };

            // A separator is not turned into an item. It only marks that the next converted item
            // starts a group. For example, with Save, separator, Print, the flag is set after
            // Save, Print's first link gets BeginGroup, and the flag resets. Two separators in a
            // row give a single break, and a trailing separator has no effect.
            var beginGroup = false;

            foreach (ToolStripItem toolItem in sourceStrip.Items)
            {
                if (toolItem is ToolStripDropDownButton toolDropButton)
                {
                    _inDropDown = true;

                    var barDropDown = CreateDropDown(barManager, toolDropButton);
                    menuBar.AddItem(barDropDown);
                    if (beginGroup)
                    {
                        barDropDown.Links[0].BeginGroup = true;
                        beginGroup = false;
                    }

                    // The flag is cleared before wiring, so a top-level drop-down still takes its
                    // hidden state from the strip.
                    _inDropDown = false;
                    WireControls(toolDropButton, barDropDown);
                }
                else if (toolItem is ToolStripMenuItem toolMenuOfButtons)
                {
                    if (HasSubItems(toolMenuOfButtons))
                    {
                        _inDropDown = true;

                        var barDropDown = CreateDropDown(barManager, toolMenuOfButtons);
                        menuBar.AddItem(barDropDown);
                        if (beginGroup)
                        {
                            barDropDown.Links[0].BeginGroup = true;
                            beginGroup = false;
                        }

                        _inDropDown = false;
                        WireControls(toolMenuOfButtons, barDropDown);
                    }
                    else
                    {
                        var barButtonItem = CreateButton(barManager, toolMenuOfButtons);
                        menuBar.AddItem(barButtonItem);
                        if (beginGroup)
                        {
                            barButtonItem.Links[0].BeginGroup = true;
                            beginGroup = false;
                        }
                    }
                }
                else if (toolItem is ToolStripSplitButton toolItemSplit)
                {
                    _inDropDown = true;

                    var barDropDown = CreateDropDown(barManager, toolItemSplit);
                    menuBar.AddItem(barDropDown);
                    if (beginGroup)
                    {
                        barDropDown.Links[0].BeginGroup = true;
                        beginGroup = false;
                    }

                    _inDropDown = false;
                    WireControls(toolItemSplit, barDropDown);
                }
                else if (toolItem is ToolStripSeparator)
                {
                    beginGroup = true;
                }
                else if (toolItem is ToolStripButton toolButton)
                {
                    var barButtonItem = CreateButton(barManager, toolButton);
                    menuBar.AddItem(barButtonItem);
                    if (beginGroup)
                    {
                        barButtonItem.Links[0].BeginGroup = true;
                        beginGroup = false;
                    }
                }
            }

            // The layout update happens here, once the whole strip has been processed.
            barManager.EndUpdate();
        }

        /// <summary>
        /// The three overloads share one body and differ only in the source type. Only
        /// ToolStripMenuItem children are converted; separators and other child types inside a
        /// drop-down are dropped. A child with its own children recurses into the ToolStripMenuItem
        /// overload, so menus of any depth are rebuilt.
        /// </summary>
        private BarSubItem CreateDropDown(BarManager manager, ToolStripDropDownButton sourceItem)
        {
            if (sourceItem == null)
            {
                return null;
            }

            var toolSubMenu = new BarSubItem
            {
                Manager = manager,
                Caption = sourceItem.Text
            };

            for (var i = 0; i < sourceItem.DropDownItems.Count; i++)
            {
                if (sourceItem.DropDownItems[i] is ToolStripMenuItem subMenuItem)
                {
                    if (HasSubItems(subMenuItem))
                    {
                        var barDropDown = CreateDropDown(manager, subMenuItem);
                        toolSubMenu.ItemLinks.Add(barDropDown);
                        // A nested sub-menu is wired by its caller, unlike buttons, which
                        // CreateButton wires itself.
                        WireControls(subMenuItem, barDropDown);
                    }
                    else
                    {
                        var barSubItem = CreateButton(manager, subMenuItem);
                        toolSubMenu.AddItem(barSubItem);
                    }
                }
            }

            return toolSubMenu;
        }

        private BarSubItem CreateDropDown(BarManager manager, ToolStripMenuItem sourceItem)
        {
            if (sourceItem == null)
            {
                return null;
            }

            var toolSubMenu = new BarSubItem
            {
                Manager = manager,
                Caption = sourceItem.Text
            };

            for (var i = 0; i < sourceItem.DropDownItems.Count; i++)
            {
                if (sourceItem.DropDownItems[i] is ToolStripMenuItem subMenuItem)
                {
                    if (HasSubItems(subMenuItem))
                    {
                        var barDropDown = CreateDropDown(manager, subMenuItem);
                        toolSubMenu.ItemLinks.Add(barDropDown);
                        WireControls(subMenuItem, barDropDown);
                    }
                    else
                    {
                        var barSubItem = CreateButton(manager, subMenuItem);
                        toolSubMenu.AddItem(barSubItem);
                    }
                }
            }

            return toolSubMenu;
        }

        private BarSubItem CreateDropDown(BarManager manager, ToolStripSplitButton sourceItem)
        {
            if (sourceItem == null)
            {
                return null;
            }

            var toolSubMenu = new BarSubItem
            {
                Manager = manager,
                Caption = sourceItem.Text
            };

            for (var i = 0; i < sourceItem.DropDownItems.Count; i++)
            {
                if (sourceItem.DropDownItems[i] is ToolStripMenuItem subMenuItem)
                {
                    if (HasSubItems(subMenuItem))
                    {
                        var barDropDown = CreateDropDown(manager, subMenuItem);
                        toolSubMenu.ItemLinks.Add(barDropDown);
                        WireControls(subMenuItem, barDropDown);
                    }
                    else
                    {
                        var barSubItem = CreateButton(manager, subMenuItem);
                        toolSubMenu.AddItem(barSubItem);
                    }
                }
            }

            return toolSubMenu;
        }

        /// <summary>
        /// Reports true if the menu item has at least one drop-down entry. This decides whether the
        /// item becomes a sub-menu or a button.
        /// </summary>
        private static bool HasSubItems(ToolStripMenuItem button)
        {
            return button.DropDownItems.Count > 0;
        }

        /// <summary>
        /// The button takes the item's caption and image and is wired before return, so callers
        /// only add it to a bar or sub-menu.
        /// </summary>
        private BarButtonItem CreateButton(BarManager manager, ToolStripMenuItem button)
        {
            var buttonItem = new BarButtonItem
            {
                Manager = manager,
                Caption = button.Text
            };

            if (button.Image != null)
            {
                buttonItem.ImageOptions.Image = button.Image;
            }

            WireControls(button, buttonItem);

            return buttonItem;
        }

        private BarButtonItem CreateButton(BarManager manager, ToolStripButton button)
        {
            var buttonItem = new BarButtonItem
            {
                Manager = manager,
                Caption = button.Text
            };

            if (button.Image != null)
            {
                buttonItem.ImageOptions.Image = button.Image;
            }

            WireControls(button, buttonItem);

            return buttonItem;
        }

        /// <summary>
        /// Maps each source item to the bar item built for it. Assigning through the indexer means
        /// a source item seen twice keeps only its latest bar item.
        /// </summary>
        private readonly Dictionary<ToolStripItem, BarItem> _controlLookup = new Dictionary<ToolStripItem, BarItem>();

        /// <summary>
        /// Exposed so callers can reach the bar item built for a given ToolStripItem.
        /// </summary>
        public Dictionary<ToolStripItem, BarItem> ControlLookup { get => _controlLookup; }

        /// <summary>
        /// Applies the source item's current state to the bar item once, then subscribes so later
        /// changes follow. New bar items start enabled and visible, so only the disabled and hidden
        /// cases need setting.
        /// </summary>
        private void WireControls(ToolStripItem toolItem, BarItem barItem)
        {
            ControlLookup[toolItem] = barItem;

            if (!_inDropDown && !toolItem.Visible)
            {
                barItem.Visibility = BarItemVisibility.Never;
            }

            if (!toolItem.Enabled)
            {
                barItem.Enabled = false;
            }

            if (toolItem.Image != null)
            {
                barItem.ImageOptions.Image = toolItem.Image;
            }

            // These handlers depend on the lookup entry added above. The entry must exist before
            // any state change is raised.
            toolItem.EnabledChanged += ToolItem_EnabledChanged;
            toolItem.VisibleChanged += ToolItem_VisibleChanged;

            // All bar items share one click handler, which finds its source item through the
            // lookup.
            barItem.ItemClick += DevXItem_ItemClick;
        }

        private void DevXItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            // This is a linear search over the lookup by value, matching the clicked bar item back
            // to the ToolStripItem it was built from.
            var lookupEntry = ControlLookup.FirstOrDefault(x => x.Value == e.Item);
            // PerformClick raises the original item's Click event (ButtonClick for a split
            // button), so the screen's existing handlers keep doing the work.
            if (lookupEntry.Key is ToolStripSplitButton splitButton)
            {
                splitButton.PerformButtonClick();
            }
            else
            {
                lookupEntry.Key.PerformClick();
            }
        }

        private void ToolItem_VisibleChanged(object sender, EventArgs e)
        {
            var toolItem = sender as ToolStripItem;
            // Visibility is set from Available rather than Visible, and this applies to nested
            // items as well as top-level ones.
            ControlLookup[toolItem].Visibility = toolItem.Available ? BarItemVisibility.Always : BarItemVisibility.Never;
        }

        private void ToolItem_EnabledChanged(object sender, EventArgs e)
        {
            var toolItem = sender as ToolStripItem;
            // Enabled is copied in both directions, so re-enabling the source item re-enables the
            // bar item.
            ControlLookup[toolItem].Enabled = toolItem.Enabled;
        }
    }
}
