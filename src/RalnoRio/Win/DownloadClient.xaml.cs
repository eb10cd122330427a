/*
 * Shows a modal window that fetches a list of downloadable game clients on a worker task, marks
 * each as present or missing, and lets the user download one. A download runs on a second task,
 * unzips the archive into the working directory and then selects the new client in the main
 * window. Static helpers reach the open window through thisFrm and marshal UI changes onto its
 * Dispatcher. thisFrm is set on Loaded and cleared on Unloaded, so the helpers do nothing while no
 * window is open. Closing during a download asks the user and cancels through the shared token
 * source.
 */
using Base;
using MahApps.Metro.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Threading;
using System.Threading;
using System.Threading.Tasks;

namespace RalnoRio.Win
{
    /// <summary>
    /// DownloadClient.xaml 的交互逻辑
    /// </summary>
    public partial class DownloadClient : MahApps.Metro.Controls.MetroWindow
    {
        /// <summary>
        /// Replaced on each download click and cancelled by the Closing handler, so only the most
        /// recent download's source can be reached.
        /// </summary>
        public static CancellationTokenSource m_cancel_token_source = new CancellationTokenSource();
        public DownloadClient()
        {
            // Created before Loaded fires because the list-loading task appends to it.
            m_show_list = new ArrayList();
            this.InitializeComponent();
        }
        public static DownloadClient thisFrm = null;
        ArrayList m_show_list;
        public static void Load()
        {
            // The guard only sees a window once its Loaded handler has stored it in thisFrm.
            // ShowDialog blocks the caller until the window closes.
            if (thisFrm == null)
            {
                DownloadClient _frm = new DownloadClient();
                _frm.Owner = MainWindow.thisFrm;
                _frm.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;/////在父窗体位置显示
                _frm.ShowDialog();
            }
        }

