using System.Runtime.InteropServices;

namespace Obrotro.CDViewer
{
    static class UnsafeNativeMethods
    {
        /// <summary>
        /// Lets the process with this id bring its own window to the foreground.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool AllowSetForegroundWindow(int dwProcessId);
        /// <summary>
        /// Enumeration for DPI Awareness
        /// </summary>
        public enum ProcessDpiAwareness : uint
        {
            /// <summary>
            /// No DPI awareness; windows scaled for 100% (i.e. bitmap stretched)
            /// </summary>
            ProcessDpiUnaware = 0,

            /// <summary>
            /// System DPI awareness; windows scaled for system but otherwise static
            /// </summary>
            ProcessSystemDpiAware = 1,

            /// <summary>
            /// Per-Monitor DPI awareness; windows adapt to the DPI of the monitor they are on
            /// </summary>
            ProcessPerMonitorDpiAware = 2
        }
        /// <summary>
        /// Returns an HRESULT rather than throwing. shcore.dll exists only from Windows 8.1 on, so
        /// calling this on older systems throws DllNotFoundException.
        /// </summary>
        [DllImport("shcore.dll")]
        public static extern int SetProcessDpiAwareness(ProcessDpiAwareness value);
        /// <summary>
        /// Older fallback that can set only system-wide DPI awareness, not per-monitor.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool SetProcessDPIAware();
    }
}
