/*
 * Wraps another PropertyDescriptor for display in an object editor. Value access, names and the
 * converter go straight to the wrapped descriptor, with three local overrides on top: a read-only
 * flag, a browsable flag and a default value. Its attribute list is rebuilt on every read of
 * Attributes. When the edited object implements IVisualProperties, that object is asked through
 * OnShowProperty whether to show the property and whether to lock it. The answer is kept in args,
 * so IsReadOnly reflects the object's choice only after the attributes have been read at least
 * once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Calculation.Database.Interfaces;
using Calculation.Interfaces;

namespace Calculation.Database.Service
{
	/// <summary>
	/// Класс для отображения объектов в ObjectEditor'е
	/// </summary>
	public class CustomPropDescriptor : PropertyDescriptor
	{
		/// <summary>
		/// Component given at construction. It is only checked for IVisualProperties; value calls
		/// use the component passed to each method.
		/// </summary>
		private object obj;
		private PropertyDescriptor descriptor;
		bool isReadOnly = false;
		bool isBrowsable = true;
		private object defaultValue = null;
		/// <summary>
		/// Last arguments passed to OnShowProperty. It stays null until AttributeArray runs for an
		/// IVisualProperties object.
		/// </summary>
		private ShowProperty_EventArgs args = null;
		public CustomPropDescriptor(PropertyDescriptor prop, object obj)
			: base(prop)
		{
			this.descriptor = prop;
			this.obj = obj;
		}
		/// <summary>
		/// Возвращает имя свойства в системе
		/// </summary>
		public override string ToString()
		{
			return Name;
		}

		public override Type ComponentType
		{
			get { return descriptor.ComponentType; }
		}

		public void SetReadOnly(bool readOnly)
		{
			isReadOnly = readOnly;
		}

		public void SetBrowsable(bool browsable)
		{
			isBrowsable = browsable;
		}

		/// <summary>
		/// True if set locally or by the last OnShowProperty answer, otherwise the wrapped
		/// descriptor decides, so neither override can make a read-only property writable.
		/// </summary>
		public override bool IsReadOnly
		{
			get
			{
				if ( isReadOnly || (args != null && args.ReadOnly))
					return true;
				else
					return descriptor.IsReadOnly;
			}
		}

		/// <summary>
		/// Built anew on each read: the base CreateAttributeCollection wraps AttributeArray, which
		/// reruns OnShowProperty and picks up the current flags.
		/// </summary>
		public override AttributeCollection Attributes
		{
			get
			{
				return CreateAttributeCollection();
			}
		}

		public void SetDefaultValue(object value)
		{
			defaultValue = value;
		}

		protected override Attribute[] AttributeArray
		{
			get
			{
				// The result holds the wrapped attributes minus any Browsable, exactly one
				// Browsable, a ReadOnly when the object is IVisualProperties, and a DefaultValue
				// when one is set.
				List<Attribute> attributesList = new List<Attribute>();
				BrowsableAttribute browsableAttribute = descriptor.Attributes[typeof(BrowsableAttribute)] as BrowsableAttribute;
				//Process IVisualProperties elements
				if (obj is IVisualProperties)
				{
					Property poperty = new Property();
					poperty.Name = this.Name;
					args = new ShowProperty_EventArgs(true, false, null, poperty, this, this.descriptor.Attributes);
					(obj as IVisualProperties).OnShowProperty(args);
					if (!args.Show)
					{
						// Hiding by the object wins over the wrapped descriptor's Browsable; a
						// local SetBrowsable(false) below has the same effect.
						browsableAttribute = BrowsableAttribute.No;
					}
					ReadOnlyAttribute roAttribute = new ReadOnlyAttribute(args.ReadOnly);
					attributesList.Add(roAttribute);
				}
				//Process Browsable setting
				if (!isBrowsable)
					browsableAttribute = BrowsableAttribute.No;
				foreach (Attribute att in descriptor.Attributes)
				{
					if (!(att is BrowsableAttribute))
						attributesList.Add(att);
				}
				attributesList.Add(browsableAttribute);

				Attribute[] attsArray = new Attribute[attributesList.Count];
				attributesList.CopyTo(attsArray, 0);
				if (defaultValue != null)
				{
					// Appended last; for example, SetDefaultValue(0) on an int property adds
					// DefaultValue(0) after all other attributes.
					DefaultValueAttribute dav = new DefaultValueAttribute(defaultValue);
					if (attsArray == null)
						attsArray = new Attribute[0];
					Array.Resize<Attribute>(ref attsArray, attsArray.Length+1);
					attsArray[attsArray.Length-1] = dav;
				}
				return attsArray;
			}
			set
			{
				base.AttributeArray = value;
			}
		}
		public override Type PropertyType
		{
			get { return descriptor.PropertyType; }
		}

		public override bool CanResetValue(object component)
		{
			return descriptor.CanResetValue(component);
		}

		public override object GetValue(object component)
		{
			return this.descriptor.GetValue(component);
		}

		public override void ResetValue(object component)
		{
			descriptor.ResetValue(component);
		}

		public override void SetValue(object component, object value)
		{
			descriptor.SetValue(component, value);
		}

		public override bool ShouldSerializeValue(object component)
		{
			// Without a default, the wrapped descriptor decides. With a default of 0, a current
			// value of 0 gives false and 5 gives true. object.Equals compares boxed values, so a
			// default of another numeric type than the property (5L against an int 5) never
			// matches.
			if (defaultValue == null)
				return this.descriptor.ShouldSerializeValue(component);
			else
			{
				// With a default set, a null current value counts as differing from it.
				object value = GetValue(component);
				return !object.Equals(value, defaultValue);
			}
		}

		public override string Name
		{
			get { return descriptor.Name; }
		}

		public override string DisplayName
		{
			get { return descriptor.DisplayName; }
		}

		public override string Description
		{
			get { return descriptor.Description; }
		}

		public override string Category
		{
			get { return descriptor.Category; }
		}

		public override bool IsBrowsable
		{
			// Reads only the local flag and the wrapped descriptor. A hide request from
			// OnShowProperty reaches the grid through the Browsable attribute in AttributeArray,
			// not through this property.
			get
			{
				if (isBrowsable)
					return descriptor.IsBrowsable;
				else
					return false;
			}
		}

		public override void AddValueChanged(object component, EventHandler handler)
		{
			descriptor.AddValueChanged(component, handler);
		}

		public override TypeConverter Converter
		{
			get
			{
				return descriptor.Converter;
			}
		}

		protected override AttributeCollection CreateAttributeCollection()
		{
			return base.CreateAttributeCollection();
		}

		public override bool DesignTimeOnly
		{
			get
			{
				return this.descriptor.DesignTimeOnly;
			}
		}

		public override bool SupportsChangeEvents
		{
			get
			{
				return this.descriptor.SupportsChangeEvents;
			}
		}
	}
}
