/*
 * Keeps the property state of one element: a live list of additional properties with a list of
 * deleted ones, saved or deleted through the parent Row's Connector, plus dictionaries, created on
 * first use, for display name, read-only, browsable and nullable overrides. It also converts
 * values both ways: SetDBValue writes a raw database value into the parent's field, GetDBValue
 * turns the field back into its stored form, and SetValue and SetMultiValue coerce incoming values
 * to a PropertyType. Reads go from GetValue to GetVal, then either to GetValue1 and
 * GetValueForLink for stored links or to CalculateValue for calculated properties, and finally
 * through SetValue and GetNullValue. CalculateValue runs a template formula, or a Script shared by
 * the template under a lock, whose NeedValue event is answered by Script_NeedValue recalculating
 * the fields it asks for. Recalculation ids stored on the element keep a calculated property from
 * being worked out twice in one pass.
 */
#region usings

using System;
using System.Collections.Generic;
using System.Data;
using Calculation.Database.Interfaces;
using Calculation.Database.SystemProps;
using Calculation.Interfaces;
using ScriptDotNet;
using Service;

#endregion

namespace Calculation.Database
{
	public class RowPropertyHelper
	{
	    #region ExecuteSender

	    /// <summary>
	    /// Carries the element and the name of the property being calculated into script.Execute;
	    /// Script_NeedValue casts e.ExecuteSender back to this type to learn whose field is asked
	    /// for and which recalculation id to reuse.
	    /// </summary>
	    private class ExecuteSender
	    {
	        private string name;

	        public string Name
	        {
	            get { return name; }
	            set { name = value; }
	        }

	        private IElementWithProperties elem;

	        public IElementWithProperties Elem
	        {
	            get { return elem; }
	            set { elem = value; }
	        }
	    }

	    #endregion
        /// <summary>
        /// Holds the parentless helper created on the first read of Instance; null until then.
        /// </summary>
        private RowPropertyHelper instance;
       /// <summary>
       /// The element whose fields are read and written. It may be null, as in the helper built by
       /// Instance; several methods test for that, but the link, calculation and
       /// additional-property methods cast it to Row or DBObject and need a real element of that
       /// type.
       /// </summary>
       private IElementWithProperties parent;

       public RowPropertyHelper(IElementWithProperties parent)
       {
           this.parent = parent;
       }

       public IElementWithProperties Parent
       {
           get { return parent; }
       }

       /// <summary>
       /// Live additional properties: the ones SaveAdditionalProperties saves and FindProperty
       /// searches by name.
       /// </summary>
       private BasePropertyList additionalProperties = new BasePropertyList();
       /// <summary>
       /// Custom properties, kept in memory here and searched linearly by GetCustomProperty.
       /// </summary>
       private BasePropertyList customProperties = new BasePropertyList();
       /// <summary>
       /// Properties taken out of the live list; SaveAdditionalProperties asks the connector to
       /// delete each of them, and LoadAdditionalProperties refills it with loaded properties whose
       /// template is not browsable.
       /// </summary>
       private BasePropertyList additionalPropertiesDeleted = new BasePropertyList();

        /// <summary>
        /// Returns the live list itself, so callers that add to or remove from it change what is
        /// saved.
        /// </summary>
        public BasePropertyList AdditionalProperties
        {
            get { return additionalProperties; }
        }

        
	    /// <summary>
	    /// Null when there is no additional property with that name, so a missing property can be
	    /// told apart from one with a template.
	    /// </summary>
	    public PropertyTemplate GetValuePropertyTemplate(string name)
	    {
	        AdditionalProperty prop = GetAdditionalProperty(name);
	        return prop == null ? null : prop.PropertyTemplate;
	    }

	    public AdditionalProperty GetAdditionalProperty(string name)
        {
            // The cast yields null both when no property has the name and when the one found is
            // not an AdditionalProperty.
            return additionalProperties.FindProperty(name) as AdditionalProperty;
        }

        /// <summary>
        /// Hiding the template and moving the property to the deleted list lets
        /// SaveAdditionalProperties delete it from storage, and matches the test
        /// LoadAdditionalProperties uses to sort loaded properties. propToDel must not be null.
        /// </summary>
        public void DeleteAdditionalProperty(AdditionalProperty propToDel)
        {
            propToDel.PropertyTemplate.Browsable = false;
            additionalProperties.Remove(propToDel);
            additionalPropertiesDeleted.Add(propToDel);
        }

        /// <summary>
        /// Same steps as the overload above, found by name; an unknown name, or a match that is not
        /// an AdditionalProperty, changes nothing.
        /// </summary>
        public void DeleteAdditionalProperty(string name)
        {
            AdditionalProperty prop = additionalProperties.FindProperty(name) as AdditionalProperty;
            if (prop != null)
            {
                prop.PropertyTemplate.Browsable = false;
                additionalProperties.Remove(prop);
                additionalPropertiesDeleted.Add(prop);
            }
        }

        /// <summary>
        /// A null props means all of the source's additional properties. A new name gets a copy of
        /// the source property, with the source as its prototype and this row as its parent. An
        /// existing name only takes over the source's template.
        /// </summary>
        public void CopyAdditionalProperties(RowPropertyHelper source, BasePropertyList props)
        {
            if (props == null)
            {
                props = source.AdditionalProperties;
            }
            // Every item in props must be an AdditionalProperty, since the foreach casts each one
            // and throws InvalidCastException otherwise. Names are matched against this row's live
            // list only, so a name that sits in the deleted list gets a fresh copy.
            foreach (AdditionalProperty prop1 in props)
            {
                AdditionalProperty prop2 = AdditionalProperties.FindProperty(prop1.Name) as AdditionalProperty;
                if (prop2 == null)
                {
                    AdditionalProperty p1 = new AdditionalProperty();
                    p1.CopyDataFields(prop1);
                    p1.Prototype = source.Parent as Row;
                    p1.Parent = Parent as Row;
                    // Added through AddAdditionalProperty, so the copy joins the live list and is
                    // saved with this row.
                    AddAdditionalProperty(p1);
                }
                else
                {
                    // PropertyTemplate is a class, so afterwards both rows share one template
                    // object and a later change to it shows in both; the existing property's value
                    // is left as it was.
                    prop2.PropertyTemplate = prop1.PropertyTemplate;
                }
            }
        }

