using System.Threading;

namespace BraraFenForms.Helper
{
    /// <summary>
    /// Holds the synchronization context of the UI thread, captured when the app starts.
    /// </summary>
    public static class ThreadHelper
    {
        public static SynchronizationContext MainContext { get; private set; }

        public static void Init(SynchronizationContext context)
        {
            MainContext = context;
        }
    }
}
