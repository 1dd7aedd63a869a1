using System;
using System.Collections.Generic;
using Calculation.Interfaces;

namespace Calculation.Database
{
	/// <summary>
	/// A data collector: gathers the ObjectIds of objects of one chapter type.
	/// </summary>
	[Serializable]
	public class DataCollectorRow : Row, IType
	{
		public new static int TypeId
		{
			get { return 1026; }
		}

		int IType.TypeId
		{
			get { return TypeId; }
		}

		public string CollectedChapterType
		{
			get { return Convert.ToString(this["DataChapter"]); }
			set { this["DataChapter"] = value; }
		}

		public List<Guid> ObjectIds
		{
			get
			{
				List<Guid> ids = new List<Guid>();
				foreach (string s in Convert.ToString(this["DataCollector_Objects"]).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
					ids.Add(new Guid(s));
				return ids;
			}
		}

		/// <summary>
		/// Adds the object's ObjectId; false when it is already there.
		/// </summary>
		public bool AddObject(ObjectBase obj)
		{
			List<Guid> ids = ObjectIds;
			if (ids.Contains(obj.ObjectId))
				return false;
			ids.Add(obj.ObjectId);
			this["DataCollector_Objects"] = string.Join(";", ids.ConvertAll(x => x.ToString()).ToArray());
			return true;
		}

		/// <summary>
		/// Loads the gathered objects; ids that no longer load are skipped.
		/// </summary>
		public ObjectBaseList GetObjects()
		{
			ObjectBaseList list = new ObjectBaseList();
			BaseChapter chapter = Part != null ? Part.FindChapter(CollectedChapterType) : null;
			foreach (Guid id in ObjectIds)
			{
				ObjectBase obj = Connector.LoadObject(id, typeof(ObjectBase), true, ObjectType, chapter) as ObjectBase;
				if (obj != null)
					list.Add(obj);
			}
			return list;
		}
	}
}
