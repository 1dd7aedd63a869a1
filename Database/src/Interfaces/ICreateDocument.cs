namespace Calculation.Database.Interfaces
{
	/// <summary>
	/// Chapter or form script that creates documents of a chapter for objects.
	/// </summary>
	public interface ICreateDocument
	{
		Row CreateDocument(ChapterElement docType, ObjectBase obj);
		ObjectBaseList CreateDocuments(ChapterElement docType, ObjectBaseList objects);
	}
}
