using System.Runtime.CompilerServices;

namespace Base
{
    /// <summary>
    /// Result of a game start: ok and message report the outcome.
    /// </summary>
    public class STARTMINECRAFTRET
    {
        private bool ok_val = false;
        /// <summary>
        /// Starts empty rather than null, so reading message needs no null check.
        /// </summary>
        private string message_val = "";
        /// <summary>
        /// Stays null unless a started process is assigned, so callers must check before use.
        /// </summary>
        private System.Diagnostics.Process process_val = null;

        public bool ok
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ok_val;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                ok_val = value;
            }
        }
        public string message
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return message_val;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                message_val = value;
            }
        }
        public System.Diagnostics.Process process
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return process_val;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                process_val = value;
            }
        }
    }
}
