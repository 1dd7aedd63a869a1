/*
 * Exposes one named property of an IElementWithProperties to System.ComponentModel consumers such
 * as a property grid. Values are read and written through the element's string indexer. Display
 * name, description, category, read-only state, browsability, value type and attributes are all
 * derived on each call from the element and from the PropertyTemplate it returns for that name.
 * Edits made through either SetValue also set the ManualChanged and ManualChangedTemp flags on the
 * element, and ShouldSerializeValue later consults ManualChanged. ValuePropPropertyDescriptor
 * reuses all of this but stores its values in the element's RowPropertyHelper instead.
 */
using System;
using System.ComponentModel;
using Calculation.Interfaces;
using DataTable = System.Data.DataTable;
using Calculation.Database.Service;

namespace Calculation.Database
{
	/// <summary>
	/// Summary description for PropPropertyDescriptor.
	/// </summary>
	public class PropPropertyDescriptor : PropertyDescriptor
	{
		/// <summary>
		/// The name goes to the base as its Name and into propName. Every template, flag and value
		/// lookup uses propName, so SetName changes only what Name reports.
		/// </summary>
		public PropPropertyDescriptor(IElementWithProperties elem, string name) : base(name, null)
		{
			Elem = elem;
			propName = name;
		}
		/// <summary>
		/// Looked up again on every access; null when the element has no template for this name.
		/// </summary>
		public PropertyTemplate PropertyTemplate
		{
			get
			{
				return elem.GetPropertyTemplate(propName);
			}
		}
		#region Fields

		IElementWithProperties elem;
		string name = null;
		string propName = "";
		bool isReadOnly = false;
		/// <summary>
		/// Filled only when AttributeArray runs on an IVisualProperties element, and read by
		/// IsReadOnly. Its ReadOnly answer therefore takes effect only after the attributes have
		/// been fetched once.
		/// </summary>
		ShowProperty_EventArgs args = null;
		#endregion
		#region Methods
		/// <summary>
		/// Writes the value unconditionally and then sets both flags, whereas the override below
		/// sets them only when the stored reference differs.
		/// </summary>
		public void SetValue(object value)
		{
			Value = value;
			elem.SetPropertyFlag(propName, PropertyFlags.ManualChanged);
			elem.SetPropertyFlag(propName, PropertyFlags.ManualChangedTemp);
		}
		#endregion
		#region Accessors
		public object Value
		{
			get
			{
				return elem[propName];
			}
			set
			{
				elem[propName] = value;
			}
		}
		public IElementWithProperties Elem
		{
			get
			{
				return elem;
			}
			set
			{
				elem = value;
			}
		}
		#endregion
		public override string Name
		{
			get
			{
				if (name == null) return base.Name;
				return name;
			}

		}

		public void SetName(string name)
		{
			this.name = name;
		}
		public override Type ComponentType
		{
			get { return typeof(IElementWithProperties); }
		}
		public void SetReadOnly(bool readOnly)
		{
			isReadOnly = readOnly;
		}
		public override bool IsReadOnly
		{
			// Checks run in this order: the forced flag or the last ShowProperty result, then the
			// element's own read-only answer, a missing template (read-only), template ReadOnly,
			// and finally the permissions. For example, a Permission with ManualEdit true but Edit
			// false still yields read-only.
			get
			{
				if (propName == "TPz")
				{ }
				
				if (isReadOnly ||args != null && args.ReadOnly) return true;
				if (Elem.GetPropertyReadOnly(propName)) return true;
				PropertyTemplate pt = Elem.GetPropertyTemplate(propName);
				if(pt ==null) return true;
				if (pt.ReadOnly)
				{
					return true;
				}
				if(pt.Permission != null && !pt.Permission.ManualEdit)return true;
				if(pt.Permission != null && !pt.Permission.Edit)return true;
				return false;
			}
		}
		public override AttributeCollection Attributes
		{
			get
			{
				// CreateAttributeCollection builds a new collection from AttributeArray, so the
				// converters, editors and ShowProperty query are rerun on every call.
				return this.CreateAttributeCollection();
			}
		}

