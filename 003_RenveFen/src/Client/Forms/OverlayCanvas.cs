/*
 * Draws an animated curve with a shadow between two screen points on a borderless, maximized,
 * topmost window, then fades it out. White is both the background and the transparency key, so
 * only the drawn lines show. DrawSpline builds both cubic curves from a link, samples them into
 * point lists, clears the window and starts SplineAnimTimer, which draws one short segment per
 * tick and finally the full polylines. MouseTrackingTimer always runs: after DrawSpline sets
 * InitWaitTrigger, it records the cursor and then starts FadeTimer once the cursor moves or time
 * passes. ResetTimer, handed out through GetTimer, hides the window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static RenveFen.Client.Helpers.MappingUIPainter;
using static RenveFen.Client.Helpers.SplinePlotters;

namespace RenveFen.Client.Forms
{
    public class OverlayCanvas : Form
    {
        private List<Point> SplinePoints;
        private List<Point> SplineShadowPoints;
        private CubicBez MySpline;
        private CubicBez MyShadowSpline;
        private MapLinkConnector currentLink;
        
        /// <summary>
        /// Curve parameter for the next segment. It starts at 0.05 so the first tick draws from t=0
        /// to t=0.05, and it advances 0.05 per tick.
        /// </summary>
        private float AnimationTime;
        
        /// <summary>
        /// InitWaitTrigger asks MouseTrackingTimer to capture the cursor. WaitForMouseMoveTrigger
        /// then makes it watch for movement or a timeout before fading.
        /// </summary>
        public bool InitWaitTrigger;
        public bool WaitForMouseMoveTrigger;
        private Point MouseStartPos = new Point(0, 0);
        /// <summary>
        /// Set when a curve is shown; the fade timeout is measured from here.
        /// </summary>
        private DateTime delayFadeTime = DateTime.Now;

        private IContainer components;
        private System.Windows.Forms.Timer ResetTimer;
        private System.Windows.Forms.Timer FadeTimer;
        private System.Windows.Forms.Timer SplineAnimTimer;
        private System.Windows.Forms.Timer MouseTrackingTimer;

        public OverlayCanvas()
        {
            InitializeComponent();
        }
        #region General

        private void MainTCForm_Resize(object sender, EventArgs e)
        {
        }

        public void ResizeMe()
        {
        }

        /// <summary>
        /// Returning true lets Show display the overlay without taking focus from the active
        /// window.
        /// </summary>
        protected override bool ShowWithoutActivation
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Callers start this timer (1666 ms) to hide the overlay after a delay.
        /// </summary>
        public System.Windows.Forms.Timer GetTimer()
        {
            return ResetTimer;
        }
        public System.Windows.Forms.Timer GetFadeTimer()
        {
            return FadeTimer;
        }

        #endregion

        #region Reset Timer

        private void ResetTimer_Tick(object sender, EventArgs e)
        {
            this.Hide();
            ResetTimer.Enabled = false;
            Opacity = 100;
        }

        /// <summary>
        /// Each tick lowers opacity by 0.2, so a fully opaque window reaches 0 in five ticks. The
        /// value is clamped at 0, and the timer stops there.
        /// </summary>
        private void FadeTimer_Tick(object sender, EventArgs e)
        {
            if (Opacity > 0)
            {
                var xOpacity = Opacity;
                xOpacity -= 0.2;
                if (xOpacity < 0) xOpacity = 0;
                Opacity = xOpacity;
            }
            if (Opacity == 0) FadeTimer.Stop();
        }

        #endregion

        #region Mouse Events

        private void OverlayCanvas_MouseMove(object sender, MouseEventArgs e)
        {
        }

        #endregion

        #region Functions

        /// <summary>
        /// Stops every running timer first so an earlier animation, fade or hide cannot act on the
        /// new curve. Opacity stays 0 while the window is cleared.
        /// </summary>
        public void DrawSpline(MapLinkConnector link)    
        {
            currentLink = link;
            SplineAnimTimer.Stop();

            ResetTimer.Stop();
            FadeTimer.Stop();
            Opacity = 0;

            // Workbook cells use a curve from start to end built from two points. Other links run
            // from end to start, with the two midpoints as control points.
            if (currentLink.IsWorkbookCell)
            {
                MySpline = new CubicBez(new Vector3(link.MainLineStart), new Vector3(link.MainLineEnd));
                MyShadowSpline = new CubicBez(new Vector3(link.ShadowLineStart), new Vector3(link.ShadowLineEnd));
            }
            else // control end is the start of the link
            {
                MySpline = new CubicBez(new Vector3(link.MainLineEnd), new Vector3(link.MainLineStart), new Vector3(link.EndToStartMidpoint), new Vector3(link.StartToEndMidpoint));
                MyShadowSpline = new CubicBez(new Vector3(link.ShadowLineEnd), new Vector3(link.ShadowLineStart), new Vector3(link.EndToStartMidpoint), new Vector3(link.StartToEndMidpoint));
            }

            SplinePoints = new List<Point>();
            SplineShadowPoints = new List<Point>();


            // Samples both curves at steps of 0.05 up to 1.05, so the last sample may fall just
            // past the curve's end.
            for (var t = 0f; t <= 1.05f; t += 0.05f)
            {
                var interp = MySpline.Interp(t);
                var interpShadow = MyShadowSpline.Interp(t);
                SplinePoints.Add(new Point((int)interp.X, (int)interp.Y));
                SplineShadowPoints.Add(new Point((int)interpShadow.X, (int)interpShadow.Y));
            }

            // Reversal changes only the order of the stored lists. The per-tick animation still
            // follows MySpline from its own first point.
            if (!currentLink.IsWorkbookCell)
            {
                SplinePoints.Reverse();
                SplineShadowPoints.Reverse();
            }

            AnimationTime = 0.05f;

            // Clearing to white, the transparency key, erases any earlier curve.
            var g = this.CreateGraphics();

            g.Clear(Color.White);
            g.Dispose();
            Opacity = 1;

            SplineAnimTimer.Interval = 15;
            SplineAnimTimer.Start();

            TopMost = true;
            Show();

            // MouseTrackingTimer picks up InitWaitTrigger on its next tick.
            delayFadeTime = DateTime.Now;
            InitWaitTrigger = true;
        }     

        /// <summary>
        /// Runs every 15 ms. Each tick draws the segment from AnimationTime-0.05 to AnimationTime
        /// with one-pixel pens. After about twenty ticks the parameter passes 1, and the full
        /// sampled polylines are drawn once with the link's own pens.
        /// </summary>
        private void SplineAnimTimer_Tick(object sender, EventArgs e)
        {
            if(currentLink == null)
            {
                SplineAnimTimer.Stop();
                return;
            }

            var interp = MySpline.Interp(AnimationTime);
            var last = MySpline.Interp(AnimationTime - 0.05f);
            var interpShadow = MyShadowSpline.Interp(AnimationTime);
            var lastShadow = MyShadowSpline.Interp(AnimationTime - 0.05f);

            var g = this.CreateGraphics();
            g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;

            var pMain = new Pen(currentLink.ForeLinePen.Color, 1);
            var pShadow = new Pen(currentLink.ShadowLinePen.Color, 1);

            if (AnimationTime > 1)
            {
                pMain = currentLink.ForeLinePen;
                pShadow = currentLink.ShadowLinePen;
            }

            if (AnimationTime > 1)
            {
                g.DrawLines(pShadow, SplineShadowPoints.ToArray());
                g.DrawLines(pMain, SplinePoints.ToArray());
            }
            else
            {
                g.DrawLine(pShadow, new Point((int)interpShadow.X, (int)interpShadow.Y), new Point((int)lastShadow.X, (int)lastShadow.Y));
                g.DrawLine(pMain, new Point((int)interp.X, (int)interp.Y), new Point((int)last.X, (int)last.Y));
            }

            // On the final tick the link's pens are not disposed here. FreeMemory is called and
            // the link dropped, so any stray tick hits the null check and stops.
            if (AnimationTime > 1)
            {
                currentLink.FreeMemory();
                currentLink = null;
            }
            else
            {
                pMain.Dispose();
                pShadow.Dispose();
            }

            g.Dispose();

            if (AnimationTime > 1)
            {
                // Reset to 0 and then raised by the step below, leaving 0.05 ready for the next
                // DrawSpline.
                AnimationTime = 0;
                SplineAnimTimer.Stop();
            }

            AnimationTime += 0.05f;
        }

        /// <summary>
        /// The movement check runs before the capture, so capturing the cursor and first comparing
        /// against it happen on separate ticks.
        /// </summary>
        private void MouseTrackingTimer_Tick(object sender, EventArgs e)
        {
            if (WaitForMouseMoveTrigger)
            {
                var xNow = DateTime.Now - delayFadeTime;
                // Allows 2 pixels of jitter. Seconds is only the seconds part of the span, so the
                // timeout needs two whole seconds.
                if (Math.Abs(System.Windows.Forms.Cursor.Position.X - MouseStartPos.X) > 2 || Math.Abs(System.Windows.Forms.Cursor.Position.Y - MouseStartPos.Y) > 2 || xNow.Seconds > 1)
                {
                    WaitForMouseMoveTrigger = false;
                    FadeTimer.Start();
                }
            }

            if (InitWaitTrigger)
            {
                MouseStartPos = System.Windows.Forms.Cursor.Position;
                InitWaitTrigger = false;
                WaitForMouseMoveTrigger = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                // Disposes the four timers, which were created on this container.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// A white background with a white TransparencyKey makes every unpainted pixel see-through.
        /// The form has no border, no taskbar entry and is maximized.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ResetTimer = new System.Windows.Forms.Timer(this.components);
            this.FadeTimer = new System.Windows.Forms.Timer(this.components);
            this.SplineAnimTimer = new System.Windows.Forms.Timer(this.components);
            this.MouseTrackingTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // ResetTimer
            // 
            this.ResetTimer.Interval = 1666;
            this.ResetTimer.Tick += new System.EventHandler(this.ResetTimer_Tick);
            // 
            // FadeTimer
            // 
            this.FadeTimer.Enabled = true;
            this.FadeTimer.Tick += new System.EventHandler(this.FadeTimer_Tick);
            // 
            // SplineAnimTimer
            // 
            this.SplineAnimTimer.Tick += new System.EventHandler(this.SplineAnimTimer_Tick);
            // 
            // MouseTrackingTimer
            // 
            this.MouseTrackingTimer.Enabled = true;
            this.MouseTrackingTimer.Tick += new System.EventHandler(this.MouseTrackingTimer_Tick);
            // 
            // OverlayCanvas
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "OverlayCanvas";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "OverlayCanvas";
            this.TopMost = true;
            this.TransparencyKey = System.Drawing.Color.White;
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OverlayCanvas_MouseMove);
            this.ResumeLayout(false);
        }
    }
}
