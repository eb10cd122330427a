/*
 * Avatar picker dialog. On load it fills a list box with nine built-in head images addressed by
 * pack URI. Each selection immediately stores the chosen file name in the app config, saves the
 * config and refreshes the main window's avatar. A double-click closes the dialog.
 * IMAGE_SELECT_ITEM is the plain path/name pair the list shows.
 */
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.IO;

namespace RalnoRio.Win
{
    public class IMAGE_SELECT_ITEM
    {
        private string _m_path = null;
        private string _m_name = null;

        public string path
        {
            get
            {
                return _m_path;
            }
            set
            {
                _m_path = value;
            }
        }

        public string name
        {
            get
            {
                return _m_name;
            }
            set
            {
                _m_name = value;
            }
        }
    }

    /// <summary>
    /// Interaction logic for WinSelectUserImage.xaml
    /// </summary>
    public partial class WinSelectUserImage : MetroWindow
    {
        private static WinSelectUserImage thisFrm = null;

        public WinSelectUserImage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens the picker modally over the main window; ShowDialog blocks the caller until the
        /// picker closes.
        /// </summary>
        public static void Load()
        {
            if (thisFrm == null)
            {
                new WinSelectUserImage() { Owner = Base.MainWindow.thisFrm, WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner }.ShowDialog();
            }
        }

        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            string[] defImages =
            {
                "res/default.png",
                "res/head.jpg",
                "res/head_2.jpg",
                "res/head_3.jpg",
                "res/head_4.jpg",
                "res/head_5.jpg",
                "res/head_6.jpg",
                "res/head_7.jpg",
                "res/head_8.jpg"

            };

            foreach (string image in defImages)
            {
                // Only each entry's file name is kept, appended to the assembly's
                // Resources/HeadImage pack path. For example, "res/head_2.jpg" becomes
                // ".../HeadImage/head_2.jpg" with the name "head_2.jpg".
                listBoxSelect.Items.Add(new IMAGE_SELECT_ITEM { path = "pack://application:,,,/RalnoRio;component/Resources/HeadImage/" + System.IO.Path.GetFileName(image), name = System.IO.Path.GetFileName(image) });
            }

        }
        private void listBoxSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // SelectedItem is null when the selection is cleared; the saved avatar then stays.
            IMAGE_SELECT_ITEM item = (IMAGE_SELECT_ITEM)listBoxSelect.SelectedItem;
            if (item == null)
            {
                return;
            }
            // Only the file name is stored. The config is saved before the main window is asked to
            // refresh.
            Base.AppConfig.m_config.headImageName = item.name;
            Base.AppConfig.Save();
            Base.MainWindow.thisFrm.UpdataHeadImage();

        }

        /// <summary>
        /// The selection has already been applied by SelectionChanged, so closing here needs no
        /// further work.
        /// </summary>
        private void listBoxSelect_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

    }
}
