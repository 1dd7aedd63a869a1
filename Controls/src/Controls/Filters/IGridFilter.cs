/*
 * Contract for a named, captioned filter tied to a chapter type that tests objects and chapters.
 */
using Calculation.Database;

namespace Calculation.Controls.Filters
{
    public interface IGridFilter
    {
        string ChapterType { get; }

        string Caption { get; }

        string Name { get; }

        bool CanShowObject(ObjectBase obj);

        bool CanShowInChapter(string chapterType);
    }
}
