/*
 * Holds one typed value of a database object. It keeps a raw storage slot, DBValue1, which holds a
 * double, string, DateTime or Guid, next to a cached typed value, _val. Reading Value goes through
 * GetVal. GetVal fills the cache from the raw slot through GetValue and AssignValue, recalculates
 * by formula or script when the template marks the property calculated, and falls back to the
 * ParentProperty's value when the cache stays empty; the getter then resolves links and
 * substitutes type defaults. Writing Value stores the value through AssignValue into both the
 * cache and the raw slot, and marks the parent changed. GetPropertyValue and SetPropertyValue
 * convert between the raw slot and the form used by binary serialization in Write and Read, while
 * the lazily found PropertyTemplate decides type, saving and calculation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Calculation.Database;
using Calculation.Interfaces;
using ScriptDotNet;
using System.Xml;
using Calculation.Database.Interfaces;
using Service;

namespace Calculation.Database
{
    [Serializable]
    public class Property : BaseProperty, IType
    {
        /// <summary>
        /// Cached typed value returned by Value; GetVal reloads it from the raw slot every time it
        /// is null, so null means either not loaded yet or empty.
        /// </summary>
        object _val = null;
        /// <summary>
        /// Backing field for the template; the PropertyTemplate getter fills it once from the
        /// parent's template list and then keeps returning it.
        /// </summary>
        PropertyTemplate propTemp = null;
        Property parentProperty = null;
        bool readOnly = false;
        bool browsable = true;
        object dbValue = null;
        /// <summary>
        /// Starts at -1, so a calculated, non-auto-calculated property recomputes on its first read
        /// unless the parent's RecalcId is also -1.
        /// </summary>
        int recalcId = -1;
        /// <summary>
        /// Fallback for Saveble, used only when neither NeedSave nor a template is present;
        /// ReadAttributes and Read overwrite it.
        /// </summary>
        bool saveble = true;
        /// <summary>
        /// When it has a value, it overrides the template's Saveble in the Saveble getter.
        /// </summary>
        bool? needSave = null;

        bool valueLoaded = false;
        /// <summary>
        /// Previous cached value, recorded by the Value setter.
        /// </summary>
        object oldVal = null;

        #region ctor
        public Property()
            :base()
        {
            _val = null;
        }
        /// <summary>
        /// Assigning the template through the property setter clears Name, so the Name getter then
        /// returns the template's name.
        /// </summary>
        public Property(PropertyTemplate template, DBObject parent)
        {
            PropertyTemplate = template;
            Parent = parent;
            _val = null;
        }
        #endregion

        #region fields
        /// <summary>
        /// The template's name takes precedence; the stored name only serves until a template has
        /// been found, because the template lookup clears it.
        /// </summary>
        public override string Name
        {
            get
            {
                if (PropertyTemplate != null)
                    return PropertyTemplate.Name;
                else
                    return base.Name;
            }
            set
            {
                base.Name = value;
            }
        }

        /// <summary>
        /// Converts the raw slot into the form that Write sends out. NaN in the double slot becomes
        /// null, DateTime.MinValue becomes IxsafenDateTime.MinDataBaseValue, and links never return
        /// null. Without a template the raw slot is returned as it is. For example, a Boolean
        /// stored as 1.0 comes back as byte 1, and a TimeSpan comes back as its stored seconds as a
        /// double.
        /// </summary>
        public virtual object GetPropertyValue()
        {
            if (PropertyTemplate == null)
                return DBValue1;
            switch (PropertyTemplate.Type)
            {
                case PropertyType.Double:
                    if (!double.IsNaN(DoubleValue))
                        return DoubleValue;
                    else return null;
                case PropertyType.TimeSpan:
                    if (!double.IsNaN(DoubleValue))
                    {
                        return DoubleValue;
                    }
                    else return null;
                case PropertyType.DateTime:
                case PropertyType.Date:
                    if (DateValue == DateTime.MinValue)
                        return IxsafenDateTime.MinDataBaseValue;
                    else
                        return DateValue;
                case PropertyType.Boolean:
                    if (!double.IsNaN(DoubleValue))
                        return Convert.ToByte(DoubleValue);
                    else return null;
                case PropertyType.Integer:
                case PropertyType.Enum:
                    if (!double.IsNaN(DoubleValue))
                        return Convert.ToInt32(DoubleValue);
                    else return null;
                case PropertyType.Long:
                    if (!double.IsNaN(DoubleValue))
                        return Convert.ToInt64(DoubleValue);
                    else return null;
                case PropertyType.Link:
                case PropertyType.ProductLink:
                    // Both branches yield the stored Guid, so an empty link is returned as
                    // Guid.Empty rather than null.
                    if (LinkValue!=Guid.Empty)
                        return LinkValue;
                    else return Guid.Empty;
                case PropertyType.String:
                    return StringValue;
            }
            // Template types not listed above fall through to null.
            return null;
        }
        /// <summary>
        /// Writes only the raw slot and leaves the cached _val untouched, so an already loaded
        /// value is not refreshed by this call. DBNull leaves the slot as it was. Every numeric
        /// type goes into the double slot: a byte 1 becomes 1.0, which GetValue later reads back as
        /// true for a Boolean. Values of other types, such as bool or TimeSpan, are ignored.
        /// </summary>
        public virtual void SetPropertyValue(object value)
        {
            if (value is DBNull)
                return;
            if (value is double || value is decimal || value is byte || value is int || value is long)
                DoubleValue = Convert.ToDouble(value);
            if (value is Guid)
                LinkValue = (Guid)value;
            if (value is string)
                StringValue = Convert.ToString(value);
            // The database minimum date is mapped back to DateTime.MinValue, which GetValue treats
            // as no date.
            if (value is DateTime)
                if ((DateTime)value != IxsafenDateTime.MinDataBaseValue)
                    DateValue = (DateTime)value;
                else
                    DateValue = DateTime.MinValue;
        }
        public override DBObject Parent
        {
            get
            {
                return base.Parent;
            }
            set
            {
                base.Parent = value;
            }
        }
        [Browsable(false)]
        public bool ReadOnly 
        {
            get { return readOnly; }
            set { readOnly = value; }
        }
        [Browsable(false)]
        public bool Browsable
        {
            get { return browsable; }
            set { browsable = value; }
        }
        /// <summary>
        /// True only for a calculated template that has a script whose ObjectNames does not contain
        /// this property's own name.
        /// </summary>
        public bool IsCalculated()
        {
            if (PropertyTemplate != null && PropertyTemplate.Calculated && PropertyTemplate.Script != null && !PropertyTemplate.Script.ObjectNames.Contains(Name))
                return true;
            else
                return false;
        }
        [Browsable(false)]
        internal virtual object DBValue1
        {
            get { return dbValue; }
            set { dbValue = value; }
        }
        [Browsable(false)]
        public int RecalcId
        {
            get { return recalcId; }
            set { recalcId = value; }
        }
        public bool? NeedSave
        {
            get { return needSave; }
            set { needSave = value; }
        }
        /// <summary>
        /// Precedence is NeedSave first, then the template's Saveble, then the field read from
        /// attributes or reset by Read.
        /// </summary>
        public override bool Saveble
        {
            get
            {
                if (NeedSave.HasValue)
                    return NeedSave.Value;
                else if (PropertyTemplate != null)
                    return PropertyTemplate.Saveble;
                else
                    return saveble;
            }
        }
        /// <summary>
        /// Falls back to String when no template can be found, including in caption mode.
        /// </summary>
        public PropertyType PropertyType
        {
            get
            {
                if (PropertyTemplate != null)
                    return PropertyTemplate.Type;
                else
                    return PropertyType.String;
            }
        }
        public Property ParentProperty
        {
            get
            {
                return parentProperty;
            }
            set
            {
                parentProperty = value;
            }
        }
        #endregion

        /// <summary>
        /// After the base copy, takes the source's template when it has one. For templates that are
        /// not auto-calculated, it then copies the raw slot (unless it is DBNull) and the cached
        /// value. Auto-calculated properties keep their own data and recompute on a later read. The
        /// cache is copied when the source has one, or when this property has no link, so a linked
        /// property keeps its own cached object if the source cache is empty.
        /// </summary>
        public override void CopyDataFields(BaseProperty source)
        {
            base.CopyDataFields(source);
            if (source is Property)
            {
                if ((source as Property).PropertyTemplate != null)
                    PropertyTemplate = (source as Property).PropertyTemplate;
                if (PropertyTemplate != null && !PropertyTemplate.AutoCalculate)
                {
                    if (!((source as Property).DBValue1 is DBNull))
                    {
                        DBValue1 = (source as Property).DBValue1;
                    }
                    if ((source as Property)._val != null || LinkValue == Guid.Empty)
                    {
                        _val = (source as Property)._val;
                        
                        valueLoaded = false;
                    }
                }
            }
        }
        
        #region property
        /// <summary>
        /// Returns null in caption mode. Otherwise it looks the template up once by name in the
        /// parent's list: chapter element properties for a Row, the link template's properties for
        /// a Link, and the KoefChapter properties for a Coefficient. A later matching check
        /// overrides an earlier one.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public virtual PropertyTemplate PropertyTemplate
        {
            get
            {
                if (CaptionMode)
                    return null;
                if (propTemp == null && Parent != null)
                {
                    PropertyTemplateList pts = null;
                    if (Parent is Row && (Parent as ObjectBase).Chapter != null)
                        pts = ((Parent as ObjectBase).Chapter as Chapter).ChapterElement.Properties;
                    if (Parent is Link && (Parent as Link).LinkTemplate != null)
                        pts = (Parent as Link).LinkTemplate.Properties;
                    if (Parent is Coefficient && (Parent as Coefficient).Chapter != null)
                        pts = ((Parent as Coefficient).Chapter as KoefChapter).Properties;
                    if (pts != null)
                        propTemp = pts.FindPropertyTemplate(name);
                    // A failed lookup leaves propTemp null and keeps the name, so the next access
                    // tries again; a successful lookup clears the name because the template now
                    // supplies it.
                    if (propTemp != null)
                        Name = null;
                }
                return propTemp;
            }
            set
            {
                propTemp = value;
                if (propTemp != null)
                    Name = null;
            }
        }
        #endregion

        public object OldValue
        {
            get { return oldVal; }
            set { oldVal = value; }
        }

        /// <summary>
        /// Set by GetValue when a NeedObject handler supplied the linked object; only then does the
        /// Value getter resolve the link again on every read.
        /// </summary>
        bool linkHandling = false;
        /// <summary>
        /// When false, the Value getter replaces null with the default for the template's type.
        /// </summary>
        bool nullable = false;
        /// <summary>
        /// Throws when there is no template outside caption mode. On an empty cache it first loads
        /// from the raw slot through GetValue. For non-calculated templates it returns the cache,
        /// or the ParentProperty's value when the cache is still null. Calculated templates are
        /// computed first. Auto-calculated ones compute only when the cache is empty. Others
        /// compute whenever the parent's RecalcId differs from this one: with a parent id of 5 and
        /// an own id of 4, the value is recomputed and the own id becomes 5.
        /// </summary>
        object GetVal()
        {
            if (PropertyTemplate == null && !CaptionMode)
                throw new Exception("PropertyTemplate");
            if (_val == null)
            {
                object val = GetValue();
                // A null load leaves _val null, so the inheritance fallback below can still apply.
                if (val != null)
                    AssignValue(val, CaptionMode);
                valueLoaded = true;
            }
            object ret = null;
            if (PropertyTemplate != null)
            {
                if (!PropertyTemplate.Calculated)
                {
                    if (_val == null)
                    {
                        if (ParentProperty != null)
                            ret = ParentProperty.Value;
                    }
                    else
                        ret = _val;
                }
                else
                {
                    if (PropertyTemplate.AutoCalculate)
                    {
                        if (_val == null)
                            AssignValue(CalculateValue(-1), Parent.CaptionMode);
                    }
                    else
                    {
                        // Only parents implementing ICalculatable can trigger this recalculation;
                        // under any other parent a non-auto-calculated value is never recomputed
                        // here.
                        if (Parent is ICalculatable && !(Parent as ICalculatable).RecalcId.Equals(RecalcId))
                        {
                            RecalcId = (Parent as ICalculatable).RecalcId;
                            AssignValue(CalculateValue(RecalcId), Parent.CaptionMode);
                        }
                    }
                    if (_val == null)
                    {
                        if (ParentProperty != null)
                            ret = ParentProperty.Value;
                    }
                    else 
                    {
                        ret = _val;
                    }
                }
            }
            else
                ret = _val;
            return ret;
        }
        /// <summary>
        /// Link objects are looked up again through NeedObject only after linkHandling was set, and
        /// defaults replace null only for non-nullable properties.
        /// </summary>
        public object Value
        {
            get
            {
                object ret = GetVal();
                ret = GetLinkValue(ret);
                if (!Nullable)
                    ret = GetNullValue(ret);
                return ret;
            }
            set
            {
                // Ignored when the value equals the cache, or when the parent is in caption mode.
                if (!object.Equals(_val, value) && (Parent == null || !Parent.CaptionMode))
                {
                    object old = _val;
                    AssignValue(value, false);
                    // Syncing RecalcId with the parent stops the next GetVal from overwriting the
                    // value just set with a fresh calculation.
                    if (Parent != null && Parent is ICalculatable && !this.RecalcId.Equals((Parent as ICalculatable).RecalcId))
                    {
                        RecalcId = (Parent as ICalculatable).RecalcId;
                    }
                    // A value equal to the parent property's is cleared, so the property keeps
                    // inheriting; a different value marks it Own, and from then on this check is
                    // skipped.
                    if (!this.FlagExist(PropertyFlags.Own) && ParentProperty != null)
                    {
                        if (Same(this, ParentProperty))
                            AssignValue(null, false);
                        else
                            this.SetFlag(PropertyFlags.Own);
                    }
                    // OldValue is updated only when the cache object actually changed.
                    if (old != _val)
                        OldValue = old;
                    // Uses the template's Saveble directly, so NeedSave has no effect on whether
                    // the parent is marked changed.
                    if (Parent != null && PropertyTemplate.Saveble)
                        Parent.IsChanged = true;
                }
            }
        }
        public bool Nullable
        {
            get { return nullable; }
            set { nullable = value; }
        }

        
        /// <summary>
        /// Uses GetVal, so it skips link resolution and default substitution. A non-nullable
        /// property can therefore report empty while Value returns 0 or "".
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                object ret = GetVal();
                return ret == null;
            }
        }

        /// <summary>
        /// Used for objects that a formula returns. It asks the parent's NeedObject handlers,
        /// chapter by chapter, for the object by the result's ObjectId (for Link) or ProductId (for
        /// ProductLink). The first handled reply replaces the result; otherwise the formula's
        /// object is returned unchanged. Unlike the other overload, it does not depend on
        /// linkHandling.
        /// </summary>
        private object GetLinkValue(ObjectBase val)
        {
            object obj = val;
            switch (PropertyTemplate.Type)
            {
                case PropertyType.Link:
                    if (Parent != null)
                    {
                        foreach (BaseChapter chapter in PropertyTemplate.PropertyChapters) 
                        {
                            NeedObjectEventArgs args = new NeedObjectEventArgs(this, val.ObjectId, IdType.ObjectId, "PropertyValue", chapter);
                            Parent.OnNeedObject(args);
                            if (args.Handled)
                            {
                                obj = args.ReturnedObject;
                                break;
                            }
                        }                        
                    }
                    break;
                case PropertyType.ProductLink:
                    if (Parent != null)
                    {
                        foreach (BaseChapter cc in PropertyTemplate.PropertyChapters)
                        {
                            NeedObjectEventArgs args2 = new NeedObjectEventArgs(this, val.ProductId, IdType.ProductId, "PropertyValue", cc);
                            Parent.OnNeedObject(args2);
                            if (args2.Handled)
                            {
                                obj = args2.ReturnedObject;
                                break;
                            }
                        }
                    }
                    break;
            }
            return obj;
        }

        /// <summary>
        /// Looks the object up by the stored LinkValue, not by val; val is returned only when
        /// linkHandling is off, or when no handler replies.
        /// </summary>
        private object GetLinkValue(object val)
        {
            if (!linkHandling) return val;
            object obj = val;
            switch (PropertyTemplate.Type)
            {
                case PropertyType.Link:
                    if (Parent != null)
                    {
                        foreach (BaseChapter chapter in PropertyTemplate.PropertyChapters) 
                        {
                            NeedObjectEventArgs args = new NeedObjectEventArgs(this, LinkValue, IdType.ObjectId, "PropertyValue", chapter);
                            Parent.OnNeedObject(args);
                            if (args.Handled)
                            {
                                obj = args.ReturnedObject;
                                break;
                            }
                        }
                    }
                    break;
                case PropertyType.ProductLink:
                    if (Parent != null)
                    {
                        foreach (BaseChapter cc in PropertyTemplate.PropertyChapters) 
                        {
                            NeedObjectEventArgs args2 = new NeedObjectEventArgs(this, LinkValue, IdType.ProductId, "PropertyValue", cc);
                            Parent.OnNeedObject(args2);
                            if (args2.Handled)
                            {
                                obj = args2.ReturnedObject;
                                break;
                            }
                        }
                    }
                    break;
            }
            return obj; 
        }

        /// <summary>
        /// Maps null to the template type's default and also stores that default in the cache, so
        /// later reads skip GetValue. The raw slot is not touched, so GetPropertyValue still writes
        /// an empty value. For example, an empty Integer reads as 0 and _val becomes a boxed 0.
        /// Link types stay null, but null is still written to the cache.
        /// </summary>
        private object GetNullValue(object val)
        {
            object obj = val;
            if (val == null && PropertyTemplate != null)
            {
                switch (PropertyTemplate.Type)
                {
                    case PropertyType.String:
                        obj = "";
                        break;
                    case PropertyType.Integer:
                    case PropertyType.Enum:
                        obj = 0;
                        break;
                    case PropertyType.Long:
                        obj = 0L;
                        break;
                    case PropertyType.Boolean:
                        obj = false;
                        break;
                    case PropertyType.Double:
                        obj = 0d;
                        break;
                    case PropertyType.DateTime:
                    case PropertyType.Date:
                        obj = IxsafenDateTime.MinValue;
                        break;
                    case PropertyType.TimeSpan:
                        obj = TimeSpan.Zero;
                        break;
                }
                _val = obj;
            }
            return obj;
        }

        int indexDefault = -1;
        /// <summary>
        /// Position of the current value's text in the template's DefaultValues, split on
        /// Environment.NewLine. For example, lines A, B and C with the value "B" give 1, and a
        /// missing text gives -1. Reads propTemp directly rather than the lazy getter, and keeps
        /// the last index when there is no list or the value is null; AssignValue resets it to -1.
        /// </summary>
        public int IndexDefault
        {
            get
            {
                if (propTemp != null)
                {
                    string s = propTemp.DefaultValues;
                    // Reading Value here can trigger a load, a calculation or default
                    // substitution.
                    if (s != null && Value != null)
                    {
                        string[] strs = s.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                        List<string> list = new List<string>();
                        list.AddRange(strs);
                        string vl = Value.ToString();
                        if (vl != null)
                            indexDefault = list.IndexOf(vl);
                    }
                }
                return indexDefault;
            }
        }

        /// <summary>
        /// Two distinct Property instances are equal when Same holds; arguments that are not
        /// properties fall back to base equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            Property p = obj as Property;
            if (ReferenceEquals(this, p))
                return true;
            if (p != null)
                return Same(this, p);
            return base.Equals(obj);
        }
        /// <summary>
        /// Both templates are required and their types must match. Links compare the stored Guids
        /// without loading objects; all other types compare the resolved Value, which may load,
        /// calculate or substitute defaults on both sides.
        /// </summary>
        public static bool Same(Property p1, Property p2)
        {
            if (p1.PropertyTemplate == null || p2.PropertyTemplate == null)
                return false;
            if (p1.PropertyTemplate.Type != p2.PropertyTemplate.Type)
            {
                return false;
            }
            if(p1.PropertyTemplate.Type == PropertyType.Link || p1.PropertyTemplate.Type == PropertyType.ProductLink)
            {
                return p1.LinkValue == p2.LinkValue;
            }
            return object.Equals(p1.Value, p2.Value);
        }


        //требуется для считывания данных из БД.

        public object GetValue()
        {
            // Turns the raw slot into a typed value. NaN, an empty string or DateTime.MinValue
            // mean null, stored seconds become a TimeSpan, and Date drops the time part. Links are
            // resolved through the parent's NeedObject handlers, or by loading. Without a template
            // the result is null.
            if (PropertyTemplate != null)
            {
                object value = null;
                switch (PropertyTemplate.Type)
                {
                    case PropertyType.String:
                        if (StringValue != string.Empty)
                            value = StringValue;
                        else
                            value = null;
                        break;
                    case PropertyType.Integer:
                    case PropertyType.Enum:
                        if (!double.IsNaN(DoubleValue))
                            value = Convert.ToInt32(DoubleValue);
                        else
                            value = null;
                        break;
                    case PropertyType.Long:
                        if (!double.IsNaN(DoubleValue))
                            value = Convert.ToInt64(DoubleValue);
                        else
                            value = null;
                        break;
                    case PropertyType.TimeSpan:
                        if (!double.IsNaN(DoubleValue))
                        {
                            value = TimeSpan.FromSeconds(DoubleValue);
                        }
                        else
                            value = null;
                        break;
                    case PropertyType.DateTime:
                        if (DateValue != DateTime.MinValue)
                            value = DateValue;
                        else
                            value = null;
                        break;
                    case PropertyType.Date:
                        if (DateValue != DateTime.MinValue)
                            value = DateValue.Date;
                        else
                            value = null;
                        break;
                    case PropertyType.Boolean:
                        if (!double.IsNaN(DoubleValue))
                        {
                            // Only exactly 1 is true; any other number, for example 0.5, reads as
                            // false.
                            if (DoubleValue == 1)
                                value = true;
                            else
                                value = false;
                        }
                        else
                            value = null;
                        break;
                    case PropertyType.Double:
                        if (!double.IsNaN(DoubleValue))
                        {
                            double val = DoubleValue;
                            if (PropertyTemplate.DigitsCount > 0)
                            {
                                // Math.Round uses banker's rounding by default, so 0.125 with two
                                // digits becomes 0.12.
                                val = Math.Round(val, PropertyTemplate.DigitsCount);
                            }
                            value = val;
                        }
                        else
                            value = null;
                        break;
                    case PropertyType.Link:
                        // Each chapter is tried in turn. A handler's reply wins and turns on
                        // linkHandling. Otherwise, when the link is set and the parent auto-loads,
                        // the object is loaded from the chapter, or from the connector when the
                        // chapter is null. The first non-null object ends the loop.
                        if (DatabaseHelper.Connector != null)
                        {
                            if (Parent != null)
                            {
                                foreach (BaseChapter chapter in PropertyTemplate.PropertyChapters)
                                {
                                    NeedObjectEventArgs args = new NeedObjectEventArgs(this, LinkValue, IdType.ObjectId, "PropertyValue", chapter);
                                    Parent.OnNeedObject(args);
                                    if (args.Handled)
                                    {
                                        value = args.ReturnedObject;
                                        linkHandling = true;
                                        break;
                                    }
                                    else if (LinkValue != Guid.Empty && Parent.AutoLoad)
                                    {
                                        if (chapter != null)
                                            value = chapter.LoadObject(LinkValue, true, Parent.ObjectType);
                                        else
                                            value = DatabaseHelper.Connector.LoadObject(LinkValue, typeof(ObjectBase), true, Parent.ObjectType, null);
                                        if (value != null)
                                            break;
                                    }
                                }
                                // A resolved object that implements IPropertyObject is told this
                                // property's type.
                                if (value != null && value is IPropertyObject)
                                {
                                    (value as IPropertyObject).PropertyType = PropertyType;
                                }
                            }
                        }
                        else
                            value = null;
                        break;
                    case PropertyType.ProductLink:
                        if (DatabaseHelper.Connector != null)
                        {
                            if (Parent != null)
                            {
                                foreach (BaseChapter chapter in PropertyTemplate.PropertyChapters)
                                {
                                    NeedObjectEventArgs args = new NeedObjectEventArgs(this, LinkValue, IdType.ProductId, "PropertyValue", chapter);
                                    Parent.OnNeedObject(args);
                                    if (args.Handled)
                                    {
                                        value = args.ReturnedObject;
                                        linkHandling = true;
                                        break;
                                    }
                                    else
                                    {
                                        if (LinkValue != Guid.Empty && Parent.AutoLoad)
                                        {
                                            // Product links load with IxsafenDateTime.MaxTime;
                                            // through the connector they also pass the parent's
                                            // PartId.
                                            if (chapter != null)
                                                value = chapter.LoadObject(LinkValue, IxsafenDateTime.MaxTime, true, Parent.ObjectType);
                                            else
                                                value = DatabaseHelper.Connector.LoadObject(LinkValue, Parent.PartId, IxsafenDateTime.MaxTime, true, Parent.ObjectType, null);
                                            if (value != null)
                                                break;
                                        }
                                    }
                                }
                                if (value != null && value is IPropertyObject)
                                {
                                    (value as IPropertyObject).PropertyType = PropertyType;
                                }
                            }
                        }
                        else
                            value = null;
                        break;
                }
                return value;
            }
            else
                return null;
        }
        //Присвоение проверки
        protected virtual void AssignValue(object value, bool caption)
        {
            // Writes both the cache and the raw slot. A value whose CLR type does not match the
            // template type is ignored silently, leaving both unchanged. Clearing indexDefault
            // makes IndexDefault compute its index again.
            indexDefault = -1;
            if (value == null)
            {
                // Each typed setter replaces the whole raw slot, so only the final empty string
                // survives. GetValue then reads null for a String, and NaN for the numeric types
                // because the slot no longer holds a double.
                _val = null;
                dbValue = null;
                LinkValue = Guid.Empty;
                DateValue = IxsafenDateTime.MinValue;
                DoubleValue = 0;
                StringValue = "";
            }
            else
            {
                switch (PropertyTemplate.Type)
                {
                    case PropertyType.String:
                        if (value is string)
                        {
                            _val = value;
                            StringValue = (string)value;
                        }
                        break;
                    case PropertyType.Integer:
                        if (value is int || value is double)
                        {
                            // Doubles are rounded before storing, with banker's rounding: 2.5
                            // becomes 2 and 3.5 becomes 4. The raw slot also receives the rounded
                            // number.
                            if (value is double)
                                value = Math.Round((double)value);
                            _val = Convert.ToInt32(value);
                            DoubleValue = Convert.ToDouble(value);
                        }
                        break;
                    case PropertyType.Long:
                        if (value is long || value is double)
                        {
                            if (value is double)
                                value = Math.Round((double)value);
                            _val = Convert.ToInt64(value);
                            DoubleValue = Convert.ToDouble(value);
                        }
                        break;
                    case PropertyType.TimeSpan:
                        if (value is TimeSpan)
                        {
                            _val = value;
                            // Stored as total seconds; one and a half minutes is stored as 90.
                            DoubleValue = ((TimeSpan)value).TotalSeconds;
                        }
                        break;
                    case PropertyType.Boolean:
                        if (value is bool)
                        {
                            _val = value;
                            DoubleValue = (bool)value ? 1 : 0;
                        }
                        break;
                    case PropertyType.Enum:
                        if(value is int || value is double)
                        {
                            _val = Convert.ToInt32(value);
                            DoubleValue = Convert.ToDouble(value);
                        }
                        // Enum values are cast to int, so the cache holds the number rather than
                        // the enum.
                        if (value is Enum)
                        {
                            _val = (int)value;
                            DoubleValue = Convert.ToDouble((int)value);
                        }
                        break;
                    case PropertyType.DateTime:
                        if (value is DateTime)
                        {
                            _val = value;
                            DateValue = (DateTime)value;
                        }
                        break;
                    case PropertyType.Date:
                        if (value is DateTime)
                        {
                            DateTime dt = ((DateTime)value).Date;
                            _val = dt;
                            DateValue = dt;
                        }
                        break;
                    case PropertyType.Double:
                        // Every accepted numeric type is converted to double and rounded to
                        // DigitsCount when that is positive.
                        if (value is double || value is float || value is decimal || value is int)
                        {
                            _val = Convert.ToDouble(value);
                            if (PropertyTemplate.DigitsCount > 0)
                                _val = Math.Round((double)_val, PropertyTemplate.DigitsCount);
                            DoubleValue = (double)_val;
                        }
                        else if (value is int)
                        {
                            _val = value;
                            DoubleValue = Convert.ToDouble(value);
                        }
                        break;
                    case PropertyType.Link:
                        if (value is ObjectBase)
                        {
                            // In caption mode the cache holds the caption text, and LinkValue
                            // keeps its previous Guid.
                            if (!caption)
                            {
                                _val = value;
                                LinkValue = (value as ObjectBase).ObjectId;
                            }
                            else
                            {
                                _val = GetCaption(value);
                            }

                        }
                        break;
                    case PropertyType.ProductLink:
                        if (value is ObjectBase)
                        {
                            if (!caption)
                            {
                                _val = value;
                                LinkValue = (value as ObjectBase).ProductId;
                            }
                            else
                            {
                                _val = GetCaption(value);
                            }
                        }
                        break;
                }
            }
            valueLoaded = true;
        }

        /// <summary>
        /// DBObjects give their Caption; any other object gives its ToString.
        /// </summary>
        private string GetCaption(object value)
        {
            if (value == null) return null;
            if (value is DBObject)
                return (value as DBObject).Caption;
            else
                return value.ToString();
        }

        #region ICalculatable Members

        //Пересчет свойства
        public void RecalculateValue(int recalcId)
        {
            // Skips when already calculated for this id, and does nothing for templates that are
            // not calculated. RecalcId is set before Value is read, so GetVal sees a matching id
            // and does not compute a second time. An ICalculatable value is recalculated in place;
            // any other value is replaced through the Value setter, which also marks the parent
            // changed.
            if (recalcId == RecalcId)
                return;
            if (PropertyTemplate.Calculated)
            {
                RecalcId = recalcId;
                if (Value is ICalculatable)
                {
                    (Value as ICalculatable).Recalculate(recalcId);
                }
                else
                {
                    Value = CalculateValue(recalcId);
                }
            }
        }

        /// <summary>
        /// A non-empty Formula takes precedence over the Script. The formula runs through
        /// ExecuteScriptMethod with this property as its argument. An object result is resolved
        /// through NeedObject and recalculated with the same id. Any exception is rethrown with its
        /// message prefixed. With neither a formula nor a script, the result is null.
        /// </summary>
        internal object CalculateValue(int recalcId)
        {
            object val;
            if (PropertyTemplate.Formula != null && PropertyTemplate.Formula != string.Empty)
            {
                if (PropertyTemplate.Formula != string.Empty)
                {
                    try
                    {
                        val = PropertyTemplate.ExecuteScriptMethod(PropertyTemplate.Formula, new object[] { this });
                        if (val is ObjectBase)
                        {
                            val = GetLinkValue((ObjectBase)val);
                            if (val is ICalculatable)
                            {
                                (val as ICalculatable).Recalculate(recalcId);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Неправильно расчитана формула: " + e.Message);
                    }
                    return val;
                }
            }
            else
                if (this.PropertyTemplate.Script != null)
                {
                    //назначить sh
                    ScriptHelper sh = new ScriptHelper((object)Parent as IElementWithProperties, Parent.Part);
                    //очистить объекты
                    this.PropertyTemplate.Script.ClearObjects();
                    //добавить объект
                    this.PropertyTemplate.Script.AddObject("sh", sh);
                    object res = null;
                    // "res" is registered with a null value.
                    this.PropertyTemplate.Script.AddObject("res", res);
                    ScriptDotNet.Script.NeedValue_EventHandler nev = new ScriptDotNet.Script.NeedValue_EventHandler(Script_NeedValue);
                    // The NeedValue handler is attached only for this execution and detached in
                    // finally, together with clearing the script objects, so it answers only
                    // lookups made while this property computes.
                    PropertyTemplate.Script.NeedValue += nev;
                    try
                    {
                        this.PropertyTemplate.Script.Execute(this);                        
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                    finally
                    {
                        PropertyTemplate.Script.NeedValue -= nev;
                        this.PropertyTemplate.Script.ClearObjects();
                    }
                    return sh.Result;
                }
            return null;

        }
        /// <summary>
        /// Answers only requests that are still unanswered and that come from this property's own
        /// execution; a name with no template throws.
        /// </summary>
        void Script_NeedValue(object sender, ScriptDotNet.Script.NeedValue_EventArgs e)
        {
            if (e.Value != null) return;
            if (e.ExecuteSender == this)
            {
                PropertyTemplate pt = (Parent as IElementWithProperties).GetPropertyTemplate(e.Name);
                if (pt == null)
                    throw new Exception("Поле " + e.Name + " отсутствует");
                object val = null;
                if (pt.Name == Name)
                {
                    // An auto-calculated property reports null for itself. Reading Value with an
                    // empty cache would start the same calculation again.
                    if (PropertyTemplate.AutoCalculate)
                        val = null;
                    else
                        val = Value;
                }
                else
                {
                    (Parent as IElementWithProperties).RecalculateValue(pt.Name, pt, RecalcId);
                }
                if (val != null)
                    e.Value = val;
            }
        }

        #endregion

        /// <summary>
        /// Own when there is no parent property, or when this property's value differs from the
        /// parent property's value according to Same.
        /// </summary>
        public bool IsOwnValue()
        {
            if (ParentProperty == null)
                return true;
            else if (Same(ParentProperty, this))
                return false;
            return true;
        }

        /// <summary>
        /// The typed accessors are views over the single raw slot: each getter returns a value only
        /// when the slot holds its type, and each setter replaces the whole slot.
        /// </summary>
        public override string StringValue
        {
            get
            {
                if (DBValue1 is string)
                    return (string)DBValue1;
                return null;
            }
            set
            {
                DBValue1 = value;
            }
        }
        public override double DoubleValue
        {
            get
            {
                if (DBValue1 is double)
                    return (double)DBValue1;
                return double.NaN;
            }
            set
            {
                DBValue1 = value;
            }
        }
        public override DateTime DateValue
        {
            get
            {
                if (DBValue1 is DateTime)
                    return (DateTime)DBValue1;
                return DateTime.MinValue;
            }
            set
            {
                DBValue1 = value;
            }
        }
        public override Guid LinkValue
        {
            get
            {
                if (DBValue1 is Guid)
                    return (Guid)DBValue1;
                return Guid.Empty;
            }
            set
            {
                DBValue1 = value;
            }
        }

        /// <summary>
        /// Holds no binary data: the getter returns null and the setter discards its input.
        /// </summary>
        public override byte[] DataValue
        {
            get
            {
                return null;
            }
            set
            {
            }
        }
        public override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);
            // Writes the effective Saveble after the NeedSave and template precedence, not the raw
            // field.
            writer.WriteAttributeString("Saveble", Saveble.ToString());
        }
		
		public override void ReadAttributes(XmlReader reader)
        {
            base.ReadAttributes(reader);
            // Stored only in the fallback field; bool.Parse throws when the attribute is missing
            // or is not True or False.
            saveble = bool.Parse(reader.GetAttribute("Saveble"));
        }

        /// <summary>
        /// For properties other than CustomProperty, writes the raw value, or the displayed Value
        /// in caption mode. It then writes a flag that is true only on the server when the cache
        /// holds a Row, followed by the row's type name and the row itself. Read expects exactly
        /// this order.
        /// </summary>
        public override void Write(SerializationWriter writer)
        {
            base.Write(writer);
            if (!(this is CustomProperty))
            {
                if (Parent == null || !Parent.CaptionMode)
                    writer.WriteObject(GetPropertyValue());
                else
                    writer.WriteObject(Value);
                bool b = DataSchema.Instance.Server && _val != null && _val is Row;
                writer.Write(b);
                if (b)
                {
                    writer.Write((_val as Row).GetTypeName());
                    writer.WriteRemotableObject(_val);
                }
            }
        }


        /// <summary>
        /// Mirrors Write. It resets saveble to true, and puts the value into the raw slot through
        /// SetPropertyValue, or straight into the cache in caption mode. When the flag is set, it
        /// creates the row from its type name, fills it between LockChanged and UnlockChanged, and
        /// caches it.
        /// </summary>
        public override void Read(SerializationReader reader)
        {
            base.Read(reader);
            if (!(this is CustomProperty))
            {
                saveble = true;
                object val = reader.ReadObject();
                if (!CaptionMode)
                    SetPropertyValue(val);
                else _val = val;
                bool isNull = reader.ReadBoolean();
                if (isNull)
                {
                    string rowType = reader.ReadString();
                    Type t = DataTypes.GetPartType(rowType);
                    Row row = Activator.CreateInstance(t) as Row;
                    (row as ILockChanged).LockChanged();
                    reader.ReadObject(row);
                    _val = row;
                    (row as ILockChanged).UnlockChanged();
                }
            }
        }
        #region IType Members

        /// <summary>
        /// Reports the fixed TypeId 1000 through IType.
        /// </summary>
        int IType.TypeId
        {
            get { return 1000; }
        }
       
        #endregion

        
    }
}
