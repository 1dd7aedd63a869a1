namespace Calculation.Database.Interfaces
{
	/// <summary>
	/// UI service that lets the user select objects.
	/// </summary>
	public interface ISelectObjectService
	{
		ObjectBase SelectObject(ObjectBaseList objs, string dialogCaption);
		ObjectBaseList SelectObjects(ObjectBaseList objs, string dialogCaption, bool selectionInorder);
		ObjectBase SelectObject(BaseChapter chapter, bool showAdd, out bool retry, string dialogCaption);
		ObjectBase SelectObject(BaseChapter chapter, bool selectVersion, string dialogCaption);
		ObjectBaseList SelectObjects(BaseChapter chapter, string dialogCaption, bool selectionInorder);
		ObjectBase SelectObject(BaseChapterList chapters, bool selectVersion, string dialogCaption);
		ObjectBaseList SelectObjects(BaseChapterList chapters, string dialogCaption, bool selectionInorder);
	}
}
