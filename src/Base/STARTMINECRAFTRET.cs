/*
 * Holds the outcome of a game launch: a success flag, a message text and the started process
 * handle, each readable and writable.
 */
namespace Base
{
    public class STARTMINECRAFTRET
    {
        /// <summary>
        /// The defaults describe a failed launch with an empty message and no process until a
        /// caller sets them.
        /// </summary>
        private bool ok_val = false;
        private string message_val = "";
        private System.Diagnostics.Process process_val = null;

        public bool ok
        {
            get
            {
                return ok_val;
            }

            set
            {
                ok_val = value;
            }
        }
        public string message
        {
            get
            {
                return message_val;
            }

            set
            {
                message_val = value;
            }
        }
        public System.Diagnostics.Process process
        {
            get
            {
                return process_val;
            }

            set
            {
                process_val = value;
            }
        }
    }
}
