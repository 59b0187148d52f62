// Stand-in for Unity's SystemInfo: facts about this machine, read from the runtime.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static DeviceType deviceType => DeviceType.Desktop;
        public static int processorCount => Environment.ProcessorCount;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static int graphicsMemorySize => 0;

        public static OperatingSystemFamily operatingSystemFamily =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? OperatingSystemFamily.Windows
            : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? OperatingSystemFamily.MacOSX
            : RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? OperatingSystemFamily.Linux
            : OperatingSystemFamily.Other;

        /// <summary>A hash of the machine and user names, so it stays the same on this machine.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] bytes = Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName);
                return Convert.ToHexString(SHA1.HashData(bytes)).ToLowerInvariant();
            }
        }
    }
}
