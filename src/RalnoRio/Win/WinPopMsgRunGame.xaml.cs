/*
 * Shows a small non-modal popup in the bottom-right corner of the primary screen that counts down,
 * closes itself, and can launch a given game client. Load closes any popup already shown before
 * opening a new one, so thisFrm tracks a single popup. A one-second DispatcherTimer drives the
 * countdown. Hovering pauses it, and leaving restarts it from 10. The start button hands the
 * client to the main window's start-game path.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading.Tasks;
using Base;

#endregion

namespace RalnoRio.Win
{
    public partial class WinPopMsgRunGame
    {
        private string m_show_text = "";
        private int m_count_time = 10;
        private DispatcherTimer m_timer = new DispatcherTimer();
        public static WinPopMsgRunGame thisFrm = null;
        private MCGAMECLIENT m_game;

        public WinPopMsgRunGame(int _time, string _text, MCGAMECLIENT _game)
        {
            thisFrm = this;
            this.InitializeComponent();
            m_game = _game;
            m_show_text = _text;
            m_count_time = _time;
            m_timer.Tick += new EventHandler(timer_Tick);
            m_timer.Interval = new TimeSpan(0, 0, 1);
            m_timer.Start();
            // Stops the timer once the window is closed, so ticks no longer reach a closed window.
            this.Closed += (s, e) => m_timer.Stop();
        }

        public static void Load(string _text, MCGAMECLIENT _game)
        {
            if (thisFrm != null)
            {
                thisFrm.Close();
                thisFrm = null;
            }
            WinPopMsgRunGame win = new WinPopMsgRunGame(10, _text, _game);
            win.Show();
        }

        /// <summary>
        /// Shows the current count, then decrements it. Starting from 10, the ticks show 10, 9, …
        /// 0, and the tick that shows 0 drops the count to -1 and closes the window, about 11
        /// seconds in all.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            textTime.Text = m_count_time + "";
            m_count_time--;
            if (m_count_time == -1)
            {
                this.Close();
            }
        }

        private void PopWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (m_show_text != "")
            {
                this.textShow.Text = m_show_text;
                textShow.UpdateLayout();
                // Sizes the window around the text, whose measured size UpdateLayout has just
                // refreshed: text 200 wide and 100 high gives a 220 by 216 window.
                this.Height = textShow.ActualHeight + 28 + 88;
                this.Width = textShow.ActualWidth + 20;
                // Keeps a 10-unit gap from the right and bottom of the working area; with the area
                // ending at 1920, 1040, that window sits at 1690, 814.
                int win_x = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Right - (int)this.Width - 10;
                int win_y = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Bottom - (int)this.Height - 10;
                this.Left = win_x;
                this.Top = win_y;
            }
        }

        private void PopWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void PopWindow_MouseEnter(object sender, MouseEventArgs e)
        {
            textTime.Text = "Θ";
            m_timer.Stop();
        }

        private void PopWindow_MouseLeave(object sender, MouseEventArgs e)
        {
            m_count_time = 10;
            m_timer.Start();
        }

        private void PopWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            thisFrm = null;
        }

        private void xButtonStart_Click(object sender, RoutedEventArgs e)
        {
            if (m_game != null)
            {
                MainWindow.thisFrm.comboBoxGameClient.SelectedItem = m_game;
                if (MainWindow.thisFrm.btnStartGame.IsEnabled)
                {
                    // The game start runs on a background task, and only when the main window's
                    // start button is enabled; the popup closes either way.
                    Task t = new Task(new Action(UIThread.MainUIStartGame.ThreadStartGame));
                    t.Start();
                }
            }
            this.Close();
        }
    }
}
