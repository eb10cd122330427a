/*
 * Lists download kinds and states. Waiting and ReadyDown equal None (0), so Download is 1, OK 2,
 * Error 3 and Stop 4.
 */
namespace UIThread
{
    public enum DownloadType
    {
        GameClient,
        Mod,
        ShadowPack,
        ElfSkin,
        Java,
        Resource,
        GameObjectPack
    }

    /// <summary>
    /// 下载项状态; 排队中的项有三个名字
    /// </summary>
    public enum DownloadState
    {
        None,
        Waiting = None,
        ReadyDown = None,
        Download,
        OK,
        Error,
        Stop
    }
}
