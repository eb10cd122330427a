/*
 * Reads the installed RAM through the WMI class Win32_PhysicalMemory and derives a default memory
 * size from it. GetAutoMem takes a quarter of the RAM, snaps it to a multiple of 512 and clamps
 * the result to 512–4096 MB. Both methods return a fixed fallback value instead of throwing.
 */
namespace Base
{
    using System.Management;

    internal class GetMemory
    {
        /// <summary>
        /// Returns the Capacity of all memory modules together, in MB: bytes divided by 1024
        /// twice. With no modules, 0 is returned.
        /// </summary>
        public static int GetPhysicalMemory()
        {
            try
            {
                long capacity = 0L;
                foreach (ManagementBaseObject module in new ManagementClass("Win32_PhysicalMemory").GetInstances())
                {
                    capacity += long.Parse(module["Capacity"].ToString());
                }
                return (int)(capacity / 1024L / 1024L);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Trace: 8192 MB gives 2048, and the loop stops at step 2048 because 2048 − 2048 &lt; 256.
        /// 6000 MB gives 1500, which snaps up to 1536 because 1500 − 1536 &lt; 256. Any reading up
        /// to 1024 MB becomes 512.
        /// </summary>
        public static int GetAutoMem()
        {
            try
            {
                int physicalMemory = GetPhysicalMemory();
                int mem = physicalMemory / 4;
                if (physicalMemory == 0)
                {
                    mem = 1024;
                }
                if (physicalMemory <= 1024)
                {
                    mem = 512;
                }
                int step = 0;
                while (step < 4096)
                {
                    step += 512;
                    if ((mem - step) < 256)
                    {
                        mem = step;
                        break;
                    }
                }
                if (mem > 4096)
                {
                    mem = 4096;
                }
                if (mem < 512)
                {
                    mem = 512;
                }
                return mem;
            }
            catch
            {
                return 1024;
            }
        }
    }
}
