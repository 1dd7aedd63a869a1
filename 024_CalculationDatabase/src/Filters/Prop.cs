using System;

namespace Calculation.Database.Filters
{
	/// <summary>
	/// A column of an object or link grid: a property name, or "Link.Property" for a property of the
	/// object a link property points to.
	/// </summary>
	[Serializable]
	public class Prop
	{
		private string name = "";
		private string caption = "";
		private bool linkProp = false;
		private bool isGroup = false;
		private int groupIndex = -1;

		public Prop()
		{
		}

		public Prop(string name, bool linkProp)
			: this(name, name, linkProp)
		{
		}

		public Prop(string name, string caption, bool linkProp)
		{
			this.name = name;
			this.caption = caption;
			this.linkProp = linkProp;
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string Caption
		{
			get { return caption; }
			set { caption = value; }
		}

		/// <summary>
		/// The column shows a property of the link rather than of the object.
		/// </summary>
		public bool LinkProp
		{
			get { return linkProp; }
			set { linkProp = value; }
		}

		public bool IsGroup
		{
			get { return isGroup; }
			set { isGroup = value; }
		}

		public int GroupIndex
		{
			get { return groupIndex; }
			set { groupIndex = value; }
		}

		/// <summary>
		/// The part of Name before the first dot.
		/// </summary>
		public string FirstName
		{
			get
			{
				int i = name.IndexOf('.');
				return i < 0 ? name : name.Substring(0, i);
			}
		}

		/// <summary>
		/// The part of Name after the first dot, "" when there is none.
		/// </summary>
		public string SecondName
		{
			get
			{
				int i = name.IndexOf('.');
				return i < 0 ? "" : name.Substring(i + 1);
			}
		}

		public string KeyFirst
		{
			get { return (linkProp ? "L_" : "") + FirstName; }
		}

		public string KeySecond
		{
			get { return SecondName; }
		}

		public override string ToString()
		{
			return (linkProp ? "L_" : "") + name;
		}
	}
}
