namespace RenveFen.Utilities.Extensions
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    using RenveFen.Tracer.Serilog.Adapters;

    /// <summary>
    /// Provides extension methods for working with WinForms controls.
    /// </summary>
    public static class WinFormExtensions
    {
        #region Static Fields declarations

        /// <summary>
        /// Indicates whether the current control is in design mode, used to avoid execution of certain code paths during design-time.
        /// </summary>
        /// <remarks>
        /// This value is determined by checking the usage mode of the license manager.
        /// It helps differentiate between design-time and runtime behavior.
        /// </remarks>
        private static readonly bool IsDesignMode;

        /// <summary>
        /// The logger instance used for diagnostics and tracing within the WinFormExtensions class.
        /// </summary>
        /// <remarks>
        /// This logger is initialized with the type of the WinFormExtensions class and is used to log diagnostic information, errors, and method execution details.
        /// </remarks>
        private static LoggerAdapter Log;

        #endregion Static Fields declarations

        /// <summary>
        /// Initializes the logger and the design mode flag.
        /// </summary>
        static WinFormExtensions()
        {
            Log = LogManagerAdapter.GetLogger(typeof(WinFormExtensions));
            // The mode is read once, when the type is first used, and holds for the whole process.
            // Later changes are never seen.
            IsDesignMode = LicenseManager.UsageMode == LicenseUsageMode.Designtime;
        }

        #region InvokeIfRequired

        /// <summary>
        /// Executes the specified <paramref name="function"/> on the control's UI thread if necessary,
        /// otherwise executes it directly. Returns the result of the function.
        /// </summary>
        /// <typeparam name="T">The type of the value returned by the function.</typeparam>
        /// <param name="control">The control whose UI thread will be used for invocation.</param>
        /// <param name="function">The function to execute.</param>
        /// <returns>The result of the executed function.</returns>
        private static T InvokeIfRequired<T>(this Control control, Func<T> function)
        {
            if (Log.ShouldTrace())
            {
                Log.TraceEnter(control, function);
            }
            try
            {
                // InvokeRequired is false when neither the control nor any parent has a handle
                // yet, so the function then runs on the calling thread.
                if (control.InvokeRequired)
                {
                    // Invoke blocks until the UI thread has run the function, and anything it
                    // throws is rethrown here. The returned object is cast back to T. Calling this
                    // from a thread the UI thread is waiting on blocks both threads.
                    T result = (T)control.Invoke(function);
                    if (Log.ShouldTrace())
                    {
                        Log.TraceLeave(result);
                    }
                    return result;
                }
                else
                {
                    T result = function();
                    if (Log.ShouldTrace())
                    {
                        Log.TraceLeave(result);
                    }
                    return result;
                }
            }
            catch (Exception ex)
            {
                if (Log.ShouldTrace())
                {
                    Log.TraceLeave(ex);
                }
                throw;
            }
        }

        /// <summary>
        /// Executes the specified <paramref name="action"/> on the control's UI thread if necessary,
        /// otherwise executes it directly.
        /// </summary>
        /// <param name="control">The control whose UI thread will be used for invocation.</param>
        /// <param name="action">The action to execute.</param>
        public static void InvokeIfRequired(this Control control, MethodInvoker action)
        {
            if (Log.ShouldTrace())
            {
                Log.TraceEnter(control, action);
            }
            try
            {
                if (control.InvokeRequired)
                {
                    // As in the generic overload, the caller waits until the UI thread has run the
                    // action.
                    control.Invoke(action);
                }
                else
                {
                    action();
                }
            }
            catch (Exception ex)
            {
                if (Log.ShouldTrace())
                {
                    Log.TraceLeave(ex);
                }
                throw;
            }
            // Leave is traced here only after the action completed. A failure is traced in the
            // catch instead.
            if (Log.ShouldTrace())
            {
                Log.TraceLeave();
            }
        }

        /// <summary>
        /// Alternative method to check if the control is in design mode.
        /// </summary>
        /// <param name="control">The control to check.</param>
        /// <returns>True if in design mode; otherwise, false.</returns>
        public static bool IsDesignModeDoubleCheck(this Control control)
        {
            if (Log.ShouldTrace())
            {
                Log.TraceEnter(control);
            }
            try
            {
                // The flag is cached for the whole process, so every control gets the same answer
                // whatever its own state.
                bool result = IsDesignMode;
                if (Log.ShouldTrace())
                {
                    Log.TraceLeave(result);
                }
                return result;
            } catch (Exception ex)
            {
                if (Log.ShouldTrace())
                {
                    Log.TraceLeave(ex);
                }
                throw;
            }
        }

        #endregion InvokeIfRequired

    }
}
