using System.Runtime.InteropServices;

namespace SharpWipe
{
    internal static class NativeMethods
    {
        private const uint ES_CONTINUOUS = 0x80000000;
        private const uint ES_SYSTEM_REQUIRED = 0x00000001;

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint esFlags);

        /// <summary>
        /// Keeps the machine from sleeping while the program runs. Where kernel32 is missing the
        /// call throws, and Form1_Load ignores that.
        /// </summary>
        public static void PreventSleep()
        {
            SetThreadExecutionState(ES_CONTINUOUS | ES_SYSTEM_REQUIRED);
        }
    }
}
