using System;
using System.Windows;

namespace Mibevex.SunWin.Logic.ViewModel
{
    /// <summary>
    /// Runs a callback (from any thread) on the UI thread's dispatcher. Used by view models
    /// whose state other components read from any thread — anything a binding observes must
    /// change-notify on the dispatcher, so callbacks are marshalled here before they touch
    /// the UI.
    /// </summary>
    internal static class UiThread
    {
        public static void Post(Action action,
            System.Windows.Threading.DispatcherPriority priority = System.Windows.Threading.DispatcherPriority.Normal)
        {
            // With no application or dispatcher, as in tests, the action runs inline on the
            // calling thread.
            var dispatcher = Application.Current?.Dispatcher;
            // Already on the UI thread the action runs synchronously; otherwise it is queued and
            // this method returns before the action runs.
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.BeginInvoke(action, priority);
            }
        }
    }
}
