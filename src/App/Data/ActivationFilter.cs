using System.Collections.Generic;

namespace App.Data
{
	/// <summary>The live telemetry snapshot of the cloud report (MainWindow.BuildSnapshot). Metric1 CPU %, Metric2 RAM load %,
	/// Metric3-6 RAM used, total, standby and free in GB, Metric7-9 FPS, 1 % low FPS, frame time ms, Metric10 and Count1-4 GPU telemetry,
	/// Count5 processes, Metric11 user CPU seconds, Metric12 DPC + interrupt %, Metric13 background CPU %, Metric14 hard faults, Count6 WHEA
	/// errors in 24 h, Count7 tweak score, Flag GPU OC active, Metric15-18 net test (min, max, avg ping, lower bound),
	/// Text1 game, Text2 its category, Text3 net grade, Text4 best route, Processes the top processes.</summary>
	public class ActivationFilter
	{
		public double Metric1;

		public double Metric2;

		public double Metric3;

		public double Metric4;

		public double Metric5;

		public double Metric6;

		public double Metric7;

		public double Metric8;

		public double Metric9;

		public double Metric10;

		public int Count1;

		public int Count2;

		public int Count3;

		public int Count4;

		public int Count5;

		public double Metric11;

		public double Metric12;

		public double Metric13;

		public double Metric14;

		public int Count6;

		public int Count7;

		public bool Flag;

		public double Metric15;

		public double Metric16;

		public double Metric17;

		public double Metric18;

		public string Text1 = "";

		public string Text2 = "";

		public string Text3 = "";

		public string Text4 = "";

		public List<global::Acceleration.ProcessUsage> Processes = new List<global::Acceleration.ProcessUsage>();
	}
}
