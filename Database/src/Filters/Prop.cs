using System;
using System.Collections.Generic;

namespace Calculation.Database.Filters
{
	/// <summary>
	/// A column of an object or link grid: a property name, or "Link.Property" for a property of the
	/// object a link property points to. Its key is the name with ".O" for an object property or
	/// ".L" for a link property.
	/// </summary>
	[Serializable]
	public class Prop
	{
		private string name = "";
		private string caption = "";
		private bool linkProp = false;
		private bool isGroup = false;
		private int groupIndex = -1;
		private bool field = false;
		private bool visible = true;
		private double width = 1.0;
		private FrozenType frozen = FrozenType.None;
		private bool? bold = null;
		private bool? enableEdit = null;
		private int index = 0;
		private int level = 0;
		private SumType sumType = SumType.None;
		private SummaryFunction summaryItemType = SummaryFunction.Sum;
		private string summaryDisplayFormat = "{0}";

		public Prop()
		{
		}

		public Prop(string name)
			: this(name, false)
		{
		}

		/// <summary>
		/// A column with no caption of its own: the grid shows the property's caption.
		/// </summary>
		public Prop(string name, bool linkProp)
			: this(name, "", linkProp)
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
		/// The column shows a property of the object's class rather than a section property.
		/// </summary>
		public bool Field
		{
			get { return field; }
			set { field = value; }
		}

		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}

		/// <summary>
		/// Above 1 a fixed width in pixels, 1 or less a share of the free width.
		/// </summary>
		public double Width
		{
			get { return width; }
			set { width = value; }
		}

		public FrozenType Frozen
		{
			get { return frozen; }
			set { frozen = value; }
		}

		/// <summary>
		/// Bold or regular cell text; null keeps the row's style.
		/// </summary>
		public bool? Bold
		{
			get { return bold; }
			set { bold = value; }
		}

		/// <summary>
		/// Whether the cell can be edited; null follows the grid.
		/// </summary>
		public bool? EnableEdit
		{
			get { return enableEdit; }
			set { enableEdit = value; }
		}

		/// <summary>
		/// Which of the grid's rows the column reads its link from; 0 is the row itself.
		/// </summary>
		public int Index
		{
			get { return index; }
			set { index = value; }
		}

		/// <summary>
		/// The line of a band the column is shown in.
		/// </summary>
		public int Level
		{
			get { return level; }
			set { level = value; }
		}

		public SumType SumType
		{
			get { return sumType; }
			set { sumType = value; }
		}

		public SummaryFunction SummaryItemType
		{
			get { return summaryItemType; }
			set { summaryItemType = value; }
		}

		public string SummaryDisplayFormat
		{
			get { return summaryDisplayFormat; }
			set { summaryDisplayFormat = value; }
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

		public string Key
		{
			get { return ToString(); }
		}

		/// <summary>
		/// The key of the first part of Name.
		/// </summary>
		public string KeyFirst
		{
			get { return FirstName + (linkProp ? ".L" : ".O"); }
		}

		/// <summary>
		/// The key of the second part of Name: always a property of an object, ".O" when there is
		/// none.
		/// </summary>
		public string KeySecond
		{
			get { return SecondName + ".O"; }
		}

		/// <summary>
		/// The position of the entry with the same key in list, -1 when there is none.
		/// </summary>
		public int IndexOf(List<Prop> list)
		{
			string key = ToString();
			return list.FindIndex(p => p.ToString() == key);
		}

		public bool Contains(List<Prop> list)
		{
			return IndexOf(list) != -1;
		}

		internal Prop Copy()
		{
			return (Prop)MemberwiseClone();
		}

		public override string ToString()
		{
			return name + (linkProp ? ".L" : ".O");
		}
	}
}
