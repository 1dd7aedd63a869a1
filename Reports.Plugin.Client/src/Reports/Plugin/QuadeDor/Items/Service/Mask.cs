/*
 * Holds an output mask for a print action: a data type, a MaskString carrying the format pattern
 * with a caption and sample, and an Active flag. GetMaskedText applies the mask to a value. It
 * uses a typed ToString for DateTime and numeric values and string.Format for anything else, after
 * replacing page tags when Active is set on a page element. GetString and GetMaskTypes build the
 * predefined masks per type. XML reading rebuilds MaskString from the saved pattern, so MaskType
 * must be known first.
 */
using QuadeDor.Items;
using System;
using System.Collections.Generic;
using System.Xml;


namespace Reports.Plugin.QuadeDor.Items.Service
{
	/// <summary>
	/// Настройки маскированния вывода действия печати
	/// </summary>
	public class Mask : SaveableItem, ICloneable
	{
		/// <summary>
		/// Each access returns a new instance with an empty text pattern, which GetMaskedText
		/// treats as no mask, falling back to Convert.ToString.
		/// </summary>
		static public Mask Default
		{
			get { return new Mask() { MaskType = MaskType.Text, MaskString = GetString("", MaskType.Text) }; }
		}

		/// <summary>
		/// Each access returns a new instance using the grouped number pattern that GetMaskTypes
		/// lists first for numbers.
		/// </summary>
		static public Mask DefaultNum
		{
			get { return new Mask() { MaskType = MaskType.Number, MaskString = GetString("#,0.########", MaskType.Number) }; }
		}

		/// <summary>
		/// Masks are equal when type, pattern text and Active match; caption and sample are
		/// ignored, and a null MaskString counts the same as a null pattern.
		/// </summary>
		public override bool Equals(object obj)
		{
			Mask m = obj as Mask;
			if (m != null)
			{
                return (
                    this.MaskType.Equals(m.MaskType) && 
                    string.Equals(this.MaskString != null ? this.MaskString.Mask : null, m.MaskString != null ? m.MaskString.Mask : null) && 
                    this.Active.Equals(m.Active));
			}
			else
				return base.Equals(obj);
		}

		public override string ToString()
		{
			return "Маска вывода";
		}

		MaskString maskString;

		MaskType maskType = MaskType.Text;

		/// <summary>
		/// Тип данных для вывода
		/// </summary>
		public MaskType MaskType
		{
			get { return maskType; }
			set { maskType = value; }
		}

