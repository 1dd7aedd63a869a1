/*
 * Defines the chapter that stores signatures and the row type for them. SignChapter sets its type,
 * caption, edit mode and product id when created. It names SignRow as its row type and adds two
 * link properties, one pointing at the signed-graph chapter and one at the users chapter. SignRow
 * reads and writes those links as typed properties, and maps the signed object and the sign time
 * onto the row's own Document and CreationTime. CanSignObj accepts any Row.
 */
using System;
using Calculation.Interfaces;
using Calculation.Service;
using System.Xml.Serialization;
using System.IO;
using Service;

namespace Calculation.Database
{
    /// <summary>
    /// Chapter holding signature rows; a signature links to a signed column (SignedGraph) and to
    /// the user who signed (Signer).
    /// </summary>
    public class SignChapter : ChapterElement, IType, IUpdatableChapter
    {
        public SignChapter()
        {            
        }

        public override void InitNew()
        {
            base.InitNew();
            // Update has an empty body, so this call changes nothing; the two link properties are
            // added in LoadDefaultProperties.
            Update();
            this.ChapterEditMode = EditMode.InBase;
            this.Type = "Signs";
            this.Caption = "Подписи";
            this.ProductId = GuidHelper.Signs;
        }

        public override Type GetDataType()
        {
            // Reports SignRow as this chapter's row type, which is what gives typed access to
            // SignedGraph and Signer.
            return typeof(SignRow);
        }

        #region IType Members
        int IType.TypeId
        {
            get
            {
                return 4033;
            }
        }
        #endregion



        /// <summary>
        /// Always returns an empty list.
        /// </summary>
        public ObjectBaseList GetObjSigns(ObjectBase obj)
        {
            return new ObjectBaseList();
        }

        public bool CanSignObj(ObjectBase obj)
        {
            // Any Row passes, SignRow included; every other ObjectBase, and null, returns false.
            if (obj is Row) //Любые row можно подписывать.
            {
                return true;
            }
            return false;
        }

        public void Update()
        {
        }

        /// <summary>
        /// Adds the two link properties only when they are missing, so it can run repeatedly on the
        /// same chapter.
        /// </summary>
        public override bool LoadDefaultProperties()
        {
            if (Properties["SignedGraph"] == null)
            {
                PropertyTemplate pt = new PropertyTemplate("SignedGraph", "Подписываемая графа");
                pt.Type = PropertyType.Link;
                pt.PropChapterGuid = GuidHelper.SignGraphs.ToString();
                Properties.Add(pt);
            }

            if (Properties["Signer"] == null)
            {
                PropertyTemplate pt = new PropertyTemplate("Signer", "Подписавший");
                pt.Type = PropertyType.Link;
                pt.PropChapterGuid = GuidHelper.Users.ToString();
                Properties.Add(pt);
            }

            // The base method runs after the two properties are in place, and its result is what
            // this method returns.
            return base.LoadDefaultProperties();
        }
    }

    public class SignRow : Row, IType
    {
        public SignRow()
        {
        }
        #region IType Members
        int IType.TypeId
        {
            get
            {
                return TypeId;
            }
        }

        /// <summary>
        /// Hides Row's TypeId with new. The explicit IType.TypeId above returns this value, so both
        /// the interface and SignRow.TypeId give 1028.
        /// </summary>
        public static new int TypeId
        {
            get
            {
                return 1028;
            }
        }
        #endregion

        /// <summary>
        /// The signed object is kept in Document and the sign time in CreationTime, not in separate
        /// fields.
        /// </summary>
        public ObjectBase SignedObj
        {
            get
            {
                return this.Document;
            }
            set
            {
                this.Document = value;
            }
        }

        public Row SignedGraph
        {
            get
            {
                // The cast throws if the stored value is something other than a Row; a null value
                // comes back as null.
                return (Row)this["SignedGraph"];
            }
            set
            {
                this["SignedGraph"] = value;
            }
        }

        public Row Signer
        {
            get
            {
                return (Row)this["Signer"];
            }
            set
            {
                this["Signer"] = value;
            }
        }

        public DateTime SignTime
        {
            get
            {
                return this.CreationTime;
            }
            set
            {
                // Setting the sign time overwrites the row's CreationTime, because the two are the
                // same field.
                this.CreationTime = value;
            }
        }

        public override void InitNew()
        {
            base.InitNew();
        }

        public override void Create(bool edit)
        {
            base.Create(edit);
        }
    }
}
