using System;

namespace PrileDex
{
    /// <summary>
    /// State shared between fmMain's UI thread and its worker threads.
    /// </summary>
    static class Define
    {
        /// <summary>
        /// Set by a worker as its last step, or by Stop (F12). The UI thread waits for it and the
        /// page loops end on it.
        /// </summary>
        public static Boolean bStop = false;
    }
}