		internal static string GetMaskedText(Mask mask, object val, BaseItem item)
		{
			// Null becomes an empty string, so an absent value prints as empty instead of failing.
			if (val == null) val = "";
			if (mask != null && mask.MaskString != null && mask.MaskString.Mask != null && mask.MaskString.Mask != string.Empty)
			{
				if (mask.MaskType == Items.Service.MaskType.Text)
				{
					// Text masks force the value to a string, so even a DateTime or number reaches
					// the string.Format branch below.
					val = val.ToString();
				}

				string pattern = mask.MaskString.Mask;
                if (mask.Active)
				{
					// Заменим теги
					if (item is PageElementItem)
					{
						// Page indexes are zero-based, hence the +1; for example, the first of
						// three pages in its parent gives {PageNumber} = 1 and {PagesNumber} = 3.
						pattern = pattern.Replace("{ComplectPageNumber}", ((item as PageElementItem).Page.ComplectPageNumber + 1).ToString());
						pattern = pattern.Replace("{ComplectPagesNumber}", item.TopDocument.GetAllPages().Count.ToString());
						pattern = pattern.Replace("{PageNumber}", ((item as PageElementItem).Page.Index + 1).ToString());
						pattern = pattern.Replace("{PagesNumber}", (item as PageElementItem).Page.Parent.ItemsCount.ToString());
					}
				}

				// The typed branches format with the raw mask, so the tag substitutions above
				// affect only the string.Format fallback.
				if (val is DateTime)
                {
                    return ((DateTime)val).ToString(mask.MaskString.Mask);
                }
                else
                if (val is double)
                {
                    return ((double)val).ToString(mask.MaskString.Mask);
                }
                else
                if (val is float)
                {
                    return ((float)val).ToString(mask.MaskString.Mask);
                }
                else
                if (val is decimal)
                {
                    return ((decimal) val).ToString(mask.MaskString.Mask);
                }
                else
                if (val is int)
                {
                    return ((int) val).ToString(mask.MaskString.Mask);
                }
                else
                {
                    try
                    {
                        // With pattern "Page {PageNumber}" and Active on, this yields "Page 1";
                        // with Active off the literal tag is not a valid format item, the call
                        // throws and the unchanged pattern is returned.
                        return string.Format(pattern, val);
                    }
                    catch
                    {
                        return pattern;
                    }
                }
			}
			else
				return Convert.ToString(val);
		}
		/// <summary>
		/// Caption and sample depend on the type. Numeric samples are fixed values formatted with
		/// the mask under the current culture, and date samples use the current time, so they
		/// change between calls. An unrecognized pattern gets the custom caption and an empty
		/// sample, and a type outside the three cases returns an empty MaskString.
		/// </summary>
		internal static MaskString GetString(string mask, MaskType type)
		{
			MaskString res = new MaskString();
			switch (type)
			{
				case Items.Service.MaskType.Text:
					res = new MaskString(mask, "Пользовательская", "");
					break;
				case Items.Service.MaskType.Number:
					switch (mask)
					{
						case "#,0.########":
							double val1 = 1234.57;
							res = new MaskString(mask, "Число с разделителями", val1.ToString(mask));
							break;
						case "C":
							double val3 = 123.00;
							res = new MaskString(mask, "Валюта", val3.ToString(mask));
							break;
						case "P":
							double val4 = 1;
							res = new MaskString(mask, "Проценты", val4.ToString(mask));
							break;
						default:
							res = new MaskString(mask, "Пользовательская", "");
							break;
					}
					break;
				case Items.Service.MaskType.DateTime:
					DateTime val2 = DateTime.Now;
					switch (mask)
					{
						case "d":
							res = new MaskString(mask, "Короткий шаблон даты", val2.ToString(mask));
							break;
						case "D":
							res = new MaskString(mask, "Полный шаблон даты", val2.ToString(mask));
							break;
						case "f":
							res = new MaskString(mask, "Полный шаблон даты и времени (короткий шаблон времени)", val2.ToString(mask));
							break;
						case "F":
							res = new MaskString(mask, "Полный шаблон даты и времени (полный шаблон времени)", val2.ToString(mask));
							break;
						case "g":
							res = new MaskString(mask, "Общий шаблон даты и времени (короткий шаблон времени)", val2.ToString(mask));
							break;
						case "G":
							res = new MaskString(mask, "Общий шаблон даты и времени (полный шаблон времени)", val2.ToString(mask));
							break;
						case "t":
							res = new MaskString(mask, "Короткий шаблон времени", val2.ToString(mask));
							break;
						case "T":
							res = new MaskString(mask, "Полный шаблон времени", val2.ToString(mask));
							break;
						default:
							res = new MaskString(mask, "Пользовательская", "");
							break;
					}
					break;
			}
			return res;
		}
		/// <summary>
		/// The entry with an empty pattern closes each list as the custom choice; a type outside
		/// the three cases gives an empty list.
		/// </summary>
		internal static List<MaskString> GetMaskTypes(MaskType type)
		{
			List<MaskString> res = new List<MaskString>();
			switch (type)
			{
				case Items.Service.MaskType.Text:
					res.Add(GetString("", type));
					break;
				case Items.Service.MaskType.Number:
					res.Add(GetString("#,0.########", type));
					res.Add(GetString("C", type));
					res.Add(GetString("P", type));
					res.Add(GetString("", type));
					break;
				case Items.Service.MaskType.DateTime:
					res.Add(GetString("d", type));
					res.Add(GetString("D", type));
					res.Add(GetString("f", type));
					res.Add(GetString("F", type));
					res.Add(GetString("g", type));
					res.Add(GetString("G", type));
					res.Add(GetString("t", type));
					res.Add(GetString("T", type));
					res.Add(GetString("", type));
					break;
			}
			return res;
		}

		public override void WriteAttributes(XmlWriter writer)
		{
			base.WriteAttributes(writer);
			// The type is stored as its integer value and Active only when true; only the pattern
			// of MaskString is saved, because caption and sample are rebuilt on read.
			writer.WriteAttributeString("MaskType", ((int)MaskType).ToString());
            if (Active) writer.WriteAttributeString("Active", Active.ToString());

            if (MaskString != null) writer.WriteAttributeString("MaskString", MaskString.Mask);
		}

		public override void WriteElements(XmlWriter writer)
		{
			base.WriteElements(writer);
		}

		bool active = false;
		public override void ReadAttributes(XmlReader reader)
		{
			base.ReadAttributes(reader);
			// MaskType must be read before MaskString because GetString uses it to pick caption
			// and sample; malformed values make int.Parse or bool.Parse throw, and a missing
			// attribute leaves the current value.
			string val = reader.GetAttribute("MaskType");
			if (val != null)
				MaskType = (MaskType)int.Parse(val);
			val = reader.GetAttribute("MaskString");
			if (val != null)
			{
				MaskString = GetString(val, MaskType);
			}
            val = reader.GetAttribute("Active");
            if (val != null)
            {
                Active = bool.Parse(val);
            }
		}

		public override void ReadElement(XmlReader reader)
		{
			base.ReadElement(reader);
		}

		public MaskString MaskString
		{
			get
			{
				return maskString;
			}
			set
			{
				maskString = value;
			}
		}

        public bool Active
        {
            get
            {
                return active;
            }
            set
            {
                active = value;
            }
        }

		#region ICloneable Members

		public object Clone()
		{
			Mask m = new Mask();
			m.MaskType = MaskType;
            m.Active = Active;
            // MaskString is copied through its own Clone so the two masks do not share it; a null
            // MaskString stays null.
            if (MaskString != null) m.MaskString = MaskString.Clone() as MaskString;
            return m;
		}

		#endregion

    }
}
