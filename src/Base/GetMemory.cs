namespace Base
{
    using System.Management;

    internal class GetMemory
    {
        /// <summary>
        /// Returns the Capacity of all memory modules together, in MB: bytes divided by 1024
        /// twice. With no modules, 0 is returned.
        /// </summary>
        public static int GetPhisicalMemory()
        {
            try
            {
                long s = 0L;
                foreach (ManagementBaseObject obj2 in new ManagementClass("Win32_PhysicalMemory").GetInstances())
                {
                    s += long.Parse(((ManagementObject)obj2)["Capacity"].ToString());
                }
                return (int)((s / 0x400L) / 0x400L);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Suggests a game memory size in MB, in steps of 512 from 512 to 4096. It starts from a
        /// quarter of physical memory and picks the first multiple of 512 that is less than 256
        /// below it. Example: 6000 MB gives 1500, then 1536. 8192 MB gives 2048. Any value of 1024
        /// MB or less, including 0, gives 512.
        /// </summary>
        public static int GetAutoMem()
        {
            try
            {
                int phisicalMemory = GetPhisicalMemory();
                int num = phisicalMemory / 4;
                if (phisicalMemory == 0)
                {
                    num = 0x400;
                }
                if (phisicalMemory <= 0x400)
                {
                    num = 0x200;
                }
                int num2 = 0;
                while (num2 < 0x1000)
                {
                    num2 += 0x200;
                    if ((num - num2) < 0x100)
                    {
                        num = num2;
                        break;
                    }
                }
                // Reached unchanged when the quarter is at least 4352, so it is capped here.
                if (num > 0x1000)
                {
                    num = 0x1000;
                }
                if (num < 0x200)
                {
                    num = 0x200;
                }
                return num;
            }
            catch
            {
                return 0x400;
            }
        }
    }
}
