using System.Collections.Generic;
using System.Linq;

namespace App.Data
{
	public class CloudPayloadBuilder
	{
		public string CpuName = "";

		public string GpuName = "";

		public string RamText = "";

		public string GpuPowerText = "";

		public string BoardText = "";

		public string TweakRatio = "";

		public string GpuVendor = "";

		public string CapStatus = "";

		public string GpuOcText = "";

		public string ReBarText = "";

		public string RamSpeedText = "";

		public string MissingTweaks = "";

		public static CloudPayloadBuilder Build(SystemProfile sys, List<ComponentStatus> tweaks, string planName = "")
		{
			if (sys == null)
			{
				return null;
			}
			CloudPayloadBuilder payload = new CloudPayloadBuilder
			{
				CpuName = (sys.CpuName ?? "").Trim()
			};
			GpuInfo mainGpu = sys.MainGpu;
			payload.GpuName = ((mainGpu != null) ? (mainGpu.Name ?? "").Trim() : "");
			payload.GpuVendor = ((mainGpu != null) ? (mainGpu.Vendor ?? "").Trim() : "");
			payload.CapStatus = (planName ?? "").Trim();
			payload.GpuOcText = ((sys.BoardManufacturer ?? "") + " OC: " + (sys.BoardProduct ?? "")).Trim();
			if (mainGpu != null && mainGpu.ReBarSupported)
			{
				payload.ReBarText = (mainGpu.ReBarEnabled ? ("| ReBAR ON (" + mainGpu.ReBarSizeMb + " MB)") : ("| ReBAR OFF (" + mainGpu.ReBarSizeMb + " MB)"));
			}
			string ram = SystemProfile.FormatGb(sys.TotalRamBytes, 0);
			payload.RamText = ((sys.RamConfiguredMhz > 0) ? (ram + " x" + sys.RamConfiguredMhz + " MHz") : ram);
			payload.RamSpeedText = ((sys.RamRatedMhz > 0) ? (sys.RamRatedMhz + " MHz " + ((sys.RamGeneration > 0) ? ("| " + sys.RamGeneration) : "")) : "");
			if (mainGpu != null && mainGpu.ScreenWidth > 0 && mainGpu.ScreenHeight > 0)
			{
				payload.GpuPowerText = string.Concat(mainGpu.ScreenWidth, "W / ", mainGpu.ScreenHeight, (mainGpu.RefreshRateHz > 0) ? (" Max: " + mainGpu.RefreshRateHz + "W") : "");
			}
			payload.BoardText = (sys.BoardModel ?? "").Trim() + ((sys.BoardInstanceId > 0) ? (" [DPC: " + sys.BoardInstanceId + " us]") : "");
			if (tweaks != null && tweaks.Count > 0)
			{
				int applied = 0;
				int detected = 0;
				List<string> missing = new List<string>();
				foreach (ComponentStatus tweak in tweaks)
				{
					if (tweak == null || !tweak.IsDetected)
					{
						continue;
					}
					detected++;
					if (tweak.IsReady)
					{
						applied++;
					}
					else if (tweak.IsVisible)
					{
						missing.Add(tweak.Name);
					}
				}
				payload.TweakRatio = applied + "/" + detected;
				payload.MissingTweaks = ((missing.Count > 0) ? string.Join(", ", missing.Take(16).ToArray()) : "none");
			}
			return payload;
		}
	}
}
