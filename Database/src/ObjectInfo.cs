/*
 * Keeps a serializable snapshot of an ObjectBase's identity (Id, ObjectId, ProductId, Caption,
 * Code, ChapterId, PartId) and can reach the live object again. The object reference is not
 * serialized, and Object reloads it from the chapter found through PartId and ChapterId. As a
 * DynamicObject, it routes dynamic member reads and writes to the object's properties when the
 * chapter element defines a property of that name. Equality and hashing use ObjectId only.
 */
using System;
using System.Dynamic;

namespace Calculation.Database
{
	[Serializable]
    public class ObjectInfo : DynamicObject
	{
		[NonSerialized]
		ObjectBase obj=null;
		public ObjectInfo(ObjectBase obj)
		{
			// A null obj leaves every field at its default, so the info reports Empty.
			if (obj != null)
			{
				this.obj = obj;
				Id = obj.Id;
				ObjectId = obj.ObjectId;
				ProductId = obj.ProductId;
				Caption = obj.Caption;
                // Code is copied only for a Row whose chapter element defines a Code property;
                // otherwise it stays an empty string.
                if (obj is Row && (obj as Row).ChapterElement.Properties["Code"]!=null)
                    Code = (string)(obj as Row)["Code"];
                ChapterId = obj.ChapterId;
                PartId = obj.PartId;

            }
		}

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            ///Свойство объекта
            if (ChapterElement != null && ChapterElement.Properties[binder.Name] != null)
            {
                (Object as IElementWithProperties)[binder.Name] = value;
                return true;
            }
            else
                return base.TrySetMember(binder, value);
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            ///Свойство объекта
            if (ChapterElement != null && ChapterElement.Properties[binder.Name] != null)
            {
                result = (Object as IElementWithProperties)[binder.Name];
                return true;
            }
            else
                return base.TryGetMember(binder, out result);
        }


        public bool Empty
		{
			get {return objectId==Guid.Empty;}
		}
		public ObjectBase Object
		{
			get 
			{
				// The object is loaded only while obj is null and the chapter resolves; if loading
				// yields null, every later access tries again.
				if(obj==null && Chapter!=null)
				{
					obj=Chapter.LoadObject(objectId) as ObjectBase;
				}
				return obj;
			}
		}
		public static bool operator==(ObjectInfo a,ObjectInfo b)
		{
			// Two null references are equal, and two infos with the same ObjectId are equal,
			// including two Empty ones.
			if (object.ReferenceEquals(a, b))
			{
				return true;
			}

			//  If one is null, but not both, return false.
			if (((object)a == null) || ((object)b == null))
			{
				return false;
			}


            return a.Equals(b);
		}
		public static bool operator!=(ObjectInfo a,ObjectInfo b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			ObjectInfo r = obj as ObjectInfo;
			if (r != null)
				return r.ObjectId == ObjectId;
			else
				return base.Equals(obj);
		}
		public override int GetHashCode()
		{
			return ObjectId.GetHashCode();
		}
		public override string ToString()
		{
			return Caption;
		}
		public BaseChapter Chapter
		{
			get
			{
				// The chapter is looked up again on every access rather than stored, and
				// ChapterElement and Object both go through this lookup.
				return Part.FindPart(partId).FindChapter(ChapterId);
			}
		}
		public ChapterElement ChapterElement
		{
			get
			{
				if (Chapter != null)
					return Chapter.IChapter as ChapterElement;
				else
					return null;
			}
		}
		int id=0;
		public int Id
		{
			get{return id;}
			set{id=value;}
		}
		Guid objectId=Guid.Empty;
		public Guid ObjectId
		{
			get{return objectId;}
			set{objectId=value;}
		}
		string caption="";
		public string Caption
		{
			get{return caption;}
			set{caption=value;}
		}
		string code="";
		public string Code
		{
			get{return code;}
			set{code=value;}
		}
		Guid productId=Guid.Empty;
		public Guid ProductId
		{
			get{return productId;}
			set{productId=value;}
		}

		int partId=-1;
		public int PartId
		{
			get{return partId;}
			set{partId=value;}
		}
		Guid chapterId=Guid.Empty;
		public Guid ChapterId
		{
			get{return chapterId;}
			set{chapterId=value;}
		}
	}
}
