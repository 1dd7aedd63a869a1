/*
 * Defines a folder-like chapter that groups ChapterElement children and holds no rows of its own.
 * It can create chapters but not subchapters, and reloading its rows yields null. It also reports
 * a fixed IType id and loads its icon lazily from an embedded resource.
 */
namespace Calculation.Database
{
	using System;

    using global::Service;	

    using Calculation.Interfaces;

	[System.Serializable]
	public class FolderChapter: BaseChapter, IType
	{
                public FolderChapter() {}
                protected FolderChapter(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
                {}

                #region IType interface
                int IType.TypeId
                {
                        get { return 4013; }
                }
                #endregion

		public FolderChapter(BaseChapter parent):
			base(parent)
		{
		}
		
		public FolderChapter(BaseChapter parent, string type, string caption):
			base(parent, type, caption)
		{}
		
		/// <summary>
		/// Besides calling the base constructor, it appends itself to the parent's Chapters when a
		/// parent is set and addToParent is true.
		/// </summary>
		public FolderChapter(BaseChapter parent, string type, string caption, bool addToParent):
			base(parent, type, caption)
		{
			if (ParentChapter != null && addToParent)
				ParentChapter.Chapters.Add(this);
		}
		
		/// <summary>
		/// New children of a folder are ChapterElement instances created without a parent.
		/// </summary>
		public override BaseChapter CreateChapter()
		{
			return new ChapterElement();
		}
		
		public override ObjectBaseList ReloadRows(Nullable<DateTime> time)
		{
			return null;
		}

                public override BaseChapter CreateSubChapter()
                {
                        return null;
                }

                public override bool CanCreateChapter()
                {
                    return true;
                }

                public override bool CanCreateSubChapter()
                {
                    return false;
                }
		
		public override string Type
		{
                    get {return base.Type;}
                    set {base.Type = value;}
		}
		
		public override byte[] ImageSource
		{
                    get{
                        // Loads the icon only while the stored image is null, then keeps it in the
                        // base property so later reads reuse it.
                        if (base.ImageSource == null)
                            base.ImageSource = ImageResourceLoader.LoadImage(this.GetType(),
                                "Calculation.Database.Icons.Database.Icons.folderChapter.png");
                        return base.ImageSource;
                    }
                    set { base.ImageSource = value;}
		}
	}
}
