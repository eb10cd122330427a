/*
 * Dialog for editing the player name shown in the main window. Load skips it once config.ini holds
 * "F" under SHOW_CONFIG/MAIN_SHOW_PLAYNAME, and loading the window writes that "F". As a result it
 * appears on the first run only.
 */
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;

namespace RalnoRio.Win
{
    /// <summary>
    /// Interaction logic for WinSetPlayName.xaml
    /// </summary>
    public partial class WinSetPlayName : MetroWindow
    {
        /// <summary>
        /// Set by the constructor and cleared only by the finalizer; while it is non-null, Load
        /// opens nothing.
        /// </summary>
        public static WinSetPlayName thisFrm = null;

        public WinSetPlayName()
        {
            thisFrm = this;
            InitializeComponent();
        }

        ~WinSetPlayName()
        {
            thisFrm = null;
        }

        public static void Load()
        {
            Base.IniHelper lini = new Base.IniHelper(Base.App.AppDataPath + "config.ini");
            // The default is "T" when the key is missing, so a fresh config shows the dialog.
            if (lini.ReadValue("SHOW_CONFIG", "MAIN_SHOW_PLAYNAME", "T") == "F")
            {
                return;
            }

            if (thisFrm == null)
            {
                new WinSetPlayName() { Owner = Base.MainWindow.thisFrm, WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner }.ShowDialog();
            }
        }

        private void winSetPlayName_Loaded(object sender, RoutedEventArgs e)
        {
            Base.IniHelper lini = new Base.IniHelper(Base.App.AppDataPath + "config.ini");
            lini.WriteValue("SHOW_CONFIG", "MAIN_SHOW_PLAYNAME", "F");

            textPlayName.Text = Base.MainWindow.thisFrm.textPlayerName.Text;
            textPlayName.SelectAll();
            textPlayName.Focus();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Only OK copies the text back; closing any other way leaves the main name as it was.
            Base.MainWindow.thisFrm.textPlayerName.Text = textPlayName.Text;
            Close();
        }
    }
}
