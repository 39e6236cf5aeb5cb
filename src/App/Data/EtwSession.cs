using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace App.Data
{
    /// <summary>A real-time event-tracing session started under a name of its own: either fed by providers (by GUID) or,
    /// as "NT Kernel Logger", by kernel flags. Each event goes to the callback on the session's own thread until Stop.
    /// Time stamps are raw QueryPerformanceCounter ticks (the same clock as Stopwatch).</summary>
    internal sealed class EtwSession
    {
        public const string KernelLoggerName = "NT Kernel Logger";
        private static readonly Guid KernelTraceControlGuid = new Guid("9e814aad-3204-11d2-9a82-006008a86939");

        [StructLayout(LayoutKind.Sequential)]
        public struct EventHeader
        {
            public ushort Size, HeaderType, Flags, EventProperty;
            public uint ThreadId, ProcessId;
            public long TimeStamp;
            public Guid ProviderId;
            public ushort Id;
            public byte Version, Channel, Level, Opcode;
            public ushort Task;
            public ulong Keyword, ProcessorTime;
            public Guid ActivityId;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct EventRecord
        {
            public EventHeader Header;
            public byte ProcessorNumber, Alignment;
            public ushort LoggerId, ExtendedDataCount, UserDataLength;
            public IntPtr ExtendedData, UserData, UserContext;
        }

        public delegate void EventCallback(ref EventRecord record);

        [StructLayout(LayoutKind.Sequential)]
        private struct Properties
        {
            public uint WnodeSize, ProviderId;
            public ulong HistoricalContext;
            public long TimeStamp;
            public Guid Guid;
            public uint ClientContext, WnodeFlags;
            public uint BufferSize, MinimumBuffers, MaximumBuffers, MaximumFileSize, LogFileMode, FlushTimer, EnableFlags;
            public int AgeLimit;
            public uint NumberOfBuffers, FreeBuffers, EventsLost, BuffersWritten, LogBuffersLost, RealTimeBuffersLost;
            public IntPtr LoggerThreadId;
            public uint LogFileNameOffset, LoggerNameOffset;
        }

        [StructLayout(LayoutKind.Sequential)]
        private unsafe struct Logfile
        {
            public IntPtr LogFileName, LoggerName;
            public long CurrentTime;
            public uint BuffersRead, ProcessTraceMode;
            // EVENT_TRACE CurrentEvent
            public fixed byte TraceHeader[48];
            public uint InstanceId, ParentInstanceId;
            public Guid ParentGuid;
            public IntPtr MofData;
            public uint MofLength, ClientContext;
            // TRACE_LOGFILE_HEADER LogfileHeader
            public uint HeaderBufferSize, Version, ProviderVersion, NumberOfProcessors;
            public long EndTime;
            public uint TimerResolution, MaximumFileSize, LogFileMode, BuffersWritten;
            public Guid LogInstanceGuid;
            public IntPtr HeaderLoggerName, HeaderLogFileName;
            public fixed byte TimeZone[172];
            public long BootTime, PerfFreq, StartTime;
            public uint ReservedFlags, BuffersLost;
            public IntPtr BufferCallback;
            public uint BufferSize, Filled, EventsLost;
            public IntPtr EventRecordCallback;
            public uint IsKernelTrace;
            public IntPtr Context;
        }

        [DllImport("advapi32.dll", EntryPoint = "StartTraceW", CharSet = CharSet.Unicode)]
        private static extern int StartTrace(out ulong sessionHandle, string sessionName, IntPtr properties);

        [DllImport("advapi32.dll", EntryPoint = "ControlTraceW", CharSet = CharSet.Unicode)]
        private static extern int ControlTrace(ulong sessionHandle, string sessionName, IntPtr properties, uint controlCode);

        [DllImport("advapi32.dll")]
        private static extern int EnableTraceEx2(ulong sessionHandle, ref Guid providerId, uint controlCode, byte level, ulong matchAnyKeyword, ulong matchAllKeyword, uint timeout, IntPtr parameters);

        [DllImport("advapi32.dll", EntryPoint = "OpenTraceW")]
        private static extern ulong OpenTrace(ref Logfile logfile);

        [DllImport("advapi32.dll")]
        private static extern int ProcessTrace(ulong[] handles, uint count, IntPtr startTime, IntPtr endTime);

        [DllImport("advapi32.dll")]
        private static extern int CloseTrace(ulong traceHandle);

        private const int ErrorAlreadyExists = 183;
        private const uint ControlStop = 1;
        private const uint RealTimeMode = 0x100;
        private const uint ProcessTraceModes = 0x100 | 0x1000 | 0x10000000; // real time, raw time stamps, event records

        private readonly string name;
        private readonly EventCallback callback;
        private readonly EventCallback handler;
        private ulong sessionHandle;
        private ulong traceHandle;
        private IntPtr namePointer;
        private Thread thread;

        private EtwSession(string name, EventCallback callback)
        {
            this.name = name;
            this.callback = callback;
            handler = OnEvent;
        }

        /// <summary>Starts the session (stopping a stale one of the same name first) and its reader thread; null if
        /// Windows refuses (no rights, no ETW). kernelFlags != 0 makes it the kernel logger.</summary>
        public static EtwSession Start(string name, Guid[] providers, uint kernelFlags, EventCallback callback)
        {
            if (kernelFlags != 0) name = KernelLoggerName;
            EtwSession session = new EtwSession(name, callback);
            try
            {
                int status = session.StartSession(kernelFlags);
                if (status == ErrorAlreadyExists)
                {
                    Stop(0, name);
                    status = session.StartSession(kernelFlags);
                }
                if (status != 0)
                {
                    Logger.Write("Event trace " + name + " could not start (error " + status + ")");
                    return null;
                }
                if (providers != null)
                    foreach (Guid provider in providers)
                    {
                        Guid id = provider;
                        EnableTraceEx2(session.sessionHandle, ref id, 1, 5, ulong.MaxValue, 0, 0, IntPtr.Zero);
                    }
                if (!session.Open())
                {
                    session.Stop();
                    return null;
                }
                session.thread = new Thread(session.Pump) { IsBackground = true, Name = name };
                session.thread.Start();
                return session;
            }
            catch (Exception ex)
            {
                Logger.Write("Event trace " + name + " unavailable: " + ex.Message);
                return null;
            }
        }

        public void Stop()
        {
            try
            {
                Stop(sessionHandle, name);
                CloseTrace(traceHandle);
                if (thread != null) thread.Join(2000);
            }
            catch { }
            if (namePointer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(namePointer);
                namePointer = IntPtr.Zero;
            }
        }

        private int StartSession(uint kernelFlags)
        {
            IntPtr properties = NewProperties(kernelFlags);
            try { return StartTrace(out sessionHandle, name, properties); }
            finally { Marshal.FreeHGlobal(properties); }
        }

        private static void Stop(ulong handle, string sessionName)
        {
            IntPtr properties = NewProperties(0);
            try { ControlTrace(handle, sessionName, properties, ControlStop); }
            finally { Marshal.FreeHGlobal(properties); }
        }

        private static IntPtr NewProperties(uint kernelFlags)
        {
            int size = Marshal.SizeOf(typeof(Properties));
            int total = size + 2 * 1024 * 2;
            Properties properties = new Properties
            {
                WnodeSize = (uint)total,
                WnodeFlags = 0x00020000, // WNODE_FLAG_TRACED_GUID
                ClientContext = 1, // QueryPerformanceCounter clock
                Guid = kernelFlags != 0 ? KernelTraceControlGuid : Guid.Empty,
                BufferSize = 64,
                MinimumBuffers = 8,
                MaximumBuffers = 64,
                LogFileMode = RealTimeMode,
                FlushTimer = 1,
                EnableFlags = kernelFlags,
                LoggerNameOffset = (uint)size,
                LogFileNameOffset = (uint)(size + 1024 * 2)
            };
            IntPtr buffer = Marshal.AllocHGlobal(total);
            for (int offset = 0; offset < total; offset++) Marshal.WriteByte(buffer, offset, 0);
            Marshal.StructureToPtr(properties, buffer, false);
            return buffer;
        }

        private bool Open()
        {
            namePointer = Marshal.StringToHGlobalUni(name);
            Logfile logfile = new Logfile
            {
                LoggerName = namePointer,
                ProcessTraceMode = ProcessTraceModes,
                EventRecordCallback = Marshal.GetFunctionPointerForDelegate(handler)
            };
            traceHandle = OpenTrace(ref logfile);
            return traceHandle != ulong.MaxValue && traceHandle != 0xFFFFFFFFUL;
        }

        private void Pump()
        {
            try { ProcessTrace(new[] { traceHandle }, 1, IntPtr.Zero, IntPtr.Zero); }
            catch { }
        }

        private void OnEvent(ref EventRecord record)
        {
            try { callback(ref record); }
            catch { }
        }
    }
}
