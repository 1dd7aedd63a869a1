/*
 * Presents one chapter as a property of a LinkTemplateList. The property is named, labelled and
 * described by the chapter's Type and sits in a fixed category. Its value is the list's link
 * template found by the chapter's ProductId.
 */
using System;
using System.ComponentModel;

namespace Calculation.Database.Service
{
	/// <summary>
	/// Класс, описывающий отображение параметра метаинформации
	/// </summary>
	class LinkTemplateDescriptor : PropertyDescriptor
	{
		LinkTemplateList obj;
		BaseChapter chap;
		public LinkTemplateDescriptor(LinkTemplateList obj, BaseChapter chap)
			: base(chap.Type, null)
		{
			this.chap = chap;
			this.obj = obj;
		}

		public override Type ComponentType
		{
			get { return typeof(LinkTemplateList); }
		}

		public override AttributeCollection Attributes
		{
			get
			{
				return CreateAttributeCollection();
			}
		}

		public override Type PropertyType
		{
			get { return typeof(LinkTemplate); }
		}

		public override bool IsReadOnly
		{
			get { return false; }
		}

		public override bool CanResetValue(object component)
		{
			return false;
		}

		/// <summary>
		/// Casts component to LinkTemplateList, so any other component type becomes null and the
		/// call throws; the false argument goes to FindByChildChapterId unchanged.
		/// </summary>
		public override object GetValue(object component)
		{
			return (component as LinkTemplateList).FindByChildChapterId(chap.ProductId,false);
		}

		public override void ResetValue(object component)
		{
		}

		/// <summary>
		/// Stores nothing. With ResetValue also empty, edits through this descriptor leave the list
		/// unchanged even though IsReadOnly is false.
		/// </summary>
		public override void SetValue(object component, object value)
		{
		}

		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}
		public override string Name
		{
			get { return chap.Type; }
		}

		public override string DisplayName
		{
			get { return chap.Type; }
		}

		public override string Description
		{
			get { return chap.Type; }
		}

		public override string Category
		{
			get { return "Свойства"; }
		}

		public override bool IsBrowsable
		{
			get
			{
				return true;
			}
		}
	}
}
