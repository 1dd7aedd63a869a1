/*
 * Exposes one stored Property to a PropertyGrid as a PropertyDescriptor, so the grid reads and
 * writes Property.Value directly, whatever component it passes. Most metadata comes from the
 * property's PropertyTemplate. Its Type picks the reported CLR type, type converter, UI editor and
 * default value, and its Caption, Description, Category and Browsable flags supply the grid's
 * labels and visibility. Overrides set through SetName, SetDisplayName and SetReadOnly take
 * precedence over the template. Building the attribute array also asks the owning element, through
 * OnShowProperty, whether to show and lock the property, and that answer is kept for IsReadOnly to
 * consult later.
 */
namespace Calculation.Database
{
	using System;
	using System.Data;
	using System.ComponentModel;
	using Calculation.Database.Service;

	///<summary>
	///<H1>System.ComponentModel.PropertyDescriptor для свойства объекта</H1>
	///<P>Класс предназначен для представления объекта в PropertyGrid форме.</P>
	///</summary>
	public class CustomPropPropertyDescriptor : PropertyDescriptor
	{
		/// <summary>
		/// Every getter dereferences this wrapped property, so the constructor argument must not be
		/// null; prop.Name is already read there.
		/// </summary>
		private Property property;

		/// <summary>
		/// No attributes are passed to the base; AttributeArray produces all of them on demand.
		/// </summary>
		public CustomPropPropertyDescriptor(Property prop) : base(prop.Name, null)
		{
			property = prop;
			propName = prop.Name;
		}

		public Property Property
		{
			get { return property; }
		}
		/// <summary>
		/// Name set by SetName; while it is null, the base name, which is prop.Name, is returned.
		/// </summary>
		string name = null;
		public override string Name
		{
			get { if (null == name)
					return base.Name;
                else
					return name;
			}
		}
		public void SetName(string name)
		{
			this.name = name;
		}

		public override Type ComponentType
		{
			// Reported as the interface type regardless of the element's actual class.
			get { return typeof(IElementWithProperties); }
		}

		string propName = "";
		/// <summary>
		/// Lock set by SetReadOnly. It is checked first in IsReadOnly, so it can add a lock but
		/// never lift one coming from the template or parent.
		/// </summary>
		bool isReadOnly = false;
		public void SetReadOnly(bool readOnly)
		{
			isReadOnly = readOnly;
		}

		public override bool IsReadOnly
		{
			// Checks run in order and any match locks the value: local flag, parent answer in
			// args, property flag, missing template, template flag. A calculated template locks
			// only when it is not Saveble, so a calculated, saveable property stays editable.
			get { if (isReadOnly)
					return true;
				else if (args != null && args.ReadOnly)
					return true;
				else if (property.ReadOnly)
					return true;
				else if (property.PropertyTemplate == null)
					return true;
				else if (property.PropertyTemplate != null && property.PropertyTemplate.ReadOnly)
					return true;
                else if (property.PropertyTemplate != null && property.PropertyTemplate.Calculated)
                {
                    if (!property.PropertyTemplate.Saveble)
                        return true;
                }
                return false;
            }
		}
		public override System.ComponentModel.AttributeCollection Attributes
		{
			get
			{
				// The collection is rebuilt from AttributeArray on every read instead of reusing a
				// cached one, so the parent's OnShowProperty is asked again each time.
				return CreateAttributeCollection();
			}
		}

		/// <summary>
		/// Result of the last OnShowProperty call. It stays null until AttributeArray runs for a
		/// property that has a Parent, and until then IsReadOnly ignores it.
		/// </summary>
		ShowProperty_EventArgs args = null;

