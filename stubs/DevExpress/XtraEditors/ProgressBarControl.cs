// Stand-in for the DevExpress WinForms library (ProgressBarControl, MarqueeProgressBarControl), written from the project's callers.
using System;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>Settings of a progress bar; changes are pushed to the bar that owns them.</summary>
    public class RepositoryItemProgressBar : RepositoryItem
    {
        private int minimum, maximum = 100, step = 10;
        internal event EventHandler Changed;
        public int Minimum { get => minimum; set { minimum = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public int Maximum { get => maximum; set { maximum = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public int Step { get => step; set { step = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public bool ShowTitle { get; set; }
        public bool FlowAnimationEnabled { get; set; }
        public bool PercentView { get; set; } = true;
        /// <summary>A grid cell or bar item edits its value in a progress bar using these settings.</summary>
        public override System.Windows.Forms.Control CreateEditor() => new ProgressBarControl();
    }

    public class RepositoryItemMarqueeProgressBar : RepositoryItemProgressBar
    {
        public int MarqueeAnimationSpeed { get; set; } = 100;
        public bool Stopped { get; set; }
    }
}

namespace DevExpress.XtraEditors
{
    using DevExpress.XtraEditors.Repository;

    /// <summary>A measured progress bar; Properties hold the range, Position the value (clamped into the range).</summary>
    public class ProgressBarControl : ProgressBar
    {
        public ProgressBarControl() : this(new RepositoryItemProgressBar()) { }
        protected ProgressBarControl(RepositoryItemProgressBar properties)
        {
            Properties = properties;
            Properties.Changed += (s, e) => ApplyRange();
            ApplyRange();
        }
        public RepositoryItemProgressBar Properties { get; }
        public IStyleController StyleController { get; set; }
        public event EventHandler PositionChanged;
        public object EditValue { get => Position; set => Position = Convert.ToInt32(value); }

        public int Position
        {
            get => Value;
            set
            {
                var v = Math.Max(Minimum, Math.Min(Maximum, value));
                if (v == Value) return;
                Value = v;
                PositionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Increment() => Position += Properties.Step;
        public new void PerformStep() => Position += Properties.Step;

        private void ApplyRange()
        {
            var max = Math.Max(Properties.Minimum, Properties.Maximum);
            if (Value > max) Value = max;
            Maximum = max;
            Minimum = Properties.Minimum;
            Step = Properties.Step;
        }
    }

    /// <summary>A progress bar that runs a marquee for work of unknown length.</summary>
    public class MarqueeProgressBarControl : ProgressBarControl
    {
        public MarqueeProgressBarControl() : base(new RepositoryItemMarqueeProgressBar())
        {
            Style = ProgressBarStyle.Marquee;
            MarqueeAnimationSpeed = 100;
        }
        public new RepositoryItemMarqueeProgressBar Properties => (RepositoryItemMarqueeProgressBar)base.Properties;
    }
}
