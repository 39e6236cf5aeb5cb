/*
 * Gathers a snapshot of the machine's hardware into one SystemProfile and turns it into tags,
 * summaries, warnings and display rows. Collect fills the public fields in a fixed sequence from
 * WMI queries, registry reads, the file system and, for discrete GPUs, the Windows configuration
 * manager; WMI and file-system failures are caught and leave fields at their defaults. GPU data is
 * cross-referenced with a registry pre-scan of display adapter keys, so driver paths and video
 * memory sizes can replace WMI values. The derived properties read only these fields, and
 * GetWarnings, HardwareProfileTag, HardwareProfileSummary and BuildSpecRows build text from them,
 * so on a freshly constructed instance they see only defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace App.Data
{
	/// <summary>
	/// Holds raw hardware facts as public mutable fields that Collect creates and fills; every
	/// derived property recomputes from the current field values on each access, so changing a
	/// field is reflected immediately.
	/// </summary>
	public class SystemProfile
	{
		/// <summary>
		/// Flag passed to CM_Get_First_Log_Conf to request the allocated logical configuration,
		/// meaning the resources actually assigned to the device.
		/// </summary>
		private const uint AllocLogConf = 2u;
		/// <summary>
		/// Resource type ids passed to CM_Get_Next_Res_Des; ProbeReBar walks both, so ranges
		/// reported under either type are measured.
		/// </summary>
		private const uint ResTypeMem = 1u;
		private const uint ResTypeMemLarge = 7u;

		/// <summary>
		/// Chassis type values that mark the machine as portable; Collect sets IsPortable when an
		/// enclosure reports at least one of them.
		/// </summary>
		private static readonly ushort[] PortableChassisTypes = { 8, 9, 10, 11, 12, 14, 18, 21, 30, 31, 32 };

		/// <summary>
		/// String fields start as DefaultText() and are overwritten only when the matching source
		/// returns an object; numeric fields stay 0 when unknown, which the derived properties
		/// treat as no data.
		/// </summary>
		public string BoardModel = Resources2.Strings.DefaultText();
		public string CpuName = Resources2.Strings.DefaultText();
		public string BoardProduct = Resources2.Strings.DefaultText();
		public string BoardManufacturer = Resources2.Strings.DefaultText();
		public string BiosVersion = Resources2.Strings.DefaultText();
		public string MonitorName = Resources2.Strings.DefaultText();
		/// <summary>
		/// Null when no BIOS object is found or its release date fails to convert.
		/// </summary>
		public DateTime? BiosDate;
		/// <summary>
		/// Parsed from the computer-system object; 0 when the value is missing or not an integer.
		/// </summary>
		public int BoardInstanceId;
		public int CpuCoreCount;
		public int CpuThreadCount;
		public int CpuEnabledCoreCount;
		/// <summary>
		/// One entry per video controller kept by Collect, in WMI enumeration order; MainGpu and
		/// IntegratedGpu pick from it.
		/// </summary>
		public List<GpuInfo> Gpus = new List<GpuInfo>();
		/// <summary>
		/// Sum of the capacities of all memory modules.
		/// </summary>
		public long TotalRamBytes;
		/// <summary>
		/// Lowest configured speed across modules; RamRatedMhz comes from ParseRamSpec instead.
		/// </summary>
		public int RamConfiguredMhz;
		public int RamRatedMhz;
		/// <summary>
		/// Description and part number hold the values of the last module enumerated; ParseRamSpec
		/// parses this description.
		/// </summary>
		public string RamDescription = Resources2.Strings.DefaultText();
		public string RamPartNumber = Resources2.Strings.DefaultText();
		public int RamModuleCount;
		public int RamGeneration;
		public string DiskModel = Resources2.Strings.DefaultText();
		public string DiskType = Resources2.Strings.DefaultText();
		/// <summary>
		/// Size of the largest disk; DiskModel and DiskType describe that same disk, while
		/// DiskCount counts all of them.
		/// </summary>
		public long LargestDiskBytes;
		public int DiskCount;
		public long SystemDriveFreeBytes;
		public long SystemDriveTotalBytes;
		public bool IsPortable;
		public bool HasNvidiaTools;
		/// <summary>
		/// Only probed when IsAmdCpu is true; otherwise it stays false.
		/// </summary>
		public bool HasAmdTools;

		/// <summary>
		/// Configuration manager imports used by ProbeReBar; each returns 0 on success, the only
		/// result the caller accepts, and handles from the log-conf and res-des calls are released
		/// with the matching free functions.
		/// </summary>
		[DllImport("cfgmgr32.dll", EntryPoint = "CM_Locate_DevNodeW", CharSet = CharSet.Unicode)]
		private static extern uint CM_Locate_DevNode(out uint devInst, string deviceId, uint flags);

		[DllImport("cfgmgr32.dll", EntryPoint = "CM_Get_First_Log_Conf")]
		private static extern uint CM_Get_First_Log_Conf(out IntPtr logConf, uint devInst, uint flags);

		[DllImport("cfgmgr32.dll", EntryPoint = "CM_Get_Next_Res_Des")]
		private static extern uint CM_Get_Next_Res_Des(out IntPtr resDes, IntPtr current, uint forResource, out uint resourceId, uint flags);

		/// <summary>
		/// The size call gives the byte length that the data call then fills.
		/// </summary>
		[DllImport("cfgmgr32.dll", EntryPoint = "CM_Get_Res_Des_Data_Size")]
		private static extern uint CM_Get_Res_Des_Data_Size(out uint size, IntPtr resDes, uint flags);

		[DllImport("cfgmgr32.dll", EntryPoint = "CM_Get_Res_Des_Data")]
		private static extern uint CM_Get_Res_Des_Data(IntPtr resDes, byte[] buffer, uint bufferLength, uint flags);

		[DllImport("cfgmgr32.dll", EntryPoint = "CM_Free_Res_Des_Handle")]
		private static extern uint CM_Free_Res_Des_Handle(IntPtr resDes);

		[DllImport("cfgmgr32.dll", EntryPoint = "CM_Free_Log_Conf_Handle")]
		private static extern uint CM_Free_Log_Conf_Handle(IntPtr logConf);

		/// <summary>
		/// Picks the discrete GPU with the most VRAM; with none it falls back to the first entry,
		/// and with an empty list to a new placeholder, so it never returns null. An integrated 512
		/// MB entry plus a discrete 8 GB one gives the discrete one; two integrated entries give
		/// the first.
		/// </summary>
		public GpuInfo MainGpu
		{
			get
			{
				GpuInfo best = Gpus.Where(g => !g.IsIntegrated).OrderByDescending(g => g.VramBytes).FirstOrDefault();
				return best ?? Gpus.FirstOrDefault() ?? new GpuInfo { Name = Resources2.Strings.mo() };
			}
		}

		/// <summary>
		/// Null when no GPU is flagged integrated.
		/// </summary>
		public GpuInfo IntegratedGpu => Gpus.FirstOrDefault(g => g.IsIntegrated);

		/// <summary>
		/// True only when the list holds at least one integrated and one discrete entry.
		/// </summary>
		public bool HasHybridGpu => Gpus.Any(g => g.IsIntegrated) && Gpus.Any(g => !g.IsIntegrated);

		/// <summary>
		/// Flags RAM running at least 400 MHz under its rated speed; 0 in either value means
		/// unknown and gives false. Rated 3600 with configured 3200 is a gap of 400 and is flagged;
		/// 3200 with 2933 is 267 and is not.
		/// </summary>
		public bool RamBelowRated => RamRatedMhz > 0 && RamConfiguredMhz > 0 && RamRatedMhz - RamConfiguredMhz >= 400;

		public bool ReBarMissing
		{
			get
			{
				GpuInfo gpu = MainGpu;
				// 4294967296 bytes is 4 GiB, so only discrete cards with at least that much memory
				// that report support without it being enabled count. ReBarSupported is set by
				// ProbeReBar during Collect.
				return !gpu.IsIntegrated && gpu.ReBarSupported && gpu.VramBytes >= 4294967296L && !gpu.ReBarEnabled;
			}
		}

		/// <summary>
		/// Case-insensitive substring tests on the cleaned CpuName; both vendor checks can be false
		/// for an unrecognised name.
		/// </summary>
		public bool IsAmdCpu => CpuName.IndexOf(Resources2.Strings.mP(), StringComparison.OrdinalIgnoreCase) >= 0
			|| CpuName.IndexOf(Resources2.Strings.mp(), StringComparison.OrdinalIgnoreCase) >= 0;

		public bool IsIntelCpu => CpuName.IndexOf(Resources2.Strings.mQ(), StringComparison.OrdinalIgnoreCase) >= 0;

		/// <summary>
		/// Requires the Intel match first, then a name pattern.
		/// </summary>
		public bool IsIntelHybridCpu => IsIntelCpu && Regex.IsMatch(CpuName, Resources2.Strings.mq(), RegexOptions.IgnoreCase);

		/// <summary>
		/// 0 cores means unknown and is not counted as low; 1 to 4 is low.
		/// </summary>
		public bool IsLowCoreCpu => CpuCoreCount > 0 && CpuCoreCount <= 4;

		/// <summary>
		/// 15032385536 bytes is 14 GiB, so a 16 GiB system (17179869184 bytes) is not low while an
		/// 8 GiB one is; 0 means unknown.
		/// </summary>
		public bool IsLowRam => TotalRamBytes > 0L && TotalRamBytes < 15032385536L;

		public bool IsLowVramGpu
		{
			get
			{
				GpuInfo gpu = MainGpu;
				// 5368709120 bytes is 5 GiB; a card with unknown VRAM (0) is not flagged.
				return gpu != null && gpu.VramBytes > 0L && gpu.VramBytes < 5368709120L;
			}
		}

		/// <summary>
		/// Rounds to the nearest whole GiB: 17179869184 bytes gives 16, and a value of 7.9 GiB
		/// gives 8.
		/// </summary>
		public int RamGB => TotalRamBytes <= 0L ? 0 : (int)Math.Round(TotalRamBytes / 1073741824.0);

		public int MainGpuVramGB
		{
			get
			{
				GpuInfo gpu = MainGpu;
				if (gpu == null || gpu.VramBytes <= 0L)
					return 0;
				// Rounds like RamGB, so 8589934592 bytes gives 8.
				return (int)Math.Round(gpu.VramBytes / 1073741824.0);
			}
		}

		/// <summary>
		/// Builds a short tag of form factor, core count with one CPU trait suffix, and RAM size,
		/// joined by the aF() separator.
		/// </summary>
		public string HardwareProfileTag
		{
			get
			{
				string formFactor = IsPortable ? Resources2.Strings.mr() : Resources2.Strings.mR();
				string cpu = CpuCoreCount > 0 ? CpuCoreCount + Resources2.Strings.ms() : Resources2.Strings.mS();
				// Only one suffix is added, in priority order: low core count, then
				// BloatRemover.HasVCache, then Intel hybrid, else the default. A 4-core Intel
				// hybrid CPU therefore gets the low-core suffix.
				if (IsLowCoreCpu)
					cpu += Resources2.Strings.mT();
				else if (BloatRemover.HasVCache(this))
					cpu += Resources2.Strings.mt();
				else if (IsIntelHybridCpu)
					cpu += Resources2.Strings.mU();
				else
					cpu += Resources2.Strings.mu();
				string ram = RamGB > 0 ? RamGB + Resources2.Strings.mV() : Resources2.Strings.DefaultText();
				// When RamGB is 0 the RAM part is DefaultText(), and the third segment is kept
				// only if that part is non-empty.
				if (!string.IsNullOrEmpty(ram))
					return formFactor + Resources2.Strings.aF() + cpu + Resources2.Strings.aF() + ram;
				return formFactor + Resources2.Strings.aF() + cpu;
			}
		}

		/// <summary>
		/// Lists every matching concern, in this fixed order, inside the NB() and Gj() wrapper;
		/// when nothing matches it falls back to a plain sentence of cores, form factor, RAM and
		/// VRAM.
		/// </summary>
		public string HardwareProfileSummary
		{
			get
			{
				var notes = new List<string>();
				if (IsLowCoreCpu)
					notes.Add(CpuCoreCount + Resources2.Strings.mv());
				if (IsPortable)
					notes.Add(Resources2.Strings.mW());
				if (IsLowRam)
					notes.Add(RamGB + Resources2.Strings.mw());
				if (IsLowVramGpu)
					notes.Add(MainGpuVramGB + Resources2.Strings.mX());
				// Unlike the tag, where suffixes exclude each other, this note can appear together
				// with the low-core and hybrid notes.
				if (BloatRemover.HasVCache(this))
					notes.Add(Resources2.Strings.mx());
				if (IsIntelHybridCpu)
					notes.Add(Resources2.Strings.mY());
				if (notes.Count == 0)
				{
					// The VRAM fragment is included only when MainGpuVramGB is above 0.
					return string.Concat(new object[]
					{
						CpuCoreCount,
						Resources2.Strings.my(),
						IsPortable ? Resources2.Strings.mz() : Resources2.Strings.mZ(),
						Resources2.Strings.cP(),
						RamGB,
						Resources2.Strings.mV(),
						MainGpuVramGB > 0 ? Resources2.Strings.aQ() + MainGpuVramGB + Resources2.Strings.NA() : Resources2.Strings.DefaultText(),
						Resources2.Strings.Na()
					});
				}
				return Resources2.Strings.NB() + string.Join(Resources2.Strings.Nb(), notes) + Resources2.Strings.Gj();
			}
		}

		/// <summary>
		/// Runs a WMI query and copies every returned object into a list before the searcher is
		/// disposed. Any exception, including one thrown midway through enumeration, is swallowed,
		/// so callers get an empty or partial list instead of an error and can loop without checks.
		/// </summary>
		private static IEnumerable<ManagementObject> Query(string query, string scope = "root\\cimv2")
		{
			var results = new List<ManagementObject>();
			try
			{
				using (var searcher = new ManagementObjectSearcher(scope, query))
				{
					foreach (ManagementObject item in searcher.Get())
						results.Add(item);
				}
			}
			catch
			{
			}
			return results;
		}

		/// <summary>
		/// Reads a WMI property as trimmed text; a null value or any exception while reading it,
		/// such as an unknown property name, yields DefaultText().
		/// </summary>
		private static string GetString(ManagementObject item, string property)
		{
			try
			{
				object value = item[property];
				return value == null ? Resources2.Strings.DefaultText() : value.ToString().Trim();
			}
			catch
			{
				return Resources2.Strings.DefaultText();
			}
		}

		/// <summary>
		/// Returns 0 when the text is missing, non-numeric or outside the long range, so 0 doubles
		/// as unknown for every numeric field filled this way.
		/// </summary>
		private static long GetLong(ManagementObject item, string property)
		{
			return long.TryParse(GetString(item, property), out long value) ? value : 0L;
		}

		/// <summary>
		/// Reads an adapter's memory size from a registry key: first a 64-bit value stored either
		/// as a QWORD or as at least 8 raw bytes, and only if that gives 0, a second value read as
		/// an unsigned 32-bit number.
		/// </summary>
		private static long ReadAdapterMemory(string keyPath)
		{
			object value = RegistryHelper.ReadValue(keyPath, Resources2.Strings.Nk());
			long memory = 0L;
			if (value is long)
				memory = (long)value;
			else if (value is byte[] bytes && bytes.Length >= 8)
				memory = BitConverter.ToInt64(bytes, 0);
			if (memory == 0L)
			{
				object legacy = RegistryHelper.ReadValue(keyPath, Resources2.Strings.NL());
				// The int is reinterpreted as unsigned so sizes of 2 GiB and above do not turn
				// negative: a stored -2147483648 becomes 2147483648.
				if (legacy is int)
					memory = unchecked((uint)(int)legacy);
				else if (legacy is byte[] legacyBytes && legacyBytes.Length >= 4)
					memory = BitConverter.ToUInt32(legacyBytes, 0);
			}
			// 0 means neither value was usable.
			return memory;
		}

		/// <summary>
		/// Creates and fills a profile; the steps run in sequence and later ones depend on earlier
		/// ones, for example the AMD tools check reads CpuName and ParseRamSpec reads
		/// RamDescription set by the module loop.
		/// </summary>
		public static SystemProfile Collect()
		{
			var profile = new SystemProfile();

			// If several objects come back, the last one's values remain.
			foreach (ManagementObject system in Query(Resources2.Strings.NC(), Resources2.Strings.kp()))
			{
				profile.BoardModel = GetString(system, Resources2.Strings.Nc()).Replace(Resources2.Strings.ND(), Resources2.Strings.DefaultText());
				// TryParse leaves instanceId at 0 on failure.
				int.TryParse(GetString(system, Resources2.Strings.Nd()), out int instanceId);
				profile.BoardInstanceId = instanceId;
			}

			foreach (ManagementObject cpu in Query(Resources2.Strings.NE(), Resources2.Strings.kp()))
			{
				// The name is normalised with one regex replacement and three literal removals;
				// IsAmdCpu, IsIntelCpu and IsIntelHybridCpu all test this cleaned text.
				profile.CpuName = Regex.Replace(GetString(cpu, Resources2.Strings.kN()), Resources2.Strings.Ne(), Resources2.Strings.go())
					.Replace(Resources2.Strings.NF(), Resources2.Strings.DefaultText())
					.Replace(Resources2.Strings.Nf(), Resources2.Strings.DefaultText())
					.Replace(Resources2.Strings.NG(), Resources2.Strings.DefaultText())
					.Trim();
				// Missing counts become 0, which IsLowCoreCpu treats as unknown.
				profile.CpuCoreCount = (int)GetLong(cpu, Resources2.Strings.Ng());
				profile.CpuThreadCount = (int)GetLong(cpu, Resources2.Strings.NH());
				profile.CpuEnabledCoreCount = (int)GetLong(cpu, Resources2.Strings.Nh());
			}

			// Registry pre-scan of adapter subkeys builds three case-insensitive lookups for the
			// controller loop: largest memory per adapter name, key path per name in raw and
			// cleaned form, and key path per hardware id.
			var memoryByName = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
			var keyByName = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			var keyByHardwareId = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (string subKey in RegistryHelper.ListSubKeyNames(Resources2.Strings.NI()))
			{
				// Subkeys that don't match the pattern, and keys without an adapter name, are
				// skipped.
				if (!Regex.IsMatch(subKey, Resources2.Strings.Ni()))
					continue;
				string keyPath = Resources2.Strings.NJ() + subKey;
				string adapterName = RegistryHelper.ReadString(keyPath, Resources2.Strings.Nj());
				if (string.IsNullOrEmpty(adapterName))
					continue;
				string hardwareId = (RegistryHelper.ReadString(keyPath, Resources2.Strings.NK()) ?? Resources2.Strings.DefaultText()).Trim();
				// A later key with the same hardware id replaces an earlier one.
				if (!string.IsNullOrEmpty(hardwareId))
					keyByHardwareId[hardwareId] = keyPath;
				// The raw name always overwrites, while the cleaned form is added only if absent,
				// so it never replaces a raw-name entry from another key.
				keyByName[adapterName] = keyPath;
				string cleanName = adapterName.Replace(Resources2.Strings.Nf(), Resources2.Strings.DefaultText()).Replace(Resources2.Strings.NF(), Resources2.Strings.DefaultText()).Trim();
				if (!keyByName.ContainsKey(cleanName))
					keyByName[cleanName] = keyPath;
				long memory = ReadAdapterMemory(keyPath);
				// Keeps the largest non-zero size when several keys share a name: 4 GiB and then 8
				// GiB for one name stores 8 GiB.
				if (memory > 0L && (!memoryByName.ContainsKey(adapterName) || memoryByName[adapterName] < memory))
					memoryByName[adapterName] = memory;
			}

			// One GpuInfo per video controller, except controllers whose value equals 22 or whose
			// name matches the exclusion pattern.
			foreach (ManagementObject controller in Query(Resources2.Strings.Nl(), Resources2.Strings.kp()))
			{
				// GetLong returns 0 for a missing value, so controllers lacking it are kept.
				if (GetLong(controller, Resources2.Strings.NM()) == 22L)
					continue;
				string rawName = GetString(controller, Resources2.Strings.kN());
				if (Regex.IsMatch(rawName, Resources2.Strings.Nm(), RegexOptions.IgnoreCase))
					continue;

				var gpu = new GpuInfo();
				// Name is the raw name with two substrings removed and trimmed; rawName is still
				// used for the registry lookups below.
				gpu.Name = rawName.Replace(Resources2.Strings.Nf(), Resources2.Strings.DefaultText()).Replace(Resources2.Strings.NF(), Resources2.Strings.DefaultText()).Trim();
				gpu.Vendor = GetString(controller, Resources2.Strings.NN());
				gpu.PnpDeviceId = GetString(controller, Resources2.Strings.Nn());
				// A driver date that fails to convert is ignored and DriverDate stays unset.
				try
				{
					string driverDate = GetString(controller, Resources2.Strings.NO());
					if (driverDate.Length > 0)
						gpu.DriverDate = ManagementDateTimeConverter.ToDateTime(driverDate);
				}
				catch
				{
				}
				gpu.RefreshRateHz = (int)GetLong(controller, Resources2.Strings.No());
				gpu.MaxRefreshRateHz = (int)GetLong(controller, Resources2.Strings.NP());
				gpu.ScreenWidth = (int)GetLong(controller, Resources2.Strings.Np());
				gpu.ScreenHeight = (int)GetLong(controller, Resources2.Strings.NQ());
				// Initial VRAM is the registry size recorded under the exact raw name, otherwise
				// the WMI value; the driver key below may replace it.
				gpu.VramBytes = memoryByName.TryGetValue(rawName, out long registryMemory) ? registryMemory : GetLong(controller, Resources2.Strings.Nq());

				// Driver key resolution tries, in order: the device's own driver reference if that
				// key exists, then a hardware id that prefixes the PnP id, then the raw name and
				// finally the cleaned name.
				if (!string.IsNullOrEmpty(gpu.PnpDeviceId))
				{
					string driverKey = RegistryHelper.ReadString(Resources2.Strings.NR() + gpu.PnpDeviceId, Resources2.Strings.Nr());
					if (!string.IsNullOrEmpty(driverKey))
					{
						// Leading backslashes are stripped before the reference is appended to the
						// base path.
						string driverPath = Resources2.Strings.NS() + driverKey.TrimStart('\\');
						if (RegistryHelper.KeyExists(driverPath))
							gpu.Driver = driverPath;
					}
					if (string.IsNullOrEmpty(gpu.Driver))
					{
						foreach (KeyValuePair<string, string> entry in keyByHardwareId)
						{
							// With several prefix matches, the first in dictionary enumeration
							// order wins.
							if (gpu.PnpDeviceId.StartsWith(entry.Key, StringComparison.OrdinalIgnoreCase))
							{
								gpu.Driver = entry.Value;
								break;
							}
						}
					}
				}
				if (string.IsNullOrEmpty(gpu.Driver)
					&& (keyByName.TryGetValue(rawName, out string namedKey) || keyByName.TryGetValue(gpu.Name, out namedKey)))
				{
					gpu.Driver = namedKey;
				}
				// A non-zero size from the resolved driver key overrides the earlier VRAM value,
				// so the device-specific key wins over the name-based lookup.
				if (!string.IsNullOrEmpty(gpu.Driver))
				{
					long driverMemory = ReadAdapterMemory(gpu.Driver);
					if (driverMemory > 0L)
						gpu.VramBytes = driverMemory;
				}

				// Integrated when the name matches the first pattern, or when VRAM is known and at
				// most 1 GiB (1073741824 bytes) and the name misses the second pattern. A 512 MB
				// card with a non-matching name is thus integrated, while 0 VRAM alone never marks
				// it.
				gpu.IsIntegrated = Regex.IsMatch(gpu.Name, Resources2.Strings.Ns(), RegexOptions.IgnoreCase)
					|| (gpu.VramBytes > 0L && gpu.VramBytes <= 1073741824L && !Regex.IsMatch(gpu.Name, Resources2.Strings.NT(), RegexOptions.IgnoreCase));
				// ProbeReBar needs the PnP id to locate the device and runs only for discrete
				// GPUs.
				if (!gpu.IsIntegrated && !string.IsNullOrEmpty(gpu.PnpDeviceId))
					ProbeReBar(gpu);
				profile.Gpus.Add(gpu);
			}

			// Materialised so the module count and the loop use the same set.
			List<ManagementObject> modules = Query(Resources2.Strings.Nt(), Resources2.Strings.kp()).ToList();
			profile.RamModuleCount = modules.Count;
			foreach (ManagementObject module in modules)
			{
				// Capacities are summed; a module whose capacity can't be parsed adds 0.
				profile.TotalRamBytes += GetLong(module, Resources2.Strings.NU());
				int speed = (int)GetLong(module, Resources2.Strings.Nu());
				// Falls back to a second speed property when the first reads 0.
				if (speed == 0)
					speed = (int)GetLong(module, Resources2.Strings.NV());
				// Keeps the slowest module: 3200 then 2933 leaves 2933. A stored 0 counts as not
				// yet set and is replaced by the next module's speed.
				profile.RamConfiguredMhz = profile.RamConfiguredMhz == 0 ? speed : Math.Min(profile.RamConfiguredMhz, speed);
				profile.RamDescription = GetString(module, Resources2.Strings.Nv());
				profile.RamPartNumber = GetString(module, Resources2.Strings.kl());
			}
			// Must run after the loop because it parses RamDescription.
			ParseRamSpec(profile);

			foreach (ManagementObject board in Query(Resources2.Strings.NW(), Resources2.Strings.kp()))
			{
				// The last baseboard object wins.
				profile.BoardManufacturer = GetString(board, Resources2.Strings.kl());
				profile.BoardProduct = GetString(board, Resources2.Strings.kL());
			}

			foreach (ManagementObject bios in Query(Resources2.Strings.Nw(), Resources2.Strings.kp()))
			{
				profile.BiosVersion = GetString(bios, Resources2.Strings.NX());
				try
				{
					string releaseDate = GetString(bios, Resources2.Strings.Nx());
					// A release date that fails to convert leaves BiosDate null.
					if (releaseDate.Length > 0)
						profile.BiosDate = ManagementDateTimeConverter.ToDateTime(releaseDate);
				}
				catch
				{
				}
			}

			foreach (ManagementObject enclosure in Query(Resources2.Strings.NY(), Resources2.Strings.kp()))
			{
				try
				{
					// A later enclosure overwrites IsPortable from an earlier one.
					if (enclosure[Resources2.Strings.Ny()] is ushort[] chassisTypes)
						profile.IsPortable = chassisTypes.Any(type => PortableChassisTypes.Contains(type));
				}
				catch
				{
				}
			}

			// This query uses its own namespace argument, unlike the kp() scope used above.
			List<ManagementObject> disks = Query(Resources2.Strings.NZ(), Resources2.Strings.Nz()).ToList();
			profile.DiskCount = disks.Count;
			// With no disks, DiskModel, LargestDiskBytes and DiskType keep their defaults.
			ManagementObject largestDisk = disks.OrderByDescending(disk => GetLong(disk, Resources2.Strings.na())).FirstOrDefault();
			if (largestDisk != null)
			{
				profile.DiskModel = GetString(largestDisk, Resources2.Strings.nA());
				profile.LargestDiskBytes = GetLong(largestDisk, Resources2.Strings.na());
				long busType = GetLong(largestDisk, Resources2.Strings.nB());
				long mediaType = GetLong(largestDisk, Resources2.Strings.nb());
				// Bus type is checked before media type, so bus type 17 gives nd() whatever the
				// media type; otherwise media type 4, then 3, else nC().
				profile.DiskType = busType == 17L ? Resources2.Strings.nd()
					: mediaType == 4L ? Resources2.Strings.nD()
					: mediaType == 3L ? Resources2.Strings.nc()
					: Resources2.Strings.nC();
			}

			try
			{
				// Any failure, such as the drive not being ready, leaves both sizes at 0.
				var systemDrive = new DriveInfo(Resources2.Strings.nE());
				profile.SystemDriveFreeBytes = systemDrive.AvailableFreeSpace;
				profile.SystemDriveTotalBytes = systemDrive.TotalSize;
			}
			catch
			{
			}

			foreach (ManagementObject storage in Query(Resources2.Strings.ne(), Resources2.Strings.nF()))
			{
				try
				{
					if (storage[Resources2.Strings.nf()] is ushort[] characters)
					{
						// The name arrives as a ushort array of character codes; zero entries are
						// dropped before building the string, and the first monitor with a
						// non-empty name wins.
						string name = new string(characters.Where(c => c != 0).Select(c => (char)c).ToArray()).Trim();
						if (name.Length > 0)
						{
							profile.MonitorName = name;
							break;
						}
					}
				}
				catch
				{
				}
			}

			try
			{
				// True if either registry key or the directory exists; an exception leaves it
				// false.
				profile.HasNvidiaTools = RegistryHelper.KeyExists(Resources2.Strings.nG())
					|| RegistryHelper.KeyExists(Resources2.Strings.ng())
					|| Directory.Exists(Resources2.Strings.nH());
			}
			catch
			{
			}

			// Relies on CpuName already being set by the CPU query above.
			if (profile.IsAmdCpu)
			{
				try
				{
					profile.HasAmdTools = RegistryHelper.KeyExists(Resources2.Strings.nh())
						|| RegistryHelper.KeyExists(Resources2.Strings.nI())
						|| RegistryHelper.KeyExists(Resources2.Strings.ni())
						|| Directory.Exists(Resources2.Strings.nJ())
						|| Directory.Exists(Resources2.Strings.nj());
				}
				catch
				{
				}
			}

			return profile;
		}

		/// <summary>
		/// Measures the largest memory range assigned to a GPU, first through the configuration
		/// manager and, only if that finds nothing, through WMI, then stores it in ReBarSizeMb and
		/// sets ReBarSupported. All errors are swallowed; with no range found the GPU is left
		/// unchanged.
		/// </summary>
		private static void ProbeReBar(GpuInfo gpu)
		{
			long largestMb = 0L;
			try
			{
				// Both calls must succeed; logConf is valid, and freed, only inside this branch.
				if (CM_Locate_DevNode(out uint devInst, gpu.PnpDeviceId, 0u) == 0u
					&& CM_Get_First_Log_Conf(out IntPtr logConf, devInst, AllocLogConf) == 0u)
				{
					try
					{
						// Each resource type restarts the walk from the log conf handle.
						foreach (uint resourceType in new[] { ResTypeMem, ResTypeMemLarge })
						{
							// current starts as the log conf handle, which is not a descriptor
							// handle, so it is never passed to CM_Free_Res_Des_Handle.
							IntPtr current = logConf;
							while (CM_Get_Next_Res_Des(out IntPtr next, current, resourceType, out uint _, 0u) == 0u)
							{
								// Each step frees the previous descriptor once the next is
								// obtained, so at most one descriptor handle is held at a time.
								if (current != logConf)
									CM_Free_Res_Des_Handle(current);
								current = next;
								// At least 24 bytes are needed to read the two 8-byte values at
								// offsets 8 and 16.
								if (CM_Get_Res_Des_Data_Size(out uint size, current, 0u) == 0u && size >= 24u)
								{
									var data = new byte[size];
									if (CM_Get_Res_Des_Data(current, data, size, 0u) == 0u)
									{
										// Offsets 8 and 16 hold the range start and end; the end
										// is inclusive, hence the +1 below.
										ulong start = BitConverter.ToUInt64(data, 8);
										ulong end = BitConverter.ToUInt64(data, 16);
										if (end >= start)
										{
											// Start 0xE0000000 and end 0xEFFFFFFF give 268435456
											// bytes, which is 256 MB.
											long sizeMb = (long)((end - start + 1UL) / 1048576UL);
											if (sizeMb > largestMb)
												largestMb = sizeMb;
										}
									}
								}
							}
							// Frees the last descriptor left when the walk ends.
							if (current != logConf)
								CM_Free_Res_Des_Handle(current);
						}
					}
					finally
					{
						// Released even if the walk throws.
						CM_Free_Log_Conf_Handle(logConf);
					}
				}
			}
			catch
			{
			}

			if (largestMb == 0L)
			{
				try
				{
					// The PnP id is escaped before being embedded in the query text.
					string escapedId = gpu.PnpDeviceId.Replace(Resources2.Strings.LB(), Resources2.Strings.Lb()).Replace(Resources2.Strings.mk(), Resources2.Strings.nK());
					using (var searcher = new ManagementObjectSearcher(Resources2.Strings.kp(), Resources2.Strings.nk() + escapedId + Resources2.Strings.mk()))
					{
						foreach (ManagementObject device in searcher.Get())
						{
							// Each related range object gives start and end as text; unparsable or
							// reversed ranges are skipped, and sizes use the same inclusive
							// formula.
							foreach (ManagementObject range in device.GetRelated(Resources2.Strings.nL()))
							{
								if (ulong.TryParse(GetString(range, Resources2.Strings.nl()), out ulong rangeStart)
									&& ulong.TryParse(GetString(range, Resources2.Strings.nM()), out ulong rangeEnd)
									&& rangeEnd >= rangeStart)
								{
									long sizeMb = (long)((rangeEnd - rangeStart + 1UL) / 1048576UL);
									if (sizeMb > largestMb)
										largestMb = sizeMb;
								}
							}
						}
					}
				}
				catch
				{
				}
			}

			// A total of 0 MB, including ranges under 1 MB after integer division, leaves
			// ReBarSupported unchanged.
			if (largestMb > 0L)
			{
				gpu.ReBarSizeMb = largestMb;
				gpu.ReBarSupported = true;
			}
		}

		/// <summary>
		/// Derives rated speed and generation from RamDescription by trying three patterns in
		/// order; the first match sets both from groups 1 and 2 and stops.
		/// </summary>
		private static void ParseRamSpec(SystemProfile profile)
		{
			string text = profile.RamDescription ?? Resources2.Strings.DefaultText();
			Match match = Regex.Match(text, Resources2.Strings.nm());
			if (match.Success)
			{
				profile.RamRatedMhz = int.Parse(match.Groups[1].Value);
				profile.RamGeneration = int.Parse(match.Groups[2].Value);
				return;
			}
			match = Regex.Match(text, Resources2.Strings.nN());
			if (match.Success)
			{
				// This pattern captures the speed in tens, so a captured 320 becomes 3200.
				profile.RamRatedMhz = int.Parse(match.Groups[1].Value) * 10;
				profile.RamGeneration = int.Parse(match.Groups[2].Value);
				return;
			}
			match = Regex.Match(text, Resources2.Strings.nn());
			if (match.Success)
			{
				profile.RamRatedMhz = int.Parse(match.Groups[1].Value);
				profile.RamGeneration = int.Parse(match.Groups[2].Value);
				return;
			}
			// Last resort: keeps the largest number between 2133 and 9600 and leaves RamGeneration
			// unchanged. Text holding 2666, 3200 and 12800 gives 3200.
			foreach (Match number in Regex.Matches(text, Resources2.Strings.nO()))
			{
				int value = int.Parse(number.Value);
				if (value >= 2133 && value <= 9600 && value > profile.RamRatedMhz)
					profile.RamRatedMhz = value;
			}
		}

		/// <summary>
		/// Builds up to four alerts: RAM below rated speed, resizable BAR missing, hybrid GPU on a
		/// non-portable machine, and refresh rate below the display maximum. The board vendor is
		/// detected once and picks guide links and the vendor name in link text.
		/// </summary>
		public List<HardwareAlert> GetWarnings()
		{
			var warnings = new List<HardwareAlert>();
			// Independent substring tests on BoardManufacturer; the third vendor matches either of
			// two strings.
			bool firstVendor = BoardManufacturer.IndexOf(Resources2.Strings.no(), StringComparison.OrdinalIgnoreCase) >= 0;
			bool secondVendor = BoardManufacturer.IndexOf(Resources2.Strings.nP(), StringComparison.OrdinalIgnoreCase) >= 0;
			bool thirdVendor = BoardManufacturer.IndexOf(Resources2.Strings.np(), StringComparison.OrdinalIgnoreCase) >= 0
				|| BoardManufacturer.IndexOf(Resources2.Strings.nQ(), StringComparison.OrdinalIgnoreCase) >= 0;
			bool fourthVendor = BoardManufacturer.IndexOf(Resources2.Strings.nq(), StringComparison.OrdinalIgnoreCase) >= 0;
			// With several matches the first in this order wins; none gives gc().
			string vendorName = firstVendor ? Resources2.Strings.no()
				: secondVendor ? Resources2.Strings.nP()
				: thirdVendor ? Resources2.Strings.np()
				: fourthVendor ? Resources2.Strings.nq()
				: Resources2.Strings.gc();

			if (RamBelowRated)
			{
				string profileName = IsAmdCpu ? Resources2.Strings.nr() : Resources2.Strings.nR();
				// The note prefers AMD, then Intel hybrid, then the default.
				string platformNote = IsAmdCpu ? Resources2.Strings.nT() : IsIntelHybridCpu ? Resources2.Strings.ns() : Resources2.Strings.nS();
				string guidePath = fourthVendor ? Resources2.Strings.nU() : Resources2.Strings.nt();
				warnings.Add(new HardwareAlert
				{
					IsWarning = true,
					Badge = Resources2.Strings.nu(),
					Title = string.Concat(new object[] { Resources2.Strings.nV(), RamConfiguredMhz, Resources2.Strings.nv(), RamRatedMhz, Resources2.Strings.nW() }),
					Advice = string.Concat(new object[] { Resources2.Strings.nw(), RamRatedMhz, Resources2.Strings.nX(), profileName, Resources2.Strings.nx(), platformNote }),
					Note = Resources2.Strings.DefaultText(),
					Url = guidePath,
					LinkText = Resources2.Strings.nY() + vendorName + Resources2.Strings.ny()
				});
			}

			if (ReBarMissing)
			{
				// The alternative feature name is used only when both the main GPU and the CPU are
				// AMD.
				string featureName = MainGpu.IsAmd && IsAmdCpu ? Resources2.Strings.nz() : Resources2.Strings.nZ();
				string guidePath = firstVendor ? Resources2.Strings.Ob()
					: secondVendor ? Resources2.Strings.OB()
					: fourthVendor ? Resources2.Strings.Oa()
					: Resources2.Strings.OA();
				// Intel Arc GPUs get their own badge and advice; others get advice naming the card
				// and its VRAM through FormatGb with no decimals.
				warnings.Add(new HardwareAlert
				{
					IsWarning = true,
					Badge = MainGpu.IsIntelArc ? Resources2.Strings.Oc() : Resources2.Strings.OC(),
					Title = featureName + Resources2.Strings.OD(),
					Advice = MainGpu.IsIntelArc
						? Resources2.Strings.OF() + MainGpu.Name + Resources2.Strings.Of()
						: Resources2.Strings.Od() + MainGpu.Name + Resources2.Strings.OE() + FormatGb(MainGpu.VramBytes, 0) + Resources2.Strings.Oe(),
					Note = Resources2.Strings.DefaultText(),
					Url = guidePath,
					LinkText = Resources2.Strings.nY() + vendorName + Resources2.Strings.ny()
				});
			}

			// Skipped for portable machines and marked IsWarning false.
			if (HasHybridGpu && !IsPortable)
			{
				// Vendors without a dedicated guide get a search link with the escaped vendor
				// name.
				string guidePath = firstVendor ? Resources2.Strings.Oh()
					: thirdVendor ? Resources2.Strings.OH()
					: Resources2.Strings.OG() + Uri.EscapeDataString(vendorName) + Resources2.Strings.Og();
				warnings.Add(new HardwareAlert
				{
					IsWarning = false,
					Badge = Resources2.Strings.OI(),
					Title = Resources2.Strings.Oi(),
					Advice = Resources2.Strings.OJ() + MainGpu.Name + Resources2.Strings.kX(),
					Note = Resources2.Strings.DefaultText(),
					Url = guidePath,
					LinkText = Resources2.Strings.nY() + vendorName + Resources2.Strings.ny()
				});
			}

			// Raised when the current rate is known and below the maximum, such as 60 Hz on a
			// display reporting 144 Hz; a current rate of 0 raises nothing.
			if (MainGpu.RefreshRateHz > 0 && MainGpu.MaxRefreshRateHz > MainGpu.RefreshRateHz)
			{
				warnings.Add(new HardwareAlert
				{
					IsWarning = true,
					Badge = Resources2.Strings.Oj(),
					Title = string.Concat(new object[] { Resources2.Strings.OK(), MainGpu.RefreshRateHz, Resources2.Strings.Ok(), MainGpu.MaxRefreshRateHz, Resources2.Strings.ad() }),
					Advice = Resources2.Strings.OL() + MainGpu.MaxRefreshRateHz + Resources2.Strings.Ol(),
					Note = Resources2.Strings.DefaultText(),
					Url = Resources2.Strings.OM(),
					LinkText = Resources2.Strings.Om()
				});
			}

			return warnings;
		}

		/// <summary>
		/// Builds display rows in order: GPU, CPU, the network adapter when one is given, board and
		/// BIOS, and a final row from BoardModel and BoardInstanceId. A null profile yields an
		/// empty list.
		/// </summary>
		public static List<DeviceInfo> BuildSpecRows(SystemProfile profile, NetworkAdapter adapter, TaskRecord task)
		{
			var rows = new List<DeviceInfo>();
			if (profile == null)
				return rows;

			GpuInfo gpu = profile.MainGpu;
			string driverDate = gpu.DriverDate.HasValue ? gpu.DriverDate.Value.ToString(Resources2.Strings.dY()) : Resources2.Strings.ON();
			// Outdated means dated more than 120 days before now: 150 days ago is flagged, 90 is
			// not, and an unknown date never is.
			bool driverOutdated = gpu.DriverDate.HasValue && (DateTime.Now - gpu.DriverDate.Value).TotalDays > 120d;
			string gpuLink = gpu.IsAmd ? Resources2.Strings.Oo() : gpu.IsNvidia ? Resources2.Strings.OO() : Resources2.Strings.On();
			// Only this row carries IsToolInstalled, taken from task; a null task gives false.
			rows.Add(new DeviceInfo
			{
				Title = Resources2.Strings.OP(),
				Device = gpu.Name,
				Detail = Resources2.Strings.Op() + (string.IsNullOrEmpty(gpu.Vendor) ? Resources2.Strings.OQ() : gpu.Vendor) + Resources2.Strings.af() + driverDate,
				Status = driverOutdated ? Resources2.Strings.OR() : Resources2.Strings.Oq(),
				UpdateTool = gpu.IsAmd ? Resources2.Strings.Os() : gpu.IsNvidia ? Resources2.Strings.OS() : Resources2.Strings.Or(),
				Url = gpuLink,
				Badge = Resources2.Strings.OT(),
				IsOutdated = driverOutdated,
				IsToolInstalled = task != null && task.IsInstalled
			});

			string cpuLink = profile.IsAmdCpu ? Resources2.Strings.Oo() : Resources2.Strings.Ot();
			rows.Add(new DeviceInfo
			{
				Title = Resources2.Strings.OU(),
				Device = profile.IsAmdCpu
					? Resources2.Strings.OV() + profile.CpuName + Resources2.Strings.aY()
					: Resources2.Strings.Ou() + profile.CpuName + Resources2.Strings.aY(),
				Detail = Resources2.Strings.Ov() + profile.BoardManufacturer + Resources2.Strings.go() + profile.BoardProduct,
				Status = Resources2.Strings.OW(),
				UpdateTool = profile.IsAmdCpu ? Resources2.Strings.OX() : Resources2.Strings.Ow(),
				Url = cpuLink,
				Badge = profile.IsAmdCpu ? Resources2.Strings.OY() : Resources2.Strings.Ox(),
				IsOutdated = false
			});

			if (adapter != null)
			{
				// Null registry values become DefaultText(), and empty ones are left out of Detail
				// below.
				string driverVersion = RegistryHelper.ReadString(adapter.DriverKey, Resources2.Strings.NN()) ?? Resources2.Strings.DefaultText();
				string driverDateText = RegistryHelper.ReadString(adapter.DriverKey, Resources2.Strings.NO()) ?? Resources2.Strings.DefaultText();
				// The maker comes from substrings of the description; unknown makers get a search
				// link built from the escaped description.
				bool firstMaker = adapter.Description.IndexOf(Resources2.Strings.Oy(), StringComparison.OrdinalIgnoreCase) >= 0;
				bool secondMaker = adapter.Description.IndexOf(Resources2.Strings.mQ(), StringComparison.OrdinalIgnoreCase) >= 0
					|| adapter.Description.IndexOf(Resources2.Strings.OZ(), StringComparison.OrdinalIgnoreCase) >= 0;
				string adapterLink = firstMaker ? Resources2.Strings.oa()
					: secondMaker ? Resources2.Strings.Ot()
					: Resources2.Strings.Oz() + Uri.EscapeDataString(adapter.Description + Resources2.Strings.oA());
				rows.Add(new DeviceInfo
				{
					Title = Resources2.Strings.oB(),
					Device = adapter.Description,
					Detail = Resources2.Strings.DE() + adapter.ConnectionName
						+ (string.IsNullOrEmpty(driverVersion) ? Resources2.Strings.DefaultText() : Resources2.Strings.ob() + driverVersion)
						+ (string.IsNullOrEmpty(driverDateText) ? Resources2.Strings.DefaultText() : Resources2.Strings.cP() + driverDateText + Resources2.Strings.aY()),
					Status = Resources2.Strings.OW(),
					UpdateTool = Resources2.Strings.oC(),
					Url = adapterLink,
					Badge = firstMaker ? Resources2.Strings.od() : secondMaker ? Resources2.Strings.oD() : Resources2.Strings.oc(),
					IsOutdated = false
				});
			}

			string vendor = profile.BoardManufacturer ?? Resources2.Strings.DefaultText();
			// Same vendor order as GetWarnings; only the first vendor's link includes the board
			// product, and unknown vendors get a search link of manufacturer and product.
			string boardLink = vendor.IndexOf(Resources2.Strings.no(), StringComparison.OrdinalIgnoreCase) >= 0
				? Resources2.Strings.oG() + Uri.EscapeDataString(profile.BoardProduct)
				: vendor.IndexOf(Resources2.Strings.nP(), StringComparison.OrdinalIgnoreCase) >= 0
					? Resources2.Strings.of()
					: vendor.IndexOf(Resources2.Strings.np(), StringComparison.OrdinalIgnoreCase) >= 0 || vendor.IndexOf(Resources2.Strings.nQ(), StringComparison.OrdinalIgnoreCase) >= 0
						? Resources2.Strings.oF()
						: vendor.IndexOf(Resources2.Strings.nq(), StringComparison.OrdinalIgnoreCase) >= 0
							? Resources2.Strings.oe()
							: Resources2.Strings.Oz() + Uri.EscapeDataString(profile.BoardManufacturer + Resources2.Strings.go() + profile.BoardProduct + Resources2.Strings.oE());
			rows.Add(new DeviceInfo
			{
				Title = Resources2.Strings.og(),
				Device = string.IsNullOrEmpty(profile.BoardProduct) ? Resources2.Strings.oH() : profile.BoardProduct,
				Detail = profile.BoardManufacturer + Resources2.Strings.oh() + (string.IsNullOrEmpty(profile.BiosVersion) ? Resources2.Strings.OQ() : profile.BiosVersion),
				Status = Resources2.Strings.oI(),
				UpdateTool = Resources2.Strings.oi(),
				Url = boardLink,
				Badge = Resources2.Strings.oJ(),
				IsOutdated = false
			});

			rows.Add(new DeviceInfo
			{
				Title = Resources2.Strings.oj(),
				Device = Resources2.Strings.oK(),
				Detail = string.Concat(new object[] { profile.BoardModel, Resources2.Strings.gg(), profile.BoardInstanceId, Resources2.Strings.aY() }),
				Status = Resources2.Strings.ok(),
				UpdateTool = Resources2.Strings.oL(),
				Url = Resources2.Strings.ol(),
				Badge = Resources2.Strings.oM(),
				IsOutdated = false
			});

			return rows;
		}

		public static string FormatGb(long bytes, int decimals = 0)
		{
			// Divides by 2^30 and formats with a string built by appending decimals to om(), then
			// appends Fk(); 8589934592 bytes is 8 before formatting.
			return (bytes / 1073741824.0).ToString(Resources2.Strings.om() + decimals) + Resources2.Strings.Fk();
		}
	}
}
