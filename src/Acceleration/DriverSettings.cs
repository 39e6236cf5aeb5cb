/*
 * Reads, writes and reverts a fixed list of DWORD settings on the driver's base profile, using
 * function pointers looked up at run time from a native library. EnsureInitialized loads the
 * library once, resolves each entry point by numeric interface id, and caches the outcome for the
 * rest of the process. Each public operation then opens a session, loads settings, takes the base
 * profile, works on it, saves, and destroys the session in a finally block. ApplySettings records
 * each setting's prior value in KeyValueStore before overwriting it. RestoreSettings replays those
 * records and clears them only after a successful save, and ResetSettings discards the records and
 * deletes every listed override.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using App.Data;

namespace Acceleration
{
    // 动态调用 NvAPI（NVIDIA Driver Settings，DRS）。
    public static class DriverSettings
    {
        /// <summary>
        /// Fixed 4100-byte value buffer marshaled inline; the DWORD view uses only its first four
        /// bytes, and CreateSetting allocates both buffers at full size before any native call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct NVDRS_SETTING_UNION
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4100)]
            public byte[] rawData;

            public uint DwordValue
            {
                get
                {
                    // Returns 0 instead of throwing when the buffer is missing or shorter than a
                    // DWORD.
                    if (rawData == null || rawData.Length < 4)
                        return 0;
                    return BitConverter.ToUInt32(rawData, 0);
                }
                set
                {
                    // Reuses a correctly sized buffer after zeroing it and otherwise allocates a
                    // new one, so every byte past the DWORD is zero; on a little-endian machine,
                    // setting 20 (0x14) leaves 14 00 00 00 followed by 4096 zero bytes.
                    if (rawData == null || rawData.Length != 4100)
                        rawData = new byte[4100];
                    else
                        Array.Clear(rawData, 0, rawData.Length);
                    Buffer.BlockCopy(BitConverter.GetBytes(value), 0, rawData, 0, 4);
                }
            }
        }

        /// <summary>
        /// Sequential layout with Pack = 8 and UTF-16 strings; the marshaled size, and with it
        /// NVDRS_SETTING_VER, depends on this exact field order and the buffer sizes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Unicode)]
        public struct NVDRS_SETTING
        {
            public uint version;
            /// <summary>
            /// Marshaled as an inline UTF-16 buffer of SettingNameLength characters rather than a
            /// pointer.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = SettingNameLength)]
            public string settingName;
            public uint settingId;
            public int settingType;
            public int settingLocation;
            public uint isCurrentPredefined;
            public uint isPredefinedValid;
            public NVDRS_SETTING_UNION predefinedValue;
            public NVDRS_SETTING_UNION currentValue;
        }

        public static uint SettingStructSize
        {
            // Computed from the marshaled layout, so the version stamp follows any change to the
            // struct's fields.
            get { return (uint)Marshal.SizeOf(typeof(NVDRS_SETTING)); }
        }

        public static uint NVDRS_SETTING_VER
        {
            // Version stamp: the marshaled size OR'ed with 1 shifted into bit 16, written into
            // each setting's version field by CreateSetting.
            get { return SettingStructSize | (1u << 16); }
        }

        private const int DefaultHandle = 0;
        /// <summary>
        /// Character count of the inline name buffer in NVDRS_SETTING.
        /// </summary>
        private const int SettingNameLength = 2048;

        // 常用 DRS 设置（id, 目标值, 说明, 是否参与校验）。
        private struct SettingDefinition
        {
            public uint SettingId;
            /// <summary>
            /// Value that ApplySettings writes and that AreSettingsApplied compares against.
            /// </summary>
            public uint ExpectedValue;
            public string Label;
            /// <summary>
            /// Only AreSettingsApplied looks at this flag; ApplySettings, RestoreSettings and
            /// ResetSettings act on every entry regardless of it.
            /// </summary>
            public bool IsEnabled;

            public SettingDefinition(uint id, uint value, string desc, bool enabled)
            {
                SettingId = id;
                ExpectedValue = value;
                Label = desc;
                IsEnabled = enabled;
            }
        }

        /// <summary>
        /// Eleven entries, four of them enabled for verification; ApplySettings reads and writes
        /// them in this order.
        /// </summary>
        private static readonly SettingDefinition[] Settings = new SettingDefinition[]
        {
            new SettingDefinition(0x1057EB71u, 0x00000001u, Resources2.Strings.aNs(), true),
            new SettingDefinition(0x007BA09Eu, 0x00000001u, Resources2.Strings.aNT(), true),
            new SettingDefinition(0x0005F543u, 0x00000001u, Resources2.Strings.aNt(), false),
            new SettingDefinition(0x00198FFFu, 0x00000001u, Resources2.Strings.aNU(), false),
            new SettingDefinition(0x00AC8497u, 0xFFFFFFFFu, Resources2.Strings.aNu(), true),
            new SettingDefinition(0x00CE2691u, 0x00000014u, Resources2.Strings.aNV(), true),
            new SettingDefinition(0x002ECAF2u, 0x00000000u, Resources2.Strings.aNv(), false),
            new SettingDefinition(0x00E73211u, 0x00000001u, Resources2.Strings.aNW(), false),
            new SettingDefinition(0x20C1221Eu, 0x00000001u, Resources2.Strings.aNw(), false),
            new SettingDefinition(0x50166C5Eu, 0x00000000u, Resources2.Strings.aNX(), false),
            new SettingDefinition(0x1075D972u, 0x00000000u, Resources2.Strings.aNx(), false)
        };

        /// <summary>
        /// Guards the one-time initialization in EnsureInitialized.
        /// </summary>
        private static readonly object SyncRoot = new object();
        /// <summary>
        /// Set before any load attempt, so a failed initialization is never retried in this
        /// process; available holds the cached result.
        /// </summary>
        private static bool initialized;
        private static bool available;
        private static IntPtr libraryHandle = IntPtr.Zero;

        /// <summary>
        /// Cdecl delegates for the native entry points; a signature that does not match the native
        /// function can corrupt arguments instead of raising a managed error.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr NvApiQueryInterfaceDelegate(uint id);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NvApiInitDelegate();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int DrsCreateSessionDelegate(ref IntPtr phSession);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int DrsDestroySessionDelegate(IntPtr hSession);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int DrsLoadSettingsDelegate(IntPtr hSession);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int DrsSaveSettingsDelegate(IntPtr hSession);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int DrsGetBaseProfileDelegate(IntPtr hSession, ref IntPtr phProfile);
        /// <summary>
        /// TryReadSetting passes the trailing ref uint as 0 and never reads it back.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int DrsGetSettingDelegate(IntPtr hSession, IntPtr hProfile, uint settingId, ref NVDRS_SETTING pSetting, ref uint x);
        /// <summary>
        /// WriteSetting passes both trailing uints as 0.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int DrsSetSettingDelegate(IntPtr hSession, IntPtr hProfile, ref NVDRS_SETTING pSetting, uint x, uint y);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int DrsDeleteProfileSettingDelegate(IntPtr hSession, IntPtr hProfile, uint settingId);

        /// <summary>
        /// Filled once by EnsureInitialized; the public methods call the session delegates only
        /// after EnsureInitialized has returned true, which requires all eight to be non-null.
        /// </summary>
        private static NvApiQueryInterfaceDelegate queryInterface;
        private static DrsCreateSessionDelegate createSession;
        private static DrsDestroySessionDelegate destroySession;
        private static DrsLoadSettingsDelegate loadSettings;
        private static DrsSaveSettingsDelegate saveSettings;
        private static DrsGetBaseProfileDelegate getBaseProfile;
        private static DrsGetSettingDelegate getSetting;
        private static DrsSetSettingDelegate setSetting;
        private static DrsDeleteProfileSettingDelegate deleteProfileSetting;

        private enum LevelKind
        {
            Zero = 0,
            One = 1,
            Two = 2,
            Three = 3,
            Four = 4
        }

        private enum OptionKind
        {
            First = 0,
            Second = 1,
            Third = 2,
            Fourth = 3
        }

        /// <summary>
        /// With CharSet.Unicode this binds to the wide LoadLibrary; GetProcAddress stays ANSI
        /// because it takes a narrow export name.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "LoadLibrary")]
        private static extern IntPtr LoadLibrary(string fileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true, EntryPoint = "GetProcAddress")]
        private static extern IntPtr GetProcAddress(IntPtr module, string procName);

        // 通过 NvAPI 枚举 ID 查函数指针并包装为委托。
        private static T QueryFunction<T>(uint id, uint? fallbackId = default) where T : class
        {
            // Returns null while queryInterface is unresolved, so no delegate can be produced
            // before the library's query export is found.
            if (queryInterface == null)
                return default;
            IntPtr pointer = queryInterface(id);
            // The fallback id is tried only when the primary id yields a null pointer; e.g.
            // getSetting tries 3935914381 and then 1941930808.
            if (pointer == IntPtr.Zero && fallbackId.HasValue)
                pointer = queryInterface(fallbackId.Value);
            if (!(pointer != IntPtr.Zero))
                return default;
            return Marshal.GetDelegateForFunctionPointer(pointer, typeof(T)) as T;
        }

        // 懒加载：64 位进程才初始化 NvAPI 和 DRS 各函数委托。
        private static bool EnsureInitialized()
        {
            // Concurrent first callers wait here for the single attempt and then read the same
            // cached result.
            lock (SyncRoot)
            {
                if (initialized)
                    return available;
                // Marked before the attempt, so the early returns and any exception below are
                // final as well.
                initialized = true;
                try
                {
                    // IntPtr.Size is 8 only in a 64-bit process; otherwise available stays false
                    // permanently.
                    if (IntPtr.Size != 8)
                        return false;
                    libraryHandle = LoadLibrary(Resources2.Strings.aNj());
                    if (libraryHandle == IntPtr.Zero)
                        return false;
                    // The only export looked up by name; every other function is obtained through
                    // it by numeric id.
                    IntPtr queryPointer = GetProcAddress(libraryHandle, Resources2.Strings.aNK());
                    if (queryPointer == IntPtr.Zero)
                        return false;
                    queryInterface = Marshal.GetDelegateForFunctionPointer(queryPointer, typeof(NvApiQueryInterfaceDelegate)) as NvApiQueryInterfaceDelegate;
                    // The library's init entry point must exist and return 0 before any session
                    // function is resolved.
                    NvApiInitDelegate init = QueryFunction<NvApiInitDelegate>(22079528u);
                    if (init == null || init() != 0)
                        return false;
                    createSession = QueryFunction<DrsCreateSessionDelegate>(110417198u);
                    destroySession = QueryFunction<DrsDestroySessionDelegate>(3671707640u);
                    loadSettings = QueryFunction<DrsLoadSettingsDelegate>(928890219u);
                    saveSettings = QueryFunction<DrsSaveSettingsDelegate>(4240211476u);
                    getBaseProfile = QueryFunction<DrsGetBaseProfileDelegate>(3666110112u);
                    getSetting = QueryFunction<DrsGetSettingDelegate>(3935914381u, 1941930808u);
                    setSetting = QueryFunction<DrsSetSettingDelegate>(2318202357u, 1467863554u);
                    deleteProfileSetting = QueryFunction<DrsDeleteProfileSettingDelegate>(3524078047u, 3835847522u);
                    // All eight session functions must resolve; a single missing one makes the
                    // whole class unavailable.
                    available = createSession != null && destroySession != null && loadSettings != null && saveSettings != null && getBaseProfile != null
                        && getSetting != null && setSetting != null && deleteProfileSetting != null;
                }
                catch
                {
                    // Any exception during loading or wrapping leaves the class unavailable for
                    // the rest of the process.
                    available = false;
                }
                return available;
            }
        }

        /// <summary>
        /// The first call triggers initialization; later calls return the cached result.
        /// </summary>
        public static bool IsSupported()
        {
            return EnsureInitialized();
        }

        /// <summary>
        /// Builds a zeroed setting carrying the version stamp, the id and type 0, with both value
        /// buffers allocated at full size so marshaling has arrays of the declared length.
        /// </summary>
        private static NVDRS_SETTING CreateSetting(uint settingId)
        {
            NVDRS_SETTING setting = default(NVDRS_SETTING);
            setting.version = NVDRS_SETTING_VER;
            setting.settingName = Resources2.Strings.DefaultText();
            setting.settingId = settingId;
            setting.settingType = 0;
            setting.predefinedValue.rawData = new byte[4100];
            setting.currentValue.rawData = new byte[4100];
            return setting;
        }

        // 读取目标设置当前值及是否为预定义值。
        private static bool TryReadSetting(IntPtr session, IntPtr profile, uint settingId, out uint value, out bool isPredefined)
        {
            // These defaults are what callers see on failure: value 0, reported as predefined.
            value = 0u;
            isPredefined = true;
            try
            {
                NVDRS_SETTING setting = CreateSetting(settingId);
                uint reserved = 0u;
                // Status 0 means success; any other status, or an exception, returns false with
                // the defaults above.
                if (getSetting(session, profile, settingId, ref setting, ref reserved) == 0)
                {
                    value = setting.currentValue.DwordValue;
                    // ApplySettings records a predefined current value as the mF marker instead of
                    // its number, so RestoreSettings deletes the override rather than writing a
                    // value back.
                    isPredefined = setting.isCurrentPredefined != 0;
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        // 写入目标设置（DWORD）。
        private static bool WriteSetting(IntPtr session, IntPtr profile, uint settingId, uint value)
        {
            try
            {
                NVDRS_SETTING setting = CreateSetting(settingId);
                setting.settingType = 0;
                // Marks the written value as not predefined; DwordValue zero-fills the rest of the
                // buffer before copying the new value.
                setting.isCurrentPredefined = 0u;
                setting.currentValue.DwordValue = value;
                return setSetting(session, profile, ref setting, 0u, 0u) == 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Opens a session and checks each enabled definition against its ExpectedValue; with four
        /// enabled entries, all four reads must succeed and match to return true.
        /// </summary>
        public static bool AreSettingsApplied()
        {
            if (!EnsureInitialized())
                return false;
            IntPtr session = IntPtr.Zero;
            try
            {
                if (createSession(ref session) != 0 || session == IntPtr.Zero)
                    return false;
                if (loadSettings(session) != 0)
                    return false;
                IntPtr profile = IntPtr.Zero;
                if (getBaseProfile(session, ref profile) != 0 || profile == IntPtr.Zero)
                    return false;

                // total counts enabled entries only; the total > 0 test keeps a list with none
                // enabled from reporting true.
                int total = 0;
                int matched = 0;
                foreach (SettingDefinition item in Settings)
                {
                    if (!item.IsEnabled)
                        continue;
                    total++;
                    uint value;
                    bool isPredefined;
                    // A failed read counts as a mismatch.
                    if (TryReadSetting(session, profile, item.SettingId, out value, out isPredefined) && value == item.ExpectedValue)
                        matched++;
                }
                return total > 0 && matched == total;
            }
            catch
            {
                return false;
            }
            finally
            {
                // Once created, the session is destroyed on every path, including the early
                // returns inside try; errors from the destroy call are swallowed.
                if (session != IntPtr.Zero)
                {
                    try { destroySession(session); } catch { }
                }
            }
        }

        // 主合并函数：先记录原值，只写入列表中的 DRS 设置，其余原样保留。
        public static void ApplySettings()
        {
            if (!EnsureInitialized())
            {
                Logger.Write(Resources2.Strings.aNk());
                return;
            }
            IntPtr session = IntPtr.Zero;
            try
            {
                if (createSession(ref session) != 0 || session == IntPtr.Zero)
                {
                    Logger.Write(Resources2.Strings.aNL());
                    return;
                }
                if (loadSettings(session) != 0)
                {
                    Logger.Write(Resources2.Strings.aNl());
                    return;
                }
                IntPtr profile = IntPtr.Zero;
                if (getBaseProfile(session, ref profile) != 0 || profile == IntPtr.Zero)
                {
                    Logger.Write(Resources2.Strings.aNM());
                    return;
                }

                int applied = 0;
                foreach (SettingDefinition definition in Settings)
                {
                    uint value;
                    bool isPredefined;
                    // RestoreSettings parses everything after the first six characters of this key
                    // as a hexadecimal id, so the prefix and the format string must keep producing
                    // that shape.
                    string key = Resources2.Strings.aNm() + definition.SettingId.ToString(Resources2.Strings.aNN());
                    if (TryReadSetting(session, profile, definition.SettingId, out value, out isPredefined))
                        KeyValueStore.AddIfMissing(key, isPredefined ? Resources2.Strings.mF() : value.ToString(Resources2.Strings.aNN()));
                    else
                        KeyValueStore.AddIfMissing(key, Resources2.Strings.mF());

                    // A failed write is logged for that setting and stops neither the loop nor the
                    // save.
                    if (WriteSetting(session, profile, definition.SettingId, definition.ExpectedValue))
                        applied++;
                    else
                        Logger.Write(Resources2.Strings.aNn() + definition.Label + Resources2.Strings.aNO() + definition.SettingId.ToString(Resources2.Strings.aNN()) + Resources2.Strings.aY());
                }

                // The writes take effect only through this save; on a nonzero status the records
                // added above stay in KeyValueStore.
                int result = saveSettings(session);
                if (result == 0)
                {
                    // The aNo marker is added only after a successful save; RestoreSettings and
                    // ResetSettings both remove it.
                    KeyValueStore.AddIfMissing(Resources2.Strings.aNo(), Resources2.Strings.Q());
                    // The applied count is reported against Settings.Length, i.e. out of all
                    // eleven entries, not only the enabled ones.
                    Logger.Write(Resources2.Strings.aNP() + applied + Resources2.Strings.aa() + Settings.Length + Resources2.Strings.aNp());
                }
                else
                {
                    Logger.Write(Resources2.Strings.aNQ() + result + Resources2.Strings.Gj());
                }
            }
            catch (Exception ex)
            {
                Logger.Write(Resources2.Strings.aNq() + ex.Message);
            }
            finally
            {
                if (session != IntPtr.Zero)
                {
                    try { destroySession(session); } catch { }
                }
            }
        }

        // 恢复记录的原始 DRS 值；原值为预定义时直接删除 override；无记录时按需删除列表中的设置。
        public static void RestoreSettings()
        {
            // With no records, no marker and HasNvidiaTools true, the method returns before
            // touching the driver or the store.
            List<string> keys = KeyValueStore.FindKeys(Resources2.Strings.aNm());
            bool hasMarker = KeyValueStore.Contains(Resources2.Strings.aNo());
            if (keys.Count == 0 && !hasMarker && BenchmarkStore.HasNvidiaTools)
                return;
            // Without a usable driver API, the records and the marker are discarded without any
            // driver call.
            if (!EnsureInitialized())
            {
                KeyValueStore.Remove(Resources2.Strings.aNo());
                foreach (string key in keys)
                    KeyValueStore.Remove(key);
                return;
            }
            IntPtr session = IntPtr.Zero;
            try
            {
                if (createSession(ref session) != 0 || session == IntPtr.Zero)
                    return;
                if (loadSettings(session) != 0)
                    return;
                IntPtr profile = IntPtr.Zero;
                if (getBaseProfile(session, ref profile) != 0 || profile == IntPtr.Zero)
                    return;

                // With no records but the marker present and HasNvidiaTools true, neither branch
                // runs and only the save and the marker removal below take effect.
                if (keys.Count > 0)
                {
                    foreach (string text in keys)
                    {
                        // Drops the six-character prefix; e.g. a key ending in 1057EB71 yields id
                        // 0x1057EB71, and a key whose tail is not hexadecimal is skipped.
                        string hexId = text.Substring(6);
                        uint settingId;
                        if (uint.TryParse(hexId, System.Globalization.NumberStyles.HexNumber, null, out settingId))
                        {
                            string stored = KeyValueStore.Get(text);
                            // A missing or marker value deletes the override from the base
                            // profile; otherwise the stored hexadecimal value is written back, and
                            // a value that does not parse is skipped.
                            if (stored == null || stored == Resources2.Strings.mF())
                                deleteProfileSetting(session, profile, settingId);
                            else
                            {
                                uint value;
                                if (uint.TryParse(stored, System.Globalization.NumberStyles.HexNumber, null, out value))
                                    WriteSetting(session, profile, settingId, value);
                            }
                        }
                    }
                }
                else if (!BenchmarkStore.HasNvidiaTools)
                {
                    // Reached only with no records and HasNvidiaTools false; deletes the override
                    // for every listed id, whether or not one exists.
                    foreach (SettingDefinition item in Settings)
                        deleteProfileSetting(session, profile, item.SettingId);
                }

                // The records and the marker are removed only once this save returns 0.
                int result = saveSettings(session);
                if (result != 0)
                {
                    Logger.Write(Resources2.Strings.aNQ() + result + Resources2.Strings.Gj()); // the recorded originals stay for the next restore
                    return;
                }
                foreach (string text in keys)
                    KeyValueStore.Remove(text);
                KeyValueStore.Remove(Resources2.Strings.aNo());
                Logger.Write(Resources2.Strings.aNR());
            }
            catch (Exception ex)
            {
                Logger.Write(Resources2.Strings.aNr() + ex.Message);
            }
            finally
            {
                if (session != IntPtr.Zero)
                {
                    try { destroySession(session); } catch { }
                }
            }
        }

        // 卸载辅助：清除记录的 DRS Key，并删除列表中所有设置的 override。
        public static void ResetSettings()
        {
            // Records and marker are cleared first and unconditionally, so they are gone even when
            // the driver API is unavailable or a later step fails.
            foreach (string key in KeyValueStore.FindKeys(Resources2.Strings.aNm()))
                KeyValueStore.Remove(key);
            KeyValueStore.Remove(Resources2.Strings.aNo());
            if (!EnsureInitialized())
                return;
            IntPtr session = IntPtr.Zero;
            try
            {
                if (createSession(ref session) != 0 || session == IntPtr.Zero)
                    return;
                if (loadSettings(session) != 0)
                    return;
                IntPtr profile = IntPtr.Zero;
                if (getBaseProfile(session, ref profile) != 0 || profile == IntPtr.Zero)
                    return;
                // Deletes every listed override, then saves without checking the status; the
                // completion message is logged whatever the save returns.
                foreach (SettingDefinition item in Settings)
                    deleteProfileSetting(session, profile, item.SettingId);
                saveSettings(session);
                Logger.Write(Resources2.Strings.aNS());
            }
            catch
            {
            }
            finally
            {
                if (session != IntPtr.Zero)
                {
                    try { destroySession(session); } catch { }
                }
            }
        }

        /// <summary>
        /// Public copies of the ids in Settings, in the same order as the list.
        /// </summary>
        public const uint SettingIdOne = 0x1057EB71u;
        public const uint SettingIdTwo = 0x007BA09Eu;
        public const uint SettingIdThree = 0x0005F543u;
        public const uint SettingIdFour = 0x00198FFFu;
        public const uint SettingIdFive = 0x00AC8497u;
        public const uint SettingIdSix = 0x00CE2691u;
        public const uint SettingIdSeven = 0x002ECAF2u;
        public const uint SettingIdEight = 0x00E73211u;
        public const uint SettingIdNine = 0x20C1221Eu;
        public const uint SettingIdTen = 0x50166C5Eu;
        public const uint SettingIdEleven = 0x1075D972u;
    }
}
