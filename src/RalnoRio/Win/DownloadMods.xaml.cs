/*
 * Shows a modal window that fetches a game client's mod list on a background task and marks each
 * entry installed or not by checking marker files under the client's run path. It then lets the
 * user download one entry. Worker code reaches the UI only through Dispatcher.Invoke. The static
 * thisFrm holds the open instance from Loaded until Unloaded, so Load opens at most one window and
 * WinClose can close it from another thread. A download runs ThreadDownloadMod on its own task,
 * and the public HideDownload, ShowDownload and SetDownloadText methods move progress and message
 * updates onto the window's thread.
 */
using MahApps.Metro.Controls;
using Base;
using System;
using System.Windows.Forms;
using System.Windows;
using System.Collections;
using System.Threading.Tasks;
using System.IO;
using System.Threading;
using System.Windows.Threading;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Windows.Controls;
using Mods;

namespace RalnoRio.Win
{
    /// <summary>
    /// DownloadMods.xaml 的交互逻辑
    /// </summary>
    public partial class DownloadMods : MetroWindow
    {
        /// <summary>
        /// Set in the Loaded handler and cleared in Unloaded. Load, WinClose and the Closing
        /// handler all read it.
        /// </summary>
        public static DownloadMods thisFrm;
        /// <summary>
        /// Replaced with a new source on each download click and cancelled when the user confirms
        /// closing during a download. Its token is passed to the download task.
        /// </summary>
        public static CancellationTokenSource m_cancel_token_source = new CancellationTokenSource();
        private MCGAMECLIENT m_client;
        /// <summary>
        /// Stores the client before InitializeComponent. An exception from InitializeComponent is
        /// logged, not rethrown, so construction still completes.
        /// </summary>
        public DownloadMods(MCGAMECLIENT _client)
        {
            m_client = _client;
            try { 
                InitializeComponent();
            } catch (Exception e) {
                LogClass.WriteError(e.ToString());
            }
        }
        /// <summary>
        /// 加载窗口
        /// </summary>
        public static void Load(MCGAMECLIENT _client)
        {
            // Does nothing while a window is open. ShowDialog blocks until the window closes, and
            // thisFrm only becomes non-null once Loaded fires.
            if (thisFrm == null)
            {
                DownloadMods downloadMods = new DownloadMods(_client);
                //使新窗口内容适应宿主程序窗口
                downloadMods.Owner = MainWindow.thisFrm;
                downloadMods.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                downloadMods.ShowDialog();
            }
        }
        /// <summary>
        /// Does nothing when no list is loaded. Otherwise it updates each item's IsDownload and
        /// DownloadText flags and reassigns the items.
        /// </summary>
        public void UpdataUIList()
        {
            if (listViewModList.ItemsSource != null)
            {
                ArrayList show_list = new ArrayList();
                foreach (dynamic mod in listViewModList.ItemsSource)
                {
                    // A mod counts as installed when either the "RalnoRioCarid" or the
                    // "RalnoRioMod" marker file for its file name exists under the run path.
                    string carid = m_client.MinecraftRunPath + "RalnoRioCarid" + System.IO.Path.GetFileName(mod.FileName.ToString());
                    string modid =  m_client.MinecraftRunPath + "RalnoRioMod" + System.IO.Path.GetFileName(mod.FileName.ToString());
                    if(System.IO.File.Exists(carid) || System.IO.File.Exists(modid))
                    {
                        mod.IsDownload = true;
                        mod.DownloadText = "";
                    }
                    else
                    {
                        mod.IsDownload = false;
                        mod.DownloadText = "下载";
                    }
                    show_list.Add(mod);
                }
                // Assigning a new array, not the same source, makes the ListView rebind and show
                // the changed flags.
                listViewModList.ItemsSource = show_list.ToArray();
            }
        }
        /// <summary>
        /// 到线程里读取Mod列表
        /// </summary>
        private void ThreadLoadModList()
        {
            // Stays -1 when the response has no "list" array. The header clamps it to 0, and the
            // gridMojangVersion test only fires for a present but empty list.
            int mod_count = -1;
            try
            {
                MOD_LIST mod_list = MCDownloadMod.GetModList(m_client);
                JObject mod_json = mod_list.json;
                ArrayList show_list = new ArrayList();
                // For a MojangVersion result, only the loading panel is hidden and the error panel
                // is moved into view by its margin. ItemsSource is never set in this case.
                if (mod_list.type == ModListStateType.MojangVersion)
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                    {
                        this.gridLoadList.Visibility = Visibility.Hidden;
                        gridMojangVersionError.Margin = new Thickness(60, 155, 60, 0);
                    }));
                    return;
                }
                if (EasyJson.CheckJsonKey(mod_json, "list", JTokenType.Array))
                {
                    JArray _data = (JArray)mod_json["list"];
                    mod_count = _data.Count;

                    // Each row gets the same marker-file test as UpdataUIList and is copied into a
                    // DynObject for binding. Row keeps the original JObject for the download
                    // button. A row that throws, for example with no FileName, is skipped
                    // silently, so the list can hold fewer items than the header reports.
                    foreach (JObject _row in _data)
                    {
                        try
                        {
                            string carid = m_client.MinecraftRunPath + "RalnoRioCarid" + System.IO.Path.GetFileName(_row["FileName"].ToString());
                            string modid = m_client.MinecraftRunPath + "RalnoRioMod" + System.IO.Path.GetFileName(_row["FileName"].ToString());
                            if (System.IO.File.Exists(carid) || System.IO.File.Exists(modid))
                            {
                                _row["IsDownload"] = true;
                                _row["DownloadText"] = "";
                            }
                            else
                            {
                                _row["IsDownload"] = false;
                                _row["DownloadText"] = "下载";
                            }
                            dynamic show_item = JsonConvert.DeserializeObject<DynObject>(_row.ToString());
                            show_item.Row = _row;
                            show_list.Add(show_item);
                        }
                        catch (Exception) { }
                    }
                }
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                {
                    this.listViewModList.ItemsSource = show_list.ToArray();
                    // Uses the server's array length, not the number of rows shown. With 12 rows
                    // of which one failed, the header still reads 共12个 while 11 items appear.
                    this.gridViewColumnModName.Header = "Mod列表(共" + Math.Max(mod_count, 0) + "个)";
                    this.gridLoadList.Visibility = Visibility.Hidden;
                    // The gridMojangVersion panel is moved into view only when the server returned
                    // an empty list and the client's RalnoRioId is non-empty.
                    if (mod_count == 0 &&
                        this.m_client.RalnoRioId != "") {
                        gridMojangVersion.Margin = new Thickness(60, 155, 60, 0);
                    }
                }));
            }
            catch (Exception)
            {
                // Any failure while fetching or reading the list hides the loading panel and shows
                // a network-error message box.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                {
                    this.gridLoadList.Visibility = Visibility.Hidden;
                    System.Windows.Forms.MessageBox.Show("无法联接到服务器，请检查网络！", "提示");
                }));
            }
        }

        private void WinDownloadClient_Loaded(object sender, RoutedEventArgs e)
        {
            // Set here rather than in the constructor, so Load's check only sees the window once
            // it is on screen. The list load then runs on a pool task to keep the window
            // responsive.
            thisFrm = this;

            Task task_load = new Task(new Action(ThreadLoadModList));
            task_load.Start();
        }

        private void WinDownloadClient_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clearing this lets Load open the window again.
            thisFrm = null;
        }

        public static void WinClose()
        {
            if (thisFrm != null) {
                // Marshals the close onto the window's own thread, so WinClose may be called from
                // any thread.
                thisFrm.Dispatcher.Invoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                {
                    thisFrm.Close();
                }));
            }
        }

        /// <summary>
        /// Runs on the task started by the click handler, and _object must be a JObject row. A
        /// false result from DownloadMod restores the list through HideDownload. On success this
        /// method leaves the panel visible and the list disabled, then selects the mod in the main
        /// window. Exceptions are swallowed, so a failure after the panel is shown leaves it shown.
        /// </summary>
        public void ThreadDownloadMod(object _object)
        {
            try
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                {
                    progressDownload.Value = 0;
                    this.listViewModList.IsEnabled = false;
                    this.gridDownloadMod.Visibility = Visibility.Visible;
                }));
                JObject _row = (JObject)_object;
                MCDownloadMod mc_download_mod = new MCDownloadMod();
                //下载Mod
                if(!mc_download_mod.DownloadMod(m_client, _row)) {
                    HideDownload();
                } else {
                    // Looks up the mod by the row's ModElfId and selects it in the main window's
                    // mod grid on the UI thread.
                    MCMOD mod = MCMods.GetModFromModElfId(_row["ModElfId"].ToString());
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                    {
                        MainWindow.thisFrm.dataGridGameMods.SelectedItem = mod;
                    }));
                }
            }
            catch (Exception)
            {
            }
        }

        public void HideDownload()
        {
            try
            {
                // Reverses the state set at the start of ThreadDownloadMod. It then refreshes the
                // installed flags through UpdataUIList, which runs on the UI thread inside this
                // Invoke.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                {
                    this.gridDownloadMod.Visibility = Visibility.Hidden;
                    this.listViewModList.IsEnabled = true;
                    UpdataUIList();
                }));
            } catch(Exception) { }
        }

        public void ShowDownload(int _progress)
        {
            try
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                {
                    // Makes the panel visible again if it was hidden, then passes the value
                    // straight to the progress bar.
                    if (gridDownloadMod.Visibility == Visibility.Hidden)
                    {
                        gridDownloadMod.Visibility = Visibility.Visible;
                    }
                    progressDownload.Value = _progress;
                }));
            } catch ( Exception) { }
        }

        public void SetDownloadText(string _text)
        {
            try
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                {
                    textBlockMessageDownload.Text = _text;
                }));
            }
            catch (Exception) { }
        }

        public void UpdataClient()
        {
            try
            {
                // Runs UpdataClientList on the main window's own dispatcher, not this window's.
                MainWindow.thisFrm.Dispatcher.Invoke(DispatcherPriority.Normal, new MethodInvoker(() =>
                {
                    MainWindow.thisFrm.UpdataClientList();
                }));
            }
            catch (Exception) { }
        }

        private void btnMCClientDownload_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button button = (System.Windows.Controls.Button)sender;
            // The DataContext is the DynObject built in ThreadLoadModList, and its Row is
            // converted back into a JObject.
            object row = ((dynamic)button.DataContext).Row;
            JObject _row = JObject.FromObject(row);
            // The counter key is recorded only when the row has a VersionID property.
            if (_row.Property("VersionID") != null)
            {
                EasyCounter.SetKey("download_mod_" + _row["VersionID"].ToString());
            }
            // Replaces the static source, so closing the window cancels the token of the most
            // recent download.
            m_cancel_token_source = new System.Threading.CancellationTokenSource();
            Task task_download = new Task(new Action<object>(ThreadDownloadMod), _row, m_cancel_token_source.Token, TaskCreationOptions.AttachedToParent | TaskCreationOptions.PreferFairness | TaskCreationOptions.LongRunning);
            task_download.Start();
        }

        private void listViewClientList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void WinDownloadMods_Closing(object sender, CancelEventArgs e)
        {
            // Asks for confirmation only while the download panel is visible. Answering No sets
            // e.Cancel and keeps the window open.
            if (thisFrm.gridDownloadMod.Visibility == Visibility.Visible)
            {
                if(System.Windows.Forms.MessageBox.Show("当前下载尚未完成，您确认要离开或关闭程序吗？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                {
                    m_cancel_token_source.Cancel();
                    e.Cancel = false;
                } else
                {
                    e.Cancel = true;
                }
            }
        }

        private void btnToClientDownload_Click(object sender, RoutedEventArgs e)
        {
            // Closes this window before opening the client download window.
            this.Close();
            DownloadClient.Load();
        }
    }
}
