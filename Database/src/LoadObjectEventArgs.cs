namespace Calculation.Database
{
	/// <summary>
	/// Аргументы события GetLoadObject
	/// </summary>
	public class LoadObjectEventArgs : System.EventArgs
	{
		private bool handled = false;

		private int id;
		private System.Guid objectId;
		private System.Guid productId;
		private System.DateTime time;
		private BaseChapter chapter;
		private DBObject result;

		public bool Handled { get { return handled; } set { handled = value; } }
		public int Id { get { return id; } set { id = value; } }
		public System.Guid ObjectId { get { return objectId; } set { objectId = value; } }
		public System.Guid ProductId { get { return productId; } set { productId = value; } }
		public System.DateTime Time { get { return time; } set { time = value; } }
		//Глава, если необходимо прочитать объект из базы, так как он был выгружен
		public BaseChapter Chapter { get { return chapter; } set { chapter = value; } }
		//Загруженный объект
		public DBObject Result { get { return result; } set { result = value; } }
	}
}
