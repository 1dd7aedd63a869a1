/*
 * Turns a caller-supplied predicate into an IGridFilter whose chapter type, name and caption are
 * fixed at construction. CanShowObject hands each object to the predicate, and CanShowInChapter
 * accepts every chapter, so the chapter lists GridFilterManager offers it in depend only on
 * ChapterType.
 */
using System;
using Calculation.Database;
using Calculation.Database.Interfaces;

namespace Calculation.Controls.Filters
{
    public class FuncGridFilter:IGridFilter
    {
        private Predicate<ObjectBase> match;
        private string type;
        private string caption;
        private string name;

        public FuncGridFilter(string type, string name, string caption, Predicate<ObjectBase> match)
        {
            this.type = type;
            this.caption = caption;
            this.match = match;
            this.name = name;
        }

        #region IGridFilter Members

        public string ChapterType
        {
            // An empty type puts the filter in the general group, which GetFilters offers for
            // every chapter.
            get { return type; }
        }

        public string Name
        {
            get { return name; }
        }

        public string Caption
        {
            get { return caption; }
        }

        public bool CanShowObject(ObjectBase obj)
        {
            // The predicate is evaluated again on every call; no result is cached.
            return match(obj);
        }

        #endregion

        public override string ToString()
        {
            return Caption;
        }

        public bool CanShowInChapter(string chapter)
        {
            return true;
        }
    }
}
