namespace Service
{
	/// <summary>
	/// Summary description for ChapterTypes.
	/// </summary>
	public class ChapterTypes
	{
		public ChapterTypes()
		{
		}

		//отображаются во всех списках, но не свои
		public static string AllCh = "AllCh";
		//свои
		public static string Main = "Main";
		//свои + все AllOper
		public static string AllOper = "AllOper";
		//отображаются во всех списках, но одна на тип
		public static string AllPocup = "AllPocup";
		//свои, но без входящих и потомков
		public static string Othodi = "Othodi";
		//свои, но без выходящих и потомков, а в выходящих только те, которые не ссылаются на Otodi
		public static string Izdelie = "Izdelie";
		//свои, но без входящих
		public static string Zakaz = "Zakaz";
	}
}
