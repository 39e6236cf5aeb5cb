/*
 * Tunes and monitors a GPU through two native libraries, ADL for IsAmd adapters and NVML for
 * IsNvidia ones, and also builds tuning presets, saves them to disk and runs a driver-refresh
 * flow. InitializeForGpu must run first. It loads the library that matches the GPU and fills the
 * static handles and readiness flags, and for ADL it also fills the Overdrive feature table that
 * later calls read under syncRoot. BuildTuningProfile turns a preset name into a UsageThresholds
 * record, and ApplyAmdDirectTune or ApplyNvidiaDirectTune pushes that record to the hardware.
 * SaveOcProfile writes it to a pipe-separated file, and ReapplySavedOcProfile reads it back and
 * routes it to the matching apply method. ReadGpuTelemetry polls live sensors from whichever
 * library is ready, and ShutdownGpuLibraries releases both.
 */
namespace App.Data
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;
    using System.Threading;
    using Acceleration;
    using Microsoft.Win32;

    /// <summary>
    /// All state is static and shared across the process. The methods that touch native handles
    /// take syncRoot so they do not interleave: initialization, both apply and reset paths,
    /// telemetry and shutdown.
    /// </summary>
    public static class GpuTuner
    {
        /// <summary>
        /// Number of Overdrive feature slots. It sizes every feature, setting and value array here
        /// and is the SizeConst of the marshalled structs, so changing it changes the native layout
        /// those structs describe.
        /// </summary>
        private const int OdFeatureCount = 40;

        /// <summary>
        /// The Od* constants are slot indexes into the 40-entry Overdrive arrays, not feature IDs.
        /// The ID that belongs to each slot comes from OdFeatureRange.FeatureId in the table read
        /// at init.
        /// </summary>
        private const int OdGfxClockMax = 0;

        private const int OdGfxClockMin = 1;

        private const int OdMemoryClockMax = 8;

        private const int OdPowerLimit = 9;

        private const int OdFanZeroRpm = 14;

        private const int OdFanAuto = 15;

        /// <summary>
        /// The fan curve takes ten slots starting here. Point n keeps its temperature at 19 + 2n
        /// and its speed at 20 + 2n, so five points cover slots 19 to 28.
        /// </summary>
        private const int OdFanCurveStart = 19;

        private const int OdReservedFeature = 36;

        private const int OdGfxVoltage = 37;

        /// <summary>
        /// Written into the Version field of every ClockOffsetInfo before it is passed to the NVML
        /// clock-offset entry points.
        /// </summary>
        private const uint ClockOffsetsVersion = 16777240u;

        /// <summary>
        /// Kept in a static readonly field so the delegate handed to ADL as its allocation callback
        /// stays reachable for the life of the process. Native code holding a callback to a
        /// collected delegate would call into freed memory.
        /// </summary>
        private static readonly AdlMalloc adlMalloc;

        private static readonly object syncRoot;

        /// <summary>
        /// Set on the first InitializeForGpu call whatever that call achieves, which makes
        /// initialization one-shot.
        /// </summary>
        private static bool initialized;

        /// <summary>
        /// True once InitializeAmd has chosen an adapter index. It gates telemetry reads through
        /// ADL.
        /// </summary>
        private static bool adlReady;

        /// <summary>
        /// True only when Overdrive reported support at version 8 or later and its init table had a
        /// positive value in slot 0's MaxValue. It gates every ADL tuning call and the use of the
        /// live ranges in BuildTuningProfile.
        /// </summary>
        private static bool overdriveReady;

        /// <summary>
        /// Context returned by ADL2_Main_Control_Create. It is IntPtr.Zero before creation and
        /// after shutdown, and it is kept even when later init steps fail.
        /// </summary>
        private static nint adlContext;

        /// <summary>
        /// Set to -1 in the static constructor. Guards test for a negative value to mean that no
        /// adapter has been chosen.
        /// </summary>
        private static int adlAdapterIndex;

        /// <summary>
        /// Per-slot feature ID, minimum, maximum and default captured at init. It is used to clamp
        /// writes, to supply reset defaults and to seed presets.
        /// </summary>
        private static OdTuningTable overdriveTable;

        /// <summary>
        /// True after nvmlInit succeeded and device 0 returned a handle. The optional entry points
        /// below may still be null even then.
        /// </summary>
        private static bool nvmlReady;

        private static nint nvmlDevice;

        /// <summary>
        /// Module handle from LoadLibrary, used only to resolve the optional exports by name.
        /// </summary>
        private static nint nvmlLibrary;

        /// <summary>
        /// Optional NVML entry points resolved at run time by LoadFunction. Each may be null when
        /// the loaded library lacks the export, and every caller checks before invoking.
        /// </summary>
        private static NvmlClockOffsetsFn getClockOffsets;

        private static NvmlClockOffsetsFn setClockOffsets;

        private static NvmlSetOffsetFn setGpcClockOffset;

        private static NvmlSetOffsetFn setMemClockOffset;

        private static NvmlGetPowerConstraintsFn getPowerConstraints;

        private static NvmlGetUintFn getDefaultPowerLimit;

        private static NvmlSetUintFn setPowerLimit;

        /// <summary>
        /// Delegates created on first use and then reused by later LINQ calls.
        /// </summary>
        private static Func<string, DateTime> lastWriteTimeSelector;

        private static Func<string, int> fanTemperatureParser;

        private static Func<string, int> fanSpeedParser;

        /// <summary>
        /// Backing cache that the static constructor fills before copying it into adlMalloc.
        /// </summary>
        private static AdlMalloc cachedAdlMalloc;

        public static bool CanDirectTuneAmd
        {
            get
            {
                return overdriveReady;
            }
        }

        /// <summary>
        /// Requires NVML to be up and at least one of the three setters to have resolved. The
        /// getters and the per-clock memory setter alone do not count.
        /// </summary>
        public static bool CanDirectTuneNvidia
        {
            get
            {
                return nvmlReady && (setClockOffsets != null || setGpcClockOffset != null || setPowerLimit != null);
            }
        }

        /// <summary>
        /// Runs at most one initialization per process. The flag is set before the null check, so a
        /// first call with null, or with a GPU that has neither vendor flag, leaves both libraries
        /// unloaded and every later call returns at once.
        /// </summary>
        public static void InitializeForGpu(GpuInfo gpu)
        {
            lock (syncRoot)
            {
                if (initialized)
                {
                    return;
                }

                initialized = true;
                if (gpu == null)
                {
                    return;
                }

                // Only one library is brought up, chosen by the vendor flags.
                if (gpu.IsAmd)
                {
                    InitializeAmd(gpu.Name);
                }
                else if (gpu.IsNvidia)
                {
                    InitializeNvidia();
                }
            }
        }

        /// <summary>
        /// Brings up ADL step by step and returns quietly at the first failed call, leaving any
        /// flags already set in place. An exception clears both ADL flags but not adlContext or
        /// adlAdapterIndex.
        /// </summary>
        private static void InitializeAmd(string gpuName)
        {
            try
            {
                // Returns before any ADL call unless the file named by aaQ() exists in the system
                // directory.
                if (!File.Exists(Path.Combine(Environment.SystemDirectory, Resources2.Strings.aaQ())))
                {
                    return;
                }

                nint context;
                // The second argument is passed as connectedAdapters, and ADL allocates its
                // results through adlMalloc. A nonzero return is treated as failure here, as it is
                // for every ADL call in this class.
                if (Adl2MainControlCreate(adlMalloc, 1, out context) != 0)
                {
                    return;
                }

                adlContext = context;
                int adapterCount;
                if (Adl2AdapterNumberOfAdaptersGet(context, out adapterCount) != 0 || adapterCount <= 0)
                {
                    return;
                }

                // One unmanaged buffer holds the AdapterInfo records of all adapters back to back,
                // so its size is the record size times the count. The finally below frees it on
                // every path out, including the early return after a failed info call.
                int infoSize = Marshal.SizeOf(typeof(AdapterInfo));
                nint buffer = Marshal.AllocHGlobal(infoSize * adapterCount);
                try
                {
                    if (Adl2AdapterInfoGet(context, buffer, infoSize * adapterCount) != 0)
                    {
                        return;
                    }

                    // Remembers the first adapter listed as a fallback in case no adapter name
                    // matches.
                    int firstIndex = -1;
                    int position;
                    AdapterInfo info;
                    string adapterName;
                    for (position = 0; position < adapterCount; position++)
                    {
                        // Reads record number position from its byte offset. For example, the
                        // third record starts at 2 * infoSize.
                        info = (AdapterInfo)Marshal.PtrToStructure(IntPtr.Add(buffer, position * infoSize), typeof(AdapterInfo));
                        // A null name becomes DefaultText(). The substrings from Nf() and NF() are
                        // replaced with DefaultText() and the result is trimmed before matching.
                        adapterName = (info.AdapterName ?? Resources2.Strings.DefaultText()).Replace(Resources2.Strings.Nf(), Resources2.Strings.DefaultText()).Replace(Resources2.Strings.NF(), Resources2.Strings.DefaultText()).Trim();
                        if (firstIndex < 0)
                        {
                            firstIndex = info.AdapterIndex;
                        }

                        // An adapter whose cleaned name contains gpuName, compared
                        // case-insensitively, wins outright and ends the scan.
                        if (!string.IsNullOrEmpty(gpuName) && adapterName.IndexOf(gpuName, StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            adlAdapterIndex = info.AdapterIndex;
                            break;
                        }

                        // A regex match records the adapter but the scan continues, so a later
                        // regex match or name match replaces it.
                        if (Regex.IsMatch(adapterName, Resources2.Strings.aaq(), RegexOptions.IgnoreCase))
                        {
                            adlAdapterIndex = info.AdapterIndex;
                        }
                    }

                    // With no match of either kind, the first listed adapter is used. If the list
                    // was empty of records, the index stays -1.
                    if (adlAdapterIndex < 0)
                    {
                        adlAdapterIndex = firstIndex;
                    }

                    adlReady = adlAdapterIndex >= 0;
                    int supported, enabled, version;
                    // Overdrive tuning needs the caps call to succeed, to report support and to
                    // report version 8 or higher. Otherwise only telemetry through adlReady is
                    // available.
                    if (adlReady && Adl2OverdriveCaps(context, adlAdapterIndex, out supported, out enabled, out version) == 0 && supported != 0 && version >= 8)
                    {
                        OdTuningTable table;
                        table = default(OdTuningTable);
                        // FeatureCount and a 40-element array are set before the call because the
                        // struct is marshalled by reference with a fixed-size inline array.
                        table.FeatureCount = OdFeatureCount;
                        table.Features = new OdFeatureRange[OdFeatureCount];
                        // A table whose slot 0 MaxValue is zero or negative is treated as
                        // unusable, so overdriveReady stays false.
                        if (Adl2Overdrive8InitSettingGet(context, adlAdapterIndex, ref table) == 0 && table.Features[OdGfxClockMax].MaxValue > 0)
                        {
                            overdriveTable = table;
                            overdriveReady = true;
                        }
                    }
                }
                finally
                {
                    Marshal.FreeHGlobal(buffer);
                }
            }
            catch
            {
                adlReady = false;
                overdriveReady = false;
            }
        }

        /// <summary>
        /// Turns an export of a loaded module into a managed delegate of type T. It returns null
        /// when the module handle is zero or the export is missing, which lets callers treat every
        /// resolved function as optional.
        /// </summary>
        private static T LoadFunction<T>(nint library, string functionName)
            where T : class
        {
            if (library == IntPtr.Zero)
            {
                return default(T);
            }

            nint address = GetProcAddress(library, functionName);
            if (address == IntPtr.Zero)
            {
                return default(T);
            }

            return Marshal.GetDelegateForFunctionPointer(address, typeof(T)) as T;
        }

        /// <summary>
        /// Locates an NVML library file, loads it, initializes NVML, opens device index 0 and then
        /// resolves the optional tuning entry points. Any exception clears nvmlReady.
        /// </summary>
        private static void InitializeNvidia()
        {
            try
            {
                string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                // Two fixed locations are probed in order, and the first file that exists is used.
                List<string> candidates = new List<string>()
                {
                    Path.Combine(Environment.SystemDirectory, Resources2.Strings.aaR()),
                    Path.Combine(programFiles, Resources2.Strings.aar())
                };
                string libraryPath = null;
                foreach (string candidate in candidates)
                {
                    if (File.Exists(candidate))
                    {
                        libraryPath = candidate;
                        break;
                    }
                }

                // If neither fixed location exists, the method lists the subfolders that match
                // aas() under a directory inside the system directory. It visits them newest
                // last-write time first and takes the first one holding the file. Errors in this
                // search are swallowed, which leaves libraryPath null.
                if (libraryPath == null)
                {
                    try
                    {
                        string driverStore = Path.Combine(Environment.SystemDirectory, Resources2.Strings.aaS());
                        if (Directory.Exists(driverStore))
                        {
                            string[] directories = Directory.GetDirectories(driverStore, Resources2.Strings.aas());
                            if (lastWriteTimeSelector == null)
                            {
                                lastWriteTimeSelector = GetLastWriteTime;
                            }

                            foreach (string directory in directories.OrderByDescending(lastWriteTimeSelector))
                            {
                                string path = Path.Combine(directory, Resources2.Strings.aaR());
                                if (File.Exists(path))
                                {
                                    libraryPath = path;
                                    break;
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                if (libraryPath == null)
                {
                    return;
                }

                // Loading the file by its full path first puts the module into the process. The
                // nvml.dll DllImport declarations below give only a file name, and this lets them
                // bind to the copy already loaded.
                nvmlLibrary = LoadLibrary(libraryPath);
                if (nvmlLibrary == IntPtr.Zero)
                {
                    return;
                }

                if (NvmlInit() != 0)
                {
                    return;
                }

                nint device;
                // Only device index 0 is used. On a machine with several devices, that is
                // whichever one NVML lists first.
                if (NvmlDeviceGetHandleByIndex(0u, out device) == 0)
                {
                    nvmlDevice = device;
                    // nvmlReady is set before the optional lookups. A library lacking all of them
                    // still serves telemetry, but CanDirectTuneNvidia stays false.
                    nvmlReady = true;
                    getClockOffsets = LoadFunction<NvmlClockOffsetsFn>(nvmlLibrary, Resources2.Strings.aaT());
                    setClockOffsets = LoadFunction<NvmlClockOffsetsFn>(nvmlLibrary, Resources2.Strings.aat());
                    setGpcClockOffset = LoadFunction<NvmlSetOffsetFn>(nvmlLibrary, Resources2.Strings.aaU());
                    setMemClockOffset = LoadFunction<NvmlSetOffsetFn>(nvmlLibrary, Resources2.Strings.aau());
                    getPowerConstraints = LoadFunction<NvmlGetPowerConstraintsFn>(nvmlLibrary, Resources2.Strings.aaV());
                    getDefaultPowerLimit = LoadFunction<NvmlGetUintFn>(nvmlLibrary, Resources2.Strings.aav());
                    setPowerLimit = LoadFunction<NvmlSetUintFn>(nvmlLibrary, Resources2.Strings.aaW());
                }
                else
                {
                    // Undoes nvmlInit when no device handle could be obtained. nvmlReady stays
                    // false.
                    NvmlShutdown();
                }
            }
            catch
            {
                nvmlReady = false;
            }
        }

        /// <summary>
        /// Applies one clock offset through the versioned struct API when it exists, clamping to
        /// the device's reported range. If that path is missing, fails or throws, it falls back to
        /// the per-clock setter with the raw offset. Returns true with the offset actually sent. In
        /// NVML's clock numbering, clockType 0 is graphics and 2 is memory.
        /// </summary>
        private static bool TrySetClockOffset(uint clockType, int offset, out int appliedOffset)
        {
            // Starts as the requested value so a caller that ignores the return still sees a
            // defined number.
            appliedOffset = offset;
            if (setClockOffsets != null)
            {
                try
                {
                    int target = offset;
                    if (getClockOffsets != null)
                    {
                        ClockOffsetInfo range = new ClockOffsetInfo()
                        {
                            Version = ClockOffsetsVersion,
                            ClockType = clockType,
                            PState = 0u
                        };
                        // The reported range is used only when the query succeeds and max exceeds
                        // min. For example, an offset of 140 against a range of -1000 to 100
                        // becomes 100, while a failed query sends 140 unchanged.
                        if (getClockOffsets(nvmlDevice, ref range) == 0 && range.MaxOffset > range.MinOffset)
                        {
                            target = Clamp(offset, range.MinOffset, range.MaxOffset);
                        }
                    }

                    // A fresh request carries only the version, clock type, P-state 0 and target.
                    // MinOffset and MaxOffset stay zero on the way in.
                    ClockOffsetInfo request;
                    request = default(ClockOffsetInfo);
                    request.Version = ClockOffsetsVersion;
                    request.ClockType = clockType;
                    request.PState = 0u;
                    request.CurrentOffset = target;
                    if (setClockOffsets(nvmlDevice, ref request) == 0)
                    {
                        appliedOffset = target;
                        return true;
                    }
                }
                catch
                {
                }
            }

            // Reached when the struct setter is absent, returned nonzero or threw. This fallback
            // covers only clock types 0 and 2 and sends the offset without clamping.
            if (clockType == 0u && setGpcClockOffset != null)
            {
                if (setGpcClockOffset(nvmlDevice, offset) == 0)
                {
                    appliedOffset = offset;
                    return true;
                }
            }
            else if (clockType == 2u && setMemClockOffset != null && setMemClockOffset(nvmlDevice, offset) == 0)
            {
                appliedOffset = offset;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Treats the profile's CurrentValue as a core offset and its PeakValue as a memory offset,
        /// which is how BuildTuningProfile fills its fallback-branch profiles. It then raises the
        /// power limit. The call reports success when at least one of the three steps took effect.
        /// </summary>
        public static Tuple<bool, string> ApplyNvidiaDirectTune(UsageThresholds profile)
        {
            lock (syncRoot)
            {
                if (!nvmlReady || nvmlDevice == IntPtr.Zero)
                {
                    return Tuple.Create<bool, string>(false, Resources2.Strings.aaw());
                }

                try
                {
                    // Both offsets are capped before any device range applies. For example, a
                    // PeakValue of 900 sends 800, and a negative CurrentValue becomes 0, which
                    // skips the core step.
                    int coreOffset = Clamp(profile.CurrentValue, 0, 140);
                    int memoryOffset = Clamp(profile.PeakValue, 0, 800);
                    List<string> applied = new List<string>();
                    int appliedCore, appliedMemory;
                    // A zero offset skips the call entirely, so this method does not write zero
                    // offsets. ResetNvidiaOffsets does that.
                    if (coreOffset > 0 && TrySetClockOffset(0u, coreOffset, out appliedCore))
                    {
                        applied.Add(Resources2.Strings.aaX() + appliedCore + Resources2.Strings.ac());
                    }

                    if (memoryOffset > 0 && TrySetClockOffset(2u, memoryOffset, out appliedMemory))
                    {
                        applied.Add(Resources2.Strings.aax() + appliedMemory + Resources2.Strings.ac());
                    }

                    uint minLimit, maxLimit;
                    // The limit goes to the device maximum from the constraints query, not to
                    // profile.PowerLimit. Constraints are in milliwatts, so the message shows
                    // maxLimit / 1000; for example, 320000 appears as 320.
                    if (getPowerConstraints != null && setPowerLimit != null && getPowerConstraints(nvmlDevice, out minLimit, out maxLimit) == 0 && maxLimit > 0u)
                    {
                        int result = setPowerLimit(nvmlDevice, maxLimit);
                        if (result == 0)
                        {
                            applied.Add(Resources2.Strings.aaY() + (maxLimit / 1000u) + Resources2.Strings.aay());
                        }
                    }

                    // Fails when none of the core, memory or power steps succeeded, so no flag is
                    // stored.
                    if (applied.Count == 0)
                    {
                        return Tuple.Create<bool, string>(false, Resources2.Strings.aaZ());
                    }

                    // Records the Ef() key only if it is absent. ResetNvidiaOffsets removes the
                    // same key.
                    KeyValueStore.AddIfMissing(Resources2.Strings.Ef(), Resources2.Strings.Q());
                    string message = Resources2.Strings.aaz() + profile.Model + Resources2.Strings.aAS() + string.Join(Resources2.Strings.aF(), applied.ToArray()) + Resources2.Strings.Hu();
                    Logger.Write(Resources2.Strings.aBA() + message);
                    return Tuple.Create<bool, string>(true, message);
                }
                catch (Exception ex)
                {
                    return Tuple.Create<bool, string>(false, Resources2.Strings.aBa() + ex.Message);
                }
            }
        }

        /// <summary>
        /// Removes the stored flag and the saved profile before checking NVML, so both are cleared
        /// even when the device is unavailable, and that case is reported as success.
        /// </summary>
        public static Tuple<bool, string> ResetNvidiaOffsets()
        {
            lock (syncRoot)
            {
                KeyValueStore.Remove(Resources2.Strings.Ef());
                DeleteSavedOcProfile();
                if (!nvmlReady || nvmlDevice == IntPtr.Zero)
                {
                    return Tuple.Create<bool, string>(true, Resources2.Strings.aBB());
                }

                try
                {
                    int appliedOffset;
                    uint defaultLimit;
                    // Zero offsets go through the same struct-then-fallback path as tuning, and
                    // their results are ignored.
                    TrySetClockOffset(0u, 0, out appliedOffset);
                    TrySetClockOffset(2u, 0, out appliedOffset);
                    // The default limit is written only when the getter and setter both resolved
                    // and the getter returned a positive value.
                    if (getDefaultPowerLimit != null && setPowerLimit != null && getDefaultPowerLimit(nvmlDevice, out defaultLimit) == 0 && defaultLimit > 0u)
                    {
                        setPowerLimit(nvmlDevice, defaultLimit);
                    }

                    Logger.Write(Resources2.Strings.aBb());
                    return Tuple.Create<bool, string>(true, Resources2.Strings.aBC());
                }
                catch (Exception ex)
                {
                    return Tuple.Create<bool, string>(false, Resources2.Strings.aBc() + ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns a snapshot from ADL when an adapter is ready, and from NVML otherwise. HasData
        /// stays false when neither library produced data.
        /// </summary>
        public static ScanSummary ReadGpuTelemetry()
        {
            ScanSummary summary = new ScanSummary();
            lock (syncRoot)
            {
                // The ADL branch returns even when the read fails or throws, so NVML is not
                // consulted while ADL is ready.
                if (adlReady && adlContext != IntPtr.Zero && adlAdapterIndex >= 0)
                {
                    try
                    {
                        PmLogData log;
                        // PmLogData is a fixed 256-slot array. Each reading below is taken from
                        // its slot number through ReadPmValue, which yields 0 for unsupported
                        // slots.
                        if (Adl2NewQueryPmLogDataGet(adlContext, adlAdapterIndex, out log) == 0 && log.Entries != null)
                        {
                            summary.HasData = true;
                            summary.Vendor = Resources2.Strings.mP();
                            summary.CoreClock = ReadPmValue(log, 1);
                            summary.MemoryClock = ReadPmValue(log, 2);
                            summary.Temperature = ReadPmValue(log, 8);
                            summary.HotspotTemperature = ReadPmValue(log, 27);
                            summary.FanRpm = ReadPmValue(log, 14);
                            summary.FanPercent = ReadPmValue(log, 15);
                            summary.GpuLoad = ReadPmValue(log, 19);
                            summary.MemoryLoad = ReadPmValue(log, 20);
                            summary.Voltage = ReadPmValue(log, 21);
                            summary.PowerWatts = ReadPmValue(log, 23);
                            // When slot 27 is unsupported or reads 0, the Temperature value stands
                            // in for the hotspot.
                            if (summary.HotspotTemperature == 0)
                            {
                                summary.HotspotTemperature = summary.Temperature;
                            }
                        }
                    }
                    catch
                    {
                    }

                    return summary;
                }

                if (nvmlReady && nvmlDevice != IntPtr.Zero)
                {
                    try
                    {
                        uint graphicsClock, memoryClock, temperature, fanSpeed, powerUsage;
                        UtilizationRates utilization;
                        // Each value is zeroed first and the NVML return codes are ignored, so a
                        // query that writes nothing reads as 0 in the summary.
                        graphicsClock = 0u;
                        memoryClock = 0u;
                        temperature = 0u;
                        fanSpeed = 0u;
                        powerUsage = 0u;
                        // Clock types 0 and 2 are graphics and memory, and temperature sensor 0 is
                        // the GPU sensor in NVML's numbering.
                        NvmlDeviceGetClockInfo(nvmlDevice, 0, out graphicsClock);
                        NvmlDeviceGetClockInfo(nvmlDevice, 2, out memoryClock);
                        NvmlDeviceGetTemperature(nvmlDevice, 0, out temperature);
                        NvmlDeviceGetFanSpeed(nvmlDevice, out fanSpeed);
                        NvmlDeviceGetUtilizationRates(nvmlDevice, out utilization);
                        NvmlDeviceGetPowerUsage(nvmlDevice, out powerUsage);
                        summary.HasData = true;
                        summary.Vendor = Resources2.Strings.wG();
                        summary.CoreClock = (int)graphicsClock;
                        summary.MemoryClock = (int)memoryClock;
                        summary.Temperature = (int)temperature;
                        // This path has a single temperature, so the hotspot repeats it. FanRpm
                        // and Voltage are left at their defaults.
                        summary.HotspotTemperature = (int)temperature;
                        summary.FanPercent = (int)fanSpeed;
                        summary.GpuLoad = (int)utilization.GpuUsage;
                        summary.MemoryLoad = (int)utilization.MemoryUsage;
                        // Power arrives in milliwatts and is truncated to whole watts. For
                        // example, 185432 becomes 185.
                        summary.PowerWatts = (int)(powerUsage / 1000u);
                    }
                    catch
                    {
                    }
                }
            }

            return summary;
        }

        /// <summary>
        /// Returns 0 for a slot past the array or a slot flagged unsupported. A caller therefore
        /// cannot tell an unsupported sensor from a real reading of zero.
        /// </summary>
        private static int ReadPmValue(PmLogData log, int sensor)
        {
            if (sensor >= log.Entries.Length || log.Entries[sensor].Supported == 0)
            {
                return 0;
            }

            return log.Entries[sensor].Value;
        }

        /// <summary>
        /// Limits value to the range min to max, but returns value untouched when max &lt;= min, so
        /// a degenerate range turns clamping off instead of collapsing it. For example, Clamp(2270,
        /// 500, 2320) is 2270, Clamp(2700, 500, 2600) is 2600 and Clamp(5, 10, 10) is 5.
        /// </summary>
        private static int Clamp(int value, int min, int max)
        {
            if (max <= min)
            {
                return value;
            }

            if (value >= min)
            {
                if (value <= max)
                {
                    return value;
                }

                return max;
            }

            return min;
        }

        /// <summary>
        /// Chooses, among the GPU instance keys from SystemTweaks, the first whose Nj() value
        /// matches the aBD() pattern. Without a match it takes the first key, and with no keys it
        /// returns DefaultText(). The caller skips its registry writes when the result is null or
        /// empty.
        /// </summary>
        private static string FindAmdDriverKey()
        {
            List<string> keys = SystemTweaks.FindGpuInstanceKeys(true, false, Resources2.Strings.DefaultText());
            string description;
            foreach (string key in keys)
            {
                description = RegistryHelper.ReadString(key, Resources2.Strings.Nj()) ?? Resources2.Strings.DefaultText();
                if (Regex.IsMatch(description, Resources2.Strings.aBD(), RegexOptions.IgnoreCase))
                {
                    return key;
                }
            }

            if (keys.Count <= 0)
            {
                return Resources2.Strings.DefaultText();
            }

            return keys[0];
        }

        /// <summary>
        /// In the driver key, the enable path writes four binary values through
        /// WriteValueWithBackup, plus a DWord in the aBf() key when that key exists. The disable
        /// path writes the opposite values through ApplyValue. The method can then restart a
        /// running process. Any exception is logged and swallowed, so callers get no failure
        /// signal.
        /// </summary>
        private static void ApplyAmdRegistrySettings(int featureMask, bool enable, bool restartSoftware)
        {
            try
            {
                string driverKey = FindAmdDriverKey();
                if (!string.IsNullOrEmpty(driverKey))
                {
                    if (enable)
                    {
                        RegistryHelper.WriteValueWithBackup(driverKey, Resources2.Strings.aBd(), BitConverter.GetBytes(0), RegistryValueKind.Binary);
                        RegistryHelper.WriteValueWithBackup(driverKey, Resources2.Strings.aBE(), BitConverter.GetBytes(7), RegistryValueKind.Binary);
                        RegistryHelper.WriteValueWithBackup(driverKey, Resources2.Strings.aBe(), new byte[] { 0x01 }, RegistryValueKind.Binary);
                        // The feature mask is stored as the four bytes BitConverter.GetBytes
                        // produces for it.
                        RegistryHelper.WriteValueWithBackup(driverKey, Resources2.Strings.aBF(), BitConverter.GetBytes(featureMask), RegistryValueKind.Binary);
                        if (RegistryHelper.KeyExists(Resources2.Strings.aBf()))
                        {
                            RegistryHelper.WriteValueWithBackup(Resources2.Strings.aBf(), Resources2.Strings.aBG(), 0x04, RegistryValueKind.DWord);
                        }
                    }
                    else
                    {
                        // The disable path mirrors the enable path: 1 for the first value, 0 for
                        // the others and 0 for the DWord.
                        RegistryHelper.ApplyValue(driverKey, Resources2.Strings.aBd(), BitConverter.GetBytes(1), RegistryValueKind.Binary, false, null);
                        RegistryHelper.ApplyValue(driverKey, Resources2.Strings.aBE(), BitConverter.GetBytes(0), RegistryValueKind.Binary, false, null);
                        RegistryHelper.ApplyValue(driverKey, Resources2.Strings.aBe(), new byte[] { 0x00 }, RegistryValueKind.Binary, false, null);
                        RegistryHelper.ApplyValue(driverKey, Resources2.Strings.aBF(), BitConverter.GetBytes(0), RegistryValueKind.Binary, false, null);
                        if (RegistryHelper.KeyExists(Resources2.Strings.aBf()))
                        {
                            RegistryHelper.ApplyValue(Resources2.Strings.aBf(), Resources2.Strings.aBG(), 0x00, RegistryValueKind.DWord, false, null);
                        }
                    }
                }

                // A restart happens only if a process named by aBg() is running. Otherwise nothing
                // is killed or started.
                if (restartSoftware)
                {
                    Process[] processes = Process.GetProcessesByName(Resources2.Strings.aBg());
                    if (processes != null && processes.Length > 0)
                    {
                        string executable = null;
                        foreach (Process process in processes)
                        {
                            try
                            {
                                try
                                {
                                    if (executable == null)
                                    {
                                        // The executable path comes from the first process whose
                                        // main module can be read. Later processes are only
                                        // killed, and each is disposed in the finally whatever
                                        // happened.
                                        executable = process.MainModule.FileName;
                                    }

                                    process.Kill();
                                }
                                catch
                                {
                                }
                            }
                            finally
                            {
                                try
                                {
                                    process.Dispose();
                                }
                                catch
                                {
                                }
                            }
                        }

                        // When no path could be read from a running process, a fixed location
                        // under Program Files is used instead.
                        if (string.IsNullOrEmpty(executable))
                        {
                            executable = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), Resources2.Strings.aBH());
                        }

                        if (File.Exists(executable))
                        {
                            // Waits 700 ms after the kills and then relaunches minimized through
                            // the shell. A missing file skips the relaunch.
                            Thread.Sleep(700);
                            try
                            {
                                Process.Start(new ProcessStartInfo(executable)
                                {
                                    UseShellExecute = true,
                                    WindowStyle = ProcessWindowStyle.Minimized
                                });
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Write(Resources2.Strings.aBh() + ex.Message);
            }
        }

        /// <summary>
        /// Builds a full 40-slot setting set from the profile, with only supported features marked
        /// Requested, and sends it in one Overdrive8 call. If the driver accepts it, the feature
        /// mask is mirrored into the registry. For profiles from BuildTuningProfile, PeakValue is
        /// the top graphics clock and CurrentValue is the floor.
        /// </summary>
        public static Tuple<bool, string> ApplyAmdDirectTune(UsageThresholds profile, bool restartSoftware = false)
        {
            lock (syncRoot)
            {
                if (!overdriveReady || adlContext == IntPtr.Zero || adlAdapterIndex < 0)
                {
                    return Tuple.Create<bool, string>(false, Resources2.Strings.aBI());
                }

                try
                {
                    // The writer carries the feature table, the setting set and the running
                    // feature mask that SetFeatureValue updates.
                    OverdriveWriter writer = new OverdriveWriter();
                    writer.FeatureTable = overdriveTable.Features;
                    OdSettingsSet settings = default(OdSettingsSet);
                    settings.Size = OdFeatureCount;
                    settings.Entries = new OdSettingEntry[OdFeatureCount];
                    writer.SettingsSet = settings;
                    // current receives the values the driver reports after the set, and those
                    // values, not the requested ones, feed the message below.
                    OdSettingValues current = default(OdSettingValues);
                    current.Size = OdFeatureCount;
                    current.Values = new int[OdFeatureCount];
                    writer.FeatureMask = 0;
                    Action<int, int> setValue = new Action<int, int>(writer.SetFeatureValue);
                    // The top and bottom graphics clocks are always offered. SetFeatureValue still
                    // skips either slot if its FeatureId is 0.
                    setValue.Invoke(OdGfxClockMax, profile.PeakValue);
                    setValue.Invoke(OdGfxClockMin, profile.CurrentValue);
                    // Memory clock and voltage are sent only for positive profile values. A zero
                    // leaves the slot unrequested, and the driver keeps its current setting.
                    if (writer.FeatureTable[OdMemoryClockMax].FeatureId != 0 && profile.MemoryClock > 0)
                    {
                        setValue.Invoke(OdMemoryClockMax, profile.MemoryClock);
                    }

                    if (writer.FeatureTable[OdFanZeroRpm].FeatureId != 0)
                    {
                        setValue.Invoke(OdFanZeroRpm, profile.ZeroRpmFan ? 1 : 0);
                    }

                    if (writer.FeatureTable[OdPowerLimit].FeatureId != 0)
                    {
                        setValue.Invoke(OdPowerLimit, profile.PowerLimit);
                    }

                    if (writer.FeatureTable[OdGfxVoltage].FeatureId != 0 && profile.Voltage > 0)
                    {
                        setValue.Invoke(OdGfxVoltage, profile.Voltage);
                    }

                    if (writer.FeatureTable[OdFanAuto].FeatureId != 0)
                    {
                        // A custom curve turns automatic fan control off by writing 0. Otherwise
                        // it is left on with 1.
                        setValue.Invoke(OdFanAuto, profile.CustomFanCurve ? 0 : 1);
                    }

                    // Fan points are written only when both arrays hold exactly five entries. For
                    // example, point 2 puts its temperature in slot 23 and its speed in slot 24.
                    if (profile.FanTemperatures != null && profile.FanSpeeds != null && profile.FanTemperatures.Length == 5 && profile.FanSpeeds.Length == 5)
                    {
                        for (int point = 0; point < 5; point++)
                        {
                            setValue.Invoke(OdFanCurveStart + (point * 2), profile.FanTemperatures[point]);
                            setValue.Invoke(OdFanCurveStart + (point * 2) + 1, profile.FanSpeeds[point]);
                        }
                    }

                    // writer.SettingsSet is passed by ref as a field of the writer object, so the
                    // entries SetFeatureValue filled are the ones marshalled to the driver.
                    int result = Adl2Overdrive8SettingSet(adlContext, adlAdapterIndex, ref writer.SettingsSet, ref current);
                    if (result != 0)
                    {
                        // A nonzero result returns before the registry step and the stored flag,
                        // so both remain as they were.
                        return Tuple.Create<bool, string>(false, Resources2.Strings.aBi() + result + Resources2.Strings.aBJ());
                    }

                    // The registry receives the same OR of feature IDs that was sent to the
                    // driver. The process restart is optional.
                    ApplyAmdRegistrySettings(writer.FeatureMask, true, restartSoftware);
                    KeyValueStore.AddIfMissing(Resources2.Strings.EF(), Resources2.Strings.Q());
                    string message = Resources2.Strings.aBj() + profile.Model + Resources2.Strings.aBK() + writer.FeatureMask.ToString(Resources2.Strings.wX()) + Resources2.Strings.wH() + current.Values[OdGfxClockMin] + Resources2.Strings.Fv() + current.Values[OdGfxClockMax] + Resources2.Strings.FD() + current.Values[OdGfxVoltage] + Resources2.Strings.aBk() + current.Values[OdMemoryClockMax] + Resources2.Strings.aBL() + (current.Values[OdFanZeroRpm] == 1 ? Resources2.Strings.eK() : Resources2.Strings.Cu()) + Resources2.Strings.aBl() + current.Values[OdPowerLimit] + Resources2.Strings.aBM() + (current.Values[OdFanAuto] == 0 ? Resources2.Strings.ej() : Resources2.Strings.eK()) + Resources2.Strings.aBm();
                    Logger.Write(Resources2.Strings.aBN() + message);
                    return Tuple.Create<bool, string>(true, message);
                }
                catch (Exception ex)
                {
                    return Tuple.Create<bool, string>(false, Resources2.Strings.aBn() + ex.Message);
                }
            }
        }

        /// <summary>
        /// Sends factory defaults for the listed slots with Reset set. It then disables the
        /// registry values, restarts the process, clears the stored flag and deletes the saved
        /// profile, all before the Overdrive result is checked.
        /// </summary>
        public static Tuple<bool, string> ResetAmdDirectTune()
        {
            lock (syncRoot)
            {
                if (!overdriveReady || adlContext == IntPtr.Zero || adlAdapterIndex < 0)
                {
                    return Tuple.Create<bool, string>(false, Resources2.Strings.aBO());
                }

                try
                {
                    OdFeatureRange[] features = overdriveTable.Features;
                    OdSettingsSet settings = default(OdSettingsSet);
                    settings.Size = OdFeatureCount;
                    settings.Entries = new OdSettingEntry[OdFeatureCount];
                    OdSettingValues current = default(OdSettingValues);
                    current.Size = OdFeatureCount;
                    current.Values = new int[OdFeatureCount];
                    // The listed slots are the graphics clocks, memory clock, power, the two fan
                    // flags, voltage and the ten fan-curve slots 19 to 28. Unsupported slots are
                    // skipped and stay unrequested.
                    int[] resetFeatures = new int[] { 0, 1, 8, 9, 14, 15, 37, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28 };
                    foreach (int feature in resetFeatures)
                    {
                        if (features[feature].FeatureId != 0)
                        {
                            settings.Entries[feature] = new OdSettingEntry() { Value = features[feature].DefaultValue, Requested = 1, Reset = 1 };
                        }
                    }

                    int result = Adl2Overdrive8SettingSet(adlContext, adlAdapterIndex, ref settings, ref current);
                    // These steps run whatever the driver returned, so a failed reset still clears
                    // the registry values and the saved state.
                    ApplyAmdRegistrySettings(0, false, true);
                    KeyValueStore.Remove(Resources2.Strings.EF());
                    DeleteSavedOcProfile();
                    if (result != 0)
                    {
                        return Tuple.Create<bool, string>(false, Resources2.Strings.aBo() + result + Resources2.Strings.Gj());
                    }

                    Logger.Write(Resources2.Strings.aBP());
                    return Tuple.Create<bool, string>(true, Resources2.Strings.aBp());
                }
                catch (Exception ex)
                {
                    return Tuple.Create<bool, string>(false, Resources2.Strings.aBQ() + ex.Message);
                }
            }
        }

        /// <summary>
        /// Releases the ADL context and shuts NVML down, clearing their flags. initialized stays
        /// true, so a later InitializeForGpu call returns without loading either library again.
        /// </summary>
        public static void ShutdownGpuLibraries()
        {
            lock (syncRoot)
            {
                if (adlContext != IntPtr.Zero)
                {
                    try
                    {
                        Adl2MainControlDestroy(adlContext);
                    }
                    catch
                    {
                    }

                    adlContext = IntPtr.Zero;
                    adlReady = false;
                    overdriveReady = false;
                }

                if (nvmlReady)
                {
                    try
                    {
                        NvmlShutdown();
                    }
                    catch
                    {
                    }

                    nvmlReady = false;
                    nvmlDevice = IntPtr.Zero;
                }
            }
        }

        /// <summary>
        /// Describes the vendor's companion tool. The first candidate under Program Files that
        /// exists becomes LaunchPath and sets IsInstalled, and a fixed driver page is added. A null
        /// GPU, or one that is neither IsAmd nor IsNvidia, gets the mQ() vendor record.
        /// </summary>
        public static TaskRecord GetVendorTool(GpuInfo gpu)
        {
            string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            if (gpu != null && gpu.IsAmd)
            {
                string[] amdCandidates = new string[]
                {
                    Path.Combine(programFiles, Resources2.Strings.aBH()),
                    Path.Combine(programFiles, Resources2.Strings.aBq())
                };
                string amdFound = null;
                foreach (string candidate in amdCandidates)
                {
                    if (File.Exists(candidate))
                    {
                        amdFound = candidate;
                        break;
                    }
                }

                TaskRecord amdTool = new TaskRecord();
                amdTool.Vendor = Resources2.Strings.mP();
                amdTool.ToolName = Resources2.Strings.aBR();
                amdTool.LaunchPath = amdFound;
                amdTool.IsInstalled = amdFound != null;
                amdTool.DriverPageUrl = Resources2.Strings.Oo();
                return amdTool;
            }

            if (gpu != null && gpu.IsNvidia)
            {
                string[] nvidiaCandidates = new string[]
                {
                    Path.Combine(programFiles, Resources2.Strings.aBr()),
                    Path.Combine(programFiles, Resources2.Strings.aBS()),
                    Path.Combine(programFiles, Resources2.Strings.aBs())
                };
                string nvidiaFound = null;
                foreach (string candidate in nvidiaCandidates)
                {
                    if (File.Exists(candidate))
                    {
                        nvidiaFound = candidate;
                        break;
                    }
                }

                // The LocalApplicationData folder is checked only when no Program Files candidate
                // exists. The name of the first subfolder matching aBt() is spliced between two
                // strings to form LaunchPath.
                string appVersion = null;
                try
                {
                    string appFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Resources2.Strings.aBT());
                    if (nvidiaFound == null && Directory.Exists(appFolder))
                    {
                        string[] versions = Directory.GetDirectories(appFolder, Resources2.Strings.aBt());
                        if (versions.Length > 0)
                        {
                            appVersion = Path.GetFileName(versions[0]);
                        }
                    }
                }
                catch
                {
                }

                bool hasApp = !string.IsNullOrEmpty(appVersion);
                TaskRecord nvidiaTool = new TaskRecord();
                nvidiaTool.Vendor = Resources2.Strings.wG();
                // ToolName depends on which of two substrings the found path contains. When
                // neither matches, or nothing was found, the default name aBu() is used.
                nvidiaTool.ToolName = nvidiaFound != null && nvidiaFound.Contains(Resources2.Strings.Eb()) ? Resources2.Strings.Eb() : nvidiaFound != null && nvidiaFound.Contains(Resources2.Strings.aBU()) ? Resources2.Strings.aBU() : Resources2.Strings.aBu();
                nvidiaTool.LaunchPath = nvidiaFound != null ? nvidiaFound : (hasApp ? Resources2.Strings.aBV() + appVersion + Resources2.Strings.aBv() : null);
                // The record counts as installed when either a Program Files file or a matching
                // app-data subfolder was found.
                nvidiaTool.IsInstalled = nvidiaFound != null ? true : hasApp;
                nvidiaTool.DriverPageUrl = Resources2.Strings.aBW();
                return nvidiaTool;
            }

            string[] intelCandidates = new string[]
            {
                Path.Combine(programFiles, Resources2.Strings.aBw()),
                Path.Combine(programFiles, Resources2.Strings.aBX()),
                Path.Combine(programFiles, Resources2.Strings.aBx())
            };
            string intelFound = null;
            foreach (string candidate in intelCandidates)
            {
                if (File.Exists(candidate))
                {
                    intelFound = candidate;
                    break;
                }
            }

            TaskRecord intelTool = new TaskRecord();
            intelTool.Vendor = Resources2.Strings.mQ();
            intelTool.ToolName = Resources2.Strings.aBY();
            intelTool.LaunchPath = intelFound;
            intelTool.IsInstalled = intelFound != null;
            intelTool.DriverPageUrl = Resources2.Strings.aBy();
            return intelTool;
        }

        /// <summary>
        /// Turns a preset name and the current readings into a UsageThresholds record without
        /// touching hardware. For IsAmd GPUs, CurrentValue and PeakValue hold the graphics-clock
        /// floor and top. On the final branch they hold core and memory offsets, and that branch
        /// also serves null or unrecognized GPUs.
        /// </summary>
        public static UsageThresholds BuildTuningProfile(GpuInfo gpu, string preset, int boostClock, int temperature)
        {
            string gpuName = gpu != null ? gpu.Name : Resources2.Strings.bD();
            // At 82 or above, the steeper curve is chosen. For example, a reading of 85 gives a
            // curve reaching 100% fan at 82 instead of 86.
            bool runsHot = temperature >= 82;
            int[] fanTemperatures = runsHot ? new int[] { 30, 48, 62, 74, 82 } : new int[] { 30, 50, 65, 78, 86 };
            int[] fanSpeeds = runsHot ? new int[] { 35, 58, 80, 95, 100 } : new int[] { 30, 50, 70, 88, 100 };
            // The label lists the five points, then appends a suffix that includes the temperature
            // when the hot curve was picked.
            string fanCurveLabel = Resources2.Strings.aBZ() + fanTemperatures[0] + Resources2.Strings.aBz() + fanSpeeds[0] + Resources2.Strings.abA() + fanTemperatures[1] + Resources2.Strings.aBz() + fanSpeeds[1] + Resources2.Strings.abA() + fanTemperatures[2] + Resources2.Strings.aBz() + fanSpeeds[2] + Resources2.Strings.abA() + fanTemperatures[3] + Resources2.Strings.aBz() + fanSpeeds[3] + Resources2.Strings.abA() + fanTemperatures[4] + Resources2.Strings.aBz() + fanSpeeds[4] + Resources2.Strings.FH() + (runsHot ? Resources2.Strings.abB() + temperature + Resources2.Strings.abb() : Resources2.Strings.aba());
            if (gpu != null && gpu.IsAmd)
            {
                // Fallback figures used when neither the Overdrive table, a name pattern nor the
                // boost clock supplies better ones.
                int baseClock = 2290;
                int maxClock = 2600;
                int minClock = 500;
                int memoryClock = 2000;
                int maxMemoryClock = 2150;
                int voltage = 1025;
                int minVoltage = 800;
                int powerLimit = 15;
                // Live Overdrive ranges replace the defaults field by field. Each is used only
                // when it passes its sanity threshold: above 500, or above 0 for the minimum clock
                // and the power maximum.
                if (overdriveReady && overdriveTable.Features != null)
                {
                    OdFeatureRange[] features = overdriveTable.Features;
                    if (features[OdGfxClockMax].DefaultValue > 500)
                    {
                        baseClock = features[OdGfxClockMax].DefaultValue;
                    }

                    if (features[OdGfxClockMax].MaxValue > 500)
                    {
                        maxClock = features[OdGfxClockMax].MaxValue;
                    }

                    if (features[OdGfxClockMax].MinValue > 0)
                    {
                        minClock = features[OdGfxClockMax].MinValue;
                    }

                    if (features[OdMemoryClockMax].DefaultValue > 500)
                    {
                        memoryClock = features[OdMemoryClockMax].DefaultValue;
                    }

                    if (features[OdMemoryClockMax].MaxValue > 500)
                    {
                        maxMemoryClock = features[OdMemoryClockMax].MaxValue;
                    }

                    if (features[OdGfxVoltage].DefaultValue > 500)
                    {
                        voltage = features[OdGfxVoltage].DefaultValue;
                    }

                    if (features[OdGfxVoltage].MinValue > 500)
                    {
                        minVoltage = features[OdGfxVoltage].MinValue;
                    }

                    if (features[OdPowerLimit].MaxValue > 0)
                    {
                        powerLimit = features[OdPowerLimit].MaxValue;
                    }
                }
                else if (Regex.IsMatch(gpuName, Resources2.Strings.abC(), RegexOptions.IgnoreCase))
                {
                    baseClock = 2425;
                    memoryClock = 2000;
                    maxMemoryClock = 2150;
                    voltage = 1150;
                    powerLimit = 15;
                }
                else if (Regex.IsMatch(gpuName, Resources2.Strings.abc(), RegexOptions.IgnoreCase))
                {
                    baseClock = 2294;
                    memoryClock = 2000;
                    maxMemoryClock = 2150;
                    voltage = 1025;
                    powerLimit = 10;
                }
                else if (Regex.IsMatch(gpuName, Resources2.Strings.abD(), RegexOptions.IgnoreCase))
                {
                    baseClock = 2550;
                    memoryClock = 2500;
                    maxMemoryClock = 2700;
                    voltage = 1125;
                    powerLimit = 15;
                }
                else if (boostClock >= 1600)
                {
                    baseClock = boostClock;
                }

                int targetClock, minTargetClock, targetVoltage, targetMemory, targetPower;
                string note;
                // This preset keeps the stock clock and halves power. For example, with baseClock
                // 2290 the top is 2290, the floor is Clamp(2165, 500, 2240) = 2165 and power is 15
                // / 2 = 7.
                if (preset == Resources2.Strings.JL())
                {
                    targetClock = baseClock;
                    // The floor's upper bound, targetClock - 50, keeps it at least 50 below the
                    // top whenever that bound is above minClock.
                    minTargetClock = Clamp(targetClock - 125, minClock, targetClock - 50);
                    targetVoltage = voltage;
                    targetMemory = memoryClock;
                    targetPower = Math.Max(0, powerLimit / 2);
                    note = Resources2.Strings.abd();
                }
                else if (preset == Resources2.Strings.abE())
                {
                    targetClock = Clamp(baseClock + 80, minClock, maxClock);
                    minTargetClock = Clamp(targetClock - 100, minClock, targetClock - 50);
                    targetVoltage = Clamp(voltage - 35, minVoltage, voltage);
                    targetMemory = Clamp(memoryClock + 100, memoryClock, maxMemoryClock);
                    targetPower = powerLimit;
                    note = Resources2.Strings.abe();
                }
                else
                {
                    targetClock = Clamp(baseClock + 30, minClock, maxClock);
                    minTargetClock = Clamp(targetClock - 100, minClock, targetClock - 50);
                    targetVoltage = Clamp(voltage - 20, minVoltage, voltage);
                    targetMemory = Clamp(memoryClock + 50, memoryClock, maxMemoryClock);
                    targetPower = powerLimit;
                    note = Resources2.Strings.abF() + gpuName + Resources2.Strings.abf();
                }

                UsageThresholds amdProfile = new UsageThresholds();
                amdProfile.Manufacturer = Resources2.Strings.mP();
                amdProfile.Model = gpuName;
                amdProfile.Preset = preset;
                amdProfile.CurrentValue = minTargetClock;
                amdProfile.PeakValue = targetClock;
                amdProfile.Voltage = targetVoltage;
                amdProfile.MemoryClock = targetMemory;
                amdProfile.PowerLimit = targetPower;
                amdProfile.ZeroRpmFan = true;
                amdProfile.CustomFanCurve = true;
                // Reflects overdriveReady at the time the profile is built, not at the time it is
                // applied.
                amdProfile.CanDirectTune = overdriveReady;
                amdProfile.FanTemperatures = fanTemperatures;
                amdProfile.FanSpeeds = fanSpeeds;
                amdProfile.FanCurveText = fanCurveLabel;
                amdProfile.Note = note;
                return amdProfile;
            }

            // IsIntel profiles carry zero clocks, no custom curve and fixed text, and they cannot
            // be tuned directly.
            if (gpu != null && gpu.IsIntel)
            {
                UsageThresholds intelProfile = new UsageThresholds();
                intelProfile.Manufacturer = Resources2.Strings.mQ();
                intelProfile.Model = gpuName;
                intelProfile.Preset = preset;
                intelProfile.CurrentValue = 0;
                intelProfile.PeakValue = 0;
                intelProfile.PowerLimit = 100;
                intelProfile.CustomFanCurve = false;
                intelProfile.CanDirectTune = false;
                intelProfile.FanTemperatures = fanTemperatures;
                intelProfile.FanSpeeds = fanSpeeds;
                intelProfile.FanCurveText = Resources2.Strings.abG();
                intelProfile.Note = Resources2.Strings.abg();
                return intelProfile;
            }

            // Offsets per preset: 60, 125 or 95 for the core and 300, 700 or 500 for memory. All
            // of them fall inside the 140 and 800 caps in ApplyNvidiaDirectTune.
            int coreOffset = preset == Resources2.Strings.JL() ? 60 : preset == Resources2.Strings.abE() ? 125 : 95;
            int memoryOffset = preset == Resources2.Strings.JL() ? 300 : preset == Resources2.Strings.abE() ? 700 : 500;
            UsageThresholds nvidiaProfile = new UsageThresholds();
            nvidiaProfile.Manufacturer = Resources2.Strings.wG();
            nvidiaProfile.Model = gpuName;
            nvidiaProfile.Preset = preset;
            nvidiaProfile.CurrentValue = coreOffset;
            nvidiaProfile.PeakValue = memoryOffset;
            nvidiaProfile.PowerLimit = 100;
            nvidiaProfile.CustomFanCurve = true;
            // Captured at build time, so it goes stale if NVML is shut down afterwards.
            nvidiaProfile.CanDirectTune = CanDirectTuneNvidia;
            nvidiaProfile.FanTemperatures = fanTemperatures;
            nvidiaProfile.FanSpeeds = fanSpeeds;
            nvidiaProfile.FanCurveText = fanCurveLabel;
            nvidiaProfile.Note = CanDirectTuneNvidia ? Resources2.Strings.abi() + gpuName + Resources2.Strings.abJ() + coreOffset + Resources2.Strings.abh() + memoryOffset + Resources2.Strings.abj() : Resources2.Strings.abH() + coreOffset + Resources2.Strings.abh() + memoryOffset + Resources2.Strings.abI();
            return nvidiaProfile;
        }

        private static string CalFile
        {
            get
            {
                return StorageLocation.ResolvePath(Resources2.Strings.kg());
            }
        }

        private static string SavedOcFile
        {
            get
            {
                return StorageLocation.ResolvePath(Resources2.Strings.abK());
            }
        }

        public static bool HasSavedOcProfile()
        {
            return File.Exists(SavedOcFile);
        }

        /// <summary>
        /// Parses the file that SaveOcProfile writes. Fields 0 to 2 are text, 3 to 7 are integers,
        /// 8 is the custom-curve flag, and 9 and 10 are comma lists. A missing file, fewer than 11
        /// fields or any parse error returns null.
        /// </summary>
        public static UsageThresholds LoadSavedOcProfile()
        {
            try
            {
                if (!File.Exists(SavedOcFile))
                {
                    return null;
                }

                string[] parts = File.ReadAllText(SavedOcFile).Trim().Split('|');
                if (parts.Length < 11)
                {
                    return null;
                }

                UsageThresholds profile = new UsageThresholds();
                profile.Manufacturer = parts[0];
                profile.Model = parts[1];
                profile.Preset = parts[2];
                profile.CurrentValue = int.Parse(parts[3]);
                profile.PeakValue = int.Parse(parts[4]);
                profile.Voltage = int.Parse(parts[5]);
                profile.MemoryClock = int.Parse(parts[6]);
                profile.PowerLimit = int.Parse(parts[7]);
                // ZeroRpmFan is not stored in the file and is forced to true. Fields 3 to 7 map in
                // order to CurrentValue, PeakValue, Voltage, MemoryClock and PowerLimit.
                profile.ZeroRpmFan = true;
                // Only the exact Q() string turns the custom curve on.
                profile.CustomFanCurve = parts[8] == Resources2.Strings.Q();
                if (fanTemperatureParser == null)
                {
                    fanTemperatureParser = ParseFanTemperature;
                }

                // A fan list of any length is accepted here. ApplyAmdDirectTune uses the lists
                // only when both hold exactly five entries.
                profile.FanTemperatures = parts[9].Split(',').Select(fanTemperatureParser).ToArray();
                if (fanSpeedParser == null)
                {
                    fanSpeedParser = ParseFanSpeed;
                }

                profile.FanSpeeds = parts[10].Split(',').Select(fanSpeedParser).ToArray();
                return profile;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Writes one line of eleven fields. Null text fields and null fan arrays get defaults, and
        /// the fan defaults equal the non-hot curve. LoadSavedOcProfile splits on '|' and ',', so
        /// the hS() and jc() separators must match those characters for the file to load back.
        /// Write errors are swallowed.
        /// </summary>
        public static void SaveOcProfile(UsageThresholds profile)
        {
            if (profile == null)
            {
                return;
            }

            try
            {
                string content = string.Join(Resources2.Strings.hS(), new string[]
                {
                    profile.Manufacturer ?? Resources2.Strings.mP(), profile.Model ?? Resources2.Strings.bD(), profile.Preset ?? Resources2.Strings.Jk(), profile.CurrentValue.ToString(), profile.PeakValue.ToString(), profile.Voltage.ToString(), profile.MemoryClock.ToString(), profile.PowerLimit.ToString(), profile.CustomFanCurve ? Resources2.Strings.Q() : Resources2.Strings.FN(), string.Join(Resources2.Strings.jc(), profile.FanTemperatures ?? new int[] { 30, 50, 65, 78, 86 }), string.Join(Resources2.Strings.jc(), profile.FanSpeeds ?? new int[] { 30, 50, 70, 88, 100 })
                });
                File.WriteAllText(SavedOcFile, content);
                Logger.Write(Resources2.Strings.abk() + profile.Preset + Resources2.Strings.aY());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Deletes the file if present and swallows any I/O error. Both reset paths call this
        /// method.
        /// </summary>
        public static void DeleteSavedOcProfile()
        {
            try
            {
                if (File.Exists(SavedOcFile))
                {
                    File.Delete(SavedOcFile);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Routes the saved profile by its Manufacturer, compared case-insensitively with the same
        /// strings BuildTuningProfile writes for IsAmd and final-branch profiles. It applies the
        /// profile only when that library can tune right now, and no process restart is requested.
        /// </summary>
        public static Tuple<bool, string> ReapplySavedOcProfile()
        {
            try
            {
                UsageThresholds profile = LoadSavedOcProfile();
                if (profile == null)
                {
                    return Tuple.Create<bool, string>(false, Resources2.Strings.DefaultText());
                }

                if (string.Equals(profile.Manufacturer, Resources2.Strings.mP(), StringComparison.OrdinalIgnoreCase) && CanDirectTuneAmd)
                {
                    return ApplyAmdDirectTune(profile, false);
                }

                if (string.Equals(profile.Manufacturer, Resources2.Strings.wG(), StringComparison.OrdinalIgnoreCase) && CanDirectTuneNvidia)
                {
                    return ApplyNvidiaDirectTune(profile);
                }

                return Tuple.Create<bool, string>(false, Resources2.Strings.DefaultText());
            }
            catch
            {
                return Tuple.Create<bool, string>(false, Resources2.Strings.DefaultText());
            }
        }

        /// <summary>
        /// Stores six fields from a session with at least one sample: label, maximum and minimum
        /// clock, maximum hotspot, the two error counts summed, and a UTC timestamp in the abL()
        /// format.
        /// </summary>
        public static void SaveCalibration(SessionReport report)
        {
            if (report == null || report.SampleCount <= 0)
            {
                return;
            }

            try
            {
                // Replaces the separator inside the label so the label cannot add extra fields.
                string content = string.Join(Resources2.Strings.hS(), new string[]
                {
                    (report.Label ?? Resources2.Strings.eT()).Replace(Resources2.Strings.hS(), Resources2.Strings.go()), report.MaxGpuClockMhz.ToString(), report.MinGpuClockMhz.ToString(), report.MaxGpuHotspot.ToString(), (report.HardwareErrorCount + report.RecentHardwareErrorCount).ToString(), DateTime.UtcNow.ToString(Resources2.Strings.abL())
                });
                File.WriteAllText(CalFile, content);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns an empty status for a missing file or one with fewer than five fields. With five
        /// or more, HasData is set and each number is TryParsed, so a bad field reads as 0 rather
        /// than failing the load. SavedAt comes only from a sixth field.
        /// </summary>
        public static ThermalStatus LoadCalibration()
        {
            ThermalStatus status = new ThermalStatus();
            try
            {
                if (!File.Exists(CalFile))
                {
                    return status;
                }

                string[] parts = File.ReadAllText(CalFile).Trim().Split('|');
                if (parts.Length < 5)
                {
                    return status;
                }

                status.HasData = true;
                status.Label = parts[0];
                int.TryParse(parts[1], out status.PeakClock);
                int.TryParse(parts[2], out status.LowestClock);
                int.TryParse(parts[3], out status.PeakTemperature);
                int.TryParse(parts[4], out status.WheaErrorCount);
                if (parts.Length >= 6)
                {
                    status.SavedAt = parts[5];
                }
            }
            catch
            {
            }

            return status;
        }

        /// <summary>
        /// Runs a driver refresh chosen by vendor flag. It hides matching updates, applies driver
        /// tweaks when a freshly collected main GPU has the same flag, and cleans temp files. It
        /// then launches the vendor tool or opens a driver page. Progress goes to the optional
        /// callback as a message and a percent, and every return reports true.
        /// </summary>
        public static Tuple<bool, string> UpdateDriverWithProgress(GpuInfo gpu, Action<string, int> progress)
        {
            TaskRecord tool = GetVendorTool(gpu);
            if (progress != null)
            {
                progress.Invoke(Resources2.Strings.abl() + tool.Vendor + Resources2.Strings.abM(), 20);
            }

            if (gpu != null && gpu.IsNvidia)
            {
                if (progress != null)
                {
                    progress.Invoke(Resources2.Strings.abm(), 35);
                }

                // The count of hidden updates appears in the final message only when it is above
                // zero.
                int nvidiaUpdates = DriverUpdateManager.HideMatchingUpdates(Resources2.Strings.wG(), progress);
                ProcessRunner.RunProcess(Resources2.Strings.abN(), Resources2.Strings.abn(), 90000);
                try
                {
                    // The system is profiled again instead of trusting gpu, and the tweaks apply
                    // only if its main GPU has the same vendor flag. Failures in this block are
                    // swallowed.
                    SystemProfile system = SystemProfile.Collect();
                    if (system.MainGpu != null && system.MainGpu.IsNvidia)
                    {
                        SystemTweaks.ApplyGpuDriverTweaks(system);
                        if (DriverSettings.IsSupported())
                        {
                            DriverSettings.ApplySettings();
                        }
                    }
                }
                catch
                {
                }

                // The tool is looked up again after the update steps, so a tool installed in
                // between is found. The IsAmd and IsIntel branches reuse the lookup made at the
                // top.
                TaskRecord refreshedTool = GetVendorTool(gpu);
                SystemTweaks.CleanTempFiles();
                if (refreshedTool.IsInstalled && !string.IsNullOrEmpty(refreshedTool.LaunchPath))
                {
                    try
                    {
                        Process.Start(refreshedTool.LaunchPath);
                    }
                    catch
                    {
                    }

                    if (progress != null)
                    {
                        progress.Invoke(Resources2.Strings.abO(), 100);
                    }

                    return Tuple.Create<bool, string>(true, (nvidiaUpdates > 0 ? Resources2.Strings.abo() + nvidiaUpdates + Resources2.Strings.abP() : Resources2.Strings.DefaultText()) + Resources2.Strings.abp());
                }

                try
                {
                    // Without an installed tool, the driver page is opened instead, and no 100%
                    // progress is reported on this path.
                    Process.Start(tool.DriverPageUrl);
                }
                catch
                {
                }

                return Tuple.Create<bool, string>(true, Resources2.Strings.abQ());
            }

            if (gpu != null && gpu.IsAmd)
            {
                if (progress != null)
                {
                    progress.Invoke(Resources2.Strings.abq(), 25);
                }

                int amdUpdates = DriverUpdateManager.HideMatchingUpdates(Resources2.Strings.abR(), progress);
                if (progress != null)
                {
                    progress.Invoke(Resources2.Strings.abr(), 75);
                }

                try
                {
                    SystemProfile system = SystemProfile.Collect();
                    if (system.MainGpu != null && system.MainGpu.IsAmd)
                    {
                        SystemTweaks.ApplyGpuDriverTweaks(system);
                        if (!string.IsNullOrEmpty(system.MainGpu.Driver))
                        {
                            // Writes a DWord 0 to vZ() in the main GPU's driver key. When the
                            // abS() subkey exists, it also writes two bytes to a binary value
                            // there. Both writes go through the backup writer.
                            RegistryHelper.WriteValueWithBackup(system.MainGpu.Driver, Resources2.Strings.vZ(), 0, RegistryValueKind.DWord);
                            string subKey = system.MainGpu.Driver + Resources2.Strings.abS();
                            if (RegistryHelper.KeyExists(subKey))
                            {
                                RegistryHelper.WriteValueWithBackup(subKey, Resources2.Strings.abs(), new byte[] { 0x32, 0x00 }, RegistryValueKind.Binary);
                            }
                        }
                    }
                }
                catch
                {
                }

                SystemTweaks.CleanTempFiles();
                if (tool.IsInstalled && !string.IsNullOrEmpty(tool.LaunchPath))
                {
                    try
                    {
                        Process.Start(tool.LaunchPath);
                    }
                    catch
                    {
                    }

                    if (progress != null)
                    {
                        progress.Invoke(Resources2.Strings.abT(), 100);
                    }

                    return Tuple.Create<bool, string>(true, (amdUpdates > 0 ? Resources2.Strings.abo() + amdUpdates + Resources2.Strings.abt() : Resources2.Strings.DefaultText()) + Resources2.Strings.abU());
                }

                if (progress != null)
                {
                    progress.Invoke(Resources2.Strings.abu(), 85);
                }

                try
                {
                    // Opens Oo(), the same string that GetVendorTool uses as the IsAmd tool's
                    // driver page.
                    Process.Start(Resources2.Strings.Oo());
                }
                catch
                {
                }

                if (progress != null)
                {
                    progress.Invoke(Resources2.Strings.abV(), 100);
                }

                return Tuple.Create<bool, string>(true, (amdUpdates > 0 ? Resources2.Strings.abo() + amdUpdates + Resources2.Strings.abt() : Resources2.Strings.DefaultText()) + Resources2.Strings.abv());
            }

            if (gpu != null && gpu.IsIntel)
            {
                if (progress != null)
                {
                    progress.Invoke(Resources2.Strings.abW(), 30);
                }

                int intelUpdates = DriverUpdateManager.HideMatchingUpdates(Resources2.Strings.abw(), progress);
                try
                {
                    SystemProfile system = SystemProfile.Collect();
                    if (system.MainGpu != null && system.MainGpu.IsIntel)
                    {
                        SystemTweaks.ApplyGpuDriverTweaks(system);
                    }
                }
                catch
                {
                }

                SystemTweaks.CleanTempFiles();
                if (tool.IsInstalled && !string.IsNullOrEmpty(tool.LaunchPath))
                {
                    try
                    {
                        Process.Start(tool.LaunchPath);
                    }
                    catch
                    {
                    }

                    if (progress != null)
                    {
                        progress.Invoke(Resources2.Strings.abX(), 100);
                    }

                    return Tuple.Create<bool, string>(true, (intelUpdates > 0 ? Resources2.Strings.abo() + intelUpdates + Resources2.Strings.abx() : Resources2.Strings.DefaultText()) + Resources2.Strings.abY() + tool.ToolName + Resources2.Strings.Gj());
                }

                try
                {
                    Process.Start(tool.DriverPageUrl);
                }
                catch
                {
                }

                return Tuple.Create<bool, string>(true, (intelUpdates > 0 ? Resources2.Strings.abo() + intelUpdates + Resources2.Strings.abx() : Resources2.Strings.DefaultText()) + Resources2.Strings.aby());
            }

            // Reached for a null GPU or one with none of the three flags. GetVendorTool maps those
            // to the mQ() record, so tool.Vendor and DriverPageUrl come from that record.
            if (progress != null)
            {
                progress.Invoke(Resources2.Strings.abZ() + tool.Vendor + Resources2.Strings.abz(), 60);
            }

            try
            {
                Process.Start(tool.DriverPageUrl);
            }
            catch
            {
            }

            SystemTweaks.CleanTempFiles();
            return Tuple.Create<bool, string>(true, Resources2.Strings.aCA() + tool.Vendor + Resources2.Strings.aCa());
        }

        /// <summary>
        /// Sort key for the folder search in InitializeNvidia, using the UTC last-write time.
        /// </summary>
        private static DateTime GetLastWriteTime(string path)
        {
            return Directory.GetLastWriteTimeUtc(path);
        }

        /// <summary>
        /// int.Parse throws on bad text, and LoadSavedOcProfile catches that and returns null.
        /// </summary>
        private static int ParseFanTemperature(string text)
        {
            return int.Parse(text);
        }

        private static int ParseFanSpeed(string text)
        {
            return int.Parse(text);
        }

        /// <summary>
        /// Besides rooting the ADL callback, sets the sentinels the guards test: zero handles and
        /// adlAdapterIndex -1.
        /// </summary>
        static GpuTuner()
        {
            if (cachedAdlMalloc == null)
            {
                cachedAdlMalloc = AllocateMemory;
            }

            adlMalloc = cachedAdlMalloc;
            syncRoot = new object();
            adlContext = IntPtr.Zero;
            adlAdapterIndex = -1;
            nvmlDevice = IntPtr.Zero;
            nvmlLibrary = IntPtr.Zero;
        }

        /// <summary>
        /// ADL's allocation callback. The memory it returns belongs to ADL and is not freed here.
        /// </summary>
        private static nint AllocateMemory(int size)
        {
            return Marshal.AllocHGlobal(size);
        }

        /// <summary>
        /// ADL entry points use cdecl. Callers in this class treat a return of 0 as success.
        /// </summary>
        [DllImport("atiadlxx.dll", EntryPoint = "ADL2_Main_Control_Create", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Adl2MainControlCreate(AdlMalloc callback, int connectedAdapters, out nint context);

        [DllImport("atiadlxx.dll", EntryPoint = "ADL2_Main_Control_Destroy", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Adl2MainControlDestroy(nint context);

        [DllImport("atiadlxx.dll", EntryPoint = "ADL2_Adapter_NumberOfAdapters_Get", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Adl2AdapterNumberOfAdaptersGet(nint context, out int count);

        [DllImport("atiadlxx.dll", EntryPoint = "ADL2_Adapter_AdapterInfo_Get", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Adl2AdapterInfoGet(nint context, nint buffer, int bufferSize);

        [DllImport("atiadlxx.dll", EntryPoint = "ADL2_New_QueryPMLogData_Get", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Adl2NewQueryPmLogDataGet(nint context, int adapterIndex, out PmLogData data);

        [DllImport("atiadlxx.dll", EntryPoint = "ADL2_Overdrive_Caps", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Adl2OverdriveCaps(nint context, int adapterIndex, out int supported, out int enabled, out int version);

        [DllImport("atiadlxx.dll", EntryPoint = "ADL2_Overdrive8_Init_Setting_Get", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Adl2Overdrive8InitSettingGet(nint context, int adapterIndex, ref OdTuningTable table);

        [DllImport("atiadlxx.dll", EntryPoint = "ADL2_Overdrive8_Current_Setting_Get", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Adl2Overdrive8CurrentSettingGet(nint context, int adapterIndex, ref OdSettingValues values);

        [DllImport("atiadlxx.dll", EntryPoint = "ADL2_Overdrive8_Setting_Set", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Adl2Overdrive8SettingSet(nint context, int adapterIndex, ref OdSettingsSet settings, ref OdSettingValues current);

        [DllImport("kernel32.dll", EntryPoint = "LoadLibraryW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern nint LoadLibrary(string fileName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern nint GetProcAddress(nint module, string procName);

        /// <summary>
        /// NVML entry points resolve against the library InitializeNvidia loaded first. Like ADL,
        /// NVML returns 0 for success.
        /// </summary>
        [DllImport("nvml.dll", EntryPoint = "nvmlInit_v2", CallingConvention = CallingConvention.Cdecl)]
        private static extern int NvmlInit();

        [DllImport("nvml.dll", EntryPoint = "nvmlShutdown", CallingConvention = CallingConvention.Cdecl)]
        private static extern int NvmlShutdown();

        [DllImport("nvml.dll", EntryPoint = "nvmlDeviceGetHandleByIndex_v2", CallingConvention = CallingConvention.Cdecl)]
        private static extern int NvmlDeviceGetHandleByIndex(uint index, out nint device);

        [DllImport("nvml.dll", EntryPoint = "nvmlDeviceGetClockInfo", CallingConvention = CallingConvention.Cdecl)]
        private static extern int NvmlDeviceGetClockInfo(nint device, int clockType, out uint clock);

        [DllImport("nvml.dll", EntryPoint = "nvmlDeviceGetTemperature", CallingConvention = CallingConvention.Cdecl)]
        private static extern int NvmlDeviceGetTemperature(nint device, int sensor, out uint temperature);

        [DllImport("nvml.dll", EntryPoint = "nvmlDeviceGetFanSpeed", CallingConvention = CallingConvention.Cdecl)]
        private static extern int NvmlDeviceGetFanSpeed(nint device, out uint speed);

        [DllImport("nvml.dll", EntryPoint = "nvmlDeviceGetUtilizationRates", CallingConvention = CallingConvention.Cdecl)]
        private static extern int NvmlDeviceGetUtilizationRates(nint device, out UtilizationRates utilization);

        [DllImport("nvml.dll", EntryPoint = "nvmlDeviceGetPowerUsage", CallingConvention = CallingConvention.Cdecl)]
        private static extern int NvmlDeviceGetPowerUsage(nint device, out uint power);

        /// <summary>
        /// Marked cdecl so the thunk matches what ADL calls back through.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate nint AdlMalloc(int size);

        private struct PmLogEntry
        {
            public int Supported;

            public int Value;
        }

        /// <summary>
        /// A FeatureId of 0 marks a slot the adapter does not support. Any other value is also the
        /// bit that SetFeatureValue ORs into FeatureMask.
        /// </summary>
        private struct OdFeatureRange
        {
            public int FeatureId;

            public int MinValue;

            public int MaxValue;

            public int DefaultValue;
        }

        /// <summary>
        /// A class rather than a struct, so a bound method delegate can update the setting set and
        /// mask in place while the caller still passes the struct field by ref.
        /// </summary>
        private sealed class OverdriveWriter
        {
            public OdFeatureRange[] FeatureTable;

            public OdSettingsSet SettingsSet;

            public int FeatureMask;

            /// <summary>
            /// Ignores out-of-range slots and unsupported features. It clamps to the slot's range
            /// only when max exceeds min, so 2700 against 500 to 2600 becomes 2600. It marks the
            /// entry Requested with Reset 0 and ORs the feature ID into FeatureMask. A second call
            /// for the same slot overwrites the value.
            /// </summary>
            public void SetFeatureValue(int feature, int value)
            {
                if (feature < 0 || feature >= OdFeatureCount)
                {
                    return;
                }

                if (this.FeatureTable[feature].FeatureId == 0)
                {
                    return;
                }

                int clamped = this.FeatureTable[feature].MaxValue > this.FeatureTable[feature].MinValue ? GpuTuner.Clamp(value, this.FeatureTable[feature].MinValue, this.FeatureTable[feature].MaxValue) : value;
                this.SettingsSet.Entries[feature] = new OdSettingEntry()
                {
                    Value = clamped,
                    Requested = 1,
                    Reset = 0
                };
                this.FeatureMask |= this.FeatureTable[feature].FeatureId;
            }
        }

        /// <summary>
        /// Values the driver reports after a set, one per slot, in the fixed 40-entry layout.
        /// </summary>
        private struct OdSettingValues
        {
            public int Size;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = OdFeatureCount)]
            public int[] Values;
        }

        private struct OdSettingsSet
        {
            public int Size;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = OdFeatureCount)]
            public OdSettingEntry[] Entries;
        }

        /// <summary>
        /// One per slot. Requested 0 leaves that slot out of the set, and Reset 1 asks for the
        /// slot's default.
        /// </summary>
        private struct OdSettingEntry
        {
            public int Value;

            public int Requested;

            public int Reset;
        }

        /// <summary>
        /// Layout shared by the get and set clock-offset calls. The getter fills MinOffset and
        /// MaxOffset, and the setter reads CurrentOffset.
        /// </summary>
        private struct ClockOffsetInfo
        {
            public uint Version;

            public uint ClockType;

            public uint PState;

            public int CurrentOffset;

            public int MinOffset;

            public int MaxOffset;
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NvmlClockOffsetsFn(nint dev, ref ClockOffsetInfo info);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NvmlGetPowerConstraintsFn(nint dev, out uint minMw, out uint maxMw);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NvmlGetUintFn(nint dev, out uint val);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NvmlSetOffsetFn(nint dev, int offsetMhz);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NvmlSetUintFn(nint dev, uint val);

        /// <summary>
        /// Fixed-layout record with inline strings of 256 characters. Its marshalled size is the
        /// stride used to walk the adapter buffer in InitializeAmd, so every field must match the
        /// native record.
        /// </summary>
        private struct AdapterInfo
        {
            public int Size;

            public int AdapterIndex;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string Udid;

            public int BusNumber;

            public int DeviceNumber;

            public int FunctionNumber;

            public int VendorId;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string AdapterName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string DisplayName;

            public int Present;

            public int Exist;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string DriverPath;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string DriverPathExt;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string PnpString;

            public int OsDisplayIndex;
        }

        /// <summary>
        /// 256 sensor slots, indexed directly by the sensor numbers ReadGpuTelemetry passes.
        /// </summary>
        private struct PmLogData
        {
            public int Size;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public PmLogEntry[] Entries;
        }

        /// <summary>
        /// Filled by the Overdrive8 init call with the per-slot ranges that overdriveTable keeps.
        /// </summary>
        private struct OdTuningTable
        {
            public int FeatureCount;

            public int Capabilities;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = OdFeatureCount)]
            public OdFeatureRange[] Features;
        }

        /// <summary>
        /// Utilization values as NVML reports them, copied into GpuLoad and MemoryLoad.
        /// </summary>
        private struct UtilizationRates
        {
            public uint GpuUsage;

            public uint MemoryUsage;
        }
    }
}
