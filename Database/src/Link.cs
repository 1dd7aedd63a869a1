using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Calculation.Interfaces;

namespace Calculation.Database
{
	/// <summary>
	/// Link of a chapter's link template: a BaseLinkImp with property values. The values are kept by
	/// the class generated for the template; this class routes the property calls to them.
	/// </summary>
	[Serializable]
	public class Link : BaseLinkImp, IElementWithProperties, IType
	{
		private LinkTemplate linkTemplate;
		private PropertyTemplateList propertiesTemplates;
		private RowPropertyHelper rowPropertyHelper;
		private byte recalcId = 0;

		public Link()
		{
		}

		protected Link(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public static int TypeId
		{
			get { return 1002; }
		}

		int IType.TypeId
		{
			get { return TypeId; }
		}

		/// <summary>
		/// Template of this link, found among the consisted chapters of the parent row's chapter.
		/// </summary>
		[Browsable(false)]
		[XmlIgnore]
		public virtual LinkTemplate LinkTemplate
		{
			get
			{
				if (linkTemplate == null)
				{
					BaseChapter parentChapter = ParentChapter;
					ChapterElement element = parentChapter as ChapterElement;
					if (element == null && parentChapter is Chapter)
						element = (parentChapter as Chapter).ChapterElement;
					if (element != null)
						linkTemplate = element.ConsistedChapters.FindByChildChapterId(ChildChapterId, true);
				}
				return linkTemplate;
			}
			set
			{
				linkTemplate = value;
				propertiesTemplates = null;
			}
		}

		[Browsable(false)]
		[XmlIgnore]
		public virtual PropertyTemplateList PropertiesTemplates
		{
			get
			{
				if (propertiesTemplates == null && LinkTemplate != null)
					propertiesTemplates = LinkTemplate.Properties;
				return propertiesTemplates;
			}
		}

		protected virtual RowPropertyHelper RowPropertyHelper
		{
			get
			{
				if (rowPropertyHelper == null)
					rowPropertyHelper = new RowPropertyHelper(this);
				return rowPropertyHelper;
			}
		}

		public object this[string name]
		{
			get { return GetProperty(name); }
			set { SetProperty(name, value); }
		}

		[Browsable(false)]
		public int RecalcId
		{
			get { return recalcId; }
			set { recalcId = (byte)value; }
		}

		/// <summary>
		/// A link that exists only in memory between row and childRow; with add it is added to row's links.
		/// </summary>
		public static Link CreateVirtualLink(ObjectBase row, ObjectBase childRow, bool add)
		{
			Link link = row.CreateLink(typeof(Link), childRow) as Link;
			if (link == null)
				return null;
			link.SetFlag(LinkFlags.Virtual);
			if (add && row is Row)
				(row as Row).AddLink(link);
			return link;
		}

		/// <summary>
		/// Copies the property values and flags of source. With copyifManualChanged false, values
		/// changed by hand on this link are kept.
		/// </summary>
		public void CopyProperties(Link source, CopyFieldsMode mode = CopyFieldsMode.Copy, bool copyifManualChanged = true)
		{
			foreach (KeyValuePair<string, object> property in source.GetProperties())
			{
				if (!copyifManualChanged && PropertyFlagExist(property.Key, PropertyFlags.ManualChanged))
					continue;
				object obj = property.Value;
				if (obj is IMultiValue)
					obj = (obj as ICloneable).Clone();
				this[property.Key] = obj;
				SetPropertyFlags(property.Key, source.GetPropertyFlags(property.Key));
			}
			foreach (KeyValuePair<string, Guid> linkProperty in source.GetLinkProperties())
			{
				if (!copyifManualChanged && PropertyFlagExist(linkProperty.Key, PropertyFlags.ManualChanged))
					continue;
				Guid linkValue = GetLinkValue(linkProperty.Key);
				if (linkProperty.Value != linkValue)
				{
					SetDBValue(linkProperty.Key, linkProperty.Value);
					PropertyIsChanged(linkProperty.Key, linkValue, linkProperty.Value, true);
				}
				SetPropertyFlags(linkProperty.Key, source.GetPropertyFlags(linkProperty.Key));
			}
		}

		/// <summary>
		/// Evaluates the calculated properties of the link once per pass id (-1: none).
		/// </summary>
		public void Recalculate(int recalcId)
		{
			if (recalcId == -1 || (byte)recalcId == RecalcId || Deleted || PropertiesTemplates == null)
				return;
			RecalcId = recalcId;
			foreach (PropertyTemplate current in PropertiesTemplates.CalculatableProperties)
				RecalculateValue(current.Name, current, recalcId);
		}

		public virtual PropertyTemplate GetPropertyTemplate(string name)
		{
			if (PropertiesTemplates == null)
				return null;
			return PropertiesTemplates[name];
		}

		public virtual void LoadDefaultValues()
		{
		}

		public override void InitNew()
		{
			((ILockChanged)this).LockChanged();
			base.InitNew();
			if (PropertiesTemplates != null)
				LoadDefaultValues();
			((ILockChanged)this).UnlockChanged();
		}

		#region Property storage, overridden by the generated link classes

		protected virtual object GetProperty(string name)
		{
			return null;
		}

		protected virtual void SetProperty(string name, object value)
		{
		}

		public virtual bool PropertyFlagExist(string name, PropertyFlags flag)
		{
			return false;
		}

		public virtual void SetPropertyFlag(string name, PropertyFlags flag)
		{
		}

		public virtual void ResetPropertyFlag(string name, PropertyFlags flag)
		{
		}

		protected virtual Dictionary<string, object> GetProperties()
		{
			return new Dictionary<string, object>();
		}

		protected virtual Dictionary<string, Guid> GetLinkProperties()
		{
			return new Dictionary<string, Guid>();
		}

		protected virtual void RecalculateValue(string name, PropertyTemplate pt, int recalcId)
		{
			RowPropertyHelper.RecalculateValue(pt, name, recalcId);
		}

		protected virtual string GetPropertyCaption(string name)
		{
			return "";
		}

		protected virtual void SetPropertyCaption(string name, string value)
		{
		}

		protected virtual object GetDBValue(string name)
		{
			return DBNull.Value;
		}

		protected virtual void SetDBValue(string name, object value)
		{
		}

		protected virtual object GetFieldValue(string name)
		{
			return null;
		}

		protected virtual void SetFieldValue(string name, object value)
		{
		}

		protected virtual int GetRecalcId(string name)
		{
			return -1;
		}

		protected virtual void SetRecalcId(string name, int recalcId)
		{
		}

		protected virtual ObjectBase GetLinkObject(string name)
		{
			return null;
		}

		public virtual Guid GetLinkValue(string name)
		{
			return Guid.Empty;
		}

		public virtual void SetLinkValue(string name, Guid value)
		{
			RowPropertyHelper.SetLinkValue(this, name, value);
		}

		protected virtual void SetPropertyFlags(string name, PropertyFlags flag)
		{
		}

		protected virtual PropertyFlags GetPropertyFlags(string name)
		{
			return PropertyFlags.Normal;
		}

		#endregion

		#region IElementWithProperties

		RowPropertyHelper IElementWithProperties.RowPropertyHelper
		{
			get { return RowPropertyHelper; }
		}

		void IElementWithProperties.RecalculateValue(string name, PropertyTemplate pt, int recalcId)
		{
			RecalculateValue(name, pt, recalcId);
		}

		Dictionary<string, object> IElementWithProperties.GetProperties()
		{
			return GetProperties();
		}

		Dictionary<string, Guid> IElementWithProperties.GetLinkProperties()
		{
			return GetLinkProperties();
		}

		int IElementWithProperties.GetRecalcId(string name)
		{
			return GetRecalcId(name);
		}

		void IElementWithProperties.SetRecalcId(string name, int recalcId)
		{
			SetRecalcId(name, recalcId);
		}

		bool IElementWithProperties.GetPropertyReadOnly(string name)
		{
			if (ReadOnly)
				return true;
			return RowPropertyHelper.GetPropertyReadOnly(name);
		}

		void IElementWithProperties.SetPropertyReadOnly(string name, bool readOnly)
		{
			RowPropertyHelper.SetPropertyReadOnly(name, readOnly);
		}

		bool IElementWithProperties.GetPropertyBrowsable(string name)
		{
			return RowPropertyHelper.GetPropertyBrowsable(name);
		}

		void IElementWithProperties.SetPropertyBrowsable(string name, bool browsable)
		{
			RowPropertyHelper.SetPropertyBrowsable(name, browsable);
		}

		bool IElementWithProperties.GetPropertyNullable(string name)
		{
			return RowPropertyHelper.GetPropertyNullable(name);
		}

		void IElementWithProperties.SetPropertyNullable(string name, bool nullable)
		{
			RowPropertyHelper.SetPropertyNullable(name, nullable);
		}

		string IElementWithProperties.GetPropertyCaption(string name)
		{
			return GetPropertyCaption(name);
		}

		void IElementWithProperties.SetPropertyCaption(string name, string value)
		{
			SetPropertyCaption(name, value);
		}

		string IElementWithProperties.GetPropertyDisplayName(string name)
		{
			return RowPropertyHelper.GetPropertyDisplayName(name);
		}

		void IElementWithProperties.SetPropertyDisplayName(string name, string value)
		{
			RowPropertyHelper.SetPropertyDisplayName(name, value);
		}

		object IElementWithProperties.GetFieldValue(string name)
		{
			return GetFieldValue(name);
		}

		void IElementWithProperties.SetFieldValue(string name, object value)
		{
			SetFieldValue(name, value);
		}

		object IElementWithProperties.GetDBValue(string name)
		{
			return GetDBValue(name);
		}

		void IElementWithProperties.SetDBValue(string name, object value)
		{
			SetDBValue(name, value);
		}

		ObjectBase IElementWithProperties.GetLinkObject(string name)
		{
			return GetLinkObject(name);
		}

		void IElementWithProperties.SetPropertyFlags(string name, PropertyFlags flag)
		{
			SetPropertyFlags(name, flag);
		}

		PropertyFlags IElementWithProperties.GetPropertyFlags(string name)
		{
			return GetPropertyFlags(name);
		}

		#endregion
	}
}
