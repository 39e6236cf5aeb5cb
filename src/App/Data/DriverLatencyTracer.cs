using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Benchmarking;

namespace App.Data
{
    /// <summary>The latency probe's driver tracer: a kernel event trace of DPCs and interrupt routines (Start, Stop),
    /// each event's routine address mapped to the loaded driver that holds it. TopDrivers(n) gives the n drivers with the
    /// longest single DPC/ISR: name, path, longest run in µs (LongestUs), share of all DPC/ISR time in %, count.</summary>
    public class DriverLatencyTracer
    {
        private static readonly Guid PerfInfoClass = new Guid("ce1dbfb4-137e-4da6-87b0-3f59aa102cbc");
        private const uint TraceDpc = 0x20;
        private const uint TraceInterrupt = 0x40;
        private const byte ThreadedDpc = 66, Isr = 67, Dpc = 68, TimerDpc = 69, MsiIsr = 50;

        private class RoutineStats
        {
            public double LongestUs;
            public double TotalUs;
            public int Count;
        }

        [DllImport("psapi.dll", SetLastError = true)]
        private static extern bool EnumDeviceDrivers([Out] IntPtr[] imageBases, uint size, out uint needed);

        [DllImport("psapi.dll", CharSet = CharSet.Unicode)]
        private static extern uint GetDeviceDriverBaseNameW(IntPtr imageBase, StringBuilder name, uint size);

        [DllImport("psapi.dll", CharSet = CharSet.Unicode)]
        private static extern uint GetDeviceDriverFileNameW(IntPtr imageBase, StringBuilder name, uint size);

        private readonly object syncRoot = new object();
        private readonly Dictionary<ulong, RoutineStats> routines = new Dictionary<ulong, RoutineStats>();
        private EtwSession session;

        public int TotalEvents;

        public void Start()
        {
            lock (syncRoot)
            {
                routines.Clear();
                TotalEvents = 0;
            }
            session = EtwSession.Start(EtwSession.KernelLoggerName, null, TraceDpc | TraceInterrupt, OnEvent);
        }

        public void Stop()
        {
            EtwSession running = session;
            session = null;
            if (running != null) running.Stop();
        }

        public List<Hotspot> TopDrivers(int count)
        {
            Dictionary<ulong, RoutineStats> snapshot;
            lock (syncRoot) snapshot = new Dictionary<ulong, RoutineStats>(routines);
            List<KeyValuePair<ulong, string[]>> drivers = LoadedDrivers();
            double allUs = snapshot.Values.Sum(stats => stats.TotalUs);
            Dictionary<string, Hotspot> byDriver = new Dictionary<string, Hotspot>(StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<ulong, RoutineStats> entry in snapshot)
            {
                string[] driver = FindDriver(drivers, entry.Key);
                Hotspot hotspot;
                if (!byDriver.TryGetValue(driver[0], out hotspot))
                {
                    hotspot = new Hotspot { DriverName = driver[0], DriverPath = driver[1] };
                    byDriver[driver[0]] = hotspot;
                }
                hotspot.LongestUs = Math.Max(hotspot.LongestUs, entry.Value.LongestUs);
                hotspot.Share += allUs > 0 ? 100.0 * entry.Value.TotalUs / allUs : 0;
                hotspot.Count += entry.Value.Count;
            }
            return byDriver.Values.OrderByDescending(hotspot => hotspot.LongestUs).Take(count).ToList();
        }

        private void OnEvent(ref EtwSession.EventRecord record)
        {
            byte kind = record.Header.Opcode;
            if (record.Header.ProviderId != PerfInfoClass || record.UserData == IntPtr.Zero) return;
            if (kind != ThreadedDpc && kind != Dpc && kind != TimerDpc && kind != Isr && kind != MsiIsr) return;
            long initialTime = Marshal.ReadInt64(record.UserData);
            bool pointer64 = (record.Header.Flags & 0x0040) != 0;
            ulong routine = pointer64 ? (ulong)Marshal.ReadInt64(record.UserData, 8) : (uint)Marshal.ReadInt32(record.UserData, 8);
            double us = Math.Max(0, (record.Header.TimeStamp - initialTime) * 1000000.0 / Stopwatch.Frequency);
            lock (syncRoot)
            {
                RoutineStats stats;
                if (!routines.TryGetValue(routine, out stats))
                {
                    stats = new RoutineStats();
                    routines[routine] = stats;
                }
                stats.Count++;
                stats.TotalUs += us;
                if (us > stats.LongestUs) stats.LongestUs = us;
                TotalEvents++;
            }
        }

        /// <summary>Loaded kernel drivers by base address: [name, path].</summary>
        private static List<KeyValuePair<ulong, string[]>> LoadedDrivers()
        {
            List<KeyValuePair<ulong, string[]>> drivers = new List<KeyValuePair<ulong, string[]>>();
            try
            {
                uint needed;
                EnumDeviceDrivers(null, 0, out needed);
                IntPtr[] bases = new IntPtr[needed / IntPtr.Size + 16];
                if (!EnumDeviceDrivers(bases, (uint)(bases.Length * IntPtr.Size), out needed)) return drivers;
                for (int index = 0; index < needed / IntPtr.Size; index++)
                {
                    StringBuilder name = new StringBuilder(260);
                    StringBuilder path = new StringBuilder(520);
                    GetDeviceDriverBaseNameW(bases[index], name, (uint)name.Capacity);
                    GetDeviceDriverFileNameW(bases[index], path, (uint)path.Capacity);
                    ulong imageBase = IntPtr.Size == 4 ? (uint)bases[index].ToInt32() : (ulong)bases[index].ToInt64();
                    drivers.Add(new KeyValuePair<ulong, string[]>(imageBase, new[] { name.ToString(), path.ToString() }));
                }
            }
            catch { }
            return drivers.OrderBy(driver => driver.Key).ToList();
        }

        private static string[] FindDriver(List<KeyValuePair<ulong, string[]>> drivers, ulong address)
        {
            string[] found = null;
            foreach (KeyValuePair<ulong, string[]> driver in drivers)
            {
                if (driver.Key > address) break;
                found = driver.Value;
            }
            return found ?? new[] { "0x" + address.ToString("X"), "unknown driver" };
        }
    }
}
