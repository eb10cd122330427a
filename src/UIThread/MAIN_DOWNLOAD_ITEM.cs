/*
 * A bindable download-list entry whose progress, showProgress, state and stateName changes reach
 * WPF bindings through PropertyChanged. Setting progress formats a percent string into
 * showProgress, whose setter forwards that text to MCDownloadClient or MCDownloadMod according to
 * type, keyed by id. Setting state picks a display label; OK also sends a completion signal to the
 * same forwarder, and None resets showProgress to the queued label. Set type and id before
 * progress or state, because those setters read them when forwarding.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RalnoRio;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using Base;

namespace UIThread
{
    public class MAIN_DOWNLOAD_ITEM : INotifyPropertyChanged
    {
        public string itemGuid { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        public ImageSource image { get; set; }
        public string url { get; set; }
        public string showName { get; set; }
        public int id { get; set; }
        /// <summary>
        /// Private backing store, only written through the progress setter.
        /// </summary>
        private int _progress { get; set; }
        private string _showProgress { get; set; }
        public string showProgress
        {
            get { return _showProgress; }
            set
            {
                /// <summary>
                /// 更新下载列表项进度信息
                /// </summary>
                _showProgress = value;
                // Items of any other type skip forwarding and only raise the change notification.
                if(type == DownloadType.GameClient)
                {
                    MCDownloadClient.SetWebDownloadJScriptState(WebDownloadJScriptState.Progress, id, _showProgress);
                } else if (type == DownloadType.Mod)
                {
                    MCDownloadMod.SetWebDownloadJScriptState(WebDownloadJScriptState.Progress, id, _showProgress);
                }

                // Checked because raising an event that has no subscribers would throw a
                // NullReferenceException.
                if (PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("showProgress"));
                }
            }
        }

        public int progress
        {
            get { return _progress; } set
            {
                _progress = value;
                // Assigning 42 yields "42%". This runs through the showProgress setter, so its
                // forwarding and "showProgress" notification happen before the "progress"
                // notification below.
                showProgress = _progress.ToString() + "%";
                if (PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("progress"));
                }
            }
        }
        public MCGAMECLIENT game { get; set; }
        public DownloadType type { get; set; }       
        public string cachePath { get; set; }//下载缓存路径
        public string usePath { get; set; }//下载内容存放使用路径
        /// <summary>
        /// Has no notifying setter of its own. Bindings refresh only through the "stateName" event
        /// raised by the state setter, so assigning this directly is not shown.
        /// </summary>
        public string stateName { get; set; }
        private DownloadState _state { get; set; }
        public DownloadState state
        {
            get { return _state; }
            set
            {
                /// <summary>
                /// 更新下载列表项状态信息
                /// </summary>
                _state = value;
                if (_state == DownloadState.Download)
                {
                    this.stateName = "下载中";
                }
                else if (_state == DownloadState.Error)
                {
                    this.stateName = "下载错误";
                }
                else if (_state == DownloadState.OK)
                {
                    this.stateName = "完成";
                    // Only the OK state forwards anything, sending Complete with empty text. Error
                    // and Stop change the label alone.
                    if (type == DownloadType.GameClient)
                    {
                        MCDownloadClient.SetWebDownloadJScriptState(WebDownloadJScriptState.Complete, id, "");
                    } else if (type == DownloadType.Mod)
                    {
                        MCDownloadMod.SetWebDownloadJScriptState(WebDownloadJScriptState.Complete, id, "");
                    }
                }
                else if (_state == DownloadState.Stop)
                {
                    this.stateName = "已停止";
                }
                else if (_state == DownloadState.None)
                {
                    this.stateName = "排队";
                    // Written through showProgress so the queued label is also forwarded as
                    // progress text.
                    showProgress = "排队" ;
                }

                // Both events fire on every assignment, even when the state is unchanged.
                if (PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("state"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("stateName"));
                }
            }
        }
        public bool use { get; set; }
        public RalnoRio.MinecraftBase.JAVA_DOWNLOAD_ITEM java { get; set; }
        public CLIENT_DOWNLOAD_ITEM client { get; set; } // 游戏客户端
        public CancellationTokenSource touken{ get; set; }
    }
}
