/*
 * Shows a modal list of resource packs for one game client, with menu actions to reveal a pack in
 * Explorer or delete it. Load opens the dialog only when none is open. Loaded starts a background
 * task whose result is passed back to the UI thread to fill the list and hide the loading panel.
 * Deleting reuses the same loader to refresh the list. The static thisFrm is cleared on Unload so
 * the dialog can be opened again.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.IO;
using MinecraftBase;
using System.Windows.Forms;
using System.Threading.Tasks;
using Base;

#endregion

namespace RalnoRio.Win
{
    public partial class WinResPack
    {
        public static WinResPack thisFrm = null;
        public static MCGAMECLIENT m_game = null;

        public WinResPack(MCGAMECLIENT _game)
        {
            thisFrm = this;
            m_game = _game;
            this.InitializeComponent();
        }

        public static void Load(MCGAMECLIENT _game)
        {
            if (thisFrm == null)
            {
                new WinResPack(_game)
                {
                    Owner = MainWindow.thisFrm,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.ShowDialog();
            }
        }

        public void ThreadLoadResPack()
        {
            try
            {
                // Runs on a worker task, so failures are reported through the dispatcher instead
                // of reaching the UI as an exception.
                MCRESPACK[] pack = MCResourcePacks.GetResourcePack(m_game);
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                {
                    listViewResPack.ItemsSource = pack;
                    gridLoadList.Visibility = Visibility.Hidden;
                }));
            }
            catch (Exception ex)
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                {
                    System.Windows.Forms.MessageBox.Show("加载资源包异常:" + ex.Message);
                    gridLoadList.Visibility = Visibility.Hidden;
                }));
            }
        }

        private void listViewResPack_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
        }

        private void winResPack_Loaded(object sender, RoutedEventArgs e)
        {
            Task t = new Task(new Action(ThreadLoadResPack));
            t.Start();
        }

        private void winResPack_Unloaded(object sender, RoutedEventArgs e)
        {
            thisFrm = null;
        }

        private void btnLinkButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens a resource-pack web page with the system's default handler.
            System.Diagnostics.Process.Start("https://www.planetminecraft.com/resource-packs/");
        }

        private void menuSelectResPack_Click(object sender, RoutedEventArgs e)
        {
            if (listViewResPack.SelectedIndex != -1)
            {
                try
                {
                    MCRESPACK pack = (MCRESPACK)listViewResPack.SelectedItem;
                    // Acts only on a pack whose file is still on disk.
                    if (pack != null && System.IO.File.Exists(pack.file_name_full))
                    {
                        string path = pack.file_name_full;
                        // Explorer's /select switch opens the containing folder with the file
                        // highlighted; the path is quoted so that spaces in it survive.
                        System.Diagnostics.Process.Start("Explorer.exe", "/select,\"" + path + "\"");
                    }
                }
                catch (Exception ex)
                {

                }
            }
        }

        private void menuDelResPack_Click(object sender, RoutedEventArgs e)
        {
            if (listViewResPack.SelectedIndex != -1)
            {
                try
                {
                    MCRESPACK pack = (MCRESPACK)listViewResPack.SelectedItem;
                    if (pack != null && System.IO.File.Exists(pack.file_name_full))
                    {
                        System.IO.File.Delete(pack.file_name_full);
                        // Clears the bound array before reloading so the deleted pack disappears
                        // at once; the background load then binds the refreshed list.
                        listViewResPack.ItemsSource = null;
                        Task t = new Task(new Action(ThreadLoadResPack));
                        t.Start();
                    }
                }
                catch (Exception ex)
                {
                    // Reports a failed deletion with the exception's message.
                    System.Windows.Forms.MessageBox.Show("删除资源包异常:" + ex.Message);
                }
            }
        }
    }
}