        /// <summary>
        /// Null both for an unknown name and for a property whose value is null.
        /// </summary>
        public object GetAdditionalPropertyValue(string name)
        {
            AdditionalProperty prop = GetAdditionalProperty(name);
            return prop == null ? null : prop.Value;
        }

        /// <summary>
        /// An unknown name is ignored; SetAdditionalPropertyValueWithCreate is the variant that
        /// adds the property.
        /// </summary>
        public void SetAdditionalPropertyValue(string name, object value)
        {
            AdditionalProperty prop = GetAdditionalProperty(name);
            if (prop != null)
                prop.Value = value;
        }

        /// <summary>
        /// value must not be null, because its runtime type picks the template type. An int gives
        /// Integer and a float gives Double; any other type, double included, leaves the template's
        /// default Type. For example, 5 makes an Integer property, 5f a Double one, and 5.0
        /// neither. The new template takes its Chapter from the parent Row.
        /// </summary>
        public void SetAdditionalPropertyValueWithCreate(string name, string category, object value)
        {
            AdditionalProperty prop = GetAdditionalProperty(name);
            if (prop == null)
            {
                PropertyTemplate pt = new PropertyTemplate();
                pt.Category = category;
                pt.Chapter = (Parent as Row).Chapter;
                if (value.GetType() == typeof(int)) pt.Type = PropertyType.Integer;
                else if (value.GetType() == typeof(float)) pt.Type = PropertyType.Double;
                AdditionalProperty pr1 = new AdditionalProperty();
                pr1.PropertyTemplate = pt;
                pr1.Browsable = true;
                pr1.Name = name;
                pr1.Value = value;
                pr1.Parent = Parent as Row;
                // Goes straight into the live list, as AddAdditionalProperty would, so the next
                // SaveAdditionalProperties saves it.
                additionalProperties.Add(pr1);
            }
            else prop.Value = value;

        }

        /// <summary>
        /// Saves every live property, then asks the connector to delete every property in the
        /// deleted list; a parent that is not a Row makes this do nothing. The deleted list is not
        /// cleared here.
        /// </summary>
        public void SaveAdditionalProperties()
        {
            if (Parent is Row)
            {
                foreach (AdditionalProperty prop in additionalProperties)
                {
                    (Parent as Row).Connector.SaveProperty(prop);
                }
                foreach (AdditionalProperty prop in additionalPropertiesDeleted)
                {
                    (Parent as Row).Connector.DeleteProperty(prop);
                }

            }
        }

        /// <summary>
        /// Discards both lists and rebuilds them from storage, so additions and deletions not yet
        /// saved are lost. A parent that is not a Row, or a virtual Row, keeps its current lists.
        /// Each loaded property goes to the live list when its template is browsable and to the
        /// deleted list otherwise, which is the state DeleteAdditionalProperty leaves behind.
        /// </summary>
        public void LoadAdditionalProperties()
        {
            if (Parent is Row && !(Parent as Row).IsVirtual)
            {
                additionalProperties = new BasePropertyList();
                additionalPropertiesDeleted = new BasePropertyList();

                BasePropertyList properties = (Parent as Row).Connector.LoadProperties(Parent as DBObject, AdditionalProperty.TypeId, (Parent as Row).ObjectType);
                foreach (AdditionalProperty prop in properties)
                {
                    if (prop.PropertyTemplate.Browsable)
                        additionalProperties.Add(prop);
                    else
                        additionalPropertiesDeleted.Add(prop);
                }
            }
        }

          /// <summary>
          /// Built once per helper on first read with a null parent and returned on every later
          /// read; that helper has its own instance field, so reading Instance on it builds yet
          /// another.
          /// </summary>
          public RowPropertyHelper Instance
			{
				get
				{
					if (this.instance == null)
						this.instance = new RowPropertyHelper(null);

					return this.instance;
				}
			}

        /// <summary>
        /// Stores a fresh value for a calculated property into the parent through its indexer. It
        /// returns at once when there is no parent or the property already carries this
        /// recalculation id, and does nothing for templates that are not Calculated.
        /// </summary>
        public void RecalculateValue(PropertyTemplate pt, string name, int recalcId)
        {
            if (Parent==null || recalcId == Parent.GetRecalcId(name)) return;
            if (pt.Calculated)
            {
                // Link and ProductLink results are objects that may need their own recalculation
                // once stored.
                bool calc = pt.Type == PropertyType.Link || pt.Type == PropertyType.ProductLink;
                if (pt.CalculateValue)
                {
                    // The non-short-circuit | gives the same result as || here. With
                    // CalculateValue set, a property is worked out only when it is not
                    // auto-calculated or is a link: an auto-calculated Integer is skipped, an
                    // auto-calculated Link is not.
                    if (!pt.AutoCalculate | calc)
                    {
                        // The id is stored before calculating, so a nested call for the same
                        // property and id returns at the first check instead of recursing.
                        Parent.SetRecalcId(name, recalcId);
                        object toRecalc = null;
                        Parent[name] = CalculateValue(Parent, pt, name, recalcId);
                        if (calc)
                        {
                            // The value is read back from the indexer rather than taken from the
                            // calculation, so the object recalculated is the one the parent
                            // actually holds.
                            toRecalc = Parent[name];
                        }
                        if (toRecalc is ICalculatable)
                        {
                            (toRecalc as ICalculatable).Recalculate(recalcId);
                        }
                    }
                }
                else
                {
                    // Without CalculateValue the property is worked out on every call with a new
                    // id, whatever its AutoCalculate setting.
                    Parent.SetRecalcId(name, recalcId);
                    Parent[name] = CalculateValue(Parent, pt, name, recalcId);
                }

            }
        }

