namespace App.Data
{
	public class Recommendation
	{
		public string Title;

		public string Advice;

		public string Reason;

		public string Area;

		public string TweakName;

		public string Fix;

		public RowKind Priority;
	}
}
