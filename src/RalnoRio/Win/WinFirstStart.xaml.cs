/*
 * First-run dialog that offers to download a client or search for installed games. It appears only
 * while FirstStart.ini under the app data path does not have NotPop set to ON in the WinFirstStart
 * section. The checkbox writes ON or OFF to that key right away, so the choice carries over to
 * later starts. Search starts ThreadSearchGame with scan mode 1 as a long-running task and closes
 * the dialog without waiting for it.
 */
using System.Threading.Tasks;
using System.Windows;

namespace RalnoRio.Win
{
    public partial class WinFirstStart
    {
        public static WinFirstStart thisFrm;

        public WinFirstStart()
        {
            InitializeComponent();
        }
        public static void Load()
        {
            Base.IniHelper iniHelper = new Base.IniHelper(Base.App.AppDataPath + @"FirstStart.ini");
            // A missing file or key reads as OFF, so the dialog shows by default.
            if (iniHelper.ReadValue("WinFirstStart", "NotPop", "OFF") == "ON")
            {
                return;
            }
            if (thisFrm == null)
            {
                WinFirstStart frm = new WinFirstStart();
                frm.Owner = Base.MainWindow.thisFrm;
                frm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                frm.ShowDialog();
            }
        }
        private void winFirstStart_Loaded(object sender, RoutedEventArgs e)
        {

        }
        private void buttonDownload_Click(object sender, RoutedEventArgs e)
        {
            // This dialog closes before DownloadClient.Load opens its window.
            Close();
            DownloadClient.Load();
        }
        private void buttonSearch_Click(object sender, RoutedEventArgs e)
        {
            int scanMode = 1;
            // The scan mode is passed as the task's state object to ThreadSearchGame.
            Task task = new Task(UIThread.MainUIThread.ThreadSearchGame, scanMode, TaskCreationOptions.LongRunning | TaskCreationOptions.PreferFairness | TaskCreationOptions.AttachedToParent);
            task.Start();
            Close();
        }
        private void checkBoxNotPop_Checked(object sender, RoutedEventArgs e)
        {
            Base.IniHelper iniHelper = new Base.IniHelper(Base.App.AppDataPath + @"FirstStart.ini");
            iniHelper.WriteValue("WinFirstStart", "NotPop", "ON");
        }

        private void checkBoxNotPop_Unchecked(object sender, RoutedEventArgs e)
        {
            Base.IniHelper iniHelper = new Base.IniHelper(Base.App.AppDataPath + @"FirstStart.ini");
            iniHelper.WriteValue("WinFirstStart", "NotPop", "OFF");
        }
    }
}
