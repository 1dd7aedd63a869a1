/*
 * Database structure updates scoped by part id: linking a parent chapter type to a child chapter
 * type, creating one table for a chapter Guid, and checking in everything for that chapter.
 */
using System;

namespace Calculation.Interfaces
{
	public interface IDBUpdaterService
	{
		void SetLinksAbstract(int partid, string parentChapterType, string childChapterType);
		
		void CreateOneTable(int partid, Guid chapterId);

		void CheckInAll(int partid, Guid chapterId);
	}
}