        public bool MultiValuesEquals(PropertyType pt, object val1, object val2)
        {
            return false;
        }

        /// <summary>
        /// Link values compare by ObjectId and ProductLink values by ProductId. Each side may be an
        /// ObjectBase, a Guid or a GuidValue; anything else, null included, counts as Guid.Empty,
        /// so null equals Guid.Empty and any other unrecognised value. Remaining types use the
        /// static object.Equals, which treats two nulls as equal.
        /// </summary>
        public bool ValuesEquals(PropertyType pt, object val1, object val2)
        {
            switch (pt)
            {
                    case PropertyType.Link:
                    Guid id1 = Guid.Empty;
                    Guid id2 = Guid.Empty;

                    if (val1 is ObjectBase)
                    {
                        id1 = (val1 as ObjectBase).ObjectId;
                    }
                    else
                    {
                        if (val1 is Guid)
                        {
                            id1 = (Guid)val1;
                        }
                        if (val1 is GuidValue)
                        {
                            id1 = (val1 as GuidValue).Value;
                        }
                    }
                    if (val2 is ObjectBase)
                    {
                        id2 = (val2 as ObjectBase).ObjectId;
                    }
                    else
                    {
                        if (val2 is Guid)
                        {
                            id2 = (Guid) val2;
                        }
                        if (val2 is GuidValue)
                        {
                            id2 = (val2 as GuidValue).Value;
                        }
                    }
                    return id1 == id2;
                // id1 and id2 are the variables declared in the Link section, since all sections
                // of a switch share one scope; they are reset before use.
                case PropertyType.ProductLink:
                    id1 = Guid.Empty;
                    id2 = Guid.Empty;

                    if (val1 is ObjectBase)
                    {
                        id1 = (val1 as ObjectBase).ProductId;
                    }
                    else
                    {
                        if (val1 is Guid)
                        {
                            id1 = (Guid)val1;
                        }
                        if (val1 is GuidValue)
                        {
                            id1 = (val1 as GuidValue).Value;
                        }
                    }
                    if (val2 is ObjectBase)
                    {
                        id2 = (val2 as ObjectBase).ProductId;
                    }
                    else
                    {
                        if (val2 is Guid)
                        {
                            id2 = (Guid)val2;
                        }
                        if (val2 is GuidValue)
                        {
                            id2 = (val2 as GuidValue).Value;
                        }
                    }
                    return id1 == id2;
                default:
                    return Equals(val1, val2); 
            }
        }

        /// <summary>
        /// A non-empty Formula takes priority and is run through the template's
        /// ExecuteScriptMethod. Otherwise a Script, if present, is executed and its result read
        /// back from a ScriptHelper. With neither, a property that is not auto-calculated returns
        /// the element's current value and an auto-calculated one returns null.
        /// </summary>
        internal object CalculateValue(IElementWithProperties elem, PropertyTemplate PropertyTemplate, string name, int recalcId)
        {
            string formula = PropertyTemplate.Formula;
            if (formula != null && formula != string.Empty)
            {
                if (formula != string.Empty)
                {
                    try
                    {
                        Property property;
                        property = new Property(PropertyTemplate, elem as DBObject);
                        // The Property wrapping the template and element is the formula's only
                        // argument.
                        object result = PropertyTemplate.ExecuteScriptMethod(formula, new object[] { property });
                        if (result is ObjectBase)
                        {
                            // An object result is swapped for what a NeedObject handler returns
                            // for its id in the template's chapters; the lookup goes through this
                            // helper's Parent, not elem. A result that can recalculate is then
                            // recalculated with the same id.
                            result = GetLinkValue(result as ObjectBase, PropertyTemplate.Type, PropertyTemplate.PropertyChapters);
                            if (result is ICalculatable)
                            {
                                (result as ICalculatable).Recalculate(recalcId);
                            }
                        }
                        return result;
                    }
                    catch (Exception e)
                    {
                        // Every failure in the try block, including one from Recalculate, is
                        // rethrown as a plain Exception with a prefixed message and the original
                        // kept as the inner exception.
                        throw new Exception("Неправильно расчитана формула: " + e.Message, e);
                    }
                }
            }
            else
            {
                if (PropertyTemplate.Script != null)
                {
                    Script script = PropertyTemplate.Script;
                    // The Script object belongs to the template, so every element sharing that
                    // template uses the same instance; the lock lets only one calculation at a
                    // time clear its objects, add its helper and handler, and execute, so two
                    // threads never see each other's sh.
                    lock (script)
                    {

                        try
                        {
                            // sh gives the script the element and its part, and the method's
                            // result is read from it afterwards.
                            ScriptHelper sh=new ScriptHelper(elem, (elem as DBObject).Part);
                            script.ClearObjects();
                            script.AddObject("sh", sh);
                            object res = null;
                            // res is registered with a null value; the result comes from
                            // sh.Result, not from this variable.
                            script.AddObject("res", res);
                            // The handler is removed in the finally below even when Execute
                            // throws, so this helper does not stay subscribed to the shared
                            // script.
                            script.NeedValue += Script_NeedValue;
                            try
                            {
                                {
                                    // The sender tells Script_NeedValue which element and which
                                    // property are being calculated.
                                    ExecuteSender sender = new ExecuteSender();
                                    sender.Elem = elem;
                                    sender.Name = name;

                                    try
                                    {
                                        script.Execute(sender);
                                    }
                                    catch(Exception e)
                                    {
                                        // The property name goes in front of the message so a
                                        // failing script can be traced to its property.
                                        throw new Exception(name + " Неправильно расчитано значение: " + e.Message, e);
                                    }
                                }
                                return sh.Result;
                            }
                            finally
                            {
                                script.NeedValue -= Script_NeedValue;
                                // Clearing again leaves no reference to this element's helper on
                                // the shared script once the call ends.
                                script.ClearObjects();
                            }
                        }
                        finally
                        {
                        }
                    }
                }
                else
                {
                    // With neither formula nor script, a property that is not auto-calculated
                    // keeps the value the element already holds.
                    if (!PropertyTemplate.AutoCalculate)
                        return elem[name];
                    else
                        return null;
                }
            }
            return null;
        }

