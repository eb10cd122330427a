/*
 * Code-behind for a download view that has an in-progress list and a completed list, and routes
 * mouse and context-menu actions to the shared UIThread collections. Clicking an in-progress
 * item's rectangle cancels its token, if it has one, marks the item stopped and removes it. On the
 * completed list, the menu can reveal a file in Explorer, delete the file copies together with
 * their record, or clear every record with or without deleting files. Where both a usePath and a
 * cachePath exist, usePath is tried first.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RalnoRio.Win.MainUserControl
{
    /// <summary>
    /// Interaction logic for DownloadCenter.xaml
    /// </summary>
    public partial class DownloadCenter : UserControl
    {
        public DownloadCenter()
        {
            InitializeComponent();
        }
        

        private void Rectangle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The rectangle's DataContext is the bound download item; the cast throws if it is
            // bound to anything else.
            UIThread.MAIN_DOWNLOAD_ITEM temp = (UIThread.MAIN_DOWNLOAD_ITEM)((System.Windows.Shapes.Rectangle)sender).DataContext;

            // An item without a token is only removed. One with a token is cancelled and set to
            // Stop before removal.
            if (temp.touken != null)
            {
                temp.touken.Cancel();
                temp.state = UIThread.DownloadState.Stop;
            }

            UIThread.MainUIDownload.DeleteItem(temp);
        }
        
        private void menuSelectItem_Click(object sender, RoutedEventArgs e)
        {
            // A SelectedIndex of -1 means nothing is selected, so the handler does nothing.
            if (listViewDownloadComplete.SelectedIndex != -1)
            {
                // Any exception here, for example from Process.Start, is swallowed without a
                // message. The delete handler below shows its errors instead.
                try
                {
                    UIThread.MAIN_DOWNLOAD_COMPLETE load_data = (UIThread.MAIN_DOWNLOAD_COMPLETE)listViewDownloadComplete.SelectedItem;
                    if (load_data != null)
                    {
                        // Explorer's /select switch opens the containing folder with the file
                        // highlighted. The path is quoted so that spaces in it survive.
                        if (!string.IsNullOrEmpty(load_data.usePath) && File.Exists(load_data.usePath))
                        {
                            System.Diagnostics.Process.Start("explorer.exe", "/select," + "\"" + load_data.usePath + "\"");
                            return;
                        }
                        else if (!string.IsNullOrEmpty(load_data.cachePath) && File.Exists(load_data.cachePath))
                        {   
                            System.Diagnostics.Process.Start("explorer.exe", "/select," + "\"" + load_data.cachePath + "\"");
                            return;
                        }
                        else
                        {
                            // Reached only when neither copy exists on disk. Yes drops the stale
                            // record; No keeps it.
                            if (MessageBox.Show(load_data.showName + " 文件不存在, 是否删除记录?", "扫雷ELF", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                            {
                                UIThread.MainUIDownloadComplete.DelComplete(load_data);
                            }
                        }
                    }
                }
                catch (Exception )
                {

                }
            }
        }

        private void menuSelectDelete_Click(object sender, RoutedEventArgs e)
        {
            if (listViewDownloadComplete.SelectedIndex != -1)
            {
                try
                {
                    UIThread.MAIN_DOWNLOAD_COMPLETE load_data = (UIThread.MAIN_DOWNLOAD_COMPLETE)listViewDownloadComplete.SelectedItem;
                    if (load_data != null)
                    {
                        // Both copies are deleted when present, then the record is removed. An
                        // exception on the first delete skips the rest, leaves the record in place
                        // and is shown.
                        if (string.IsNullOrEmpty(load_data.usePath) == false && File.Exists(load_data.usePath))
                        {
                            File.Delete(load_data.usePath);
                        }
                        if (string.IsNullOrEmpty(load_data.cachePath) == false && File.Exists(load_data.cachePath))
                        {
                            File.Delete(load_data.cachePath);
                        }

                        UIThread.MainUIDownloadComplete.DelComplete(load_data);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "扫雷ELF", MessageBoxButton.OK, MessageBoxImage.Error);
                }

            }
        }

        private void menuListClear_Click(object sender, RoutedEventArgs e)
        {
            // Yes deletes the files along with all records, No clears the records but keeps the
            // files, and Cancel changes nothing.
            MessageBoxResult result = MessageBox.Show("是否删除文件? \n(点击确认来完全删除文件, 点击取消来保留文件.)", "扫雷ELF", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                UIThread.MainUIDownloadComplete.DelCompleteAll(true);
            }
            else if (result == MessageBoxResult.No)
            {
                UIThread.MainUIDownloadComplete.DelCompleteAll(false);
            }
        }
        
        private void listViewDownloading_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
           
        }
    }

}
