/*
 * Modal update window that downloads an update on a background task and shows its progress. Load
 * opens it only while thisFrm is null. On load, the window creates a fresh cancellation source and
 * starts a long-running task that runs ThreadDownloadUpdata with the URL list. A successful
 * download hands off to ELFUpdata.StartCopyProcessAndExit. A failure or exception shows an error
 * on the UI thread and closes the window. ShowDownload is the static way to move the progress bar,
 * and closing the window cancels the token and clears thisFrm.
 */
using MahApps.Metro.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Media.Effects;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;


namespace RalnoRio.Win
{
    /// <summary>
    /// Interaction logic for WinUpdata.xaml
    /// </summary>
    public partial class WinUpdata : MetroWindow
    {
        /// <summary>
        /// Guard against a second update window, set in the constructor and cleared when the
        /// window closes.
        /// </summary>
        public static WinUpdata thisFrm = null;
        /// <summary>
        /// Public and static; it is replaced on every window load and cancelled when the window
        /// closes.
        /// </summary>
        public static CancellationTokenSource m_cancel_token_source = new CancellationTokenSource();

        private System.Collections.ArrayList m_down_url;

        public WinUpdata(System.Collections.ArrayList _url)
        {
            m_down_url = new System.Collections.ArrayList();

            thisFrm = this;
            m_down_url = _url;
            InitializeComponent();
        }

        ~WinUpdata()
        {
            thisFrm = null;
        }

        public static void Load(System.Collections.ArrayList _url)
        {
            if (thisFrm == null)
            {
                new WinUpdata(_url) { Owner = Base.MainWindow.thisFrm, WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner }.ShowDialog();
            }
        }

        /// <summary>
        /// Same as the overload above, but uses the list in ELFUpdata.download_array.
        /// </summary>
        public static void Load()
        {
            if (thisFrm == null)
            {
                new WinUpdata(Updata.ELFUpdata.download_array) { Owner = Base.MainWindow.thisFrm, WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner }.ShowDialog();
            }
        }

        /// <summary>
        /// Runs on the background task; the URL list arrives as the task's state object and is cast
        /// back here.
        /// </summary>
        public void ThreadDownloadUpdata(Object _url)
        {
            try
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                      new System.Windows.Forms.MethodInvoker(delegate()
                                      {

                                      }));

                // A true result counts as success and hands control to the copy step. A false
                // result reports failure and closes the window.
                if (Updata.ELFUpdata.DownloadUpdata((System.Collections.ArrayList)_url))
                {
                    Updata.ELFUpdata.StartCopyProcessAndExit();
                }
                else
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                        new System.Windows.Forms.MethodInvoker(delegate()
                                        {
                                            MessageBox.Show("更新器任务失败, 请退出ELF后重试.", "云更新", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                                            this.Close();
                                        }));
                }
            }
            catch (Exception e)
            {
                // Any exception is reported with its message appended. Both MessageBox and Close
                // go through the window's dispatcher because this code runs off the UI thread.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                    new System.Windows.Forms.MethodInvoker(delegate()
                                    {
                                        MessageBox.Show("更新任务已经被用户结束, 请退出ELF后重试.\n"+e.Message.ToString() , "云更新", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                                        this.Close();
                                    }));
            }
        }
        
        private void winUpdata_Loaded(object sender, RoutedEventArgs e)
        {
            m_cancel_token_source = new CancellationTokenSource();
            // The token passed here only stops the task from starting if it is cancelled first.
            // LongRunning asks for a dedicated thread for the blocking download.
            Task task_download = new Task(ThreadDownloadUpdata, m_down_url,m_cancel_token_source.Token,TaskCreationOptions.PreferFairness | TaskCreationOptions.LongRunning | TaskCreationOptions.AttachedToParent);
            task_download.Start();
        }

        /// <summary>
        /// Does nothing when no update window is open. Dispatcher errors, such as those raised
        /// while the window is shutting down, are swallowed.
        /// </summary>
        public static void ShowDownload(int _progress)
        {
            try
            {
                if (thisFrm != null)
                {
                    thisFrm.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                          new System.Windows.Forms.MethodInvoker(delegate()
                                          {
                                              thisFrm.progressBarDownload.Value = _progress;

                                          }));
                }
            }
            catch (Exception)
            {
            }
        }

        private void winUpdata_Closing(object sender, CancelEventArgs e)
        {
            // Cancels the current source, then clears thisFrm so that a later Load can open a new
            // window.
            m_cancel_token_source.Cancel();
            thisFrm = null;
        }
        
    }
}