	    /// <summary>
	    /// Supplies a field value the running script asks for. It returns at once if a value is
	    /// already set and ignores senders that are not an ExecuteSender. The field is recalculated
	    /// on the element under calculation with the recalculation id of the property whose script
	    /// is running, so every field pulled in during one pass shares that id; the value is then
	    /// read back and supplied only when not null. A name with no template on the element
	    /// throws.
	    /// </summary>
	    void Script_NeedValue(object sender, Script.NeedValue_EventArgs e)
	    {
	        if (e.Value != null) return;
            ExecuteSender s = e.ExecuteSender as ExecuteSender;
	        if (s != null) {
	            
		        PropertyTemplate pt = s.Elem.GetPropertyTemplate(e.Name);
                if (pt == null) throw new Exception("Поле " + e.Name + " отсутствует");
                object val = null;
                    s.Elem.RecalculateValue(e.Name, pt, s.Elem.GetRecalcId(s.Name));
                    val = s.Elem[e.Name];
                    if (val != null) e.Value = val;
            }
	    }

        /// <summary>
        /// Asks the parent, chapter by chapter in order, for the object behind a link: by ObjectId
        /// for Link and by ProductId for ProductLink. The first chapter whose NeedObject call is
        /// Handled supplies the result; if none does, the type is another one or there is no
        /// parent, val comes back unchanged. propChapters must not be null for link types.
        /// </summary>
        private Object GetLinkValue(ObjectBase val, PropertyType type, BaseChapterList propChapters)
		{
			Object res = val;

			if (this.Parent != null)
			{
				switch (type)
				{
				case PropertyType.Link:

					if (this.Parent != null)
					{
						foreach (BaseChapter chapter in propChapters)
						{
							NeedObjectEventArgs args1 = new NeedObjectEventArgs(this.Parent, val.ObjectId, IdType.ObjectId, "PropertyValue", chapter);
							(Parent as DBObject).OnNeedObject(args1);

							if (args1.Handled)
							{
								res = args1.ReturnedObject;
								break;
							}
						}
					}
					break;

					case PropertyType.ProductLink:
					if (this.Parent != null)
					{
						foreach (BaseChapter chapter in propChapters)
						{
							NeedObjectEventArgs args1 = new NeedObjectEventArgs(this.Parent, val.ProductId, IdType.ProductId, "PropertyValue", chapter);
							(Parent as DBObject).OnNeedObject(args1);

							if (args1.Handled)
							{
								res = args1.ReturnedObject;
								break;
							}
						}
					}
					break;

				}
			}

			return res;
		}

		/// <summary>
		/// Fills a null value with the type's neutral default: an empty string, 0, false, 0.0,
		/// IxsafenDateTime.MinValue or TimeSpan.Zero. Link types and non-null values are returned
		/// unchanged.
		/// </summary>
		public object GetNullValue(object val, PropertyType pt)
		{
			object res = val;

			if (val == null)
			{
				switch (pt)
				{
				case PropertyType.String:
					res = "";
					break;

				case PropertyType.Integer:
					res = 0;
					break;

                    case PropertyType.Long:
					res = 0L;
					break;

                    case PropertyType.Enum:
					res = 0;
					break;

				case PropertyType.Boolean:
					res = false;
					break;

				case PropertyType.Double:
					res = 0d;
					break;

				case PropertyType.DateTime:
				case PropertyType.Date:
					res = IxsafenDateTime.MinValue;
					break;

				case PropertyType.TimeSpan:
					res = TimeSpan.Zero;
					break;

				}
			}

			return res;
		}

		/// <summary>
		/// GetVal finds or calculates the value and a null is then replaced by the type's default.
		/// For a non-link type that is neither calculated nor auto-calculated, GetValue1 yields
		/// null, so an Integer comes back as 0 and a String as an empty string.
		/// </summary>
		public object GetValue(string name, PropertyType type, int digitsCount, object oldValue, bool calculated, bool autocalculate) {
            object val = GetVal(name, oldValue, type, digitsCount, calculated, autocalculate);
            

            if (val == null)
            {
                val = GetNullValue(val, type);
            }
            return val;
		}

        /// <summary>
        /// Neither flag: link types are resolved from the stored Guid and other types give null.
        /// Auto-calculated: worked out afresh on every read.
        /// </summary>
        object GetVal(string name, object oldValue, PropertyType type, int digitsCount, bool calculated, bool autocalculate)
        {
            IElementWithProperties elem = Parent;
            object val = null;
			 if (!calculated && !autocalculate)
            {
                val = GetValue1(oldValue, type, digitsCount, name);
                return val;
            }
            else
                if (calculated | autocalculate)
                {
                    // The template comes from the element, not from the caller; an element with no
                    // template for name makes the calculation below throw NullReferenceException.
                    PropertyTemplate prop = elem.GetPropertyTemplate(name);
                    if (autocalculate)
                    {
                        // -1 is passed as the recalculation id and nothing is stored on the
                        // element, so this runs on every read.
                        val = CalculateValue(elem, prop, name, -1);
                    }
                    else
                    {
                        // A calculated, non-auto property is worked out at most once per
                        // recalculation id of the element. Otherwise the value already worked out,
                        // oldValue, is kept.
                        if (elem is ICalculatable && (elem as ICalculatable).RecalcId != elem.GetRecalcId(name))
                        {
                            elem.SetRecalcId(name, (elem as ICalculatable).RecalcId);
                            val = CalculateValue(elem, prop, name, (elem as ICalculatable).RecalcId);
                        }
                        else
                            return oldValue;
                    }
                    // The calculated value is coerced with the template's own Type, MultiValue and
                    // DigitsCount, not with the type and digitsCount passed to this method.
                    val = SetValue(prop.Type, prop.MultiValue, prop.DigitsCount, val, oldValue,
                                        name);


                    return val;

                }
                else
                    return null;
        }

