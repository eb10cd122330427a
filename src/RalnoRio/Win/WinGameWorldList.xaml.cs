/*
 * Shows a modal list of worlds for one game client. Load opens the dialog only when none is open.
 * Its Loaded handler starts a background task that fetches the worlds, then hands the result back
 * to the UI thread to fill the list and hide the loading panel. The static thisFrm marks the open
 * instance and is cleared on Unload, which lets Load open the dialog again.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using RalnoRio.MinecraftBase;
using System.Windows.Forms;
using System.Threading.Tasks;
using Base;

#endregion

namespace RalnoRio.Win
{
    public partial class WinGameWorldList
    {
        public static WinGameWorldList thisFrm = null;
        /// <summary>
        /// Static, so the background loader reads the client that the constructor stored.
        /// </summary>
        public static MCGAMECLIENT m_game = null;

        public WinGameWorldList(MCGAMECLIENT _game)
        {
            thisFrm = this;
            m_game = _game;
            this.InitializeComponent();
        }

        public static void Load(MCGAMECLIENT _game)
        {
            if (thisFrm == null)
            {
                new WinGameWorldList(_game)
                {
                    Owner = MainWindow.thisFrm,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.ShowDialog();
            }
        }

        public void ThreadLoadWorldList()
        {
            try
            {
                MCWORLD[] worlds = MCLevelData.GetMCWorldList(m_game);
                // The list control may only be touched on the UI thread, so the result goes
                // through the dispatcher; Invoke waits until the delegate has run.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                {
                    listViewWorldMap.ItemsSource = worlds;
                    gridLoadList.Visibility = Visibility.Hidden;
                }));
            }
            catch(Exception ex)
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new MethodInvoker(delegate
                {
                    System.Windows.Forms.MessageBox.Show("加载世界地图异常:" + ex.Message);
                    gridLoadList.Visibility = Visibility.Hidden;
                }));
            }
        }

        private void listViewResPack_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void WinGameWorldList_Loaded(object sender, RoutedEventArgs e)
        {
            Task t = new Task(new Action(ThreadLoadWorldList));
            t.Start();
        }

        private void WinGameWorldList_Unloaded(object sender, RoutedEventArgs e)
        {
            thisFrm = null;
        }
    }
}
