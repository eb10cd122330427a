/*
 * Small notice window that shows a text, sizes itself to that text and sits near the bottom-right
 * corner of the primary screen's working area. A one-second timer counts down and closes the
 * window once the count passes zero. Hovering stops the countdown and blanks it, and leaving
 * restarts it from 8.
 */
using MahApps.Metro.Controls;
using System;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Input;

namespace RalnoRio.Win
{
    /// <summary>
    /// PopMessage.xaml 的交互逻辑
    /// </summary>
    public partial class PopMessage : MetroWindow
    {

        private DispatcherTimer m_timer;
        private string m_show_text;
        private int m_count_time;
        private int m_message_type;

        private enum MessageType
        {
            Nomal,
            ModMulit,
        }

        /// <summary>
        /// Creation is marshalled onto the UI thread, so this can be called from any thread;
        /// sleep_time is the starting countdown in seconds.
        /// </summary>
        public static void Load(string _text, int sleep_time = 8)
        {
            UIThread.MainUIThread.RunOnUIThread(() =>
            {
                PopMessage _window = new PopMessage(sleep_time, _text);
                _window.Show();
            });
        }

        public PopMessage(int _time, string _text)
        {
            this.m_timer = new DispatcherTimer();
            this.m_show_text = "";
            this.m_count_time = 8;
            this.m_message_type = 8;

            InitializeComponent();

            this.m_show_text = _text;
            this.m_count_time = _time;

            // The first tick comes one second after Start, so the first visible number appears
            // after that delay.
            this.m_timer.Tick += new EventHandler(timer_Tick);
            this.m_timer.Interval = TimeSpan.FromSeconds(1);  //间隔为1s
            m_timer.Start();  //启动timer
            // Stopping on Closed keeps later ticks from touching a window that is gone.
            this.Closed += (s, e) => m_timer.Stop();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            Text_Time.Text = m_count_time.ToString();//只显示整数部分
            --m_count_time;

            // With a start of 8, ticks show 8, 7, … 0 and the ninth tick brings the count to -1
            // and closes the window, about nine seconds after it opened.
            if (m_count_time == -1)//时间到
            {
                Close(); //关闭提示窗口
            }

        }

        private void PopWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // With an empty text the window keeps its XAML size and start position.
            if (m_show_text != "")
            {
                Text_Show.Text = m_show_text;
                // UpdateLayout makes ActualHeight and ActualWidth reflect the new text before they
                // are used for sizing.
                Text_Show.UpdateLayout();
                this.Height = Text_Show.ActualHeight + 28 + 20;
                this.Width = (Text_Show.ActualWidth) + 20;

                // Leaves a 10-pixel gap from the right and bottom edges of the primary screen's
                // working area.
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
            Text_Time.Text = "";
            m_timer.Stop();
        }

        private void PopWindow_MouseLeave(object sender, MouseEventArgs e)
        {
            // Restarts from 8 whatever sleep_time was first passed to Load.
            m_count_time = 8;
            m_timer.Start();//启动
        }
    }
}
