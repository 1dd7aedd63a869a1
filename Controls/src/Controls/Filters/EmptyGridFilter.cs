/*
 * A catch-all grid filter that accepts every object in every chapter. Its empty ChapterType files
 * it under the manager's general group, and GetFilters always puts a new instance of it at the top
 * of each list.
 */
using Calculation.Database;

namespace Calculation.Controls.Filters
{
    public class EmptyGridFilter : IGridFilter
    {
        #region IGridFilter Members

        public string ChapterType
        {
            get { return string.Empty; }
        }

        public string Caption
        {
            get { return "Все объекты"; }
        }

        public bool CanShowObject(ObjectBase obj)
        {
            return true;
        }

        #endregion

        public bool CanShowInChapter(string chapter)
        {
            return true;
        }

        public override string ToString()
        {
            return Caption;
        }

        public string Name
        {
            get { return "EmptyGridFilter"; }
        }
    }
}
