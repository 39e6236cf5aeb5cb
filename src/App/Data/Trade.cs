namespace App.Data
{
	public class Trade
	{
		public string Symbol;

		public double Price;

		public long Volume;

		public int Quantity;
	}
}
