/*
 * Window that only loads its XAML layout and adds no behaviour of its own.
 */
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;

namespace RalnoRio.Win
{
    /// <summary>
    /// WinDownloadMain.xaml 的交互逻辑
    /// </summary>
    public partial class WinDownloadMain : MetroWindow
    {
        public WinDownloadMain()
        {
            InitializeComponent();
        }
    }
}
