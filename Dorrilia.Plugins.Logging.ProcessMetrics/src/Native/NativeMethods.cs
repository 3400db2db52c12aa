/*
 * Wraps two Win32 calls so process metrics can still be read where kernel32 or user32 cannot be
 * loaded. GlobalMemoryStatusEx fills a MEMORYSTATUSEX with system memory figures, or falls back to
 * parsing /proc/meminfo. GetGuiResources returns the GUI object count as text, or "n/a" when the
 * call cannot be made.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Dorrilia.Plugins.Logging.ProcessMetrics.Native
{
    [StructLayout(LayoutKind.Sequential)]
    public class MEMORYSTATUSEX
    {
        /// <summary>
        /// The native call needs dwLength set to the marshalled size of the structure before the
        /// buffer is passed in, so every new instance sets it here.
        /// </summary>
        public uint dwLength = (uint)Marshal.SizeOf(typeof(MEMORYSTATUSEX));
        public uint dwMemoryLoad;
        public ulong ullTotalPhys;
        public ulong ullAvailPhys;
        public ulong ullTotalPageFile;
        public ulong ullAvailPageFile;
        public ulong ullTotalVirtual;
        public ulong ullAvailVirtual;
        public ulong ullAvailExtendedVirtual;
    }

    /// <summary>
    /// kernel32/user32 calls; where those libraries are absent (Linux/Mono) memory is read from
    /// /proc/meminfo and GUI resource counts are reported as "n/a".
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("kernel32.dll", EntryPoint = "GlobalMemoryStatusEx", SetLastError = true)]
        private static extern bool GlobalMemoryStatusExNative([In, Out] MEMORYSTATUSEX lpBuffer);

        [DllImport("user32.dll", EntryPoint = "GetGuiResources")]
        private static extern uint GetGuiResourcesNative(IntPtr hProcess, uint uiFlags);

        public static bool GlobalMemoryStatusEx(MEMORYSTATUSEX buffer)
        {
            try
            {
                return GlobalMemoryStatusExNative(buffer);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                if (!File.Exists("/proc/meminfo")) return false;
                // A line such as "MemTotal: 8000000 kB" splits into name and number, and the kB
                // figure is multiplied by 1024 to give bytes; lines with no value are dropped.
                var kb = File.ReadAllLines("/proc/meminfo").Select(l => l.Split(new[] { ':', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                             .Where(p => p.Length > 1).ToDictionary(p => p[0], p => ulong.Parse(p[1]) * 1024);
                // A missing or zero total gives false here, which also keeps the load division
                // below from dividing by zero.
                if (!kb.TryGetValue("MemTotal", out buffer.ullTotalPhys) || buffer.ullTotalPhys == 0) return false;
                // MemAvailable is used when the kernel reports it, otherwise MemFree.
                buffer.ullAvailPhys = kb.TryGetValue("MemAvailable", out var available) ? available : kb["MemFree"];
                // Load is the used share in whole percent: with 8000000 kB total and 2000000 kB
                // available, (8000000 − 2000000) × 100 / 8000000 = 75.
                buffer.dwMemoryLoad = (uint)((buffer.ullTotalPhys - buffer.ullAvailPhys) * 100 / buffer.ullTotalPhys);
                return true;
            }
        }

        public static string GetGuiResources(IntPtr hProcess, GuiResourceFlags flags)
        {
            try
            {
                return GetGuiResourcesNative(hProcess, (uint)flags).ToString();
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                return "n/a";
            }
        }
    }
}
