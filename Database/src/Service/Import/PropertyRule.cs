/*
 * Maps one imported field (DField) to a database field (DBField). It also carries a LinkProp flag,
 * an optional nested GetObjectRule for a field that refers to another object, and two hooks a
 * caller can assign to decide whether and how the property is set.
 */
using Calculation.Service;

namespace Calculation.Database.Service.Import
{
	public class PropertyRule
	{
		public delegate void SetPropertyDelegate(Row parentRow, Row row, Link lnk, DObject obj);
		public delegate bool CanSetPropertyDelegate(Row parentRow, Row row, Link lnk, DObject obj);

		public SetPropertyDelegate SetProperty;
		public CanSetPropertyDelegate CanSetProperty;

		private string dField;
		private string dBField;
		private GetObjectRule objectRule;
		private bool linkProp = false;

		/// <summary>
		/// LinkProp stays false with this constructor.
		/// </summary>
		public PropertyRule(string dField, string dBField)
		{
			this.dField = dField;
			this.dBField = dBField;
		}

		public PropertyRule(string dField, string dBField, bool linkProp)
		{
			this.dField = dField;
			this.dBField = dBField;
			this.linkProp = linkProp;
		}

		public string DField
		{
			get
			{
				return dField;
			}
			set
			{
				dField = value;
			}
		}

		public string DBField
		{
			get
			{
				return dBField;
			}
			set
			{
				dBField = value;
			}
		}

		public bool LinkProp
		{
			get
			{
				return linkProp;
			}
			set
			{
				linkProp = value;
			}
		}

		public GetObjectRule ObjectRule
		{
			get
			{
				return objectRule;
			}
			set
			{
				objectRule = value;
			}
		}
	}
}
