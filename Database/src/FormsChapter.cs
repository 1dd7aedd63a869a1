/*
 * Models the chapter tree for data forms. BaseFormsChapter lists DataForm rows loaded through a
 * chapter query and can nest further chapters of its own class. MainFormsChapter is the
 * non-deletable root, and its InitNew fills in its type, icon, product id and caption.
 * FormulaFormsChapter and ObjectTypeFormsChapter are non-deletable branches for FormulaForm and
 * ObjectTypeForm rows; they accept only subchapters of their own class and resolve IChapter to the
 * topmost ancestor of that class. Each class returns its own constant IType.TypeId.
 */
#define SERVER
#undef LIGHT
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Calculation.Database
{
    using Interfaces;
    using global::Service;
    using Calculation.Database.Service;
    
    /// <summary>
    /// Subclasses override GetDataType and CreateSubChapter together, so a chapter and the
    /// subchapters it creates describe the same kind of form.
    /// </summary>
    [Serializable]
    public class BaseFormsChapter : BaseChapter, Calculation.Interfaces.IType, ISubChapter
    {
        public override void InitNew()
        {
            base.InitNew();
        }
        #region Constructors
        public BaseFormsChapter() : base()
        {
        }

        #region IType Members
        int Calculation.Interfaces.IType.TypeId
        {
            get { return 4014; }
        }

        #endregion
        #region Serialize
        /// <summary>
        /// This class adds no fields, so all state is restored by the BaseChapter deserialization
        /// constructor.
        /// </summary>
        protected BaseFormsChapter(SerializationInfo info, StreamingContext context) : 
            base(info, context)
        {
        }
        #endregion
        public BaseFormsChapter(BaseChapter parent, string type, string caption) : 
            base(parent, type,caption)
        {
        }
        #endregion
        public override Type GetDataType()
        {
            return typeof(DataForm);
        }

        public override bool CanCreateSubChapter()
        {
            return true;
        }
        /// <summary>
        /// Subchapters are plain BaseFormsChapter instances, so subchapters of MainFormsChapter
        /// also hold DataForm rows and do not run MainFormsChapter.InitNew.
        /// </summary>
        public override BaseChapter CreateSubChapter()
        {
            return new BaseFormsChapter();
        }

        public override ObjectBaseList GetRows()
        {
            return base.GetRows();
        }
        /// <summary>
        /// Builds a chapter query for this chapter through QueryCommands.GetChapterQuery, and the
        /// query loads the rows itself.
        /// </summary>
        public override ObjectBaseList GetRows(bool showBaseVersions, bool showHaveParent, bool showActualVersions, DateTime? time, IGridDBFilter filter, ObjectType objectType = ObjectType.Normal)
        {
            var query = QueryCommands.GetChapterQuery(this, false, true, true);
            return query.LoadRows();
        }

        #region ISubChapter Members

        IChapter ISubChapter.IChapter
        {
            get
            {
                return IChapter as IChapter;
            }
        }


        #endregion
    }


    [Serializable]
    public class MainFormsChapter : BaseFormsChapter, IChapter, Calculation.Interfaces.IType
    {
        
        /// <summary>
        /// base.InitNew runs first, so the values set here override any defaults it assigns.
        /// </summary>
        public override void InitNew()
        {
            base.InitNew();
            ChapterType = ChapterType.Abstract;
            Type = "Forms";
            ImageSource = ImageResourceLoader.LoadImage(this.GetType(), "Calculation.Database.Icons.form_blue.png");
            ProductId = GuidHelper.Forms;
            Caption = "Формы данных";
        }




        #region Serialize
        protected MainFormsChapter(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion
        #region Constructors
        public MainFormsChapter()
            : base()
        {
        }
        public MainFormsChapter(BaseChapter parent, string type, string caption)
            : base(parent, type, caption)
        {
        } 
        #endregion
        #region IType Members

        int Calculation.Interfaces.IType.TypeId
        {
            get { return 4010; }
        }

        #endregion
        
        /// <summary>
        /// ReadOnly(true) only makes Type read-only in property grids; the setter still passes
        /// values to the base, which InitNew relies on to set "Forms".
        /// </summary>
        [ReadOnly(true)]
        public override string Type
        {
            get
            {
                return base.Type;
            }
            set
            {
                base.Type = value;
            }
        }

        #region IChapter Members

        /// <summary>
        /// The root forms chapter can never be deleted.
        /// </summary>
        public override bool Deletable
        {
            get { return false; }
        }

        #endregion
    }

    /// <summary>
    /// Refuses new top-level chapters, since CanCreateChapter is false and CreateChapter returns
    /// null, but allows subchapters of its own class that hold FormulaForm rows.
    /// </summary>
    public class FormulaFormsChapter : BaseFormsChapter, IChapter, Calculation.Interfaces.IType
    {

        #region Serialize
        protected FormulaFormsChapter(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion

        
        #region Constructors
        public FormulaFormsChapter()
            : base()
        {
        }
        public FormulaFormsChapter(BaseChapter parent, string type, string caption)
            : base(parent, type, caption)
        {
        }
        #endregion

        #region IType Members

        int Calculation.Interfaces.IType.TypeId
        {
            get { return 4052; }
        }

        #endregion
        #region IChapter Members

        public override bool Deletable
        {
            get { return false; }
        }

        public override BaseChapter CreateChapter()
        {
            return null;
        }

        #endregion
        public override Type GetDataType()
        {
            return typeof(FormulaForm);
        }

        public override BaseChapter CreateSubChapter()
        {
            return new FormulaFormsChapter();
        }
        /// <summary>
        /// Walks up the parent chain while the parent is also a FormulaFormsChapter and returns the
        /// highest such chapter. For example, with Main → A → B → C where A, B and C are
        /// FormulaFormsChapter, C.IChapter moves to B, then to A, and stops because Main is not
        /// one, returning A.
        /// </summary>
        public override BaseChapter IChapter
        {
            get 
            {
                FormulaFormsChapter tmp = this;
                while(tmp.ParentChapter is FormulaFormsChapter && tmp!=null)
                {
                    tmp = tmp.ParentChapter as FormulaFormsChapter;
                }
                if (tmp == null) return this;
                return tmp;

            }
        }
        public override bool CanCreateChapter()
        {
            return false;
        }

        public override bool CanCreateSubChapter()
        {
            return true;
        }
    }
    /// <summary>
    /// Mirrors FormulaFormsChapter for ObjectTypeForm rows: it creates no new chapters, only
    /// subchapters of its own class, and walks the parent chain the same way.
    /// </summary>
    public class ObjectTypeFormsChapter : BaseFormsChapter, IChapter, Calculation.Interfaces.IType
    {

        #region Serialize
        protected ObjectTypeFormsChapter(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion


        #region Constructors
        public ObjectTypeFormsChapter()
            : base()
        {
        }
        public ObjectTypeFormsChapter(BaseChapter parent, string type, string caption)
            : base(parent, type, caption)
        {
        }
        #endregion

        #region IType Members

        int Calculation.Interfaces.IType.TypeId
        {
            get { return 4011; }
        }

        #endregion
        #region IChapter Members

        public override bool Deletable
        {
            get { return false; }
        }

        public override BaseChapter CreateChapter()
        {
            return null;
        }

        #endregion
        public override Type GetDataType()
        {
            return typeof(ObjectTypeForm);
        }

        public override BaseChapter CreateSubChapter()
        {
            return new ObjectTypeFormsChapter();
        }
        /// <summary>
        /// Returns the highest ancestor in an unbroken run of ObjectTypeFormsChapter parents; a
        /// chapter whose parent is of another class returns itself.
        /// </summary>
        public override BaseChapter IChapter
        {
            get
            {
                ObjectTypeFormsChapter tmp = this;
                while (tmp.ParentChapter is ObjectTypeFormsChapter && tmp != null)
                {
                    tmp = tmp.ParentChapter as ObjectTypeFormsChapter;
                }
                if (tmp == null) return this;
                return tmp;

            }
        }
        public override bool CanCreateChapter()
        {
            return false;
        }

        public override bool CanCreateSubChapter()
        {
            return true;
        }
    }
}
