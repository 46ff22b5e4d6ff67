// Stand-in for the DevExpress WinForms library (DevExpress.XtraSplashScreen), written from the project's callers.
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraWaitForm;

namespace DevExpress.XtraSplashScreen
{
    public enum SplashFormStartPosition { Default, Manual }

    public class OverlayWindowOptions
    {
        public Size ImageSize { get; set; }
        public Color BackColor { get; set; } = Color.Gray;
        public double Opacity { get; set; } = 0.5;
        public bool FadeIn { get; set; }
        public bool FadeOut { get; set; }
        public Image Image { get; set; }
    }

    public interface IOverlaySplashScreenHandle : IDisposable
    {
        void Close();
    }

    /// <summary>
    /// Shows one splash or wait form at a time. The form runs its own message loop on a dedicated thread, so it keeps
    /// painting while the caller's thread is busy; SendCommand, SetCaption and CloseForm are marshalled to that thread.
    /// Overlay forms are semi-transparent windows laid over a control and are created on the caller's thread.
    /// </summary>
    public class SplashScreenManager : IDisposable
    {
        private static SplashScreenManager defaultManager;
        private static readonly object sync = new object();
        private Form form;
        private Thread thread;

        public static SplashScreenManager Default => defaultManager;

        public bool IsSplashFormVisible { get { var f = form; return f != null && !f.IsDisposed && f.IsHandleCreated && !closing; } }
        private volatile bool closing;

        public static void ShowForm(Type type) => ShowForm(null, type, false, false);
        public static void ShowForm(Form parentForm, Type type) => ShowForm(parentForm, type, false, false);
        public static void ShowForm(Form parentForm, Type type, bool useFadeIn, bool useFadeOut) => ShowForm(parentForm, type, useFadeIn, useFadeOut, false);

        /// <summary>
        /// useFadeIn and useFadeOut are ignored in this stub, so the form appears and closes at
        /// once, while DevExpress fades the form in and out when they are true.
        /// </summary>
        public static void ShowForm(Form parentForm, Type type, bool useFadeIn, bool useFadeOut, bool throwExceptionIfAlreadyOpened)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            lock (sync)
            {
                if (defaultManager != null && defaultManager.IsSplashFormVisible)
                {
                    if (throwExceptionIfAlreadyOpened) throw new InvalidOperationException("Splash Form has already been displayed.");
                    return;
                }
                var manager = new SplashScreenManager();
                manager.Start(parentForm, type);
                defaultManager = manager;
            }
        }

        public static void ShowWaitForm(Form parentForm = null) => ShowForm(parentForm, typeof(WaitForm));
        public static void ShowDefaultWaitForm(string caption = null, string description = null)
        {
            ShowForm(null, typeof(DefaultWaitForm));
            if (caption != null) defaultManager?.SetWaitFormCaption(caption);
            if (description != null) defaultManager?.SetWaitFormDescription(description);
        }

        public static void CloseForm() => CloseForm(false);

        public static void CloseForm(bool throwExceptionIfAlreadyClosed)
        {
            SplashScreenManager manager;
            lock (sync) { manager = defaultManager; defaultManager = null; }
            if (manager == null) { if (throwExceptionIfAlreadyClosed) throw new InvalidOperationException("Splash Form is not displayed."); return; }
            manager.Close();
        }

        public void CloseWaitForm() => CloseForm(false);

        private void Start(Form parentForm, Type type)
        {
            Rectangle parentBounds = Rectangle.Empty;
            if (parentForm != null && !parentForm.IsDisposed)
            {
                if (parentForm.InvokeRequired) parentForm.Invoke(new Action(() => parentBounds = parentForm.Bounds));
                else parentBounds = parentForm.Bounds;
            }
            using (var ready = new ManualResetEventSlim(false))
            {
                Exception error = null;
                var readySignalled = false;
                thread = new Thread(() =>
                {
                    try
                    {
                        form = (Form)Activator.CreateInstance(type);
                        if (!parentBounds.IsEmpty)
                        {
                            form.StartPosition = FormStartPosition.Manual;
                            form.Location = new Point(parentBounds.Left + (parentBounds.Width - form.Width) / 2, parentBounds.Top + (parentBounds.Height - form.Height) / 2);
                        }
                        else form.StartPosition = FormStartPosition.CenterScreen;
                        var handle = form.Handle; // make Invoke usable before the loop starts
                        readySignalled = true;
                        ready.Set();
                        Application.Run(form);
                    }
                    catch (Exception ex) { error = ex; if (!readySignalled) ready.Set(); }
                    finally { form = null; }
                }) { IsBackground = true, Name = "SplashScreenManager" };
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                ready.Wait();
                if (error != null) throw new InvalidOperationException("The splash form could not be created.", error);
            }
        }

