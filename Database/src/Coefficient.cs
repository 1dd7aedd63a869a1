using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Calculation.Interfaces;

namespace Calculation.Database
{
	/// <summary>
	/// A named value of a coefficient chapter. The value is kept in one Property of the object,
	/// whose template is the chapter's template of the same name.
	/// </summary>
	[Serializable]
	public class Coefficient : ObjectBaseImp, IType, IObject
	{
		private string name = "";
		private Property property;

		public Coefficient()
		{
		}

		protected Coefficient(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public static int TypeId
		{
			get { return 1004; }
		}

		int IType.TypeId
		{
			get { return TypeId; }
		}

		[DisplayName("Наименование")]
		[Category("Общие")]
		public string Name
		{
			get { return name; }
			set
			{
				if (name != value)
				{
					PropertyIsChanged("Name", name, value, true);
					name = value;
					if (property != null)
						property.Name = value;
				}
			}
		}

		/// <summary>
		/// The property holding the value; loaded from the database for a stored coefficient.
		/// </summary>
		[Browsable(false)]
		public Property Property
		{
			get
			{
				if (property == null)
				{
					if (!IsNew && Id != 0 && AutoLoad && Connector != null)
						property = Connector.LoadProperty(this, Name, ObjectType) as Property;
					if (property == null)
					{
						property = new Property();
						property.Name = Name;
					}
					property.Parent = this;
				}
				return property;
			}
			set { property = value; }
		}

		[Browsable(false)]
		public PropertyTemplate PropertyTemplate
		{
			get { return Property.PropertyTemplate; }
			set { Property.PropertyTemplate = value; }
		}

		[DisplayName("Значение")]
		[Category("Общие")]
		[TypeConverter(typeof(Calculation.Database.Service.ValuesConverter))]
		public object Value
		{
			get { return Property.Value; }
			set
			{
				Property.Value = value;
				SetChanged();
			}
		}

		[Browsable(false)]
		public Guid LinkValue
		{
			get { return Property.LinkValue; }
			set { Property.LinkValue = value; }
		}

		public override bool Save(bool force = false)
		{
			bool res = base.Save(force);
			if (property != null)
				Connector.SaveProperty(property);
			return res;
		}

		public override void CopyDataFields(DBObject source, CopyFieldsMode mode = CopyFieldsMode.Copy)
		{
			base.CopyDataFields(source, mode);
			Coefficient src = source as Coefficient;
			if (src != null)
				name = src.name;
		}

		public override void Write(SerializationWriter writer)
		{
			writer.Write(Name);
			base.Write(writer);
		}

		public override void Read(SerializationReader reader)
		{
			name = reader.ReadString() ?? "";
			base.Read(reader);
		}

		public override string Caption
		{
			get { return Name; }
		}

		// The name is the object's stored data (the ObjectData column), read back when it is loaded.
		byte[] IObject.GetObject()
		{
			return System.Text.Encoding.UTF8.GetBytes(Name);
		}

		void IObject.SetObject(byte[] obj)
		{
			name = System.Text.Encoding.UTF8.GetString(obj);
		}
	}
}
