namespace App.Data
{
	/// <summary>The licence server's answer: Responded (server reached), Valid, Message (why refused), PlanName, and a broadcast:
	/// Reference (its id), Note (its text), Detail (its link).</summary>
	public class LicenseCheckResult
	{
		public bool Responded;

		public bool Flag;

		public bool Valid = true;

		public string PlanName = "Free Basic license";

		public string Message = "";

		public string Detail = "";

		public string Note = "";

		public string Reference = "";
	}
}
