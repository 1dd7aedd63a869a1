/*
 * Supplies an object editor whose time is always IxsafenDateTime.MaxTime and whose chapter list
 * holds the active part's "Oper" chapter, or is empty when the schema has no such chapter.
 */
using System;
using Calculation.Database;
using Service;
using Calculation.Controls;

namespace Reports.Plugin
{
    class OperationEditor : ObjectBaseEditor
    {
        protected override DateTime GetTime(ObjectBase obj)
        {
            return IxsafenDateTime.MaxTime;
        }

        protected override BaseChapterList GetChapters(ObjectBase obj)
        {
            BaseChapterList chapters = new BaseChapterList();
            BaseChapter chapter = DataSchema.Instance.ActivePart.FindChapter("Oper");
            if (chapter != null)
                chapters.Add(chapter);
            return chapters;
        }
    }
}