        private void Close()
        {
            closing = true;
            var f = form;
            if (f == null || f.IsDisposed) return;
            try { f.Invoke(new Action(() => f.Close())); } catch (ObjectDisposedException) { } catch (InvalidOperationException) { }
        }

        /// <summary>Passes the command to the shown wait form's ProcessCommand, on the form's thread, and waits for it.</summary>
        public void SendCommand(Enum cmd, object arg)
        {
            var f = form;
            if (!(f is WaitForm waitForm) || f.IsDisposed) return;
            waitForm.Invoke(new Action(() => waitForm.ProcessCommand(cmd, arg)));
        }

        public void SetWaitFormCaption(string caption) { if (form is WaitForm w && !w.IsDisposed) w.Invoke(new Action(() => w.SetCaption(caption))); }
        public void SetWaitFormDescription(string description) { if (form is WaitForm w && !w.IsDisposed) w.Invoke(new Action(() => w.SetDescription(description))); }

        public static IOverlaySplashScreenHandle ShowOverlayForm(Control owner) => ShowOverlayForm(owner, new OverlayWindowOptions());

        /// <summary>
        /// Only BackColor and Opacity of the options are used here; Image, ImageSize, FadeIn and
        /// FadeOut are ignored, so the stub draws a plain tinted window with no fade, unlike
        /// DevExpress, whose overlay shows an animated wait indicator by default.
        /// </summary>
        public static IOverlaySplashScreenHandle ShowOverlayForm(Control owner, OverlayWindowOptions options)
        {
            if (owner == null) throw new ArgumentNullException(nameof(owner));
            var overlay = new OverlayForm(owner, options ?? new OverlayWindowOptions());
            overlay.ShowOver();
            return overlay;
        }

        public static void CloseOverlayForm(IOverlaySplashScreenHandle handle) => handle?.Close();

        public void Dispose() { if (defaultManager == this) CloseForm(); else Close(); }

        private class DefaultWaitForm : WaitForm
        {
            public DefaultWaitForm()
            {
                ClientSize = new Size(260, 70);
                Controls.Add(new ProgressPanel { Dock = DockStyle.Fill });
            }
        }

        /// <summary>A borderless half-transparent window kept over the owner control's screen area until closed.</summary>
        private sealed class OverlayForm : Form, IOverlaySplashScreenHandle
        {
            private readonly Control owner;
            public OverlayForm(Control owner, OverlayWindowOptions options)
            {
                this.owner = owner;
                FormBorderStyle = FormBorderStyle.None;
                ShowInTaskbar = false;
                StartPosition = FormStartPosition.Manual;
                BackColor = options.BackColor;
                Opacity = options.Opacity;
            }
            protected override bool ShowWithoutActivation => true;
            public void ShowOver()
            {
                if (owner.IsDisposed) return;
                Bounds = owner.RectangleToScreen(owner.ClientRectangle);
                var ownerForm = owner.FindForm();
                owner.Move += Follow; owner.Resize += Follow;
                if (ownerForm != null) { ownerForm.Move += Follow; Show(ownerForm); } else Show();
            }
            private void Follow(object sender, EventArgs e) { if (!IsDisposed && !owner.IsDisposed) Bounds = owner.RectangleToScreen(owner.ClientRectangle); }
            public new void Close()
            {
                if (IsDisposed) return;
                if (InvokeRequired) { Invoke(new Action(Close)); return; }
                owner.Move -= Follow; owner.Resize -= Follow;
                var ownerForm = owner.FindForm();
                if (ownerForm != null) ownerForm.Move -= Follow;
                base.Close();
                Dispose();
            }
        }
    }
}
