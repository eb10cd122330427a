/*
 * Shows a non-modal status window near the main window while a game starts, and lets other threads
 * move it, change its message or close it. Load creates the window only when no instance is
 * tracked. The instance is recorded in thisFrm on Loaded and cleared on Unloaded. The static
 * helpers move each change onto the window's UI thread with Dispatcher.Invoke, which blocks the
 * caller until the change has run.
 */
#region

using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Threading;
using RalnoRio.MinecraftBase;
using Base;

#endregion

namespace RalnoRio.Win
{
    public partial class WinRunGame
    {
        public static WinRunGame thisFrm;

        public WinRunGame()
        {
            this.InitializeComponent();
        }

        public static void Load()
        {
            if (thisFrm == null)
            {
                new WinRunGame
                {
                    Owner = MainWindow.thisFrm
                }.Show();
            }
        }

        #region 窗口加载
        private void winRunGame_Loaded(object sender, RoutedEventArgs e)
        {
            thisFrm = this;
            // Offsets from the main window's top-left corner: a main window at 100, 50 puts this
            // one at 370, 250.
            this.Left = MainWindow.thisFrm.Left + 270;
            this.Top = MainWindow.thisFrm.Top + 200;
        }
        #endregion

        public static void MoveWindow(double _x, double _y)
        {
            if (thisFrm != null)
            {
                thisFrm.Dispatcher.Invoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                {
                    thisFrm.Left = _x;
                    thisFrm.Top = _y;
                }));                
            }
        }

        public static void ShowText(string _text)
        {
            if (thisFrm != null)
            {
                thisFrm.Dispatcher.Invoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                {
                    // thisFrm is checked again because the window may have unloaded and cleared it
                    // before the delegate runs.
                    thisFrm?.ShowText_(_text);
                }));
            }
        }

        public void ShowText_(string _text)
        {
            textBlockMessage.Text = _text;
        }

        public static void WinClose()
        {
            if (thisFrm != null)
            {
                thisFrm.Dispatcher.Invoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                {
                    thisFrm?.Close();
                }));
            }
        }

        private void winRunGame_Unloaded(object sender, RoutedEventArgs e)
        {
            thisFrm = null;
        }

    }
}
