/*
 * Captures a WinForms WebBrowser control as a WPF ImageSource. PrintWindow draws the control's
 * window into a GDI+ bitmap of the control's size. The bitmap is then re-encoded as PNG in memory
 * so ImageSourceConverter can load it.
 */
namespace RalnoRio {
    namespace MCWebBrowser {
        internal class WebScreenshot {

            [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "PrintWindow")]
            private static extern bool PrintWindow(System.IntPtr hwnd, System.IntPtr hdcBlt, uint nFlags);

            /*
	BrowserSnapShot
*/
            public static System.Windows.Media.ImageSource BrowserSnapShot(System.Windows.Forms.WebBrowser targetBrowser) {
                int width = targetBrowser.Width;
                int height = targetBrowser.Height;
                using System.Drawing.Bitmap win_fm_bmp = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format16bppRgb555);
                System.IntPtr hwnd = targetBrowser.Handle;
                using System.Drawing.Graphics win_fm_graphics = System.Drawing.Graphics.FromImage(win_fm_bmp);
                System.IntPtr dc1 = win_fm_graphics.GetHdc();
                bool success = PrintWindow(hwnd, dc1, 0u);
                // The device context is released before the bitmap is saved; GDI+ cannot use the
                // image while its HDC is held.
                win_fm_graphics.ReleaseHdc(dc1);
                win_fm_graphics.Flush();
                if (success) {
                    System.Windows.Media.ImageSourceConverter conv = new System.Windows.Media.ImageSourceConverter();
                    System.IO.MemoryStream m_stream = new System.IO.MemoryStream();
                    win_fm_bmp.Save(m_stream, System.Drawing.Imaging.ImageFormat.Png);
                    // Rewound to the start so the converter reads the whole PNG rather than from
                    // the end of what Save wrote.
                    m_stream.Seek(0, System.IO.SeekOrigin.Begin);
                    return ((System.Windows.Media.ImageSource)(conv.ConvertFrom(m_stream)));
                }

                // Returns null when PrintWindow reports failure.
                return null;
            }
        }
    }
}
