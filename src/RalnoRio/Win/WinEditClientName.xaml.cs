/*
 * Modal dialog that asks for a new name for a game client whose stored launcher name has stopped
 * being valid, prefilled with the current name. Both the OK button and the Enter key go through
 * UseChangeName. Blank or whitespace input gets a message and leaves the dialog open. Otherwise
 * the name is saved through EditClientInfo, the main window's client list is refreshed, and the
 * dialog closes. The static thisFrm keeps a second copy from opening and is cleared on unload.
 */
using System.Windows;
using System.Windows.Input;

namespace RalnoRio.Win
{
    public partial class WinEditClientName
    {
        public static WinEditClientName thisFrm;
        private Base.MCGAMECLIENT m_game;
        public WinEditClientName(Base.MCGAMECLIENT _game)
        {
            m_game = _game;
            thisFrm = this;
            InitializeComponent();
        }
        ~WinEditClientName()
        {
            thisFrm = null;
        }
        public static void Load(Base.MCGAMECLIENT _game)
        {
            if (thisFrm == null)
            {
                WinEditClientName frm = new WinEditClientName(_game);
                frm.Owner = Base.MainWindow.thisFrm;
                frm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                frm.ShowDialog();
            }
        }
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            UseChangeName();
        }
        private void winEditClientName_Loaded(object sender, RoutedEventArgs e)
        {
            // The old name is selected and focused, so typing replaces it right away.
            textNewName.Text = m_game.MinecraftName;
            textNewName.SelectAll();
            textNewName.Focus();
            textBlockTop.Text = "原启动器名称 \"" + m_game.MinecraftName + "\" 已失效，运行启动器前记录的设置已重置。";
            textBlockGamePath.Text = "客户端位置 " + m_game.MinecraftJarPath; 
        }
        private void winEditClientName_Unloaded(object sender, RoutedEventArgs e)
        {
            thisFrm = null;
        }
        private void UseChangeName()
        {
            if (string.IsNullOrWhiteSpace(textNewName.Text))
            {
                MessageBox.Show("您没有输入名称，请重新输入。", "加载提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            MCClient.EditClientInfo.EditClienName(m_game, textNewName.Text);
            // The list is refreshed only after the name is saved, so it can show the new name.
            Base.MainWindow.thisFrm.UpdataClientList();
            Close();
        }
        private void textNewName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                UseChangeName();
            }
        }
    }
}