		protected override Attribute[] AttributeArray
		{
			get
			{
				// Picks a type converter, an editor and a default value by the template's type,
				// then appends them to the base attributes. Editors are named by
				// assembly-qualified strings that the designer resolves when it uses them.
				PropertyTemplate pt = Elem.GetPropertyTemplate(propName);
				Attribute typeConverter = null;
				Attribute editorAttribute = null;
				Attribute defaultValueAttribute = null;
				if (pt != null)
					switch (pt.Type)
					{
						case Calculation.Database.PropertyType.String:
							// Strings get ValuesConverter only when the template has
							// default-values text or a chapter; the UI editor is attached in every
							// case.
							if (!string.IsNullOrWhiteSpace(pt.GetDefaultValues()) || pt.PropertyChapter!=
								null)
								typeConverter = new TypeConverterAttribute(typeof(Calculation.Database.Service.ValuesConverter));
							defaultValueAttribute = new DefaultValueAttribute(pt.GetValue(pt.DefaultValue, false));
							editorAttribute = new EditorAttribute("Calculation.Controls.Converters.PropertyUIEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
							break;
						case Calculation.Database.PropertyType.Integer:
							defaultValueAttribute = new DefaultValueAttribute(pt.GetValue(pt.DefaultValue,false));
							typeConverter = new TypeConverterAttribute(typeof(IxsafenDoubleConverter));
							// An Integer with a non-blank DefaultValues gets no editor, only the
							// numeric converter and default value; Long and Double below follow
							// the same rule.
							if (!string.IsNullOrWhiteSpace(pt.DefaultValues))
							{                                
							}
							else
							{
								editorAttribute = new EditorAttribute("Calculation.Controls.Converters.NumberEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
							}
							break;
						case Calculation.Database.PropertyType.Long:
							defaultValueAttribute = new DefaultValueAttribute(pt.GetValue(pt.DefaultValue, false));
							typeConverter = new TypeConverterAttribute(typeof(IxsafenDoubleConverter));
							if (!string.IsNullOrWhiteSpace(pt.DefaultValues))
							{
							}
							else
							{
								editorAttribute = new EditorAttribute("Calculation.Controls.Converters.NumberEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
							}
							break;
						case Calculation.Database.PropertyType.Boolean:
							defaultValueAttribute = new DefaultValueAttribute(pt.GetValue(pt.DefaultValue, false));
							typeConverter = new TypeConverterAttribute(typeof(global::Service.CustomBooleanConverter));
							editorAttribute = new EditorAttribute("Calculation.Controls.Converters.PropertyUIEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
							break;
						case Calculation.Database.PropertyType.DateTime:
							defaultValueAttribute = new DefaultValueAttribute(pt.GetValue(pt.DefaultValue, false));
							typeConverter = new TypeConverterAttribute(typeof(PropertyDateTimeConverter));
							editorAttribute = new EditorAttribute("Calculation.Controls.Converters.PropertyDateTimeEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
							break;
						case Calculation.Database.PropertyType.Date:
							defaultValueAttribute = new DefaultValueAttribute(pt.GetValue(pt.DefaultValue, false));
							typeConverter = new TypeConverterAttribute(typeof(PropertyDateConverter));
							editorAttribute = new EditorAttribute("Calculation.Controls.Converters.PropertyDateEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
							break;
						case Calculation.Database.PropertyType.TimeSpan:
							defaultValueAttribute = new DefaultValueAttribute(pt.GetValue(pt.DefaultValue, false));
							typeConverter = new TypeConverterAttribute(typeof(PropertyTimeSpanConverter));
							editorAttribute = new EditorAttribute("Calculation.Controls.Converters.PropertyTimeSpanEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
							break;
						case Calculation.Database.PropertyType.Double:
							defaultValueAttribute = new DefaultValueAttribute(pt.GetValue(pt.DefaultValue, false));
							typeConverter = new TypeConverterAttribute(typeof(IxsafenDoubleConverter));
							if (!string.IsNullOrWhiteSpace(pt.DefaultValues))
							{
							}
							else
							{
								editorAttribute = new EditorAttribute("Calculation.Controls.Converters.NumberEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
							}
							break;
						case Calculation.Database.PropertyType.Link:
							// The Link, ProductLink and Enum branches add no
							// DefaultValueAttribute.
							typeConverter = new TypeConverterAttribute(typeof(ObjectLinkConverter));
							editorAttribute = new EditorAttribute("Calculation.Controls.Converters.ObjectLinkEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
							break;
						case Calculation.Database.PropertyType.ProductLink:
							typeConverter = new TypeConverterAttribute(typeof(ObjectLinkConverter));
							editorAttribute = new EditorAttribute("Calculation.Controls.Converters.ObjectLinkEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
							break;
						case Calculation.Database.PropertyType.Enum:
							typeConverter = new TypeConverterAttribute(typeof(EnumChapterConverter));
							// The flags editor is used only when the chapter is an EnumChapter
							// marked FlagsChapter; other enums get just the converter.
							EnumChapter ec = pt.PropertyChapter as EnumChapter;
							if (ec != null && ec.FlagsChapter)
							{
								editorAttribute = new EditorAttribute("Calculation.Controls.Converters.EnumChapterFlagsEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
							}
							break;
					}
				// The array grows by one slot per added attribute, in the order editor, converter,
				// default value, Browsable and ReadOnly, then PasswordPropertyText.
				Attribute[] tmpArray = base.AttributeArray;
				if (editorAttribute != null)
				{
					Array.Resize(ref tmpArray, tmpArray.Length + 1);
					tmpArray[tmpArray.Length - 1] = editorAttribute;
				}
				if (typeConverter != null)
				{
					Array.Resize(ref tmpArray, tmpArray.Length + 1);
					tmpArray[tmpArray.Length - 1] = typeConverter;
				}
				if (defaultValueAttribute != null)
				{
					Array.Resize(ref tmpArray, tmpArray.Length + 1);
					tmpArray[tmpArray.Length - 1] = defaultValueAttribute;
				}
				if (Elem is IVisualProperties)
				{
					// The element decides visibility and read-only state through OnShowProperty;
					// the args object is kept in a field for IsReadOnly.
					args = new ShowProperty_EventArgs(true, false, propName, null, this, null);
					(Elem as IVisualProperties).OnShowProperty(args);
					Array.Resize(ref tmpArray, tmpArray.Length + 1);
					tmpArray[tmpArray.Length - 1] = new BrowsableAttribute(args.Show);
					Array.Resize(ref tmpArray, tmpArray.Length + 1);
					tmpArray[tmpArray.Length - 1] = new ReadOnlyAttribute(args.ReadOnly);
				}							
				// A property named exactly "Password" is marked so that a PropertyGrid masks its
				// text.
				if (propName == "Password")
				{
					Array.Resize(ref tmpArray, tmpArray.Length+1); 
					tmpArray[tmpArray.Length-1] = new PasswordPropertyTextAttribute(true); 
				}
				
				return tmpArray;
			}
			set
			{
				base.AttributeArray = value;}
		}

		public override Type PropertyType
		{
			get
			{
				// Only five template types map to CLR types; every other type, and a missing
				// template, reports string. A DateTime template, for example, reports
				// typeof(string) while still carrying the date converter.
				PropertyTemplate pt = Elem.GetPropertyTemplate(propName);
				if (pt == null) return typeof(string);
				else switch (pt.Type)
					{
						case Calculation.Database.PropertyType.String:
							return typeof(string);
						case Calculation.Database.PropertyType.Integer:
							return typeof(int);
						case Calculation.Database.PropertyType.Long:
							return typeof(long);
						case Calculation.Database.PropertyType.Boolean:
							return typeof(bool);
						case Calculation.Database.PropertyType.Double:
							return typeof(double);
					}
				return typeof(string);
			}
		}
		public override bool CanResetValue(object component)
		{
			// Resetting is never offered, and ResetValue below does nothing.
			return false;
		}

		public override object GetValue(object component)
		{
			return Elem[propName];
		}

		public override void ResetValue(object component)
		{
		}

		public override void SetValue(object component,  object value)
		{
			// On object, != compares references, so a freshly boxed 5 written over a stored boxed
			// 5 still counts as a change and sets the flags. The value itself is always written.
			if(Elem[propName] != value)
			{
				try
				{
					elem.SetPropertyFlag(propName, PropertyFlags.ManualChanged);
					elem.SetPropertyFlag(propName, PropertyFlags.ManualChangedTemp);
				}
				finally
				{
				}
			}
			elem[propName] = value;
		}
		public override bool ShouldSerializeValue(object component)
		{
			// When the element's ObjectBase parent has a non-null value under the same name, the
			// result is only whether the two values differ by Equals. For example, parent 10 and
			// own 10 gives false even when ManualChanged is set.
			if (Elem is ObjectBase)
			{
				IElementWithProperties parent = ((Elem as ObjectBase).Parent as IElementWithProperties);
				if (parent != null && parent[propName] != null)
				{
					return !object.Equals(Elem[propName], parent[propName]);
				}
			}
			if (Elem != null)
			{
				// Without such an inherited value, the ManualChanged flag alone decides.
				if (Elem.PropertyFlagExist(propName, PropertyFlags.ManualChanged)) return true;
			}
			return false;
		}
		public override string ToString()
		{
			return Name;
		}
		string caption = null;
		public void SetDisplayName(string caption)
		{
			this.caption = caption;
		}
		public override string DisplayName
		{
			get
			{
				// Precedence is the element's own display name, then the caption from
				// SetDisplayName, then the template caption, then the raw property name.
				string ss =  Elem.GetPropertyDisplayName(propName);
				if (ss != null) return ss;
				PropertyTemplate pt = elem.GetPropertyTemplate(propName);
				if (caption != null) return caption;
				if (pt != null) return pt.Caption;
				else return propName;
			}
		}
		public override string Description
		{
			get
			{
				PropertyTemplate pt = elem.GetPropertyTemplate(propName);
				if (pt != null) return pt.Description;
				// Empty when there is no template; Category below behaves the same way.
				return "";
			}
		}
		public override string Category
		{
			get
			{
				PropertyTemplate pt = elem.GetPropertyTemplate(propName);
				if (pt != null) return pt.Category;
				return "";
			}
		}
		
		public override bool IsBrowsable
		{
			get
			{
				if(propName =="Text")
				{}
				PropertyTemplate pt = elem.GetPropertyTemplate(propName);
				// The element can hide the property outright. The template's Browsable is
				// consulted only when the template has a Permission; with no Permission the
				// property is shown whatever Browsable says.
				if (!elem.GetPropertyBrowsable(propName)) return false;
				if (pt != null && pt.Permission!= null)
				{
					if(!pt.Permission.View)return false;
					return pt.Browsable;
				}
				return true;
			}
		}
	}

	/// <summary>
	/// Template-based answers still go through propName, but values are keyed by Name in the
	/// element's RowPropertyHelper, so a SetName call changes which helper entry is read and
	/// written.
	/// </summary>
	public class ValuePropPropertyDescriptor : PropPropertyDescriptor
	{
		public ValuePropPropertyDescriptor(IElementWithProperties elem, string name)
			: base(elem, name)
		{
		}
		public override object GetValue(object component)
		{
			return Elem.RowPropertyHelper.GetAdditionalPropertyValue(Name);
		}

		public override void SetValue(object component, object value)
		{
			// Writes only when the reference differs and sets no PropertyFlags, unlike the base
			// override.
			object oldValue = Elem.RowPropertyHelper.GetAdditionalPropertyValue(Name);
			if(oldValue != value)
			Elem.RowPropertyHelper.SetAdditionalPropertyValue(Name, value);
		}
	}

}
