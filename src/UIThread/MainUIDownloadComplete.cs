/*
 * Keeps a persisted, newest-first history of finished downloads and shows it in the download
 * center's completed list. AddComplete, DelComplete and DelCompleteAll change the static
 * m_complete list, then call Save and UpdataToWindow in that order. Save writes the list to JSON
 * through MAIN_DOWNLOAD_COMPLETE_SAVE, which has no image field. Load reads that JSON back and
 * rebuilds each entry's image from its download type. Separately, groups of item GUIDs registered
 * through AddMultiCompleteEvent are marked off as each download finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Newtonsoft.Json;
using StringTable = fSxStKlmqHyEdGRUYu.m4bpguG5abU260W8Ln;

namespace UIThread
{
    /// <summary>
    /// One row of the completed-downloads list. Its image is rebuilt at runtime and is never
    /// written to the save file.
    /// </summary>
    public class MAIN_DOWNLOAD_COMPLETE : INotifyPropertyChanged
    {
        private PropertyChangedEventHandler m_propertyChanged;
        private string m_url;
        private string m_showName;
        private string m_cachePath;
        private string m_usePath;
        private string m_completeTime;
        private string m_itemGuid;
        private ImageSource m_image;
        private DownloadType m_type;

        /// <summary>
        /// Subscriptions use a lock-free compare-and-swap loop. If another thread changes
        /// m_propertyChanged between the read and the exchange, CompareExchange returns a different
        /// delegate and the combine is retried on that newer value, so no subscriber is lost.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged {
            add
            {
                var previousHandler = m_propertyChanged;
                PropertyChangedEventHandler currentHandler;
                do
                {
                    currentHandler = previousHandler;
                    PropertyChangedEventHandler updatedHandler = (PropertyChangedEventHandler) Delegate.Combine (currentHandler, value);
                    previousHandler =
                        System.Threading.Interlocked.CompareExchange ( ref m_propertyChanged, updatedHandler, currentHandler );
                } while (previousHandler != currentHandler);
            }
            // Same retry loop as add, using Delegate.Remove. Removing a handler that was never
            // added leaves the delegate unchanged.
            remove
            {
                var previousHandler = m_propertyChanged;
                PropertyChangedEventHandler currentHandler;
                do
                {
                    currentHandler = previousHandler;
                    PropertyChangedEventHandler updatedHandler = (PropertyChangedEventHandler) Delegate.Remove (currentHandler, value);
                    previousHandler =
                        System.Threading.Interlocked.CompareExchange ( ref m_propertyChanged, updatedHandler, currentHandler );
                } while (previousHandler != currentHandler);
            }
        }
        public string url {
            get => m_url;
            set => m_url = value;
        }
        public string showName {
            get => m_showName;
            set => m_showName = value;
        }
        public string cachePath {
            get => m_cachePath;
            set => m_cachePath = value;
        }
        public string usePath {
            get => m_usePath;
            set => m_usePath = value;
        }
        public string completeTime {
            get => m_completeTime;
            set => m_completeTime = value;
        }
        public string itemGuid {
            get => m_itemGuid;
            set => m_itemGuid = value;
        }
        public ImageSource image {
            get => m_image;
            set => m_image = value;
        }
        public DownloadType type {
            get => m_type;
            set => m_type = value;
        }
    }

    /// <summary>
    /// Persisted shape of a completed entry: the same fields as MAIN_DOWNLOAD_COMPLETE minus the
    /// ImageSource. Load deserializes this JSON straight into MAIN_DOWNLOAD_COMPLETE because the
    /// property names match.
    /// </summary>
    public class MAIN_DOWNLOAD_COMPLETE_SAVE
    {
        private string m_url;
        private string m_showName;
        private string m_cachePath;
        private string m_usePath;
        private string m_completeTime;
        private string m_itemGuid;
        private DownloadType m_type;

        public string url {
            get => m_url;
            set => m_url = value;
        }
        public string showName {
            get => m_showName;
            set => m_showName = value;
        }
        public string cachePath {
            get => m_cachePath;
            set => m_cachePath = value;
        }
        public string usePath {
            get => m_usePath;
            set => m_usePath = value;
        }
        public string completeTime {
            get => m_completeTime;
            set => m_completeTime = value;
        }
        public string itemGuid {
            get => m_itemGuid;
            set => m_itemGuid = value;
        }
        public DownloadType type {
            get => m_type;
            set => m_type = value;
        }
    }

    public class MAIN_DOWNLOAD_COMPLETE_EVENT
    {
        private Hashtable m_hash;
        private Action m_action;

        public Hashtable hash
        {
            get => m_hash;
            set => m_hash = value;
        }
        public Action action
        {
            get => m_action;
            set => m_action = value;
        }
    }
    class MainUIDownloadComplete
    {
        /// <summary>
        /// Full path of the JSON history file, built from the application data folder.
        /// </summary>
        public static string m_save_path = Base.App.AppDataPath + StringTable.iAGT7PZUW(1228);
        /// <summary>
        /// Holds MAIN_DOWNLOAD_COMPLETE objects, newest at index 0. It is shared static state that
        /// every method here reads or rewrites.
        /// </summary>
        public static ArrayList m_complete = new ArrayList();
        /// <summary>
        /// Each element is a Hashtable keyed by item GUID, with a bool value that marks whether
        /// that download has finished.
        /// </summary>
        public static ArrayList m_multiCompleteEventIdList = new ArrayList();

        public static void AddMultiCompleteEvent( Hashtable _list )
        {
            m_multiCompleteEventIdList.Add( _list );
        }
        /// <summary>
        /// For each registered group that contains this item's GUID, sets that GUID's flag to true.
        /// Every group is then passed to CheckMultiCompleteEvent.
        /// </summary>
        public static void MultiCompleteEvent( MAIN_DOWNLOAD_ITEM _item )
        {

            if( m_multiCompleteEventIdList.Count == 0 )
            {
                return;
            }
            foreach(Hashtable list in m_multiCompleteEventIdList )
            {
                if( list.ContainsKey( _item.itemGuid ) )
                {
                    list[_item.itemGuid] = true;
                }
                CheckMultiCompleteEvent( list );
            }
        }
        /// <summary>
        /// Returns true only when every value in the table is true. For example, with three GUIDs
        /// of which two are true, count is 2 against Count 3, so it returns false. An empty table
        /// gives 0 == 0 and returns true. A value that is not a bool makes the cast throw.
        /// </summary>
        public static bool CheckMultiCompleteEvent( Hashtable _item )
        {
            int count = 0;
            foreach (DictionaryEntry task in _item)
            {
                if ((bool)task.Value == true)
                {
                    count++;
                    continue;
                }
            }
            if ( count == _item.Count )
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// MultiCompleteEvent runs first so group flags update even for types that get no image.
        /// Resource packs take their image from the pack and refresh the client's resource pack
        /// count. Mods refresh the client's mod count.
        /// </summary>
        public static void AddComplete( MAIN_DOWNLOAD_ITEM _item )
        {
            MinecraftBase.MCRESPACK resPack = null;
            ImageSource imageSource = null;
            MultiCompleteEvent( _item );
            if ( _item.type == DownloadType.Resource )
            {
                resPack = MinecraftBase.MCResourcePacks.GetResourcePackType( _item.usePath );
                imageSource = resPack.image;
                RalnoRio.MCClient.EditClientInfo.UpdataClientResPackCount( _item.game );
            }
            else if (_item.type == DownloadType.Mod)
            {
                // WPF BitmapImage objects belong to the thread that creates them, so the icon is
                // built on the UI thread that later displays it.
                MainUIThread.RunOnUIThread( () =>
                {
                    imageSource = new System.Windows.Media.Imaging.BitmapImage( new Uri( StringTable.iAGT7PZUW(1278), UriKind.Relative ) );
                });
                RalnoRio.MCClient.EditClientInfo.UpdataClientModCount( _item.game );
            }
            else if ( _item.type == DownloadType.ElfSkin )
            {
                MainUIThread.RunOnUIThread( () =>
                {
                    imageSource = new System.Windows.Media.Imaging.BitmapImage( new Uri(StringTable.iAGT7PZUW(1380), UriKind.Relative ) );
                });
            }
            //新的插入到第一个
            m_complete.Insert( 0, new MAIN_DOWNLOAD_COMPLETE()
            {
                type = _item.type,
                url = _item.url,
                showName = _item.showName,
                cachePath = _item.cachePath,
                usePath = _item.usePath,
                itemGuid = _item.itemGuid,
                completeTime = DateTime.Now.ToLocalTime().ToString(),
                image = imageSource,
            } );
            // Persist before refreshing the view, so the file and the list reflect the same
            // insertion.
            Save();
            UpdataToWindow();
        }
        /// <summary>
        /// ArrayList.Remove matches by Equals, which this class does not override, so only the same
        /// instance is removed. An absent item changes nothing but still triggers a save and
        /// refresh.
        /// </summary>
        public static void DelComplete( MAIN_DOWNLOAD_COMPLETE _item )
        {
            m_complete.Remove( _item );
            Save();
            UpdataToWindow();
        }
        public static void DelCompleteAll( bool _del_file )
        {
            if( _del_file == true )
            {
                // Iterates over a snapshot because DelComplete removes entries from m_complete
                // during the loop.
                foreach (MAIN_DOWNLOAD_COMPLETE item in m_complete.ToArray())
                {
                    if (item != null)
                    {
                        // File errors are swallowed per entry, so one locked or missing file does
                        // not stop the rest from being processed or removed.
                        try
                        {
                            if (!string.IsNullOrEmpty(item.usePath) && File.Exists(item.usePath))
                            {
                                File.Delete(item.usePath);
                            }
                            if (!string.IsNullOrEmpty(item.cachePath) && File.Exists(item.cachePath))
                            {
                                File.Delete(item.cachePath);
                            }
                        }
                        catch (Exception e)
                        {
                        }
                        DelComplete(item);
                    }
                }
            }
            // Runs whether or not files were deleted. With _del_file false, only the history
            // records are dropped and the files stay on disk.
            m_complete.Clear();
            Save();
            UpdataToWindow();
        }
        public static void UpdataToWindow()
        {
            // Copies into a typed array on the calling thread, so the UI receives a fixed snapshot
            // rather than the live ArrayList. Any element that is not a MAIN_DOWNLOAD_COMPLETE
            // makes this throw.
            var items = (MAIN_DOWNLOAD_COMPLETE[]) m_complete.ToArray(typeof(MAIN_DOWNLOAD_COMPLETE));
            MainUIThread.RunOnUIThread( () => 
            {
                // Clears the binding before assigning the new snapshot.
                MainUIThread.frmMain.downloadCenter.listViewDownloadComplete.ItemsSource = null;
                MainUIThread.frmMain.downloadCenter.listViewDownloadComplete.ItemsSource = items;
            });
        }
        public static void Load()
        {
            //load data
            try
            {
                if ( File.Exists( m_save_path ) == true )
                {
                    // AddRange appends to whatever m_complete already holds, so each extra Load
                    // call adds the saved entries again. If the file deserializes to null,
                    // AddRange throws and the catch below absorbs it.
                    m_complete.AddRange( (MAIN_DOWNLOAD_COMPLETE[]) JsonConvert.DeserializeObject( File.ReadAllText( m_save_path ), typeof( MAIN_DOWNLOAD_COMPLETE[] ) ) );
                    foreach(MAIN_DOWNLOAD_COMPLETE item in m_complete )
                    {
                        // Saved entries carry no image, so after a load every image is null and is
                        // rebuilt here from the type and, for resource packs, from usePath.
                        if( item.image == null )
                        {
                            if ( item.type == DownloadType.Resource )
                            {
                                item.image = MinecraftBase.MCResourcePacks.GetResourcePackImage( item.usePath );
                            }
                            else if ( item.type == DownloadType.ElfSkin )
                            {
                                MainUIThread.RunOnUIThread( () =>
                                {
                                    item.image = new System.Windows.Media.Imaging.BitmapImage( new Uri( StringTable.iAGT7PZUW(1380), UriKind.Relative ) );
                                } );
                            }
                            else if ( item.type == DownloadType.Mod )
                            {
                                
                                MainUIThread.RunOnUIThread( () =>
                                {
                                    item.image = new System.Windows.Media.Imaging.BitmapImage( new Uri( StringTable.iAGT7PZUW(1278), UriKind.Relative ) );
                                } );
                            }
                        }
                    }
                    // The list view is refreshed only when a save file exists and parsed without
                    // error.
                    UpdataToWindow();
                }
            }
            catch( Exception e )
            {
                //load data error
            }
        }
        //current data to save
        public static void Save()
        {

            //save data
            try
            {
                // Copies each entry into the save shape so the ImageSource is left out of the
                // JSON. The result is a JSON array in display order, newest first.
                string jsonStr = string.Empty;
                ArrayList saveList = new ArrayList();
                foreach( MAIN_DOWNLOAD_COMPLETE item in m_complete )
                {
                    saveList.Add( new MAIN_DOWNLOAD_COMPLETE_SAVE
                    {
                        cachePath=item.cachePath,
                        completeTime=item.completeTime,
                        showName=item.showName,
                        type=item.type,
                        url=item.url,
                        usePath=item.usePath,
                        itemGuid=item.itemGuid
                    });
                }
                jsonStr = JsonConvert.SerializeObject( saveList );
                // Overwrites the whole file each time. A write failure is swallowed, leaving the
                // file older than the in-memory list until the next successful Save.
                File.WriteAllText( m_save_path, jsonStr );
            }
            catch( Exception e )
            {
                //save data error
            }
        }
    }
}
