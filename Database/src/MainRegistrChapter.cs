/*
 * Root register chapter. It is abstract and cannot be deleted, and its child chapters are
 * RegistrChapter instances that CreateChapter builds and initializes.
 */
using System;
using System.Runtime.Serialization;
using Service;

namespace Calculation.Database
{
	public class MainRegistrChapter : MainChapter, global::Calculation.Interfaces.IType
	{
		#region IType Members

		int global::Calculation.Interfaces.IType.TypeId
		{
			get { return 4015; }
		}

		#endregion


		
		public override bool Deletable
		{
			get
			{
				return false;
			}
		}
		

		protected MainRegistrChapter(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public MainRegistrChapter()
		{
		}

		public MainRegistrChapter(BaseChapter parent, string type, string caption)
			: base(parent, type, caption)
		{
		}

		/// <summary>
		/// Runs the base initialization first, then sets the type, icon, product id and caption,
		/// replacing whatever the base set.
		/// </summary>
		public override void InitNew()
		{
			base.InitNew();

			this.ChapterType = ChapterType.Abstract;
			this.Type = "Registrs";
			this.ImageSource = ImageResourceLoader.LoadImage(this.GetType(), "Calculation.Database.Icons.box.png");
			ProductId = GuidHelper.MainRegistr;
			this.Caption = "Регистры";
		}

        /// <summary>
        /// The new child has already been through InitNew when it is returned.
        /// </summary>
        public override BaseChapter CreateChapter()
        {
            RegistrChapter rc = new RegistrChapter();
            rc.InitNew();
            return rc;
        }

        public override BaseChapter this[int i]
        {
            get
            {
                return Chapters[i];
            }
            // Assigning anything other than a RegistrChapter is ignored and leaves that slot
            // unchanged.
            set
            {
                if (value is RegistrChapter)
                    Chapters[i] = value as RegistrChapter;
            }
        }
        /// <summary>
        /// This chapter holds no rows of its own, so reloading returns null.
        /// </summary>
        public override ObjectBaseList ReloadRows(DateTime? time)
        {
            return null;
        }
	}
}
