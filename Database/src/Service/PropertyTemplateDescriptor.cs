/*
 * Exposes one named entry of a PropertyTemplateList as a property in a property editor. The name
 * given to the constructor serves as name, display name and description, and GetValue reads the
 * template through the list's indexer. Writes and resets do nothing, the value is never
 * serialized, and the property always shows under "Свойства".
 */
using System;
using System.ComponentModel;

namespace Calculation.Database.Service
{
	/// <summary>
	/// Класс, описывающий отображение свойства объекта
	/// </summary>
	public class PropertyTemplateDescriptor : PropertyDescriptor
	{
		PropertyTemplateList obj;
		string name;
		public PropertyTemplateDescriptor(PropertyTemplateList obj, string name)
			: base(name,null)
		{
			this.name = name;
			this.obj = obj;
		}

		public override Type ComponentType
		{
			get { return typeof(PropertyTemplateList); }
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
			get { return typeof(PropertyTemplate); }
		}

		/// <summary>
		/// Reported as writable, but SetValue below discards any value, so edits are not stored.
		/// </summary>
		public override bool IsReadOnly
		{
			get { return false; }
		}

		public override bool CanResetValue(object component)
		{
			return false;
		}

		/// <summary>
		/// Looks the template up by the descriptor name on the passed component, not on the stored
		/// list.
		/// </summary>
		public override object GetValue(object component)
		{
			// A component that is not a PropertyTemplateList becomes null here, and the indexer
			// call then throws.
			return (component as PropertyTemplateList)[name];
		}

		public override void ResetValue(object component)
		{
		}

		public override void SetValue(object component, object value)
		{
		}

		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}
		public override string Name
		{
			get { return name; }
		}

		public override string DisplayName
		{
			get { return name; }
		}

		public override string Description
		{
			get { return name; }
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
