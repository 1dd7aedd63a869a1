/*
 * Defines a chapter whose children can only be further SubChapter instances: it refuses to create
 * ordinary chapters. It exposes its enclosing ChapterElement to callers through ISubChapter.
 */
using Calculation.Interfaces;

namespace Calculation.Database
{
    [System.Serializable]
    public class SubChapter : Chapter, Calculation.Database.ISubChapter, IType
    {
        public SubChapter()  {}
        protected SubChapter(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {}

		public SubChapter(BaseChapter parent):
			base(parent)
		{
		}

        public SubChapter(BaseChapter parent, string type, string caption):
            base(parent, type, caption)
        {}

        public SubChapter(BaseChapter parent, string type, string caption, bool addToParent):
            base(parent, type, caption)
        {
            // Also adds itself to the parent's Chapters when there is a parent and addToParent is
            // true.
            if (ParentChapter != null && addToParent)
                ParentChapter.Chapters.Add(this);
        }
		
		#region IType interface
        int IType.TypeId
        {
            get { return 4003; }
        }
        #endregion
		
		public override BaseChapter CreateChapter()
		{
			return null;
		}


                public override BaseChapter CreateSubChapter()
		{
			// The new SubChapter gets no parent here; InitNew is called on it before it is
			// returned.
			SubChapter subChapter = new SubChapter();
			subChapter.InitNew();
			return subChapter;
		}

                public override bool CanCreateChapter()
                {
                    return false;
                }

                public override bool CanCreateSubChapter()
                {
                    return true;
                }
		
		public override string Type
		{
			get { return base.Type; }
			set { base.Type = value; }
		}
		
		IChapter ISubChapter.IChapter
		{
			// Resolves to the nearest ChapterElement found by Chapter.ChapterElement, which is
			// null when no element encloses this subchapter.
			get {return ChapterElement; }
		}
		
		
    }
}
