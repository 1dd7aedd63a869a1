/*
 * Event data for one property about to be shown. Name, Property, descriptor and attributes come
 * from the constructor, and Show, ReadOnly and Attributes can be set so a handler can hide the
 * property, lock it or replace its attributes.
 */
using System;
using System.ComponentModel;

namespace Calculation.Database
{
	public class ShowProperty_EventArgs : EventArgs
	{
		private bool show;

		private bool readOnly;

		private string prop;

		private PropertyDescriptor propertyDescriptor;

		private Property property;

		private AttributeCollection attributes;

		public bool Show
		{
			get
			{
				return show;
			}
			set
			{
				show = value;
			}
		}

		public bool ReadOnly
		{
			get
			{
				return readOnly;
			}
			set
			{
				readOnly = value;
			}
		}

		public string PropertyName
		{
			get
			{
				return prop;
			}
		}

		public PropertyDescriptor PropertyDescriptor
		{
			get
			{
				return propertyDescriptor;
			}
		}

		public Property Property
		{
			get
			{
				return property;
			}
		}

		public AttributeCollection Attributes
		{
			get
			{
				return attributes;
			}
			set
			{
				attributes = value;
			}
		}

		/// <summary>
		/// The name argument becomes PropertyName, which has no setter, so only Show, ReadOnly and
		/// Attributes can change after construction.
		/// </summary>
		public ShowProperty_EventArgs(bool show, bool readOnly, string name, Property property, PropertyDescriptor descr, AttributeCollection attributes)
		{
			Show = show;
			ReadOnly = readOnly;
			prop = name;
			this.property = property;
			propertyDescriptor = descr;
			this.attributes = attributes;
		}
	}
}