        //得到对话框是否显示
        public static bool IsShow()
        {
            if (thisFrm == null)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Rechecks each row by looking for the folder named by mc_game_directory under the working
        /// directory, whereas the first load decides by id. For example, "x" is checked as the
        /// working directory, then jPathSeparator, then "x". Assigning a new array makes the list
        /// read the changed dynamic properties again.
        /// </summary>
        public void UpdataUIList()
        {
            if (listViewClientList.ItemsSource != null)
            {
                ArrayList listview = new ArrayList();
                foreach (dynamic c in listViewClientList.ItemsSource)
                {
                    if (Directory.Exists(Directory.GetCurrentDirectory() + EasyJson.jPathSeparator + c.mc_game_directory))
                    {
                        c.client_exist = true;
                        c.ui_message = "";
                    }
                    else
                    {
                        c.client_exist = false;
                        c.ui_message = EasyJson.jNotDownload;
                    }
                    listview.Add(c);
                }
                listViewClientList.ItemsSource = listview.ToArray();
            }
        }
        /// <summary>
        /// Runs on the task started in Loaded. Each entry under jclientlist is tagged and
        /// converted, and an entry that throws is skipped silently. If the key is missing or not an
        /// array, the overlay still hides and the list shows whatever m_show_list holds. A failure
        /// outside the per-entry block, such as fetching the list, shows a network error instead.
        /// </summary>
        public void ThreadLoadClientList()
        {
            try
            {
                JObject jobj = MCDownloadClient.GetClientList();
                if (EasyJson.CheckJsonKey(jobj, EasyJson.jclientlist, JTokenType.Array))
                {
                    foreach (JObject j in (JArray)jobj[EasyJson.jclientlist])
                    {
                        try
                        {
                            string path = Directory.GetCurrentDirectory() + EasyJson.jPathSeparator + j[EasyJson.jmcdirectory].ToString();
                            string path1 = j.ToString();
                            // Whether a client counts as downloaded is decided here by its id.
                            if (RalnoRio.MCClient.FindClientInfo.ElfIdExist(j[EasyJson.jid].ToString()))
                            {
                                j[EasyJson.jclient_exist] = true;
                                j[EasyJson.jui_message] = "";
                            }
                            else
                            {
                                j[EasyJson.jclient_exist] = false;
                                j[EasyJson.jui_message] = EasyJson.jNotDownload;
                            }
                            // Converting to DynObject lets the list bind to JSON fields as
                            // properties. mc_show_down keeps the original JObject, which the
                            // download path reads back for the url and name.
                            dynamic v = JsonConvert.DeserializeObject<DynObject>(j.ToString());
                            v.mu_show = null;
                            v.mc_show_down = j;
                            m_show_list.Add(v);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                // Runs on the worker task, so the list and overlay must be touched through the
                // window's own Dispatcher, which stays usable after Unloaded clears thisFrm.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(
                    delegate
                    {
                        // The list receives a snapshot array, so m_show_list itself is only
                        // touched by the worker.
                        listViewClientList.ItemsSource = m_show_list.ToArray();
                        gridLoadList.Visibility = Visibility.Hidden;
                    }
                    ));
            }
            catch (Exception)
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(
                    delegate
                    {
                        gridLoadList.Visibility = Visibility.Hidden;
                        System.Windows.Forms.MessageBox.Show("无法联接到服务器，请检查网络！");
                    }
                    ));
            }
        }
        private void WinDownloadClient_Loaded(object sender, RoutedEventArgs e)
        {
            // Set before the task starts, so the static helpers can reach this window while the
            // list loads.
            thisFrm = this;
            Task task_load = new Task(new Action(ThreadLoadClientList));
            task_load.Start();
        }
        private void WinDownloadClient_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clearing the reference turns the static helpers into no-ops and lets Load open a
            // fresh window.
            thisFrm = null;
        }
        public static void WinClose()
        {
            if (thisFrm != null)
            {
                // Close must run on the window's own thread, so this can be called from any
                // thread.
                thisFrm.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(
                delegate
                {
                    thisFrm.Close();
                }
                ));
            }
        }
        private void listViewClientList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// _object is the clicked row's DataContext and must carry mc_show_down with url and name
        /// keys. A url ending in "b.zip" is saved as the cache path plus "/b.zip". Unzipping and
        /// selection happen only when DownloadBase returns true. Any exception is swallowed, and
        /// HideDownload runs either way.
        /// </summary>
        public void ThreadDownloadClient(object _object)
        {
            try
            {
                // Invoke is synchronous, so the overlay is visible before the download starts. The
                // Closing handler relies on that visible overlay to know a download is running.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(() =>
                {
                    progressDownload.Value = 0;
                    listViewClientList.IsEnabled = false;
                    gridDownloadClient.Visibility = Visibility.Visible;
                }));
                JObject jobj = (JObject)((dynamic)_object).mc_show_down;
                string url = jobj[MCAPI._JSON_KEY_URL].ToString();
                string save_path = MCDownloadClient.GetObjectCachePath() + "/" + Path.GetFileName(url);
                SetDownloadText("下载:" + jobj[MCAPI._JSON_KEY_NAME]);
                // DownloadBase reports to ShowDownload and stops on m_cancel_token_source.
                if (new MCDownloadClient().DownloadBase(url, save_path))
                {
                    SetDownloadText("解压:" + jobj[MCAPI._JSON_KEY_NAME]);
                    Zip.UnZipAll(save_path, Directory.GetCurrentDirectory());
                    MCDownloadClient.SearchNewClientSelect(jobj[MCAPI._JSON_KEY_NAME].ToString());
                }
            }
            catch (Exception)
            {
            }
            // Re-enables the list and refreshes the existence flags, whether the download
            // succeeded, failed or was cancelled.
            HideDownload();
        }
        /// <summary>
        /// Does nothing once the window has unloaded. Exceptions, including those from the refresh,
        /// are swallowed.
        /// </summary>
        public static void HideDownload()
        {
            try
            {
                if (thisFrm != null)
                {
                    thisFrm.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(
               delegate ()
               {
                   thisFrm.gridDownloadClient.Visibility = Visibility.Hidden;
                   thisFrm.listViewClientList.IsEnabled = true;
                   thisFrm.UpdataUIList();
               }
               ));
                }

            }
            catch (Exception)
            {
            }
        }
        public static void ShowDownload(int _progress)
        {
            try
            {
                if (thisFrm != null)
                {
                    thisFrm.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(
               delegate ()
               {
                   // The overlay is made visible again if it was hidden, so progress reported
                   // after HideDownload shows it once more.
                   if (thisFrm.gridDownloadClient.Visibility == Visibility.Hidden)
                   {
                       thisFrm.gridDownloadClient.Visibility = Visibility.Visible;
                   }
                   thisFrm.progressDownload.Value = _progress;
               }
               ));
                }
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Status text shows the current stage, first the download and then the unzip step.
        /// </summary>
        public static void SetDownloadText(string _text)
        {
            try
            {
                if (thisFrm != null)
                {
                    thisFrm.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(
               delegate ()
               {
                   thisFrm.textBlockMessageDownload.Text = _text;
               }
               ));
                }

            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        ///  更新到选择列表
        /// </summary>
        public static void UpdataClient()
        {
            try
            {
                // Depends on MainWindow.thisFrm being set. Any failure is swallowed.
                UIThread.MainUIThread.RunOnUIThread(() => MainWindow.thisFrm.UpdataClientList());
            }
            catch (Exception)
            {
            }

          
        }

        public static void SelectClient(MCGAMECLIENT _game)
        {
            try
            {
                // Setting SelectedItem on the main window's grid must happen on its UI thread,
                // hence the marshalling.
                UIThread.MainUIThread.RunOnUIThread(() => MainWindow.thisFrm.dataGridGameClient.SelectedItem = _game);
            }
            catch (Exception)
            {
            }
        }

        private void btnMCClientDownload_Click(object sender, RoutedEventArgs e)
        {
            Button b = (Button)sender;
            // The row's stored JObject is converted back. The counter key is recorded only when an
            // id property exists.
            JObject jobj = JObject.FromObject((object)((dynamic)b.DataContext).mc_show_down);
            if (jobj.Property(EasyJson.jid) != null)
            {
                EasyCounter.SetKey("安装版本" + jobj[EasyJson.jid].ToString());
            }
            // A new source per click, so a cancellation left over from an earlier close does not
            // affect this download. The token given to the Task only counts before its body
            // starts. After that, stopping depends on the body checking m_cancel_token_source.
            m_cancel_token_source = new CancellationTokenSource();
            ///启动线程下载更新任务
            Task task_download = new Task(new Action<object>(ThreadDownloadClient), b.DataContext, m_cancel_token_source.Token, TaskCreationOptions.PreferFairness | TaskCreationOptions.LongRunning | TaskCreationOptions.AttachedToParent);
            task_download.Start();

        }

        private void WinDownloadClient_Closing(object sender, CancelEventArgs e)
        {
            // The visible overlay is what marks a download as running. With no download in
            // progress, the window closes without asking.
            if (thisFrm.gridDownloadClient.Visibility == Visibility.Visible)
            {
                if (System.Windows.Forms.MessageBox.Show("正在下载，您确定要取消下载吗？", "提示", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                {
                    // Yes cancels the shared source and lets the close go ahead.
                    m_cancel_token_source.Cancel();
                    e.Cancel = false;
                }
                else
                {
                    // No keeps the window open and the download running.
                    e.Cancel = true;
                }
            }
        }

        private void WinDownloadClient_Activated(object sender, EventArgs e)
        {

        }
    }
}
