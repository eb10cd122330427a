/*
 * Pairs a game client with a display string; both properties are freely settable.
 */
namespace RalnoRio.Win
{
    /// <summary>
    /// WinSelectClient 列表中的一项
    /// </summary>
    public class SELECT_CLIENT_ITEM
    {
        public global::Base.MCGAMECLIENT game { get; set; }
        public string setup_show_name { get; set; }
    }
}
