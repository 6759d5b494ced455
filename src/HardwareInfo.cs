/*
 * Reads three hardware facts through WMI queries as display strings: total installed memory in
 * megabytes, the mainboard's maker and the processor's maker. Each call builds a fresh searcher,
 * so nothing is shared or cached between calls.
 */
using System;
using System.Management;

namespace SharpWipe
{
    /// <summary>
    /// WMI lookups for the System tab. A missing value throws, and tmrAddInfo_Tick then shows
    /// "Unknown" for that line.
    /// </summary>
    public static class HardwareInfo
    {
        public static string GetPhysicalMemory()
        {
            ulong total = 0;
            foreach (ManagementObject mo in new ManagementObjectSearcher("SELECT Capacity FROM Win32_PhysicalMemory").Get())
                total += Convert.ToUInt64(mo["Capacity"]);
            // The memory modules' Capacity values are summed, then divided by 1048576 with integer
            // division, so 8589934592 bytes gives "8192 MB" and any part of a megabyte is dropped.
            return total / (1024 * 1024) + " MB";
        }

        public static string GetBoardMaker()
        {
            return FirstValue("SELECT Manufacturer FROM Win32_BaseBoard", "Manufacturer");
        }

        public static string GetCPUManufacturer()
        {
            return FirstValue("SELECT Manufacturer FROM Win32_Processor", "Manufacturer");
        }

        private static string FirstValue(string query, string property)
        {
            // Only the first object returned is read; an object whose property is null throws
            // NullReferenceException from ToString.
            foreach (ManagementObject mo in new ManagementObjectSearcher(query).Get())
                return mo[property].ToString();
            throw new InvalidOperationException("No " + property);
        }
    }
}
