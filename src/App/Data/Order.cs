namespace App.Data
{
	public class Order
	{
		public string Name;

		public string Alias;

		public string Title;

		public string Subtitle;

		public string Category;

		public string Tag;

		public RowKind Details;
	}
}
