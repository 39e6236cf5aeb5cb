namespace App.Data
{
	public class Annotation
	{
		public string Author;

		public string Source;

		public string Note;

		public string Reference;

		public string Comment;

		public bool Verified;
	}
}
