/*
 * Carries a request for a missing object. The constructor records the requesting object, the
 * wanted ObjectId, its IdType, the property name and the chapter, and a handler answers by setting
 * ReturnedObject, NeedId and Handled. NeedId starts at 0 and OldValue at null until someone sets
 * them.
 */
using System;

namespace Calculation.Database
{
	public class NeedObjectEventArgs:EventArgs
	{
		BaseChapter chapter;
		string propName;
		Guid needObjectId;
		int needId=0;
		IdType idType;
		public NeedObjectEventArgs(object obj,Guid needObjectId,IdType idType,string propName,BaseChapter chapter)
		{
			this.obj=obj;
			this.needObjectId=needObjectId;
			this.idType=idType;
			this.propName=propName;
			this.chapter=chapter;
		}
		public BaseChapter Chapter
		{
			get{return chapter;}
			set{chapter=value;}
		}
		public string PropertyName{get{return propName;}}
		public int NeedId
		{
			get{return needId;}
			set{needId=value;}
		}
		public Guid NeedObjectId{get{return needObjectId;}}
		public IdType IdType{get{return idType;}}
		bool handled=false;
		public bool Handled
		{
			get{return handled;}
			set{handled=value;}
		}
		object obj;
		public object Object
		{
			get{return obj;}
		}
		DBObject retobj;
		public DBObject ReturnedObject
		{
			get { return retobj; }
			set { retobj = value; }
		}
		object oldValue;
		/// <summary>
		/// Получает значение параметра, которое имело перед изменением
		/// </summary>
		public object OldValue
		{
			get => oldValue;
			set => oldValue = value;
		}
	}
}