        /// <summary>
        /// The chapters to search come from the template, so pt must not be null.
        /// </summary>
        public object GetValueForLink(object oldValue, PropertyType type, PropertyTemplate pt, Guid linkval)
        {
            return GetValueForLink(oldValue, type, pt.PropertyChapters, linkval);
        }

        /// <summary>
        /// Turns a stored Guid into the linked object. Each chapter is first offered to NeedObject
        /// handlers along with the old value, and a handled answer ends the search. Otherwise, with
        /// AutoLoad, a non-empty id is loaded through the chapter, or through the connector when
        /// the chapter is null. An IPropertyObject found gets the property type stamped on it, and
        /// a search that finds nothing yields a GuidValue around the id.
        /// </summary>
        public object GetValueForLink(object oldValue, PropertyType type, BaseChapterList propChapters, Guid linkval)
        {
            IElementWithProperties elem = Parent;
            object val = null;
            switch (type)
            {
                case PropertyType.Link:
                    // The parent is cast to DBObject before the null test below, so it must be a
                    // non-null DBObject. With no connector the raw Guid is returned unwrapped.
                    if ((elem as DBObject).Connector != null)
                    {
                        if (elem != null)
                        {
                            bool need = true;
                            // An empty id is still offered to handlers but never loaded; with no
                            // handler it ends as a GuidValue of Guid.Empty.
                            if (linkval == Guid.Empty) need = false;

                            foreach (BaseChapter chapter in propChapters)
                            {
                                NeedObjectEventArgs args1 = new NeedObjectEventArgs(elem, linkval, IdType.ObjectId, "PropertyValue", chapter);
                                args1.OldValue = oldValue;
                                (elem as DBObject).OnNeedObject(args1);

                                if (args1.Handled)
                                {
                                    val = args1.ReturnedObject;
                                    break;
                                }

                                if (need && linkval != Guid.Empty)
                                {
                                    if ((elem as DBObject).AutoLoad)
                                    {
                                        if(chapter != null)
                                            val = chapter.LoadObject(linkval, true, (elem as DBObject).ObjectType);
                                        else
                                            val =
                                                (elem as DBObject).Connector.LoadObject(linkval, typeof(ObjectBase),
                                                                                        true,
                                                                                        (elem as DBObject).ObjectType,
                                                                                        null);
                                        // A failed load leaves val null and moves on to the next
                                        // chapter.
                                        if (val != null)
                                        {
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // A Guid is never null, so no GuidValue wrapper is added
                                        // after the loop and the raw Guid is returned unless a
                                        // later chapter's handler replaces it.
                                        val = linkval;
                                    }
                                }
                            }
                            if (val != null && val is IPropertyObject)
                            {
                                (val as IPropertyObject).PropertyType = type;
                            }
                        }
                        
                        if (val == null)
                        {
                            val = new GuidValue(linkval);
                        }
                    }
                    else
                        val = linkval;
                    break;
                // Same search as Link, keyed by ProductId; loads ask for IxsafenDateTime.MaxTime,
                // and the connector load also passes the element's PartId.
                case PropertyType.ProductLink:
                    if ((elem as DBObject).Connector != null)
                    {
                        if (elem != null)
                        {
                            bool needProduct = true;
                            if (linkval == Guid.Empty) needProduct = false;
                            foreach (BaseChapter chapter in propChapters)
                            {
                                NeedObjectEventArgs args1 = new NeedObjectEventArgs(elem, linkval, IdType.ProductId, "PropertyValue", chapter);
                                args1.OldValue = oldValue;
                                (elem as DBObject).OnNeedObject(args1);
                                if (args1.Handled)
                                {
                                    val = args1.ReturnedObject;
                                    break;
                                }

                                if (needProduct && linkval != Guid.Empty)
                                {
                                    if ((elem as DBObject).AutoLoad)
                                    {
                                        if (chapter != null)
                                            val = chapter.LoadObject(linkval, IxsafenDateTime.MaxTime, true,
                                                                     (elem as DBObject).ObjectType);
                                        else
                                            val =
                                                (elem as DBObject).Connector.LoadObject(linkval,
                                                                                        (elem as DBObject).PartId,
                                                                                        IxsafenDateTime.MaxTime, true,
                                                                                        (elem as DBObject).ObjectType,
                                                                                        null);

                                        if (val != null)
                                        {
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        val = linkval;
                                    }
                                }
                            }
                            if (val != null && val is IPropertyObject)
                            {
                                (val as IPropertyObject).PropertyType = type;
                            }
                        }
                        if (val == null)
                        {
                            val = new GuidValue(linkval);
                        }
                    }
                    else
                        val = linkval;
                    break;
            }
            return val;
        }

        /// <summary>
        /// Only link types are handled: the stored Guid is read from the field and resolved through
        /// GetValueForLink with the property's own chapters. Any other type gives null.
        /// </summary>
        private object GetValue1(object oldValue, PropertyType type, int digitsCount, string name)
        {
            IElementWithProperties elem = Parent;
            

			object val=null;

			switch (type)
			{
				case PropertyType.Link:
                    Guid linkval = GetLinkValue(type, name);
                    PropertyTemplate pt = elem.GetPropertyTemplate(name);
                    val = GetValueForLink(oldValue, type, pt, linkval);
                    break;


                case PropertyType.ProductLink:
                    linkval = GetLinkValue(type, name);
                    pt = elem.GetPropertyTemplate(name);
                    val = GetValueForLink(oldValue, type, pt, linkval);
					break;
			}

		    return val;
		}

		/// <summary>
		/// Null becomes an empty string; other non-strings go through Convert.ToString.
		/// </summary>
		public string GetStringValue(object val)
		{
			if (val == null) return String.Empty;
			else
				if (val is String) return (String) val;
				else return Convert.ToString(val);
		}

		/// <summary>
		/// Only double, decimal and float count; an integer such as 5 gives NaN.
		/// </summary>
		public double GetDoubleValue(object val)
		{
			if (val is double || val is decimal || val is float) return Convert.ToDouble(val);
			else return Double.NaN;

		}

		/// <summary>
		/// This and the next two return a sentinel when the boxed value is not exactly the expected
		/// CLR type: byte.MaxValue, long.MinValue or int.MinValue. A boxed short read for an
		/// Integer field, for example, gives int.MinValue.
		/// </summary>
		private byte GetByteValue(object val)
		{
			if (val is byte) return (byte) val;
			else return byte.MaxValue;
		}

		private long GetLongValue(object val)
		{
			if (val is Int64) return (long) val;
			else return long.MinValue;
		}

		private int GetIntValue(object val)
		{
			if (val is Int32) return (int) val;
			else return int.MinValue;
		}

        /// <summary>
        /// A value that already is a multi-value is cloned, and the clone is bound to this parent
        /// and property name; it must implement ICloneable. Any other value is first coerced by
        /// SetValue, then wrapped in the multi-value type for its PropertyType and bound the same
        /// way. An Object property, or any type not listed, returns the coerced value unwrapped.
        /// </summary>
        public object SetMultiValue(PropertyType type, bool multiValue, int digitsCount, object value, object oldValue, string name)
        {
            object PropValue = DBNull.Value;

            if (value is IMultiValue)
            {
                PropValue = (value as ICloneable).Clone();
                (PropValue as IMultiValue).Owner = Parent;
                (PropValue as IMultiValue).PropertyName = name;
                return PropValue;
            }
            else
            {
                PropValue = SetValue(type, multiValue, digitsCount, value, oldValue, name);
                switch (type)
                {
                    case PropertyType.String:
                        // These casts assume SetValue produced the matching CLR type. An Enum is
                        // wrapped as an int from the byte SetValue returns for it.
                        PropValue = new MultiValueString((String)PropValue);
                        break;

                    case PropertyType.Integer:
                        PropValue = new MultiValueInteger((Int32)PropValue);
                        break;

                    case PropertyType.Long:
                        PropValue = new MultiValueLong((Int64)PropValue);
                        break;

                    case PropertyType.TimeSpan:
                        PropValue = new MultiValueTimeSpan((TimeSpan)PropValue);
                        break;

                    case PropertyType.Boolean:
                        PropValue = new MultiValueBoolean((Boolean)PropValue);
                        break;

                    case PropertyType.Enum:
                        PropValue = new MultiValueInteger(Convert.ToInt32(PropValue));
                        break;

                    case PropertyType.DateTime:
                        PropValue = new MultiValueDate((DateTime)PropValue);
                        break;

                    case PropertyType.Date:
                        PropValue = new MultiValueDate((DateTime)PropValue);
                        break;

                    case PropertyType.Double:
                        PropValue = new MultiValueDouble((double)PropValue);
                        break;

                    case PropertyType.Link:
                        // A null link passes the cast and is wrapped as a null ObjectBase, while a
                        // Link value that SetValue left as DBNull makes the cast throw
                        // InvalidCastException.
                        PropValue = new MultiValueObjectBase((ObjectBase)PropValue);
                        break;

                    case PropertyType.ProductLink:
                        PropValue = new MultiValueObjectBase((ObjectBase)PropValue);
                        break;

                }

                if (PropValue is IMultiValue)
                {
                    (PropValue as IMultiValue).Owner = Parent;
                    (PropValue as IMultiValue).PropertyName = name;
                    return PropValue;
                }
                else
                    return PropValue;
            }



        }


        /// <summary>
        /// Coerces an incoming value to the CLR type used for the property type. A type not listed,
        /// or an Enum or link value of an unexpected kind, yields DBNull. Convert turns null into
        /// an empty string, 0 or false for String, Integer, Long, Boolean and Double.
        /// </summary>
        public object SetValue(PropertyType type, bool multiValue, int digitsCount, object value, object oldValue, string name)
        {
			object PropValue = DBNull.Value;

                switch (type)
                {
                    case PropertyType.String:
                        String s = Convert.ToString(value);
                        PropValue = s;
                        break;

                    case PropertyType.Integer:
                        // Math.Round rounds half to even, so 2.5 becomes 2 and 3.5 becomes 4
                        // before the conversion.
                        if (value is double) value = Math.Round((double)value);
                        int num = Convert.ToInt32(value);
                        PropValue = num;
                        break;

                    case PropertyType.Long:
                        if (value is double) value = Math.Round((double)value);
                        long num3 = Convert.ToInt64(value);
                        PropValue = num3;
                        break;

                    case PropertyType.TimeSpan:
                        // An unboxing cast: null or any value that is not a TimeSpan throws.
                        TimeSpan span = (TimeSpan)value;
                        PropValue = span;
                        break;

                    case PropertyType.Boolean:
                        PropValue = Convert.ToBoolean(value);
                        break;

                    case PropertyType.Enum:
                        // Numbers go through Convert.ToByte, which rounds a double and throws
                        // OverflowException outside 0 to 255. An enum value needs int as its
                        // underlying type for the (int) unboxing to succeed.
                        if (value is int || value is double || value is byte)
                        {
                            PropValue = Convert.ToByte(value);
                        }
                        if (value is Enum)
                        {
                            PropValue = Convert.ToByte((int)value);
                        }
                        break;

                    case PropertyType.DateTime:
                        // A null date becomes IxsafenDateTime.MinValue instead of throwing.
                        if (value == null)
                            PropValue = IxsafenDateTime.MinValue;
                        else
                            PropValue = Convert.ToDateTime(value);
                        break;

                    case PropertyType.Date:
                        if (value == null)
                            PropValue = IxsafenDateTime.MinValue;
                        else
                            PropValue = Convert.ToDateTime(value).Date;
                        break;

                    case PropertyType.Double:
                        PropValue = Convert.ToDouble(value);
                        int digs = digitsCount;
                        // Rounded only when digitsCount is positive: 3.14159 with 2 digits gives
                        // 3.14, while zero or less keeps full precision.
                        if (digs > 0) PropValue = Math.Round((double)PropValue, digs);
                        break;

                    case PropertyType.Link:
                        // Null, an ObjectInfo or an ObjectBase are accepted; anything else, such
                        // as a bare Guid, stays DBNull.
                        if (value == null)
                        {
                            PropValue = value;
                        }
                        if (value is ObjectInfo)
                        {
                            PropValue = (value as ObjectInfo).Object;
                        }
                        if (value is ObjectBase)
                        {
                            PropValue = value;
                        }
                        break;

                    case PropertyType.ProductLink:
                        if (value == null)
                        {
                            PropValue = value;
                        }
                        if (value is ObjectInfo)
                        {
                            PropValue = (value as ObjectInfo).Object;
                        }
                        if (value is ObjectBase)
                        {
                            PropValue = value;
                        }
                        break;

                    case PropertyType.Object:
                        PropValue = value;
                        break;
                }
            return PropValue;


        }

		/// <summary>
		/// Loads a raw database value into the parent's field, the reverse of GetDBValue. DBNull
		/// returns at once, so the field keeps whatever it held. Each type is read through its Get
		/// helper, so a value of the wrong CLR type mostly becomes that helper's sentinel.
		/// </summary>
		public void SetDBValue(PropertyType type, string name, object value)
		{
			if (value is DBNull) 
				return;

			object PropValue = null;

			switch (type)
			{
				case PropertyType.String:
					String s = GetStringValue(value);
					PropValue = s;
					break;
				case PropertyType.Integer:
					int num = GetIntValue(value);
					PropValue = num;
					break;
                    case PropertyType.Long:
                    long num2 = GetLongValue(value);
					
					PropValue = num2;
					break;
                    case PropertyType.Enum:
					byte num1 = GetByteValue(value);
					
					PropValue = num1;
					break;

				case PropertyType.TimeSpan:
							// Stored as seconds, mirroring GetDBValue; a stored value that is not
							// double, decimal or float gives NaN, which TimeSpan.FromSeconds
							// rejects with ArgumentException.
							double d = GetDoubleValue(value);
							PropValue = TimeSpan.FromSeconds(d);
					break;

				case PropertyType.DateTime:
					DateTime date1 = GetDateValue(value);
					
					PropValue = date1;
					break;

				

				case PropertyType.Date:
					DateTime date = GetDateValue(value);
					
					PropValue = date;
					break;
				case PropertyType.Boolean:
					// Only a stored byte of 1 gives true; 0, any other byte and any non-byte value
					// give false.
					byte num3 = GetByteValue(value);	
					if (num3 == 1) PropValue = true;
					else PropValue = false;
					break;
				case PropertyType.Double:
					double d2 = GetDoubleValue(value);
					double d1 = d2;
					PropValue =  d1;
					break;
				case PropertyType.Link:                    
					// A non-empty Guid is written to the field as it is through SetLinkValue and
					// the method returns; GetValue1 resolves it to an object on read. An empty
					// Guid sets the field to null, and so does a non-Guid value.
					if (value is Guid)
					{
						if ((Guid)value != Guid.Empty && Parent != null)
						{
							SetLinkValue(Parent, name, (Guid) value);
							return;
						}
						else PropValue = null;
					}

					break;

				case PropertyType.ProductLink:
					if (value is Guid)
					{
						if ((Guid)value != Guid.Empty)
						{
							SetLinkValue(Parent, name, (Guid) value);
							return;
						}
						else PropValue = null;
					}
					break;
			}


		    // Types not listed above write null.
		    if (Parent != null) Parent.SetFieldValue(name, PropValue);
		}

		public DateTime GetDateValue(object val)
		{
			if (val is DateTime)
			{
				// The database minimum date is mapped to IxsafenDateTime.MinValue. Non-date values
				// give DateTime.MinValue.
				if ((DateTime)val == IxsafenDateTime.MinDataBaseValue) return IxsafenDateTime.MinValue;
				else
				return (DateTime)val;
			}
			else return DateTime.MinValue;
        }


        /// <summary>
        /// Pulls a Guid out of the forms a link field can hold: a MultiValueObjectBase gives way to
        /// its GetLinkValue(0), then a Guid, a GuidValue or an ObjectBase is read. An ObjectBase
        /// gives ObjectId for Link, ProductId for ProductLink and Guid.Empty for other types. Null
        /// or any other value gives Guid.Empty.
        /// </summary>
        public Guid GetLinkValue(object val, PropertyType pt)
        {
            var result = Guid.Empty;
            if (val != null)
            {
                if (val is MultiValueObjectBase)
                {
                    val = (val as MultiValueObjectBase).GetLinkValue(0);                    
                }
                if (val is Guid) result = (Guid) val;
                if (val is GuidValue)
                {
                    result = (val as GuidValue).Value;
                }

                var objectBase = val as ObjectBase;
                if (objectBase != null)
                {
                    switch (pt)
                    {
                        case PropertyType.Link:
                            result = objectBase.ObjectId;
                            break;
                        case PropertyType.ProductLink:
                            result = objectBase.ProductId;
                            break;
                    }
                }
            }
            return result;
        }

		/// <summary>
		/// Reads the raw field through GetFieldValue rather than the element's indexer.
		/// </summary>
		public Guid GetLinkValue(PropertyType pt, string name)
		{
			IElementWithProperties elem = Parent;
			object val = elem.GetFieldValue(name);
		    
		    return GetLinkValue(val, pt);
		}

		/// <summary>
		/// Writes the Guid itself, not a loaded object.
		/// </summary>
		public void SetLinkValue(IElementWithProperties elem, string name, Guid value)
		{
            elem.SetFieldValue(name, value);
		}

		/// <summary>
		/// Delegates with DBNull as the default value.
		/// </summary>
		public object GetDBValue(PropertyType type, string name)
		{
			return this.GetDBValue(type, name, DBNull.Value);
		}

        /// <summary>
        /// Converts the in-memory value to its stored form. A TimeSpan becomes total seconds, a
        /// Boolean becomes a byte of 1 or 0, an Enum becomes a byte, a date at or before
        /// IxsafenDateTime.MinValue becomes DateTime.MinValue, and a link becomes its Guid. An
        /// untouched type gives DBNull. For example, 90 minutes is stored as 5400.0.
        /// </summary>
        public object GetDBValue(PropertyType type, string name, object defaultValue)
        {
            IElementWithProperties elem = Parent;
            object val = elem.GetFieldValue(name);
            // A multi-value field is reduced to its Value before conversion.
            if (val is IMultiValue)
            {
                val = (val as IMultiValue).Value;
            }
            object res = DBNull.Value;

            switch (type)
            {
                case PropertyType.String:
                    res = val;
                    break;

                case PropertyType.Integer:
                    res = val;
                    break;

                case PropertyType.Long:
                    res = val;
                    break;

                case PropertyType.TimeSpan:
                    // These are unboxing casts, so a null field, or one holding another CLR type,
                    // throws for TimeSpan, Boolean, Date, DateTime and Double; Double needs a
                    // boxed double, not an int or float.
                    res = ((TimeSpan)val).TotalSeconds;
                    break;

                case PropertyType.Boolean:
                    res = Convert.ToByte((Boolean)val == true ? 1 : 0);
                    break;

                case PropertyType.Enum:
                    if (val is int || val is byte)
                    {
                        res = Convert.ToByte(val);
                    }
                    if (val is Enum)
                    {
                        res = Convert.ToByte((int)val);
                    }
                    break;

                case PropertyType.DateTime:
                    if ((DateTime)val <= IxsafenDateTime.MinValue) res = DateTime.MinValue;
                    else
                        res = val;
                    break;

                case PropertyType.Date:
                    if ((DateTime)val <= IxsafenDateTime.MinValue) res = DateTime.MinValue;
                    else
                        res = val;
                    break;

                case PropertyType.Double:
                    res = (double)val;
                    break;

                case PropertyType.Link:
                    // Link types ignore the unwrapped val and read the field again through
                    // GetLinkValue, so an empty link is stored as Guid.Empty rather than DBNull.
                    Guid value = GetLinkValue(type, name);
                    if (value != Guid.Empty)
                    {
                        res = value;
                    }
                    else
                    {
                        res = value;
                    }
                    break;

                case PropertyType.ProductLink:
                    value = GetLinkValue(type, name);
                    if (value != Guid.Empty)
                    {
                        res = value;
                    }
                    else
                    {
                        res = value;
                    }
                    break;
            }

            return res;
        }

		/// <summary>
		/// Null when there is no parent; otherwise the element's own GetDBValue decides.
		/// </summary>
		public virtual object GetPropertyValue(string name)
		{
			return Parent != null ? Parent.GetDBValue(name) : null;
		}

		/// <summary>
		/// These four getter and setter pairs keep per-name overrides in dictionaries created on
		/// the first Set. Until a name is set, display name reads null, read-only false, browsable
		/// true and nullable false.
		/// </summary>
		public String GetPropertyDisplayName(string name)
		{
			if (displayNameDict == null)
				return null;
			else if (displayNameDict.ContainsKey(name))
				return displayNameDict[name];
			else
				return null;
		}

		public void SetPropertyDisplayName(string name, String value)
		{
			if (displayNameDict == null)
				displayNameDict = new Dictionary<string, string>();

			// A later Set for the same name overwrites the earlier value.
			displayNameDict[name] = value;
		}

		public bool GetPropertyReadOnly(string name)
		{
			if (readOnlyDict == null)
				return false;
			else if (readOnlyDict.ContainsKey(name))
				return readOnlyDict[name];
			else
				return false;
		}

		public void SetPropertyReadOnly(string name, bool readOnly)
		{
			if (readOnlyDict == null)
				readOnlyDict = new Dictionary<string, bool>();

			readOnlyDict[name] = readOnly;
		}

		public bool GetPropertyBrowsable(string name)
		{
			if (browsableDict == null)
				return true;
			else if (browsableDict.ContainsKey(name))
				return browsableDict[name];
			else
				return true;
		}

		public void SetPropertyBrowsable(string name, bool browsable)
		{
			if (browsableDict == null)
				browsableDict = new Dictionary<string, bool>();

			browsableDict[name] = browsable;
		}

		public bool GetPropertyNullable(string name)
		{
			if (nullableDict == null)
				return false;
			else if (nullableDict.ContainsKey(name))
				return nullableDict[name];
			else
				return false;
		}

		public void SetPropertyNullable(string name, bool nullable)
		{
			if (nullableDict == null)
				nullableDict = new Dictionary<string, bool>();

			nullableDict[name] = nullable;
		}

        public void AddAdditionalProperty(AdditionalProperty vProp)
        {
            additionalProperties.Add(vProp);
        }
        public void AddCustomProperty(CustomProperty vProp)
        {
            customProperties.Add(vProp);
        }

        /// <summary>
        /// Returns the first custom property whose name matches exactly and case-sensitively, or
        /// null.
        /// </summary>
        public CustomProperty GetCustomProperty(string name)
        {
            foreach (CustomProperty it in customProperties)
            {
                if (it.Name == name)
                    return it;
            }
            return null;
        }

        /// <summary>
        /// Matches the exact runtime type only; a subclass of type does not match.
        /// </summary>
        public CustomProperty GetCustomProperty(Type type)
        {
            foreach (CustomProperty it in customProperties)
            {
                if (it.GetType() == type)
                    return it;
            }
            return null;
        }

        /// <summary>
        /// Null until the first matching Set call; each getter tests for null first and falls back
        /// to its default.
        /// </summary>
        Dictionary<string, bool> readOnlyDict = null;
		Dictionary<string, bool> browsableDict = null;
        Dictionary<string, bool> nullableDict = null;
        Dictionary<string, string> displayNameDict = null;
	}
}