		protected override Attribute[] AttributeArray
		{
			get
			{
				// Each of these stays null when the template is missing or its type gets no such
				// attribute, and null ones are not appended.
				Attribute uiEditor = null;
				Attribute typeConverter = null;
				Attribute defaultValue = null;
				if (property.PropertyTemplate != null)
				{
					switch (property.PropertyTemplate.Type)
					{
						case Calculation.Database.PropertyType.String:
							// For strings, the values converter is attached only when the template
							// lists DefaultValues.
							if (property.PropertyTemplate.DefaultValues != null)
								typeConverter = new TypeConverterAttribute(typeof(ValuesConverter));
							defaultValue = new DefaultValueAttribute(property.PropertyTemplate.GetValue(property.PropertyTemplate.DefaultValue));
							// Editors are named by assembly-qualified strings and resolved at run
							// time, so this assembly needs no reference to the one holding the
							// editors.
							uiEditor =new EditorAttribute("Calculation.Controls.Converters.PropertyUIEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null",
						 "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
							break;
						case Calculation.Database.PropertyType.Integer:
							defaultValue = new DefaultValueAttribute(property.PropertyTemplate.GetValue(property.PropertyTemplate.DefaultValue));
							typeConverter = new TypeConverterAttribute(typeof(IxsafenDoubleConverter));
							// Integer, Long and Double get the number editor only when the
							// template has no DefaultValues list; with a list, only the converter
							// is attached.
							if (property.PropertyTemplate.DefaultValues != null)
							{
							}
							else
								uiEditor =new EditorAttribute("Calculation.Controls.Converters.NumberEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null",
						 "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
							break;
						case Calculation.Database.PropertyType.Long:
							defaultValue = new DefaultValueAttribute(property.PropertyTemplate.GetValue(property.PropertyTemplate.DefaultValue));
							typeConverter = new TypeConverterAttribute(typeof(IxsafenDoubleConverter));
							if (property.PropertyTemplate.DefaultValues != null)
							{
							}
							else
								uiEditor =new EditorAttribute("Calculation.Controls.Converters.NumberEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null",
						 "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
							break;
						case Calculation.Database.PropertyType.Boolean:
							defaultValue = new DefaultValueAttribute(property.PropertyTemplate.GetValue(property.PropertyTemplate.DefaultValue));
							typeConverter = new TypeConverterAttribute(typeof(global::Service.CustomBooleanConverter));
							uiEditor = new EditorAttribute("Calculation.Controls.Converters.PropertyUIEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null",
							 "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
							break;
						case Calculation.Database.PropertyType.DateTime:
							defaultValue = new DefaultValueAttribute(property.PropertyTemplate.GetValue(property.PropertyTemplate.DefaultValue));
							typeConverter = new TypeConverterAttribute(typeof(PropertyDateTimeConverter));
							uiEditor = new EditorAttribute("Calculation.Controls.Converters.PropertyDateTimeEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null",
						 "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
							break;
						case Calculation.Database.PropertyType.Date:
							defaultValue = new DefaultValueAttribute(property.PropertyTemplate.GetValue(property.PropertyTemplate.DefaultValue));
							typeConverter = new TypeConverterAttribute(typeof(PropertyDateConverter));
							uiEditor = new EditorAttribute("Calculation.Controls.Converters.PropertyDateEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null",
						 "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
							break;
						case Calculation.Database.PropertyType.TimeSpan:
							defaultValue = new DefaultValueAttribute(property.PropertyTemplate.GetValue(property.PropertyTemplate.DefaultValue));
							typeConverter = new TypeConverterAttribute(typeof(PropertyTimeSpanConverter));
							uiEditor = new EditorAttribute("Calculation.Controls.Converters.PropertyTimeSpanEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null",
						 "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
							break;
						case Calculation.Database.PropertyType.Double:
							defaultValue = new DefaultValueAttribute(property.PropertyTemplate.GetValue(property.PropertyTemplate.DefaultValue));
							typeConverter = new TypeConverterAttribute(typeof(IxsafenDoubleConverter));
							if (property.PropertyTemplate.DefaultValues != null)
							{
							}
							else
								uiEditor =new EditorAttribute("Calculation.Controls.Converters.NumberEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null",
						 "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
							break;
						// Link, ProductLink and Enum properties carry no DefaultValueAttribute.
						case Calculation.Database.PropertyType.Link:
						case Calculation.Database.PropertyType.ProductLink:
							typeConverter = new TypeConverterAttribute(typeof(Calculation.Database.Service.ObjectLinkConverter));
							uiEditor = new EditorAttribute("Calculation.Controls.Converters.ObjectLinkEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null",
						 "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
							break;
						case Calculation.Database.PropertyType.Enum:
							typeConverter = new TypeConverterAttribute(typeof(EnumChapterConverter));
							EnumChapter enumChapter = property.PropertyTemplate.PropertyChapter as EnumChapter;
							// The flags editor is attached only for an EnumChapter marked
							// FlagsChapter; other enums rely on the converter alone.
							if (enumChapter != null && enumChapter.FlagsChapter)
								uiEditor =new EditorAttribute("Calculation.Controls.Converters.EnumChapterFlagsEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null",
						 "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
							break;
					}
				}
				// Extra attributes follow the base ones in the order editor, converter, default
				// value, browsable, read-only, and each append grows the array by one.
				Attribute[] arr = base.AttributeArray;
				if (uiEditor != null)
				{
					Array.Resize(ref arr, arr.Length + 1);
					arr[arr.Length - 1] = uiEditor;
				}
				if (typeConverter != null)
				{
					Array.Resize(ref arr, arr.Length + 1);
					arr[arr.Length - 1] = typeConverter;
				}
				if (defaultValue != null)
				{
					Array.Resize(ref arr, arr.Length + 1);
					arr[arr.Length - 1] = defaultValue;
				}
				if (property.Parent != null)
				{
					// The parent must implement IVisualProperties, or the cast throws. Its handler
					// may change Show and ReadOnly on args, and those values become the Browsable
					// and ReadOnly attributes. Args is kept so IsReadOnly gives the same answer.
					args = new ShowProperty_EventArgs(true, false, null, property, this, null);
					((IVisualProperties)property.Parent).OnShowProperty(args);

					Array.Resize(ref arr, arr.Length + 1);
					arr[arr.Length - 1] = new BrowsableAttribute(args.Show);
					Array.Resize(ref arr, arr.Length + 1);
					arr[arr.Length - 1] = new ReadOnlyAttribute(args.ReadOnly);
				}
				return arr;
			}
			set { base.AttributeArray = value; }
		}
		public override Type PropertyType
		{
			get {
				// Only five template types map to their own CLR type. Every other type, and a
				// missing template, reports string; for example, a DateTime property is typed as
				// string here.
				if (property.PropertyTemplate == null) return typeof(string);
				else
				{
					switch (property.PropertyTemplate.Type)
					{
						case Calculation.Database.PropertyType.String:
							return typeof(string);
						case Calculation.Database.PropertyType.Integer:
							return typeof(Int32);
						case Calculation.Database.PropertyType.Long:
							return typeof(Int64);
						case Calculation.Database.PropertyType.Boolean:
							return typeof(bool);
						case Calculation.Database.PropertyType.Double:
							return typeof(double);
					}
					return typeof(string);
				}
			}
		}
		public override bool CanResetValue(object component)
		{
			// Resetting is not offered, which matches the empty ResetValue.
			return false;
		}
		public override object GetValue(object component)
		{
			// The component argument is ignored; the value always comes from the wrapped property,
			// and SetValue writes to it the same way.
			Property prop = null;
			prop = this.property;
			if (prop != null)
				return prop.Value;
			return null;
		}
		public override void ResetValue(object component)
		{
		}
		public override void SetValue(object component, object value)
		{
			Property prop = null;
			prop = this.property;
			if (prop != null)
				prop.Value = value;
		}
		public override bool ShouldSerializeValue(object component)
		{
			// When the property belongs to an ObjectBase that has its own Parent, and a
			// ParentProperty exists, the value counts as changed only if it differs from the
			// parent's. For example, 5 against an inherited 5 gives false. Every other case
			// reports true.
			if (Property.Parent is ObjectBase)
			{
				string s = Property.Parent.ToString();
				ObjectBase parent = (Property.Parent as ObjectBase).Parent;
				if (parent != null && Property.ParentProperty != null)
				{
					return !object.Equals(Property.Value, Property.ParentProperty.Value);
				}
			}
            return true;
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
				// Precedence is the SetDisplayName caption, then the template Caption, then the
				// raw property Name.
				if (caption != null)
					return caption;
				else if (property.PropertyTemplate != null)
					return property.PropertyTemplate.Caption;
				else
					return property.Name;
			}
		}
		public override string Description
		{
			get
			{
				if (property.PropertyTemplate != null)
					return property.PropertyTemplate.Description;
				else
					return "";
			}
		}
		public override string Category
		{
			get
			{
				if (property.PropertyTemplate != null)
					return property.PropertyTemplate.Category;
				else
					return "";
			}
		}
		public override bool IsBrowsable
		{
			get
			{
				// A false Property.Browsable hides the property regardless of the template.
				// Otherwise the template decides, and with no template the property is shown.
				if (property.Browsable == false) return false;
				if (property.PropertyTemplate != null)
					return property.PropertyTemplate.Browsable;
				else
					return true;
			}
		}
	}
}
