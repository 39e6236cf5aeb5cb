/*
 * Works on a fixed list of services and process names: it reports their state, disables and stops
 * the services, ends listed processes and can restore earlier start values. A service's registry
 * path is a fixed prefix plus its name, and a start value of 4 is treated as disabled.
 * CleanUpServices writes through RegistryHelper.WriteValueWithBackup and reads the value back. If
 * the value did not take, it records the old value in KeyValueStore and runs an external command.
 * RestoreServices calls RegistryHelper.RestoreValue on the same paths and value name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using Microsoft.Win32;
using System.ComponentModel;
using App.Data;

namespace Acceleration
{
    public static class ServiceManager
    {
        /// <summary>
        /// Item1 is the service name, used for both the registry path and ServiceController. Item2
        /// and Item3 are display text.
        /// </summary>
        private static readonly Tuple<string, string, string>[] ServiceDefinitions = new[]
        {
            Tuple.Create(Resources2.Strings.aih(), Resources2.Strings.aiI(), Resources2.Strings.aii()),
            Tuple.Create(Resources2.Strings.aiJ(), Resources2.Strings.aij(), Resources2.Strings.aiK()),
            Tuple.Create(Resources2.Strings.aik(), Resources2.Strings.aiL(), Resources2.Strings.ail()),
            Tuple.Create(Resources2.Strings.aiM(), Resources2.Strings.aim(), Resources2.Strings.aiN()),
            Tuple.Create(Resources2.Strings.ain(), Resources2.Strings.aiO(), Resources2.Strings.aio()),
            Tuple.Create(Resources2.Strings.aiP(), Resources2.Strings.aip(), Resources2.Strings.aiQ()),
            Tuple.Create(Resources2.Strings.aiq(), Resources2.Strings.aiR(), Resources2.Strings.air()),
            Tuple.Create(Resources2.Strings.aiS(), Resources2.Strings.ais(), Resources2.Strings.aiT()),
            Tuple.Create(Resources2.Strings.ait(), Resources2.Strings.aiU(), Resources2.Strings.aiu()),
            Tuple.Create(Resources2.Strings.aiV(), Resources2.Strings.aiv(), Resources2.Strings.aiW()),
            Tuple.Create(Resources2.Strings.aiw(), Resources2.Strings.aiX(), Resources2.Strings.aix()),
            Tuple.Create(Resources2.Strings.aiY(), Resources2.Strings.aiy(), Resources2.Strings.aiZ()),
            Tuple.Create(Resources2.Strings.aiz(), Resources2.Strings.aJA(), Resources2.Strings.aJa()),
            Tuple.Create(Resources2.Strings.aJB(), Resources2.Strings.aJb(), Resources2.Strings.aJC()),
            Tuple.Create(Resources2.Strings.aJc(), Resources2.Strings.aJD(), Resources2.Strings.aJd()),
            Tuple.Create(Resources2.Strings.aJE(), Resources2.Strings.aJe(), Resources2.Strings.aJF()),
            Tuple.Create(Resources2.Strings.aJf(), Resources2.Strings.aJG(), Resources2.Strings.aJg()),
            Tuple.Create(Resources2.Strings.aJH(), Resources2.Strings.aJh(), Resources2.Strings.aJI()),
            Tuple.Create(Resources2.Strings.aJi(), Resources2.Strings.aeD(), Resources2.Strings.aJJ()),
            Tuple.Create(Resources2.Strings.aJj(), Resources2.Strings.aJK(), Resources2.Strings.aJk()),
            Tuple.Create(Resources2.Strings.aJL(), Resources2.Strings.aJl(), Resources2.Strings.aJM()),
            Tuple.Create(Resources2.Strings.aJm(), Resources2.Strings.aJN(), Resources2.Strings.aJn()),
            Tuple.Create(Resources2.Strings.aJO(), Resources2.Strings.aJo(), Resources2.Strings.aJP()),
            Tuple.Create(Resources2.Strings.aJp(), Resources2.Strings.aJQ(), Resources2.Strings.aJq()),
            Tuple.Create(Resources2.Strings.aJR(), Resources2.Strings.aJr(), Resources2.Strings.aJS()),
            Tuple.Create(Resources2.Strings.aJs(), Resources2.Strings.aJT(), Resources2.Strings.aJt()),
            Tuple.Create(Resources2.Strings.aJU(), Resources2.Strings.aJu(), Resources2.Strings.aJV()),
            Tuple.Create(Resources2.Strings.aJv(), Resources2.Strings.aJW(), Resources2.Strings.aJw()),
            Tuple.Create(Resources2.Strings.aJX(), Resources2.Strings.aJx(), Resources2.Strings.aJY()),
            Tuple.Create(Resources2.Strings.aJy(), Resources2.Strings.aJZ(), Resources2.Strings.aJz()),
            Tuple.Create(Resources2.Strings.ajA(), Resources2.Strings.aja(), Resources2.Strings.ajB()),
            Tuple.Create(Resources2.Strings.ajb(), Resources2.Strings.ajC(), Resources2.Strings.ajc()),
            Tuple.Create(Resources2.Strings.ajD(), Resources2.Strings.ajd(), Resources2.Strings.ajE()),
            Tuple.Create(Resources2.Strings.aje(), Resources2.Strings.ajF(), Resources2.Strings.ajf()),
            Tuple.Create(Resources2.Strings.ajG(), Resources2.Strings.ajg(), Resources2.Strings.ajH()),
            Tuple.Create(Resources2.Strings.ajh(), Resources2.Strings.ajI(), Resources2.Strings.aji()),
            Tuple.Create(Resources2.Strings.ajJ(), Resources2.Strings.ajj(), Resources2.Strings.ajK()),
            Tuple.Create(Resources2.Strings.zn(), Resources2.Strings.Zr(), Resources2.Strings.ajk()),
            Tuple.Create(Resources2.Strings.ajL(), Resources2.Strings.ajl(), Resources2.Strings.ajM()),
            Tuple.Create(Resources2.Strings.ajm(), Resources2.Strings.ajN(), Resources2.Strings.ajn()),
            Tuple.Create(Resources2.Strings.ajO(), Resources2.Strings.ajo(), Resources2.Strings.ajP()),
            Tuple.Create(Resources2.Strings.ajp(), Resources2.Strings.ajQ(), Resources2.Strings.ajq()),
            Tuple.Create(Resources2.Strings.ajR(), Resources2.Strings.ajr(), Resources2.Strings.ajS()),
            Tuple.Create(Resources2.Strings.ajs(), Resources2.Strings.ajT(), Resources2.Strings.ajt()),
            Tuple.Create(Resources2.Strings.ajU(), Resources2.Strings.aju(), Resources2.Strings.ajV())
        };

        /// <summary>
        /// Names of processes that CleanUpServices ends, matched in any letter case. One entry is
        /// exempt from ending.
        /// </summary>
        private static readonly string[] ProcessNames = new[]
        {
            Resources2.Strings.ajv(), Resources2.Strings.XF(), Resources2.Strings.aGS(), Resources2.Strings.aGs(),
            Resources2.Strings.ajW(), Resources2.Strings.aGt(), Resources2.Strings.aGT(), Resources2.Strings.ajw(),
            Resources2.Strings.ajX(), Resources2.Strings.ajx(), Resources2.Strings.aif(), Resources2.Strings.XG(),
            Resources2.Strings.Xg(), Resources2.Strings.XH(), Resources2.Strings.aGV(), Resources2.Strings.aGv(),
            Resources2.Strings.ajY(), Resources2.Strings.ajy(), Resources2.Strings.ajZ(), Resources2.Strings.ajz(),
            Resources2.Strings.aKA(), Resources2.Strings.aKa()
        };

        /// <summary>
        /// Returns 0 if enumeration throws.
        /// </summary>
        public static int CountProcesses()
        {
            try { return Process.GetProcesses().Length; } catch { return 0; }
        }

        /// <summary>
        /// Lists only services whose registry key exists. A missing start value counts as not
        /// disabled, and a failed status query counts as not running.
        /// </summary>
        public static List<ServiceRecord> GetServices()
        {
            var list = new List<ServiceRecord>();
            foreach (var svc in ServiceDefinitions)
            {
                string path = Resources2.Strings.aAs() + svc.Item1;
                if (!RegistryHelper.KeyExists(path)) continue;
                var start = RegistryHelper.ReadLongValue(path, Resources2.Strings.vs());
                bool disabled = start.HasValue && start.Value == 4;
                bool running = false;
                try { using (var sc = new ServiceController(svc.Item1)) running = sc.Status == ServiceControllerStatus.Running; } catch { }
                list.Add(new ServiceRecord { Name = svc.Item1, DisplayName = svc.Item2, Description = svc.Item3, IsRunning = running, IsDisabled = disabled });
            }
            return list;
        }

        /// <summary>
        /// Counts listed services that are either not disabled or still running.
        /// </summary>
        public static int CountPending() => GetServices().Count(s => !s.IsDisabled || s.IsRunning);

        /// <summary>
        /// Returns the number of services newly disabled and the number of processes ended.
        /// </summary>
        public static Tuple<int, int> CleanUpServices()
        {
            int servicesDisabled = 0, processesStopped = 0;
            foreach (var svc in ServiceDefinitions)
            {
                string name = svc.Item1;
                string path = Resources2.Strings.aAs() + name;
                if (!RegistryHelper.KeyExists(path)) continue;
                var start = RegistryHelper.ReadLongValue(path, Resources2.Strings.vs());
                // An absent start value counts as not disabled, so one is written.
                if (!start.HasValue || start.Value != 4)
                {
                    bool ok = false;
                    // Reads the value back, so success means the stored value really is 4. Any
                    // exception leaves ok false.
                    try { RegistryHelper.WriteValueWithBackup(path, Resources2.Strings.vs(), 4, RegistryValueKind.DWord); var written = RegistryHelper.ReadLongValue(path, Resources2.Strings.vs()); ok = written.HasValue && written.Value == 4; } catch { }
                    if (!ok) { try {
                        // Stores the prior start value, or 3 when there was none, under a key
                        // built from the path, then runs an external command naming the service
                        // with 4000 as its limit. The value is then read back again.
                        KeyValueStore.AddIfMissing(Resources2.Strings.mG() + path + Resources2.Strings.aiE(), Resources2.Strings.aie() + (start.HasValue ? start.Value : 3L));
                        ProcessRunner.RunProcess(Resources2.Strings.uR(), Resources2.Strings.aAU() + name + Resources2.Strings.aiF(), 4000);
                        var rewritten = RegistryHelper.ReadLongValue(path, Resources2.Strings.vs()); ok = rewritten.HasValue && rewritten.Value == 4; } catch { } }
                    // Counts only verified writes. Services that were already disabled are not
                    // counted.
                    if (ok) servicesDisabled++;
                }
                // Stops the service whether or not disabling succeeded, waiting up to 3 s. A
                // timeout or access error is swallowed.
                try { using (var sc = new ServiceController(name)) { if (sc.Status == ServiceControllerStatus.Running && sc.CanStop) { sc.Stop(); sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(3)); } } } catch { }
            }
            var targetSet = new HashSet<string>(ProcessNames, StringComparer.OrdinalIgnoreCase);
            foreach (var p in Process.GetProcesses())
            {
                try
                {
                    // ProcessName has no file extension, so the listed names are compared without
                    // one.
                    if (!targetSet.Contains(p.ProcessName)) continue;
                    // This listed name is left running even though it appears in ProcessNames.
                    if (string.Equals(p.ProcessName, Resources2.Strings.aif(), StringComparison.OrdinalIgnoreCase)) continue;
                    // The count rises only when Kill returns without throwing.
                    p.Kill(); processesStopped++;
                }
                catch { }
            }
            NativeSystemInfo.PurgeStandbyList();
            // Logs both counts after the standby list purge.
            Logger.Write(Resources2.Strings.aiG() + servicesDisabled + Resources2.Strings.aig() + processesStopped + Resources2.Strings.aiH());
            return Tuple.Create(servicesDisabled, processesStopped);
        }

        /// <summary>
        /// Restores the start value for every definition, even where the key may not exist.
        /// Services and processes are not restarted.
        /// </summary>
        public static void RestoreServices()
        {
            foreach (var svc in ServiceDefinitions)
            {
                string path = Resources2.Strings.aAs() + svc.Item1;
                RegistryHelper.RestoreValue(path, Resources2.Strings.vs());
            }
        }
    }
}
