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

		public static CloudPayloadBuilder Build(SystemProfile sys, List<ComponentStatus> tweaks, string ldcCapStatus = "")
		{
			if (sys == null)
			{
				return null;
			}
			CloudPayloadBuilder obj = new CloudPayloadBuilder
			{
				CpuName = (sys.CpuName ?? "").Trim()
			};
			GpuInfo mainGpu = sys.MainGpu;
			obj.GpuName = ((mainGpu != null) ? (mainGpu.Name ?? "").Trim() : "");
			obj.GpuVendor = ((mainGpu != null) ? (mainGpu.Vendor ?? "").Trim() : "");
			obj.CapStatus = (ldcCapStatus ?? "").Trim();
			obj.GpuOcText = ((sys.BoardManufacturer ?? "") + " OC: " + (sys.BoardProduct ?? "")).Trim();
			if (mainGpu != null && mainGpu.ReBarSupported)
			{
				obj.ReBarText = (mainGpu.ReBarEnabled ? ("| ReBAR ON (" + mainGpu.ReBarSizeMb + " MB)") : ("| ReBAR OFF (" + mainGpu.ReBarSizeMb + " MB)"));
			}
			string text = SystemProfile.FormatGb(sys.TotalRamBytes, 0);
			obj.RamText = ((sys.RamConfiguredMhz > 0) ? (text + " x" + sys.RamConfiguredMhz + " MHz") : text);
			obj.RamSpeedText = ((sys.RamRatedMhz > 0) ? (sys.RamRatedMhz + " MHz " + ((sys.RamGeneration > 0) ? ("| " + sys.RamGeneration) : "")) : "");
			if (mainGpu != null && mainGpu.ScreenWidth > 0 && mainGpu.ScreenHeight > 0)
			{
				obj.GpuPowerText = string.Concat(mainGpu.ScreenWidth, "W / ", mainGpu.ScreenHeight, (mainGpu.RefreshRateHz > 0) ? (" Max: " + mainGpu.RefreshRateHz + "W") : "");
			}
			obj.BoardText = (sys.BoardModel ?? "").Trim() + ((sys.BoardInstanceId > 0) ? (" [DPC: " + sys.BoardInstanceId + " us]") : "");
			if (tweaks != null && tweaks.Count > 0)
			{
				int num = 0;
				int num2 = 0;
				List<string> list = new List<string>();
				foreach (ComponentStatus tweak in tweaks)
				{
					if (tweak == null || !tweak.IsDetected)
					{
						continue;
					}
					num2++;
					if (tweak.IsReady)
					{
						num++;
					}
					else if (tweak.IsVisible)
					{
						list.Add(tweak.Name);
					}
				}
				obj.TweakRatio = num + "/" + num2;
				obj.MissingTweaks = ((list.Count > 0) ? string.Join(", ", list.Take(16).ToArray()) : "none");
			}
			return obj;
		}
	}
}
