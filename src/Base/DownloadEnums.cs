namespace Base
{
    /// <summary>
    /// 通知网页的下载状态; 下载中有三个名字
    /// </summary>
    public enum WebDownloadJScriptState
    {
        Nomal,
        Download,
        Downloading = Download,
        Progress = Download,
        Complete
    }

    public enum ModListStateType
    {
        OK,
        HttpError,
        NoVersion,
        OtherError,
        MojangVersion
    }
}
