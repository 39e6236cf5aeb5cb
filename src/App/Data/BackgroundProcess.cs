namespace App.Data
{
	public class BackgroundProcess
	{
		public string Name;

		public double CpuSeconds;

		public long MemoryMb;

		public int SampleCount;
	}
}
