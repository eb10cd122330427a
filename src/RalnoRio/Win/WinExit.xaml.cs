/*
 * Decides what closing the launcher does: hide the main window (mode 0) or shut the app down (mode
 * 1). The mode and the don't-ask flag are both kept in AppConfig and saved on every change. When
 * cacheExitModeSave is 1, Load acts at once without the dialog; the checkbox sets that flag.
 * Otherwise Load shows a modal chooser whose radio buttons start from the stored mode.
 * ButtonExitAuto reads the mode and acts, and any mode value other than 0 or 1 does nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace RalnoRio.Win
{
    public partial class WinExit
    {
        public static WinExit thisFrm;

        public WinExit()
        {
            thisFrm = this;
            InitializeComponent();
        }
        ~WinExit()
        {
            thisFrm = null;
        }
        public static void Load()
        {
            if (Base.AppConfig.m_config.cacheExitModeSave == 1)
            {
                ButtonExitAuto();
                return;
            }
            if (thisFrm == null)
            {
                WinExit frm = new WinExit();
                frm.Owner = Base.MainWindow.thisFrm;
                frm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                frm.ShowDialog();
            }
        }

        private void winExit_Loaded(object sender, RoutedEventArgs e)
        {
            // Setting IsChecked here raises the matching Checked handler, which writes the same
            // mode back and saves it.
            switch (Base.AppConfig.m_config.cacheExitMode)
            {
                case 0:
                    radioButtonMin.IsChecked = true;
                    break;
                case 1:
                    radioButtonExit.IsChecked = true;
                    break;
                default:
                    break;
            }
        }
        private void winExit_Closed(object sender, System.EventArgs e)
        {
            thisFrm = null;
        }
        private void radioButtonMin_Checked(object sender, RoutedEventArgs e)
        {
            Base.AppConfig.m_config.cacheExitMode = 0;
            Base.AppConfig.Save();
        }
        private void radioButtonExit_Checked(object sender, RoutedEventArgs e)
        {
            Base.AppConfig.m_config.cacheExitMode = 1;
            Base.AppConfig.Save();
        }

        private void xButtonOK_Click(object sender, RoutedEventArgs e)
        {
            ButtonExitAuto();
        }
        public static void ButtonExitAuto()
        {
            switch (Base.AppConfig.m_config.cacheExitMode)
            {
                case 0:
                    // Hiding keeps the app running. thisFrm is null when this path comes from
                    // Load's skip branch, which is why the close is guarded.
                    Base.MainWindow.thisFrm.Visibility = Visibility.Hidden;
                    if (thisFrm != null)
                    {
                        thisFrm.Close();
                    }
                    break;
                case 1:
                    ExitThisApp();
                    break;
                default:
                    break;
            }
        }

        public static void ExitThisApp()
        {
            // The tray icon is hidden before shutdown so it does not stay behind in the
            // notification area.
            Base.MainWindow.thisFrm.notifyicon.Visible = false;
            Application.Current.Shutdown();
        }

        private void xCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            Base.AppConfig.m_config.cacheExitModeSave = 1;
            Base.AppConfig.Save();
        }
        private void xCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            Base.AppConfig.m_config.cacheExitModeSave = 0;
            Base.AppConfig.Save();
        }
    }
}
