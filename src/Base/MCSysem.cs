using System;

namespace Base
{
    public static class MCSysem
    {
        public static bool Is64BitSys()
        {
            return Environment.Is64BitOperatingSystem;
        }
    }
}
