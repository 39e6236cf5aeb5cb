namespace App.Data
{
	public class TweakAuditEntry
	{
		public string TweakName;

		public string Description;

		public string Area;

		public string Verdict;

		public string Reason;

		public bool IsApplied;
	}
}
