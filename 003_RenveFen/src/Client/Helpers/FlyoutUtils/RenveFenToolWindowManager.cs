/*
 * Keeps a static map from each hosted user control to the right-docked, auto-hide panel created
 * for it on the main form. Callers can then retitle, re-icon, look up or swap a panel's content by
 * control or by panel. CreateNewFlyout must run first for a control, since the other methods do
 * nothing, or return null or false, for controls not in the map. DestroyFlyout only forgets the
 * mapping and leaves the panel itself in place.
 */
using DevExpress.XtraBars.Docking;
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using RenveFen.Client.Forms.Dialogs.Calculations;

namespace RenveFen.Client.Helpers.FlyoutUtils
{

    public static class RenveFenToolWindowManager
    {
        /// <summary>
        /// Keyed by control reference, so each control maps to one panel, and registering the same
        /// control twice throws, because Dictionary.Add rejects a duplicate key.
        /// </summary>
        private static Dictionary<XtraUserControl, DockPanel> ExistingPanels = new Dictionary<XtraUserControl, DockPanel>();

        public static DockPanel CreateNewFlyout(XtraUserControl userControl, string caption)
        {
            DockPanel newPanel;

            // Layout is suspended so that docking, filling, sizing and hiding all happen before
            // the form lays itself out again.
            Program.MainTCForm.SuspendLayout();
            userControl.Dock = System.Windows.Forms.DockStyle.Fill;
            newPanel = Program.MainTCForm.dockMananager.AddPanel(DevExpress.XtraBars.Docking.DockingStyle.Right);

            newPanel.ControlContainer.Controls.Add(userControl);
            newPanel.Visibility = DevExpress.XtraBars.Docking.DockVisibility.AutoHide;
            newPanel.Text = caption;
            newPanel.Options.ShowCloseButton = false;
            newPanel.Size = new System.Drawing.Size(500, 723);

            newPanel.Expanding += NewPanel_Expanding;
            // Collapses the panel without animation, so a new flyout starts hidden until the user
            // expands its tab.
            newPanel.HideImmediately();
            Program.MainTCForm.ResumeLayout();

            // The control is registered only after the panel is fully built.
            ExistingPanels.Add(userControl, newPanel);

            return newPanel;
        }

        private static void NewPanel_Expanding(object sender, DevExpress.XtraBars.Docking.DockPanelCancelEventArgs e)
        {
        }

        public static void SetFlyoutCaption(XtraUserControl userControl, string caption, string headerText)
        {
            if (ExistingPanels.ContainsKey(userControl))
            {
                ExistingPanels[userControl].Text = caption;
                if (userControl is MappingSelector mappingSelector)
                {
                    mappingSelector.SetHeaderText(headerText);
                    // A header containing "No mapping options" disables the selector, and any
                    // other header re-enables it, so the enabled state follows the latest header.
                    if (headerText.Contains("No mapping options"))
                    {
                        if (mappingSelector.Enabled == true) { mappingSelector.Enabled = false; }
                    }
                    else
                    {
                        if (mappingSelector.Enabled == false) { mappingSelector.Enabled = true; }
                    }
                }
            }
        }

        public static void SetFlyoutIcon(XtraUserControl userControl, System.Drawing.Bitmap icon)
        {
            if (ExistingPanels.ContainsKey(userControl))
            {
                ExistingPanels[userControl].ImageOptions.Image = icon;
            }
        }

        public static void DestroyFlyout(XtraUserControl userControl)
        {
            if (ExistingPanels.ContainsKey(userControl))
            {
                ExistingPanels.Remove(userControl);
            }
        }

        /// <summary>
        /// Reverse lookup that scans values and returns the first control mapped to this panel, or
        /// null if the panel was never registered.
        /// </summary>
        public static DevExpress.XtraEditors.XtraUserControl GetUserControl(DevExpress.XtraBars.Docking.DockPanel panel)
        {
            foreach (var kvp in ExistingPanels)
            {
                if (kvp.Value == panel)
                {
                    return kvp.Key; // Exit the loop once found
                }
            }

            return null; // Return null if not found
        }

        /// <summary>
        /// Returns null when the control has no registered panel.
        /// </summary>
        public static DevExpress.XtraBars.Docking.DockPanel GetPanelContaining(XtraUserControl control)
        {
            foreach (var kvp in ExistingPanels)
            {
                if (kvp.Key == control)
                {
                    return kvp.Value; // Exit the loop once found
                }
            }

            return null;
        }

        public static bool ContainsControl(XtraUserControl control)
        {
            foreach (var kvp in ExistingPanels)
            {
                if (kvp.Key == control)
                {
                    return true; // Exit the loop once found
                }
            }

            return false; // Return false if not found
        }

        /// <summary>
        /// Does nothing if the panel is not in the map; the new control must not already be
        /// registered, since Add would throw after the old control was detached.
        /// </summary>
        public static void SwapControl(DevExpress.XtraBars.Docking.DockPanel panel, XtraUserControl control, string newCaption)
        {
            XtraUserControl oldControl = null;
            foreach (var kvp in ExistingPanels)
            {
                if (kvp.Value == panel)
                {
                    oldControl = kvp.Key;
                    break;
                }
            }
            if (oldControl != null)
            {
                // Remove the old control from the panel and dictionary
                ExistingPanels.Remove(oldControl);
                // The old control is only detached from the container, not disposed, so the caller
                // still owns it.
                panel.ControlContainer.Controls.Remove(oldControl);
                // Add the new control to the panel and dictionary
                panel.ControlContainer.Controls.Add(control);
                control.Dock = System.Windows.Forms.DockStyle.Fill;
                panel.Text = newCaption;
                ExistingPanels.Add(control, panel);
            }
        }
    }
}
