/*
 * Shows a tool strip button whose image is a checkbox that tracks its Checked state. The
 * constructor sets the unchecked image and subscribes to CheckStateChanged, so every later change
 * of Checked, by click or code, swaps the image between the checked and unchecked resources.
 */
#region using...

using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using RenveFen.Properties;
using RenveFen.Tracer.Serilog.Adapters;

#endregion

namespace RenveFen.Helpers.Components;

public class CheckedToolstripButton : ToolStripButton
{
    #region Private member

    private static readonly LoggerAdapter _Logger = LogManagerAdapter.GetLogger(typeof(CheckedToolstripButton));

    private IContainer components;

    #endregion Private member

    #region Constructor and initalizer

    public CheckedToolstripButton()
    {
        using (_Logger.BeginSemanticScope())
        {
            InitializeComponent();
        }
    }


    /// <summary>
    /// The unchecked image is set without reading Checked, which holds only while the button starts
    /// unchecked; a change to Checked raises CheckStateChanged and corrects the image.
    /// </summary>
    private void InitializeComponent()
    {
        using (_Logger.BeginSemanticScope())
        {
            DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            Image = Resources.checkbox_unchecked;
            CheckStateChanged += CheckedToolstripButton_CheckStateChanged;
        }
    }

    #endregion Constructor and initalizer

    #region Methods...

    private void _SetCheck()
    {
        using (_Logger.BeginSemanticScope())
        {
            // The image is picked from Checked alone, so CheckState.Indeterminate shows the
            // checked image.
            Image = Checked ? Resources.checkbox_checked : Resources.checkbox_unchecked;
        }
    }

    #endregion Methods...

    #region Events

    private void CheckedToolstripButton_CheckStateChanged(object sender, EventArgs e)
    {
        using (_Logger.BeginSemanticScope(nameof(sender), e))
        {
            _SetCheck();
        }
    }

    #endregion Events

    #region Dispose...

    protected override void Dispose(
        bool disposing)
    {
        using (_Logger.BeginSemanticScope(nameof(disposing)))
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
    }

    #endregion Dispose...
}
