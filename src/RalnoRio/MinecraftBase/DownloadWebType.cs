namespace RalnoRio.MinecraftBase
{
    // Only the type of DOWNLOAD_WEB_ITEM.type; no value of it is used.
    public enum DownloadWebType
    {
    }
}
