using System.Collections;

namespace Base
{
    /// <summary>
    /// 按启动次数排序客户端，次数多的在前
    /// </summary>
    class ClientListCompareUseCount : IComparer
    {
        public int Compare(object x, object y)
        {
            int count_x = RalnoRio.MCClient.ClientRunCounter.GetCount((MCGAMECLIENT)x);
            int count_y = RalnoRio.MCClient.ClientRunCounter.GetCount((MCGAMECLIENT)y);
            return count_y.CompareTo(count_x);
        }
    }
}
